/*
 * Runs Quamelio's utility classes in a started player and asserts on what a user would see: parsed
 * values, saved preferences, log lines, selections, layout state and scene events. All tests but
 * the log one call StartPlayer. They then advance frames, input and animation through Host, and
 * reach private fields by name with the Harness's Get and Set. Logs captures Unity's log output
 * around a block, so exact texts and log types can be compared. Errors, the Harness's list of
 * error messages, is checked after several steps.
 */
using MEC;
using Quamelio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Velvavan.Example.Composer;
using static Velvavan.Tests.Harness;
using static Quamelio.QuamelioKeyValueResult;
using static Quamelio.QuamelioUnityUtility;
using static Quamelio.QuamelioLog;
using Object = UnityEngine.Object;

namespace Velvavan.Tests
{
    // Quamelio's utility classes, each used as a new user of the class would, through the stand-in.
    public class UtilityTests
    {
        /// <summary>
        /// Collects every message Unity logs while the action runs, in arrival order, as text and
        /// LogType. The handler is removed in finally, so an assertion failing inside the action
        /// does not leave it attached for later tests.
        /// </summary>
        static List<(string text, LogType type)> Logs(Action action)
        {
            var logs = new List<(string, LogType)>();
            Application.LogCallback h = (m, _, t) => logs.Add((m, t));
            Application.logMessageReceived += h;
            try { action(); } finally { Application.logMessageReceived -= h; }
            return logs;
        }

        [Fact]
        public void TheKeyValueParserReadsGroupsKeysAndValuesFromTextFilesAndStreamingAssets()
        {
            const string text = "@orphan:1\n// comment\n#colours \n@name : Velvavan\n@notes\nfirst\n\nthird\n\n@:nameless\n#values\n@on:true\n@count:42\n@ratio:0.5\n@tint:#FF000080\n@bad:maybe";
            // Cleared so that only the parser's own messages are compared below.
            Errors.Clear();
            var blocks = QuamelioKeyValueParser.ParseText(text);
            // Bad lines are reported with 1-based line numbers and skipped, and parsing goes on,
            // so neither bad key appears in a block.
            Assert.Equal(new[] { "Key defined outside group: line 1", "Missing key name: line 10" }, Errors);
            Assert.Equal(new[] { "colours", "values" }, blocks.Select(b => b.name));
            Assert.Equal(new[] { "name", "notes" }, blocks[0].keyValues.Select(kv => kv.key));
            // Lookup ignores case: NAME finds name, and index gives its position in the block,
            // here 0.
            Assert.Equal(OK, blocks[0].TryGetValue("NAME", out string name, out int index));
            Assert.Equal(("Velvavan", 0, 4), (name, index, blocks[0].keyValues[0].lineNumber));
            Assert.Equal("first\n\nthird", blocks[0].keyValues[1].value); // a next-line value with its blank line
            var values = blocks[1];
            // Each typed reader parses its own format: true for bool, 42 for int, 0.5 for float,
            // and a # hex with alpha for Color. ToHtmlStringRGBA turns the tint back into FF000080
            // so it can be compared exactly.
            Assert.All(new[] { values.TryGetValue("on", out bool on, out _), values.TryGetValue("count", out int count, out _),
                values.TryGetValue("ratio", out float ratio, out _), values.TryGetValue("tint", out Color tint, out _) },
                r => Assert.Equal(OK, r));
            Assert.Equal((true, 42, 0.5f, "FF000080"), (on, count, ratio, ColorUtility.ToHtmlStringRGBA(tint)));
            // A value that does not parse gives InvalidFormat from every typed reader rather than
            // an exception.
            Assert.All(new[] { values.TryGetValue("bad", out bool _, out _), values.TryGetValue("bad", out int _, out _),
                values.TryGetValue("bad", out float _, out _), values.TryGetValue("bad", out Color _, out _) },
                r => Assert.Equal(InvalidFormat, r));
            // name belongs to the first block, so the values block does not find it; each block is
            // searched on its own, and the outs come back as null and -1.
            Assert.Equal(NotFound, values.TryGetValue("name", out string missing, out int none));
            Assert.Equal((null, -1), (missing, none));
            // Tabs and spaces before @ and // lines are ignored, and spaces around the colon are
            // trimmed.
            var indented = QuamelioKeyValueParser.ParseText("#sizes\n\t@width : 2\n  // a note\n  @depth:1.5"); // as the usage lays it out
            Assert.Equal(new[] { ("width", "2"), ("depth", "1.5") }, indented[0].keyValues.Select(kv => (kv.key, kv.value)));
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes 1.5 as 1,5, so reading 1.5 here shows the float reader does not follow
            // the current culture. The culture is put back in finally so it cannot leak into other
            // tests.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE"); // a device with a decimal comma
            try { Assert.Equal((OK, 1.5f), (indented[0].TryGetValue("depth", out float depth, out _), depth)); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }

            // The same text from a file (Windows line ends), and from streamingAssets through UnityWebRequest.
            StartPlayer();
            // The folder may not exist in a new player, so it is created before writing.
            Directory.CreateDirectory(Application.streamingAssetsPath);
            var file = Path.Combine(Application.streamingAssetsPath, "options.txt");
            // With \r\n line ends the same value comes back, so the \r is not kept in values.
            File.WriteAllText(file, text.Replace("\n", "\r\n"));
            Assert.Equal("first\n\nthird", QuamelioKeyValueParser.ParseFile(file)[0].keyValues[1].value);
            List<QuamelioKeyValueBlock> streamed = null;
            // A marker value, since the callback replaces it with an empty or null error on
            // success.
            string error = "not called";
            QuamelioKeyValueParser.ParseStreamingFile("options.txt", (data, e) => { streamed = data; error = e; });
            // ParseStreamingFile returns at once and calls back later, so the test waits until the
            // marker has been replaced.
            WaitFor(() => error != "not called", what: "the streaming file");
            Assert.True(string.IsNullOrEmpty(error), error);
            Assert.Equal(new[] { "colours", "values" }, streamed.Select(b => b.name));
            // For an absent file the callback gives no blocks and a non-empty error. Waiting for
            // streamed to become null works because it still holds the previous result until the
            // callback runs.
            QuamelioKeyValueParser.ParseStreamingFile("absent.txt", (data, e) => { streamed = data; error = e; });
            WaitFor(() => streamed == null, what: "the missing file");
            Assert.False(string.IsNullOrEmpty(error));
        }

        /// <summary>
        /// The five option values in one tuple, so a failed comparison shows them all at once.
        /// </summary>
        static object Shown(AppOptions o) =>
            (o.musicEnabled.value, o.musicVolume.value, o.soundEnabled.value, o.soundVolume.value, o.language.value);

        static AppOptions LoadOptions()
        {
            // The asset as the editor saved it (each entry with its key), loaded by the player: OnEnable reads PlayerPrefs.
            var asset = ScriptableObject.CreateInstance<AppOptions>();
            // Each entry's PlayerPrefs key becomes options. plus its field name, which lets the
            // test below read the saved values back directly.
            foreach (var key in new[] { "m_MusicEnabled", "m_MusicVolume", "m_SoundEnabled", "m_SoundVolume", "m_Language" })
                Set(Get<object>(asset, key), "m_PlayerPrefsKey", "options." + key);
            return Object.Instantiate(asset);
        }

        [Fact]
        public void AppOptionsComeFromPlayerPrefsAndSurviveARestart()
        {
            StartPlayer();
            var options = LoadOptions();
            // With nothing saved, both sounds are on, both volumes are 1 and the language is
            // empty.
            Assert.Equal((true, 1f, true, 1f, ""), Shown(options));
            var heard = new List<float>();
            options.musicVolume.onValueChanged += heard.Add;
            options.musicVolume.value = 0.25f;
            options.musicEnabled.value = false;
            options.language.value = "fr";
            // Only the music volume is listened to, and it reports its new value once.
            Assert.Equal(new[] { 0.25f }, heard);
            // Values reach PlayerPrefs when they are set, before any save. The bool is stored as
            // the int 0; the 7 passed as default would come back if nothing had been written.
            Assert.Equal((0.25f, 0), (PlayerPrefs.GetFloat("options.m_MusicVolume"), PlayerPrefs.GetInt("options.m_MusicEnabled", 7)));
            // Destroy takes effect at the end of the frame, so the frame is run for OnDisable to
            // save.
            Object.Destroy(options); // OnDisable saves
            Host.RunFrame();

            // keepPrefs keeps PlayerPrefs across the restart, so the new asset loads what was
            // saved, while sound keeps its defaults.
            StartPlayer(keepPrefs: true);
            Assert.Equal((false, 0.25f, true, 1f, "fr"), Shown(LoadOptions()));
        }

        [Fact]
        public void QuamelioLogFiltersByLevelAndTagsEachLineWithItsFile()
        {
            // logFilterLevel is static and shared by every test, so its value is put back in
            // finally.
            var before = logFilterLevel;
            try
            {
                var logs = Logs(() =>
                {
                    // With no tag, a line is tagged with the calling file's class name in bold
                    // brackets; the Verbose line is below the filter level in force here and is
                    // dropped.
                    Log("shown");
                    Log("too detailed", logLevel: LogLevel.Verbose);
                    LogWarning("careful");
                    // An explicit tag replaces the file name.
                    LogError("broken", tag: "Door");
                    // From Error up only errors pass, so the next warning is dropped and the error
                    // still shown.
                    logFilterLevel = LogLevel.Error;
                    LogWarning("hidden");
                    LogError("still shown");
                });
                Assert.Equal(new[] {
                    ("[<b>UtilityTests</b>] shown", LogType.Log), ("[<b>UtilityTests</b>] careful", LogType.Warning),
                    ("[<b>Door</b>] broken", LogType.Error), ("[<b>UtilityTests</b>] still shown", LogType.Error) }, logs);
            }
            finally { logFilterLevel = before; }
            // MakeTag wraps a name in a colour tag, by default the caller's file name; the Color
            // overload writes the colour as six hex digits, green as 00FF00.
            Assert.Equal("<color=#C3E3D5>UtilityTests</color>", MakeTag("C3E3D5"));
            Assert.Equal("<color=#00FF00>Scene</color>", MakeTag(Color.green, "Scene"));
        }

        [Fact]
        public void PersistentObjectsAreRegisteredByIdUntilDestroyed()
        {
            StartPlayer();
            PersistentGameObject Lookup(string id) => PersistentGameObjectManager.GetPersistentObjectFromId(id);
            var door = new GameObject("Door").AddComponent<PersistentGameObject>();
            // A new component gets a generated id that ends with an underscore and its
            // GameObject's name.
            Assert.EndsWith("_Door", door.id);
            Assert.Same(door, Lookup(door.id));
            // Instantiate copies the id, so registration must detect the clash and give the copy a
            // new id, registered to the copy.
            var copy = Object.Instantiate(door); // the copy comes with the same id: it gets its own
            Assert.NotEqual(door.id, copy.id);
            Assert.Same(copy, Lookup(copy.id));
            var saved = new GameObject("Saved");
            // Kept inactive so the id can be set before the component wakes up; an id already set
            // is kept and registered as given.
            saved.SetActive(false);
            saved.AddComponent<PersistentGameObject>().id = "cabinet-1"; // an id kept by the scene
            saved.SetActive(true);
            Assert.Same(saved.GetComponent<PersistentGameObject>(), Lookup("cabinet-1"));
            // Destroy is deferred to the end of the frame, so the frame runs before the id is
            // looked up again; only the destroyed object's id is removed.
            Object.Destroy(door.gameObject);
            Host.RunFrame();
            Assert.Null(Lookup(door.id));
            Assert.Same(copy, Lookup(copy.id));
        }

        [Fact]
        public void SoundInfoPlaysWithinItsRangesAndSweepsThePitchAndThePerfOverlayRuns()
        {
            StartPlayer();
            var sound = ScriptableObject.CreateInstance<QuamelioSoundInfo>();
            // One mono clip of 4410 samples at 44100 Hz, a tenth of a second long.
            var clip = AudioClip.Create("click", 4410, 1, 44100, false);
            Set(sound, "m_Clips", new[] { clip });
            Set(sound, "m_PitchRange", new Vector2(0.8f, 1.2f));
            Set(sound, "m_VolumeRange", new Vector2(0.2f, 0.4f));
            // A linear curve from 0 to 1 over the sweep, played within 0.3 seconds.
            Set(sound, "m_PitchSweep", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(sound, "m_PitchSweepTime", 0.3f);
            var source = new GameObject("Speaker").AddComponent<AudioSource>();
            // OneShot picks a pitch within the pitch range.
            sound.OneShot(source);
            Assert.InRange(source.pitch, 0.8f, 1.2f);

            // SweepPitch plays the clip on the source with a starting pitch and a volume each
            // picked within their ranges, then raises the pitch along the curve.
            sound.SweepPitch(source);
            var start = source.pitch;
            Assert.InRange(start, 0.8f, 1.2f);
            Assert.Equal((true, clip), (source.isPlaying, source.clip));
            Assert.InRange(source.volume, 0.2f, 0.4f);
            Host.RunFrames(0.5f);
            // Half a second is past the 0.3 second sweep, so the pitch must have risen by at least
            // 0.8 and at most the curve's full 1.
            Assert.InRange(source.pitch, start + 0.8f, start + 1f);

            // The overlay makes its own object; after 0.2 seconds of frames its framerate label,
            // read from a private GUIContent, holds a positive whole number.
            QuamelioPerfIMGUI.CreatePersistentInstance();
            Host.RunFrames(0.2f);
            var perf = Find<QuamelioPerfIMGUI>();
            Assert.True(int.Parse(Get<GUIContent>(perf, "m_Framerate").text) > 0);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheAnimatorBridgeHearsStateEventsAndCallsOnFinishAtTheLoopPoint()
        {
            StartPlayer();
            var clip = new AnimationClip();
            // The clip's length is set through its private field to 1 second, so time 1 is its
            // end.
            Set(clip, "m_Length", 1f);
            var animator = new GameObject("Door").AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController();
            Set(animator.runtimeAnimatorController, "m_AnimationClips", new[] { clip });
            var bridge = animator.gameObject.AddComponent<AnimatorEventBridge>();
            Set(bridge, "m_Animator", animator);
            var twin = new GameObject("Door2").AddComponent<Animator>(); // a second door on the same controller and clips
            twin.runtimeAnimatorController = animator.runtimeAnimatorController;
            // With a second bridge on the same clips, each end reached below still gives a single
            // loop entry, which shows the loop point events were not added twice.
            Set(twin.gameObject.AddComponent<AnimatorEventBridge>(), "m_Animator", twin);
            Host.RunFrame(); // Start puts the loop point events on the clips, once
            var raiser = ScriptableObject.CreateInstance<AnimatorStateEventRaiser>();
            var heard = new List<string>();
            bridge.onStateEnter += (a, s, l) => heard.Add("enter " + s.shortNameHash);
            bridge.onStateExit += (a, s, l) => heard.Add("exit " + s.shortNameHash);
            bridge.onStateLoopPointReached += (a, e) => heard.Add("loop");
            int open = Animator.StringToHash("Open"), close = Animator.StringToHash("Close");
            // Fires the clip's animation events as if playback had reached that time.
            void At(float time) => Host.DriveAnimationEvents(animator, clip, time); // the clip reaches that time

            bridge.Play(open, onFinish: (a, e) => heard.Add("open done"));
            // The raiser reports entering the state, and then at 243 leaving it.
            Host.DriveAnimatorState(animator, raiser, true);
            At(0f); // the start of a forward play: not its loop point
            At(1f);
            At(1f); // onFinish is called once
            Host.DriveAnimatorState(animator, raiser, false);
            // At the first end, onFinish runs before the loop event; the second end gives only the
            // loop, since onFinish is dropped after its one call.
            Assert.Equal(new[] { "enter " + open, "open done", "loop", "loop", "exit " + open }, heard);

            heard.Clear();
            animator.speed = -1f; // played backward, the loop point is the clip's start
            // CrossFade takes the same onFinish. Played backward, reaching time 1 is not the loop
            // point, and reaching 0 gives onFinish and then the loop event; no state is driven, so
            // no enter or exit is heard.
            bridge.CrossFade(close, 0.2f, onFinish: (a, e) => heard.Add("close done"));
            At(1f);
            At(0f);
            Assert.Equal(new[] { "close done", "loop" }, heard);
        }

        [Fact]
        public void TheNavigatorMovesTheSelectionWithTabAndSubmitsWithEnter()
        {
            StartPlayer();
            // Three buttons chained left to right by explicit navigation; the ends have no
            // neighbour on their outer side.
            var buttons = Enumerable.Range(0, 3).Select(i => new GameObject("Button" + i, typeof(RectTransform)).AddComponent<Button>()).ToArray();
            for (int i = 0; i < 3; i++)
                buttons[i].navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = i > 0 ? buttons[i - 1] : null, selectOnRight = i < 2 ? buttons[i + 1] : null };
            var scroll = new GameObject("List", typeof(RectTransform)).AddComponent<ScrollRect>(); // the buttons sit in a scroll view at x 300
            scroll.transform.position = new Vector3(300f, 0f, 0f);
            scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            scroll.content.SetParent(scroll.transform, false);
            foreach (var b in buttons) b.transform.SetParent(scroll.content, false);
            var submit = new GameObject("Submit", typeof(RectTransform)).AddComponent<Button>();
            int clicks = 0;
            submit.onClick.AddListener(() => clicks++);
            // The proxy on the middle button forwards to the separate submit button.
            var proxy = buttons[1].gameObject.AddComponent<QuamelioSelectableSubmitProxy>();
            Set(proxy, "m_SelectableToTrigger", submit);
            Set(proxy, "m_ProxyType", 2); // Click

            var holder = new GameObject("Navigator"); // the keys as the scene holds them
            // Inactive while the keys are set, so the navigator is enabled only once its input
            // actions are in place.
            holder.SetActive(false);
            var keys = new[] { "tab", "shift", "enter" }.Select(k => new InputAction(k, InputActionType.Button)).ToArray();
            var (tab, shift, enter) = (keys[0], keys[1], keys[2]);
            var navigator = holder.AddComponent<QuamelioSelectableNavigator>();
            // The navigator's fields are named after the actions: tabKey, shiftKey and enterKey.
            foreach (var key in keys) Set(navigator, key.name + "Key", key);
            holder.SetActive(true);
            // A full press: performed, one frame for the navigator to act, then released.
            void Press(InputAction key)
            {
                Host.DriveInput(key, 1f, InputActionPhase.Performed);
                Host.RunFrame();
                Host.DriveInput(key, 0f, InputActionPhase.Canceled);
            }
            GameObject Selected() => EventSystem.current.currentSelectedGameObject;

            buttons[0].Select();
            // Tab moves along selectOnRight, here from the first button to the second.
            Press(tab);
            Assert.Same(buttons[1].gameObject, Selected());
            Host.RunFrames(0.3f); // the content scrolls up or down to it, not sideways
            Assert.Equal(0f, scroll.content.anchoredPosition.x);
            Press(tab);
            Assert.Same(buttons[2].gameObject, Selected());
            Press(tab); // the last wraps to the first
            Assert.Same(buttons[0].gameObject, Selected());
            // Holding shift reverses Tab's direction until it is released at 302.
            Host.DriveInput(shift, 1f, InputActionPhase.Performed);
            Press(tab); // and back from the first to the last
            Assert.Same(buttons[2].gameObject, Selected());
            Press(tab);
            Assert.Same(buttons[1].gameObject, Selected());
            Host.DriveInput(shift, 0f, InputActionPhase.Canceled);
            // Enter on the middle button goes through its proxy and clicks submit once.
            Press(enter);
            Assert.Equal(1, clicks);

            // The proxy's kinds: Submit and Click press the target; PointerDown selects it.
            Set(proxy, "m_ProxyType", 0);
            // Trigger returns true when it has a target; Submit presses the target, so the count
            // reaches 2.
            Assert.True(proxy.Trigger(EventSystem.current));
            Assert.Equal(2, clicks);
            Set(proxy, "m_ProxyType", 1);
            // PointerDown selects the target without pressing it, so the count stays at 2.
            Assert.True(proxy.Trigger(EventSystem.current));
            Assert.Same(submit.gameObject, Selected());
            Assert.Equal(2, clicks);
            Set(proxy, "m_SelectableToTrigger", null);
            // With no target, Trigger returns false.
            Assert.False(proxy.Trigger(EventSystem.current));
        }

        [Fact]
        public void TheLayoutMasterSwitchesEveryLayoutPartAndScrollArrowsFollowTheContent()
        {
            StartPlayer();
            // Makes a layout asset whose spacing is set through the auto-property's backing field.
            LayoutGroupAssetSO Spacing(float spacing)
            {
                var asset = ScriptableObject.CreateInstance<LayoutGroupAssetSO>();
                Set(asset, "<spacing>k__BackingField", spacing);
                return asset;
            }
            // Sets a component's desktop and mobile field in one call.
            void Pair(Component c, string desktop, object d, string mobile, object m) { Set(c, desktop, d); Set(c, mobile, m); }
            GameObject desktopOnly = null, mobileOnly = null;
            ScrollArrows arrows = null;
            Compose(() =>
            {
                var root = Node("Layouts", rect: true);
                Pair(Add<LayoutRepositioner>(root), "desktopPosition", new Vector2(10f, 0f), "mobilePosition", new Vector2(0f, -20f));
                desktopOnly = Node("DesktopOnly", root);
                // Starts inactive, so the desktop state below also shows the alternative's own
                // activation.
                mobileOnly = Node("MobileOnly", root, active: false);
                Pair(Add<LayoutAlternative>(root), "desktopObjects", new List<GameObject> { desktopOnly }, "mobileObjects", new List<GameObject> { mobileOnly });
                var image = Node("Image", root);
                Add<Image>(image);
                Pair(Add<LayoutColor>(image), "desktopColor", Color.blue, "mobileColor", Color.red);
                var list = Node("List", root);
                Add<VerticalLayoutGroup>(list);
                Pair(Add<LayoutGroupAlternative>(list), "layoutGroupAsset_Desktop", Spacing(4f), "layoutGroupAsset_Mobile", Spacing(12f));
                var title = Node("Title", root);
                AddComponent(title, typeof(TMP_Text));
                Pair(Add<LayoutTextSizer>(title), "textSize_Desktop", 24f, "textSize_Mobile", 40f);
                arrows = Add<ScrollArrows>(Node("Carousel", root)); // its arrows and content: children the scene holds
                Set(arrows, "edgesOffset", 10f);
            });
            var root = GameObject.Find("Layouts");
            object Shown() => (root.GetComponent<RectTransform>().anchoredPosition, desktopOnly.activeSelf, mobileOnly.activeSelf,
                root.GetComponentInChildren<Image>().color, root.GetComponentInChildren<VerticalLayoutGroup>().spacing, root.GetComponentInChildren<TMP_Text>().fontSize);
            // The values every part should show in the desktop layout.
            var desktop = (new Vector2(10f, 0f), true, false, Color.blue, 4f, 24f);

            var master = new GameObject("LayoutMaster").AddComponent<LayoutRepositionerMaster>(); // Awake: the Desktop layout
            Assert.Equal(desktop, Shown());
            // One call on the master reaches every part under the root: position, which objects
            // are active, image colour, group spacing from its asset, and text size.
            master.SwitchToMobile();
            Assert.Equal((new Vector2(0f, -20f), false, true, Color.red, 12f, 40f), Shown());
            master.SwitchToDesktop();
            Assert.Equal(desktop, Shown());

            // The carousel's content is 500 wide: an arrow shows while there is more to scroll on its side.
            var content = Get<RectTransform>(arrows, "contentTransform");
            content.sizeDelta = new Vector2(500f, 0f);
            // Each case moves the content and runs a frame so the arrows are updated: at the start
            // only the right arrow shows, in the middle both do, near the far end only the left.
            foreach (var (x, left, right) in new[] { (0f, false, true), (-200f, true, true), (-495f, true, false) })
            {
                content.anchoredPosition = new Vector2(x, 0f);
                Host.RunFrame();
                Assert.Equal((left, right), (Get<Image>(arrows, "leftArrow").enabled, Get<Image>(arrows, "rightArrow").enabled));
            }
        }

        [Fact]
        public void TheSmallHelpersColoursMaterialsListsFindersScenesAndPortalWork()
        {
            StartPlayer();
            var colours = ScriptableObject.CreateInstance<ColorDictionary>();
            foreach (var rgb in new[] { new Color(1f, 0f, 0f, 0.5f), new Color(0f, 0.5f, 0.5f) }) colours.entries.Add(new() { colorRGB = rgb });
            // GetHexes fills each entry's hex from its RGB value, alpha included, so the colour
            // with no alpha given ends in FF.
            colours.GetHexes();
            // The adapter presents the entries as a list of their hex strings, read through the
            // selector.
            var hexes = new QuamelioListAdapter<ColorDictionary.ColorEntry, string>(colours.entries, e => e.colorHex);
            Assert.Equal(new[] { "FF000080", "008080FF" }, hexes);

            var renderer = new GameObject("Panel").AddComponent<MeshRenderer>();
            var gloss = Shader.PropertyToID("_Glossiness");
            var material = new Material(Shader.Find("Standard")) { color = Color.red };
            material.SetFloat(gloss, 0.75f);
            renderer.sharedMaterial = material;
            // The chain reads the material's gloss and colour into the outs, overrides gloss with
            // a third of what it read, and Apply writes the overrides into the renderer's property
            // block.
            new MaterialProperties(renderer).GetFloatFromMaterial(gloss, out var f).GetColorFromMaterial(Shader.PropertyToID("_Color"), out var c)
                .SetFloatOverride(gloss, f / 3f).Apply();
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block, 0);
            // 0.75 / 3 gives the 0.25 found in the block for material 0, which holds red as its
            // colour.
            Assert.Equal((0.75f, Color.red, 0.25f, Color.red), (f, c, block.GetFloat(gloss), block.GetColor("_Color")));

            var handle = new GameObject("Handle").transform;
            handle.SetParent(renderer.transform);
            // The path joins the names from the root down with slashes.
            Assert.Equal("Panel/Handle", GetGameObjectPath(handle));
            (Quaternion.AngleAxis(40f, Vector3.right) * Quaternion.AngleAxis(-30f, Vector3.up)).ToSwingTwist(Vector3.up, out var swing, out var twist);
            // The rotation is built from 40 degrees about right and -30 about up, and splitting it
            // around up returns those two angles; rounding to three places removes float error.
            Assert.Equal((40f, -30f), ((float)Math.Round(swing, 3), (float)Math.Round(twist, 3)));
            Assert.Same(renderer, GetComponentInParents<MeshRenderer>(handle));
            Assert.Null(GetComponentInParents<MeshRenderer>(handle, 1));
            // With false passed, the first object found that implements IState is the
            // MenuManagerUI.
            Assert.IsType<MenuManagerUI>(FindInterface<IState>(false));
            Assert.Same(Find<LoginUI>(), FindComponentInScenes<LoginUI>());
            // LoginUI lives in the menu scene, so a search of the init scene finds nothing.
            Assert.Same(Find<LoginUI>(), FindComponentInScene<LoginUI>(SceneManager.GetSceneByName(Main.menu), false));
            Assert.Null(FindComponentInScene<LoginUI>(SceneManager.GetSceneByName(Main.init), true));
            Assert.Equal("00808080", ColorUtility.ToHtmlStringRGBA(ParseColorFromHtmlString("#00808080")));
            // Text that is not a colour gives white, with exactly one error naming the text.
            Assert.Equal(Color.white, ParseColorFromHtmlString("teal-ish"));
            Assert.Single(Errors, e => e.Contains("teal-ish"));

            var build = ScriptableObject.CreateInstance<ScenesInBuild>();
            build.paths.Add("Assets/Scenes/Menu.unity");
            // GetSceneName strips the folder and the .unity extension from the stored path.
            Assert.Equal(("Menu", "ScenesInBuild"), (build.GetSceneName(0), ScenesInBuild.GetResourcePath()));

            var events = new List<string>();
            UnityAction<Scene> unloading = s => events.Add("unloading " + s.name), unloaded = s => events.Add("unloaded " + s.name);
            UnityAction<int, LoadSceneMode> loading = (i, m) => events.Add($"loading {i} {m}");
            UnityAction<Scene, LoadSceneMode> loaded = (s, m) => events.Add($"loaded {s.name} {m}");
            // Init comes before subscribing, so the events below are raised by the scene manager.
            QuamelioSceneManager.Init();
            QuamelioSceneManager.sceneUnloading += unloading; QuamelioSceneManager.sceneUnloaded += unloaded;
            QuamelioSceneManager.sceneLoading += loading; QuamelioSceneManager.sceneLoaded += loaded;
            var logs = Logs(() =>
            {
                var unload = QuamelioSceneManager.UnloadSceneAsync(SceneManager.GetSceneByName(Main.design));
                WaitFor(() => unload.isDone, what: "the unload");
                Assert.Equal(2, QuamelioSceneManager.loadedSceneCount); // Init and Menu
                // Design is loaded back additively, so the player is left with the same scenes as
                // before.
                var load = QuamelioSceneManager.LoadSceneAsync(Main.design, LoadSceneMode.Additive);
                WaitFor(() => load.isDone, what: "the load");
            });
            QuamelioSceneManager.sceneUnloading -= unloading; QuamelioSceneManager.sceneUnloaded -= unloaded;
            QuamelioSceneManager.sceneLoading -= loading; QuamelioSceneManager.sceneLoaded -= loaded;
            // An invalid, default scene gives null instead of an operation.
            Assert.Null(QuamelioSceneManager.UnloadSceneAsync(default));
            // Each unload is announced before it finishes, and each load is announced with its
            // build index and mode before it completes.
            Assert.Equal(new[] { "unloading Design", "unloaded Design", "loading 3 Additive", "loaded Design Additive" }, events);
            // The scene manager tags its own lines with its name in its colour.
            Assert.Contains(logs, l => l.text == "[<b><color=#C3E3D5>QuamelioSceneManager</color></b>] Loaded scene:Design");

            var other = Timing.CallDelayed(60f, () => { }); // other work in progress
            var found = Logs(() =>
            {
                // The portal probe runs as a MEC coroutine until it finds the server.
                var probe = Timing.RunCoroutine(GlobalWebData.LatentInit());
                WaitFor(() => !Timing.IsRunning(probe), what: "the portal probe");
            });
            Assert.Contains(found, l => l.text.EndsWith("Found server at: " + VelvavanWeb.Host));
            // The probe must not stop other coroutines, so the delayed call is still running.
            Assert.True(Timing.IsRunning(other));
        }
    }
}
