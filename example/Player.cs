// The start: does the Unity player's part. Player: registers the scenes, starts the portal and the player, and carries
// out the typed commands that stand in for clicks and touches (click, type, set, tap, drag, scroll, wait, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Quamelio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Velvavan.Portal;

namespace Velvavan.Example
{
    /// <summary>
    /// Start boots the portal, registers the scenes and runs frames until the first page shows.
    /// Execute splits a command line with Next and routes it to helpers that locate objects by path
    /// (Find) and check reachability (Reach). Show prints paths in the same form Find reads. Stop
    /// undoes what StartPortal changed.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// Printed by Program at startup and in the unknown-command error, so it must follow the
        /// cases of the switch in Execute.
        /// </summary>
        public const string Commands = "click PATH | type PATH TEXT | set PATH VALUE | tap PATH | drag DX DY | scroll AMOUNT | wait SECONDS | show | quit";
        const string HostsVariable = "UNITY_STANDIN_HOSTS";
        /// <summary>
        /// Holds the variable's value from before StartPortal appended to it, for Stop to restore.
        /// It is set only when a portal was started here.
        /// </summary>
        static string s_HostsBefore;

        /// The portal started in-process (null when UNITY_STANDIN_HOSTS already names one).
        public static PortalServer Portal { get; private set; }
        /// <summary>
        /// Set by the quit command and cleared by Start. Program's loop stops on it.
        /// </summary>
        public static bool HasQuit { get; private set; }

        /// The build order: Splash, Init, Menu, Design.
        public static void RegisterScenes()
        {
            // Each scene gets a factory that passes its composing method to Composer.Compose when
            // the scene loads.
            Host.RegisterScene(Main.splash, () => Composer.Compose(Scenes.Splash));
            Host.RegisterScene(Main.init, () => Composer.Compose(Scenes.Init));
            Host.RegisterScene(Main.menu, () => Composer.Compose(Scenes.Menu));
            Host.RegisterScene(Main.design, () => Composer.Compose(Scenes.Design));
        }

        /// Starts the portal (unless one is named), the player, and runs frames until the login page (or, for a remembered log in, the home hub) shows.
        public static void Start(float timeoutSeconds = 30f)
        {
            // Cleared so that a Start after an earlier quit runs the command loop again.
            HasQuit = false;
            // The portal comes first so the hosts variable already names it before Host.Start
            // loads any scene.
            StartPortal();
            RegisterScenes();
            Host.Start();
            // A false result from RunUntil is treated as the first page never showing.
            if (!Host.RunUntil(() => Shown<LoginUI>() || Shown<HomeHubUI>(), timeoutSeconds))
                throw new TimeoutException($"The login page did not show within {timeoutSeconds} s.");
        }

        /// <summary>
        /// Only the first object FindObjectOfType returns is checked. The page != null test also
        /// rejects a destroyed Unity object.
        /// </summary>
        static bool Shown<T>() where T : QuamelioUI => UnityEngine.Object.FindObjectOfType<T>() is T page && page != null && page.IsVisible();

        public static void StartPortal()
        {
            // A missing variable counts as empty.
            var hosts = Environment.GetEnvironmentVariable(HostsVariable) ?? "";
            // Entries are comma-separated "domain=origin" pairs, with spaces trimmed. If the
            // domain is already named, nothing starts and Portal stays null.
            if (hosts.Split(',').Any(h => h.Trim().StartsWith(VelvavanWeb.Domain + "="))) return;
            s_HostsBefore = hosts;
            Portal = PortalServer.Start();
            // With hosts "x=1" the result is "x=1,<Domain>=<origin>". With no prior value it is
            // just "<Domain>=<origin>".
            Environment.SetEnvironmentVariable(HostsVariable, (hosts.Length > 0 ? hosts + "," : "") + VelvavanWeb.Domain + "=" + Portal.Origin);
        }

        public static void Stop()
        {
            // Only a portal started by StartPortal is disposed. That also keeps s_HostsBefore from
            // being read while unset.
            if (Portal == null) return;
            Portal.Dispose();
            Portal = null;
            // A prior empty value is restored as null, which removes the variable.
            Environment.SetEnvironmentVariable(HostsVariable, s_HostsBefore.Length > 0 ? s_HostsBefore : null);
        }

        /// Carries out one command line; returns what it prints (empty when nothing).
        public static string Execute(string commandLine)
        {
            // Next consumes rest token by token. Whatever is left is the argument of the last
            // token.
            var rest = commandLine.Trim();
            try
            {
                // The command word is case-insensitive. A blank line yields "" and prints nothing.
                switch (Next(ref rest).ToLowerInvariant())
                {
                    case "": return "";
                    case "click": Click(Next(ref rest)); return "";
                    // The path is one token, quoted if it holds spaces. The remainder, unquoted
                    // once, is the text. So "type Login/name \"a b\"" types a b.
                    case "type": { var path = Next(ref rest); Type(path, Unquote(rest)); return ""; }
                    case "set": { var path = Next(ref rest); SetValue(path, Unquote(rest)); return ""; }
                    case "tap": Tap(Next(ref rest)); return "";
                    // "drag 30 -10" moves the finger by (30, -10) pixels from the screen centre.
                    case "drag": { var dx = Number(Next(ref rest)); Touch(new Vector2(dx, Number(rest))); return ""; }
                    case "scroll": Scroll(Number(rest)); return "";
                    case "wait": Host.RunFrames(Number(rest)); return "";
                    case "show": return Show();
                    // Only raises the flag. The caller's loop is what stops.
                    case "quit": HasQuit = true; return "";
                    default: return "error: unknown command. Commands: " + Commands;
                }
            }
            catch (CommandException e) { return "error: " + e.Message; }
            catch (Exception e) { return "error: " + e; }
        }

        /// <summary>
        /// Marks errors in a command, which print as their message only. Any other exception prints
        /// in full through the general catch.
        /// </summary>
        class CommandException : Exception { public CommandException(string message) : base(message) { } }

        /// <summary>
        /// The click goes straight to the object's pointer-click handlers, with no raycast, after
        /// Reach has checked the object is reachable.
        /// </summary>
        static void Click(string path)
        {
            var selectable = Reach<Selectable>(path);
            if (!(selectable is Button) && !(selectable is Toggle)) throw new CommandException($"{path} is not a Button or a Toggle");
            ExecuteEvents.Execute(selectable.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        static void Type(string path, string text)
        {
            var input = Reach<TMP_InputField>(path);
            input.ActivateInputField(); // focused (if not yet), the text typed, then editing ends: onEndEdit
            input.text = text;
            input.DeactivateInputField();
        }

        /// <summary>
        /// A Toggle accepts on/off, true/false or 1/0 in any case. A Slider takes a float. A
        /// dropdown takes an index, truncated by the cast, so "2.9" selects 2. Each setter raises
        /// the widget's own change event when the value changes.
        /// </summary>
        static void SetValue(string path, string value)
        {
            switch (Reach<Selectable>(path))
            {
                case Toggle toggle:
                    toggle.isOn = value.ToLowerInvariant() switch
                    {
                        "on" or "true" or "1" => true,
                        "off" or "false" or "0" => false,
                        _ => throw new CommandException($"a Toggle is set on or off, not '{value}'")
                    };
                    break;
                case Slider slider: slider.value = Number(value); break;
                case TMP_Dropdown dropdown: dropdown.value = (int)Number(value); break;
                default: throw new CommandException($"{path} is not a Toggle, Slider or TMP_Dropdown");
            }
        }

        // A touch on an object's collider: the pointer over the cabinet view, a press and a release there (CabinetControls reads it).
        static void Tap(string path)
        {
            // Tap requires a Collider on the object, and the touch it makes does not move.
            var go = Find(path) ?? throw new CommandException($"no object at {path}");
            if (!go.TryGetComponent(out Collider collider)) throw new CommandException($"{path} has no Collider");
            Touch(Vector2.zero, collider);
        }

        // A finger over the cabinet view: down in the middle of the screen (on the collider, if one is given), moved by
        // `move` pixels, lifted. CabinetControls selects what a still touch hits and orbits the camera on a moving one.
        static void Touch(Vector2 move, Collider hit = null)
        {
            // Done first, so the cabinet accepts the touch input driven next.
            var controls = PointerOverCabinet();
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // The collider is set as the pointer hit only for this touch. The empty call at the
            // end clears it.
            if (hit != null) Host.SetPointerHits(hit);
            // The position is set before contact starts, so the press lands at the centre. Each
            // step runs 0.1 s of frames, and the release gets one more frame so CabinetControls
            // sees it.
            Host.DriveInput(controls.Touch.PrimaryFingerPosition, centre, InputActionPhase.Performed);
            Host.DriveInput(controls.Touch.PrimaryFingerContact, 1f, InputActionPhase.Started);
            Host.RunFrames(0.1f);
            Host.DriveInput(controls.Touch.PrimaryFingerPosition, centre + move, InputActionPhase.Performed);
            Host.RunFrames(0.1f);
            Host.DriveInput(controls.Touch.PrimaryFingerContact, 0f, InputActionPhase.Canceled);
            Host.RunFrame();
            Host.SetPointerHits();
        }

        /// <summary>
        /// Sends a single Zoom value of amount, with no later reset phase.
        /// </summary>
        static void Scroll(float amount) => Host.DriveInput(PointerOverCabinet().NonTouch.Zoom, amount, InputActionPhase.Performed);

        /// <summary>
        /// Throws when no CabinetControls is loaded. With no InputIgnore objects it raises
        /// onCabMoveable(true) directly. Otherwise it sends a pointer-enter to each InputIgnore.
        /// Then it returns the controls object held in CabinetControls' "controls" field.
        /// </summary>
        static TouchControls PointerOverCabinet()
        {
            var cabinetControls = UnityEngine.Object.FindObjectOfType<CabinetControls>();
            if (cabinetControls == null) throw new CommandException("no CabinetControls in the loaded scenes");
            var ignores = UnityEngine.Object.FindObjectsOfType<InputIgnore>();
            if (ignores.Length == 0) EventBridge.Cabinet.onCabMoveable?.Invoke(true);
            foreach (var ignore in ignores) ignore.OnPointerEnter(new PointerEventData(EventSystem.current));
            return Composer.Get<TouchControls>(cabinetControls, "controls");
        }

        // A widget the user can reach: active, interactable, and not on a hidden page (a CanvasGroup that blocks it).
        static T Reach<T>(string path) where T : Component
        {
            // The checks run in order: object found, component present, active in hierarchy, no
            // blocking CanvasGroup above, and interactable if it is a Selectable. The first one
            // that fails names the error.
            var go = Find(path) ?? throw new CommandException($"no object at {path}");
            if (!go.TryGetComponent(out T widget)) throw new CommandException($"{path} has no {typeof(T).Name}");
            if (!go.activeInHierarchy) throw new CommandException($"{path} is inactive");
            // A disabled CanvasGroup is ignored. An enabled one that is not interactable or does
            // not block raycasts counts as a hidden page.
            for (var t = go.transform; t != null; t = t.parent)
                if (t.TryGetComponent(out CanvasGroup group) && group.enabled && (!group.interactable || !group.blocksRaycasts))
                    throw new CommandException($"{path} is on a hidden page ({t.name})");
            if (widget is Selectable selectable && !selectable.IsInteractable()) throw new CommandException($"{path} is not interactable");
            return widget;
        }

        /// The object at a path from a scene root, as `show` prints it ("Name#2" is the second of same-named siblings).
        public static GameObject Find(string path)
        {
            // Leading and trailing slashes are ignored. Roots are tried in scene order, and the
            // first root under which the whole path resolves wins, so same-named roots are told
            // apart only by what lies below them.
            var parts = path.Trim('/').Split('/');
            foreach (var root in Roots())
            {
                // A root's sibling list holds only itself, so a root segment matches by plain name
                // or #1, as PathOf prints roots without a suffix.
                if (!Matches(root.transform, parts[0], new List<Transform> { root.transform })) continue;
                var t = root.transform;
                // Each later segment picks the first matching child. A null ends the walk, and the
                // next root is tried.
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    var children = Children(t);
                    t = children.FirstOrDefault(c => Matches(c, parts[i], children));
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Walks from t up to its root, inserting each segment at the front. The second of two
        /// "Item" children under Canvas/List prints as "Canvas/List/Item#2". A unique name gets no
        /// suffix.
        /// </summary>
        public static string PathOf(Transform t)
        {
            var segments = new List<string>();
            for (; t != null; t = t.parent)
            {
                var same = t.parent != null ? Children(t.parent).Where(c => c.name == t.name).ToList() : new List<Transform>();
                segments.Insert(0, same.Count > 1 ? $"{t.name}#{same.IndexOf(t) + 1}" : t.name);
            }
            return string.Join("/", segments);
        }

        /// <summary>
        /// A segment whose last '#' (not at the start) is followed by an integer is always read as
        /// name plus a 1-based index among same-named siblings. An index out of range matches
        /// nothing.
        /// </summary>
        static bool Matches(Transform t, string segment, List<Transform> siblings)
        {
            var hash = segment.LastIndexOf('#');
            if (hash > 0 && int.TryParse(segment.Substring(hash + 1), out var n))
            {
                var name = segment.Substring(0, hash);
                var same = siblings.Where(c => c.name == name).ToList();
                return n >= 1 && n <= same.Count && same[n - 1] == t;
            }
            return t.name == segment;
        }

        /// <summary>
        /// Children come in sibling order, the order Find counts and PathOf numbers.
        /// </summary>
        static List<Transform> Children(Transform t)
        {
            var list = new List<Transform>();
            foreach (Transform child in t) list.Add(child);
            return list;
        }

        /// <summary>
        /// Scenes that are not yet loaded are skipped. Roots are yielded lazily, scene by scene.
        /// </summary>
        static IEnumerable<GameObject> Roots()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (!scene.isLoaded) continue;
                var roots = new List<GameObject>();
                scene.GetRootGameObjects(roots);
                foreach (var root in roots) yield return root;
            }
        }

        /// Each visible page (shown, active, and not inside a hidden page) by path, with its texts, inputs, toggles and other widgets below it.
        public static string Show()
        {
            // Every root is walked for pages, then the design summary is added. TrimEnd drops the
            // final line break.
            var text = new StringBuilder();
            foreach (var root in Roots()) ShowPages(root.transform, text);
            Scenes.ShowDesign(text); // the shown cabinet, quote data and camera (DesignScene.cs)
            return text.Length > 0 ? text.ToString().TrimEnd() : "(no visible page)";
        }

        // A page inside a hidden page is not seen (its CanvasGroup alpha multiplies with the outer one), so the walk stops there.
        static void ShowPages(Transform t, StringBuilder text)
        {
            // An inactive object hides its whole branch.
            if (!t.gameObject.activeInHierarchy) return;
            if (t.TryGetComponent(out QuamelioUI page))
            {
                // An invisible page stops the walk, so pages nested in it are not printed either.
                if (!page.IsVisible()) return;
                text.AppendLine(PathOf(t));
                ShowWidgets(t, text);
            }
            // Objects that are not pages are walked through, so that pages deeper down are found.
            foreach (var child in Children(t)) ShowPages(child, text);
        }

        /// <summary>
        /// Prints each widget under a page, two spaces in, by full path. A nested page's whole
        /// subtree is skipped here, because ShowPages prints it as its own page.
        /// </summary>
        static void ShowWidgets(Transform t, StringBuilder text)
        {
            foreach (var child in Children(t))
            {
                if (!child.gameObject.activeInHierarchy || child.TryGetComponent(out QuamelioUI _)) continue; // nested pages show on their own
                var line = Describe(child);
                if (line != null) text.AppendLine("  " + line);
                ShowWidgets(child, text);
            }
        }

        /// <summary>
        /// The first matching component wins, in the order input, toggle, dropdown, slider, button,
        /// text, image. A Button with a TMP_Text on the same object prints as a button. Returns
        /// null for anything else, which prints no line.
        /// </summary>
        static string Describe(Transform t)
        {
            var path = PathOf(t);
            if (t.TryGetComponent(out TMP_InputField input)) return $"input    {path} = \"{input.text}\"";
            if (t.TryGetComponent(out Toggle toggle)) return $"toggle   {path} = {(toggle.isOn ? "on" : "off")}";
            // With value 2 and options A, B, C, it prints "dropdown path = 2 (C)". An out-of-range
            // value prints the number alone.
            if (t.TryGetComponent(out TMP_Dropdown dropdown))
                return $"dropdown {path} = {dropdown.value}" + (dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? $" ({dropdown.options[dropdown.value].text})" : "");
            // Invariant culture, so the value always prints with a decimal point.
            if (t.TryGetComponent(out Slider slider)) return $"slider   {path} = {slider.value.ToString(CultureInfo.InvariantCulture)}";
            if (t.TryGetComponent(out Button _)) return $"button   {path}";
            if (t.TryGetComponent(out TMP_Text label)) return $"text     {path} = \"{label.text}\"";
            if (t.TryGetComponent(out Image image) && image.sprite != null) return $"image    {path} = {image.sprite.rect.width}x{image.sprite.rect.height}";
            return null;
        }

        /// <summary>
        /// Skips leading whitespace. A token starting with '"' runs to the next quote, without the
        /// quotes, or to the end if none follows. Otherwise it runs to the first space. From "\"My
        /// Page/OK\" now" it returns My Page/OK and leaves "now".
        /// </summary>
        static string Next(ref string rest)
        {
            rest = rest.TrimStart();
            if (rest.Length == 0) return "";
            int end;
            string token;
            if (rest[0] == '"')
            {
                end = rest.IndexOf('"', 1);
                if (end < 0) end = rest.Length;
                token = rest.Substring(1, end - 1);
                // Steps past the closing quote. Min keeps an unclosed quote from running past the
                // end.
                end = Math.Min(end + 1, rest.Length);
            }
            else
            {
                end = rest.IndexOf(' ');
                if (end < 0) end = rest.Length;
                token = rest.Substring(0, end);
            }
            rest = rest.Substring(end).TrimStart();
            return token;
        }

        /// <summary>
        /// Strips one pair of quotes only when both ends have one. "\"hi" stays as it is.
        /// </summary>
        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[^1] == '"' ? s.Substring(1, s.Length - 2) : s;

        /// <summary>
        /// Invariant culture with no thousands separators, so "0.5" parses on any system and "0,5"
        /// is an error.
        /// </summary>
        static float Number(string s) => float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v
            : throw new CommandException($"'{s}' is not a number");
    }
}
