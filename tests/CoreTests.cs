/*
 * Exercises the project's core pieces directly rather than through the user interface: the
 * stack-based state machine, how pages show and hide, the attribute that fills component fields by
 * searching the hierarchy, the JSON dictionary parser and the web response parsers built on it,
 * and the round trip of the elevator state data through JsonUtility. Tests that need scene objects
 * start a fresh player from the harness first. Tree builds one fixed hierarchy that both find
 * tests share. Several tests end by checking the harness's Errors list, so any error the code
 * reports during the test makes them fail.
 */
using System.Reflection;
using Quamelio;
using UnityEngine;
using Xunit;
using static Velvavan.Example.Composer;
using static Velvavan.Tests.Harness;

namespace Velvavan.Tests
{
    // The project's own core classes that the pages and the design rest on.
    public class CoreTests
    {
        /// <summary>
        /// An empty marker component that Tree adds to every node, so that each node is a possible
        /// match for the find modes.
        /// </summary>
        public class Mark : MonoBehaviour { }

        // Fields as a scene leaves them: collections empty, references unset.
        public class Finder : MonoBehaviour
        {
            public Mark one;
            /// <summary>
            /// Starts empty rather than null, as a scene leaves it; the theory shows an empty array
            /// is still filled, while a non-empty one is left alone.
            /// </summary>
            public Mark[] array = new Mark[0];
            public List<Mark> list = new List<Mark>();
            /// <summary>
            /// No node in Tree has a Camera, so this field is the one used to test the not-found
            /// report.
            /// </summary>
            public Camera none;
        }

        /// <summary>
        /// A state that appends "name.callback" to a shared log for each lifecycle call, so one
        /// list records the order of calls across several states; Ask raises onChangeState the way
        /// a real state would request a change.
        /// </summary>
        class Probe : IState
        {
            readonly string m_Name;
            readonly List<string> m_Log;
            public Probe(string name, List<string> log) { m_Name = name; m_Log = log; }
            public event StateChange.Handler onChangeState;
            public void Ask(StateChange change) => onChangeState?.Invoke(change);
            public void OnStateBegin() => m_Log.Add(m_Name + ".begin");
            public void OnStateActive() => m_Log.Add(m_Name + ".active");
            public void OnStateUpdate(StateEvent stateEvent) => m_Log.Add(m_Name + "." + stateEvent);
            public void OnStateInactive() => m_Log.Add(m_Name + ".inactive");
            public void OnStateEnd() => m_Log.Add(m_Name + ".end");
        }

        [Fact]
        public void StateMachineStacksStatesAndCarriesOutTheirRequests()
        {
            // One log shared by all three probes, so the final assertion checks the order of calls
            // across them.
            var log = new List<string>();
            var machine = new StateMachine("test");
            Probe a = new Probe("a", log), b = new Probe("b", log), c = new Probe("c", log);
            machine.PushState(a);
            // The callback passed to Push is expected to run once b is popped, after a is active
            // again, as the expected log shows.
            a.Ask(StateChange.Push(b, () => log.Add("b popped")));
            // Only the state on top receives the event; the log shows b.Unity_Update and nothing
            // for a.
            machine.SendEvent(StateEvent.Unity_Update);
            Assert.True(machine.IsActiveState(b));
            Assert.False(machine.IsActiveState(a));
            b.Ask(StateChange.Pop());
            // Once b is off the stack, its second Pop request changes nothing: a stays active and
            // the log gains no entries.
            b.Ask(StateChange.Pop()); // off the stack: no longer heard
            Assert.True(machine.IsActiveState(a));
            a.Ask(StateChange.Switch(c));
            machine.PushState(b);
            // Purge ends the remaining states from the top down, so b ends before c.
            machine.Purge();
            // Trace: pushing a begins and activates it; a's Push makes a inactive and begins b;
            // the update reaches b; b's Pop ends b, reactivates a, then runs the callback; Switch
            // ends a and begins c; pushing b makes c inactive; Purge ends b, then c.
            Assert.Equal(new[] { "a.begin", "a.active", "a.inactive", "b.begin", "b.active", "b.Unity_Update", "b.end", "a.active", "b popped",
                "a.end", "c.begin", "c.active", "c.inactive", "b.begin", "b.active", "b.end", "c.end" }, log);
            Assert.False(machine.IsActiveState(c));
        }

        [Fact]
        public void PagesShowAndHideThroughTheirCanvasGroupAndKeepListeningWhileHidden()
        {
            // Each page test needs a fresh player so that the spinner starts hidden.
            StartPlayer();
            var spinner = Find<SpinnerUI>();
            var group = spinner.GetComponent<CanvasGroup>();
            Assert.False(spinner.IsVisible());
            EventBridge.Menu.onShowSpinner(true);
            Assert.True(spinner.IsVisible());
            // Shown means fully opaque, interactable and blocking raycasts, all set through the
            // CanvasGroup.
            Assert.Equal((1f, true, true), (group.alpha, group.interactable, group.blocksRaycasts));
            int completed = 0;
            // The counter checks that onComplete runs for Hide as well as for Show; by the later
            // assertion both have run.
            spinner.Hide(onComplete: () => completed++);
            Assert.False(spinner.IsVisible());
            Assert.Equal((0f, false, false), (group.alpha, group.interactable, group.blocksRaycasts));
            // Hiding only zeroes the CanvasGroup; the GameObject stays active, so the page still
            // receives the show event below.
            Assert.True(spinner.gameObject.activeInHierarchy);
            spinner.Show(onComplete: () => completed++);
            Assert.Equal((true, 1f, 2), (spinner.IsVisible(), group.alpha, completed));
            EventBridge.Menu.onShowSpinner(false);
            // The event hides the page again without deactivating its GameObject.
            Assert.Equal((false, 0f, true), (spinner.IsVisible(), group.alpha, spinner.gameObject.activeSelf));
        }

        // Root > Parent > Me (the finder) > A (A1 > A1x, A2 inactive), B inactive (B1), C with a CanvasGroup (C1); each has a Mark.
        static Finder Tree()
        {
            StartPlayer();
            // Every node gets a Mark, so a mode's result is decided only by where it searches,
            // whether inactive nodes count and the exclude type.
            GameObject Marked(string name, GameObject parent, bool active = true)
            {
                var go = Node(name, parent, active);
                go.AddComponent<Mark>();
                return go;
            }
            // Builds Root, Parent and Me from the top; Marked returns the new node, so each call
            // parents the next.
            var me = Marked("Me", Marked("Parent", Marked("Root", null)));
            var a = Marked("A", me);
            Marked("A1x", Marked("A1", a));
            Marked("A2", a, false);
            Marked("B1", Marked("B", me, false));
            var c = Marked("C", me);
            // The CanvasGroup on C is what the rows with an exclude type filter out; its child C1
            // has none.
            c.AddComponent<CanvasGroup>();
            Marked("C1", c);
            // The Finder sits on Me, so every mode searches relative to Me, and its fields start
            // as a scene leaves them.
            return me.AddComponent<Finder>();
        }

        /// <summary>
        /// GetField without binding flags finds public members only, which is why Finder's fields
        /// are public.
        /// </summary>
        static FieldInfo Field(string name) => typeof(Finder).GetField(name);

        /// <summary>
        /// The order in each expected list follows the hierarchy depth first. Inactive nodes, and
        /// nodes under them such as B1, count only when includeInactive is true. The CanvasGroup
        /// rows drop C itself but keep C1, so the exclude type applies to the node that holds it
        /// and not to its children. GrandChildOfTopChild yields A1 and A2, which are the children
        /// of A, the first child.
        /// </summary>
        [Theory]
        [InlineData(AutoFindMode.Self, false, "Me")]
        [InlineData(AutoFindMode.Parent, false, "Parent,Root")]
        [InlineData(AutoFindMode.Child, false, "A,C")]
        [InlineData(AutoFindMode.Child, true, "A,B,C")]
        [InlineData(AutoFindMode.GrandChildren, false, "A1,C1")]
        [InlineData(AutoFindMode.GrandChildren, true, "A1,A2,B1,C1")]
        [InlineData(AutoFindMode.ChildRecurse, false, "A,A1,A1x,C,C1")]
        [InlineData(AutoFindMode.ChildRecurse, true, "A,A1,A1x,A2,B,B1,C,C1")]
        [InlineData(AutoFindMode.ChildRecurse, true, "A,A1,A1x,A2,B,B1,C1", typeof(CanvasGroup))]
        [InlineData(AutoFindMode.GrandChildOfTopChild, true, "A1,A2")]
        [InlineData(AutoFindMode.Scene, false, "Root,Parent,Me,A,A1,A1x,C,C1")]
        [InlineData(AutoFindMode.Scene, true, "Root,Parent,Me,A,A1,A1x,A2,B,B1,C1", typeof(CanvasGroup))]
        public void AutoFindComponentFillsFieldsByMode(AutoFindMode mode, bool includeInactive, string expected, Type exclude = null)
        {
            var me = Tree();
            var find = new AutoFindComponentAttribute(mode, includeInactive, exclude);
            // The same attribute is applied to a single field, an array and a list; the single
            // field gets the first match and the collections get every match.
            foreach (var field in new[] { "one", "array", "list" }) find.Validate(me, Field(field));
            Assert.Equal(expected, string.Join(",", me.array.Select(m => m.name)));
            Assert.Equal(expected, string.Join(",", me.list.Select(m => m.name)));
            Assert.Equal(expected.Split(',')[0], me.one.name);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AutoFindComponentLeavesSetFieldsAndReportsWhatItCannotFind()
        {
            var me = Tree();
            // The array already holds Me's own Mark, which the Child mode would never find, so any
            // replacement would show up in the Same assertions below.
            var set = me.array = new[] { me.GetComponent<Mark>() };
            me.one = set[0];
            var child = new AutoFindComponentAttribute(AutoFindMode.Child);
            child.Validate(me, Field("one"));
            child.Validate(me, Field("array"));
            Assert.Same(set[0], me.one);
            Assert.Same(set, me.array);
            // With errorIfNotFound false, a search that finds nothing records no error.
            new AutoFindComponentAttribute(AutoFindMode.Child, errorIfNotFound: false).Validate(me, Field("none"));
            Assert.Empty(Errors);
            child.Validate(me, Field("none"));
            Assert.Null(me.none);
            // The report names the mode, the component type, the class and field, and the object
            // that was searched.
            Assert.Contains("AutoFindComponent (Child) found no Camera for Finder.none on Me", Assert.Single(Errors));
        }

        /// <summary>
        /// Single quotes become double quotes so the JSON can be written inside C# strings; the
        /// cast means the top level has to be a JSON object.
        /// </summary>
        static IDictionary<string, object> Parse(string json) => (IDictionary<string, object>)MiniJSON.Json.Deserialize(json.Replace('\'', '"'));

        /// <summary>
        /// A null expectation means the parser flagged the read as an error. A number that has no
        /// fraction reads as an int, and 0 or 1 also reads as a bool; 3.0 converts to the int 3 but
        /// not to a bool. A fraction, JSON true or a quoted string fails as an int, and an object
        /// fails as a string.
        /// </summary>
        [Theory]
        [InlineData("1", 1, true, "1")]
        [InlineData("0", 0, false, "0")]
        [InlineData("3.0", 3, null, "3")]
        [InlineData("2.5", null, null, "2.5")]
        [InlineData("true", null, true, "true")]
        [InlineData("'7'", null, null, "7")]
        [InlineData("{}", null, null, null)]
        public void JsonDictParserConvertsWhatMiniJsonGives(string json, int? asInt, bool? asBool, string asString)
        {
            // The parser starts with no dictionary and is reset before each read, so hasErrors
            // reflects that one read only.
            var parser = new JsonDictParser(null);
            var dict = Parse("{'v':" + json + "}");
            parser.Reset(dict).GetValue("v", out int i);
            Assert.Equal(asInt, parser.hasErrors ? null : i);
            parser.Reset(dict).GetValue("v", out bool b);
            Assert.Equal(asBool, parser.hasErrors ? null : b);
            parser.Reset(dict).GetValue("v", out string s);
            Assert.Equal(asString, parser.hasErrors ? null : s);
        }

        [Fact]
        public void ResponseParsingPushesIntoNestedObjectsAndNamesEachBadKeyByItsPath()
        {
            // A null result means the response parsed. The numeric postalCode comes out as the
            // string "12345", and an isElevated of 0 reads as false.
            Assert.Null(VelvavanWeb.TryParseUserProfile(new JsonDictParser(Parse("{'id':4,'email':'ann@x.example','profile':{'id':9,'firstName':'Ann'," +
                "'lastName':'Lee','address':'1 Main','city':'Oslo','province':'ON','postalCode':12345},'isElevated':0}")), out var user));
            Assert.Equal((4, 9, "Ann", "Oslo", "12345", false), (user.id, user.profileId, user.firstName, user.city, user.postalCode, user.isElevated));

            // The error lists one line per bad key in the order they were read, after a header. A
            // key of the wrong type names the type it found in parentheses. Keys inside profile
            // are named by their dotted path. The firstName, which is present and well formed, is
            // not mentioned.
            var error = VelvavanWeb.TryParseUserProfile(new JsonDictParser(Parse("{'id':'four','profile':{'firstName':'Ann'},'isElevated':'yes'}")), out _);
            Assert.StartsWith("Unexpected JSON response:\n'id' is not an integer (String)\n'email' is missing\n'profile.id' is missing\n", error);
            Assert.Contains("\n'profile.city' is missing\n", error);
            Assert.EndsWith("\n'isElevated' is not a boolean (String)", error);
            Assert.DoesNotContain("firstName", error);

            // A missing object is still pushed: the reads under it name it, and it pops back out.
            Assert.Equal("Unexpected JSON response:\n'token' is missing\n'token.token' is missing",
                VelvavanWeb.TryParseLogInResponse(new JsonDictParser(Parse("{'id':5,'valid':1}")), out _));
            Assert.Null(VelvavanWeb.TryParseLogInResponse(new JsonDictParser(Parse("{'id':5,'valid':1,'token':{'token':'t0k'}}")), out var login));
            Assert.Equal((5, true, "t0k"), (login.id, login.isValid, login.apiToken));

            var nested = new JsonDictParser(Parse("{'file':{'data':{'cab':{}}}}"));
            // A failed TryGetAndPushObject records no error; the composed message below lists only
            // the two reads.
            Assert.False(nested.TryGetAndPushObject("absent", out _));
            // Each PopObject returns to the parent object, so after two pops "name" is read under
            // file and reported as 'file.name'.
            nested.GetAndPushObject("file", out _).GetAndPushObject("data", out _).GetAndPushObject("cab", out _)
                .GetValue("size", out int _).PopObject().PopObject().GetValue("name", out string _);
            Assert.Equal("Unexpected JSON response:\n'file.data.cab.size' is missing\n'file.name' is missing", nested.ComposeErrorMessage());
            // ClearErrors returns the parser, so its result can be chained, and afterwards there
            // is nothing to compose.
            Assert.Null(nested.ClearErrors().ComposeErrorMessage());

            // Each entry of a list starts over at its own root, its errors its own.
            Errors.Clear();
            // The first entry lacks an email and all of its profile fields. The second entry is
            // complete, with a postalCode given as a string.
            var parser = new JsonDictParser(Parse("{'users':[{'id':1,'profile':{}},{'id':2,'email':'b@x.example','profile':{'id':3,'firstName':'Bo'," +
                "'lastName':'Ng','address':'2 Side','city':'Rome','province':'QC','postalCode':'H2X'}}]}"));
            // The bad entry is dropped and reported once to Errors, while the list as a whole
            // still parses, and the parser ends without errors of its own.
            Assert.Null(VelvavanWeb.TryParseUsersList(parser, out var users));
            Assert.Equal((2, "Bo", "H2X"), (Assert.Single(users).id, users[0].firstName, users[0].postalCode));
            Assert.Contains("'email' is missing", Assert.Single(Errors));
            Assert.False(parser.hasErrors);
        }

        [Fact]
        public void ElevatorStateDataKeepsIdsUiQuoteAndObjectStatesThroughJson()
        {
            StartPlayer();
            // A cabinet as the Design scene holds it (found arrays empty), with two panel layouts, one shown.
            var root = Node("Cabinet", active: false);
            // The root stays inactive until its fields are set, since Unity does not call Awake or
            // OnEnable on components of an inactive GameObject.
            var cabinet = root.AddComponent<CabinetManager>();
            // Each non-public array field gets an empty array of its own element type, matching
            // what the Design scene leaves in them.
            foreach (var f in typeof(CabinetManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType.IsArray))
                f.SetValue(cabinet, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            var flooring = ScriptableObject.CreateInstance<FlooringMaterialSO>();
            flooring.id = "floor-oak";
            Set(cabinet, "defaultFlooringMat", flooring);
            Set(cabinet, "floorObject", Node("Floor", root).AddComponent<FloorObject>());
            Set(cabinet, "quoteObject", Node("Quote"));
            var layouts = Node("Layouts", root);
            var shown = Node("LayoutA", layouts);
            shown.AddComponent<ElevatorObjectBase>();
            // The shown layout carries a MaterialID, so its object state records "panel-7";
            // LayoutB has none and records an empty ID.
            shown.AddComponent<MaterialID>().SetID("panel-7");
            Node("LayoutB", layouts, active: false).AddComponent<ElevatorObjectBase>();
            root.SetActive(true);

            var state = new ElevatorStateData { fileName = "Lobby", timeStamp = "2026-01-02 10:00" };
            state.SetCabSize(CabSize.Cab3500T);
            state.SetIsPassThrough(true);
            state.SetMaterialStates(new MaterialStateData { materialList = { "panel-7", "panel-8" }, ceilingMaterial = "ceil-2", railMaterial = "rail-3", floorMaterial = "floor-oak" });
            state.uiData.railShape = 2;
            state.uiData.kickChoices.Add(KickChoices.SixInch);
            state.uiData.prefabType = "Panel";
            state.SetQuoteData(new QuoteData { cabinetSize = "Cab3500T", cladDoor = true, budget = Budget.Low, buildingName = "Tower" });
            // Captures the cabinet's layouts as object states, each with a path relative to the
            // cabinet, an active flag and a material ID.
            state.SetObjectStates();

            // A full JsonUtility round trip, so every asserted value must survive serialisation.
            var copy = JsonUtility.FromJson<ElevatorStateData>(JsonUtility.ToJson(state));
            Assert.Equal((CabSize.Cab3500T, true, "Lobby", "2026-01-02 10:00"), (copy.GetCabSize(), copy.isPassThrough, copy.fileName, copy.timeStamp));
            // The material list set through MaterialStateData comes back as matIDList, and the
            // named materials come back as their own ID fields.
            Assert.Equal(new[] { "panel-7", "panel-8" }, copy.matIDList);
            Assert.Equal(("ceil-2", "rail-3", "floor-oak"), (copy.ceilingMatID, copy.railingMatID, copy.floorMatID));
            Assert.Equal((2, KickChoices.SixInch, "Panel"), (copy.uiData.railShape, Assert.Single(copy.uiData.kickChoices), copy.uiData.prefabType));
            var quote = copy.GetQuoteData();
            Assert.Equal(("Cab3500T", true, Budget.Low, "Tower"), (quote.cabinetSize, quote.cladDoor, quote.budget, quote.buildingName));
            Assert.Equal(new[] { "Layouts/LayoutA True panel-7", "Layouts/LayoutB False " },
                copy.GetObjectStates().Select(o => $"{o.path} {o.isActive} {o.materialID}"));

            // The states find their objects again under the cabinet.
            shown.SetActive(false);
            // LayoutA was deactivated above; loading the states finds it again by its path and
            // restores its saved active flag.
            cabinet.SetLoadedObjectStates(copy.GetObjectStates());
            Assert.True(shown.activeSelf);
            Assert.Empty(Errors);
        }
    }
}
