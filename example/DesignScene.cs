// The start: does the Unity player's part. The Design scene composed in code: the SelectionManager with the four cabinets,
// the design menu (cab setup, detail pages with their item scroll views and category buttons, header with its pop-up and
// sub-menus, footer), the item prefabs as templates, the camera controls and the screenshots; and what `show` adds of the design.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Quamelio;
using QuickOutline;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Velvavan.Example.Composer;
using Object = UnityEngine.Object;

namespace Velvavan.Example
{
    static partial class Scenes
    {
        /// <summary>
        /// Builds the Design scene top-down: first the inactive templates, so each cabinet can hold
        /// the quote template, then the cabinets, then the menu pages and their widgets. Fields are
        /// wired by name through Set and Fill, which also search private fields and base classes,
        /// so a misspelt or renamed field throws MissingFieldException while composing instead of
        /// leaving a null. Composer's FillWidgets skips every field already set here and only fills
        /// the unset ones.
        /// </summary>
        static partial void ComposeDesign()
        {
            // The indexing below needs at least two entries in c.Lights, five in c.Kicks, six in
            // c.Positions, three in c.Walls, one in c.Trim and one in each item list; with fewer,
            // composing throws.
            var c = new Catalog();
            // The holder is inactive before anything is added, so components under it get no Awake
            // or OnEnable. Composer still fills and validates them, because it collects components
            // with includeInactive.
            var prefabs = Node("Prefabs", active: false, rect: true); // templates: their clones come out active
            var quote = Node("QuoteText", prefabs);
            // TMP_Text is abstract, so AddComponent puts a TextMeshProUGUI here. Setting both
            // fields keeps FillWidgets from adding a second text child.
            Fill(Add<QuoteText>(quote), ("m_Text", AddComponent(quote, typeof(TMP_Text))), ("m_Rect", quote.transform)); // as the prefab holds them

            var selection = Add<SelectionManager>(Node("SelectionManager"));
            Set(selection, "panelPropertiesSO", c.Outline);
            // One cabinet per CabSize in declaration order, so cabs[0..3] are Cab2500R, Cab2500T,
            // Cab3500R and Cab3500T, the order the setup page's cab fields take below. Each is a
            // plain Transform, because SelectionManager's object has no RectTransform.
            var cabs = Enum.GetValues<CabSize>().Select(size => Cabinet(size, selection.gameObject, c, quote)).ToList();
            var probe = Node("ReflectionProbe");
            Add<ReflectionProbe>(probe);
            Add<RenderProbeUtil>(probe);
            Add<MaskingTransforms>(Node("MaskingTransforms"));
            // The curve is linear from 70 at -7.5 to 40 at -1.2. At the Init camera's z of -4 it
            // gives 70 − 30 × 3.5/6.3 ≈ 53.3.
            Set(Add<CabinetControls>(Node("CabinetControls")), "zoomLensCurve", AnimationCurve.Linear(-7.5f, 70f, -1.2f, 40f));
            Add<InputIgnore>(Node("CabinetView", rect: true));
            Fill(Add<ScreenShotManager>(Node("ScreenShotManager")), ("screenShotProperties", c.Shots), ("flatMaterial", c.Flat));
            Add<LayoutRepositionerMaster>(Node("LayoutRepositionerMaster"));

            // The design menu: hidden until a customization starts; its pages.
            var menu = Page<DesignMenuManagerUI>();
            // Page sets alpha, interactable and blocksRaycasts together. Only the header and
            // footer start visible; the menu itself and the other pages start hidden.
            var header = Page<HeaderMenuUI>(menu, visible: true);
            var setup = Page<InitialCabSetupUI>(menu);
            var panel = Page<PanelDetailsUI>(menu);
            var ceiling = Page<CeilingDetailsUI>(menu);
            var rail = Page<HandrailDetailsUI>(menu);
            var floor = Page<FlooringDetailsUI>(menu);
            var footer = Page<DesignFooterMenuUI>(menu, visible: true);
            // The setup page and the header get no designSO.
            foreach (var page in new Component[] { panel, ceiling, rail, floor, footer }) Set(page, "designSO", c.Details);
            Set(menu, "panelDetailsPage", panel);
            // Because these are made and set here, FillWidgets leaves them alone, and they stay
            // inactive.
            foreach (var f in new[] { "handrailDetailsButton", "ceilingDetailsButton", "flooringDetailsButton" }) Widget<Button>(menu, f).gameObject.SetActive(false); // Mobile
            // The tabs: each shows its detail page.
            var tabs = Add<ToggleGroup>(Node("Tabs", menu));
            foreach (var (f, page) in new (string, QuamelioUI)[] { ("panelToggle", panel), ("ceilingToggle", ceiling), ("handrailToggle", rail), ("flooringToggle", floor) })
            {
                // Only the panel tab starts on. isOn is set before the listener is added, so
                // nothing calls Show at the start. The closure captures this iteration's page, so
                // each tab drives its own page.
                var tab = Toggle(f, tabs, tabs, page == panel);
                Set(menu, f, tab);
                tab.onValueChanged.AddListener(on => { if (on) page.Show(); else page.Hide(); });
            }

            // Cab setup: capacity, height and entrance (each a pair in a group), budget, optional items (under their drop-down).
            Widget<TMP_Dropdown>(setup, "capacityDropDown").options = new List<TMP_Dropdown.OptionData> { new("2500#"), new("3500#") };
            foreach (var (name, pair) in new[] { ("Height", "standardToggle tallToggle"), ("Entrance", "frontToggle passThroughToggle") })
            {
                var group = Add<ToggleGroup>(Node(name, setup));
                // Each pair is split on whitespace, and the first name starts on: "standardToggle
                // tallToggle".StartsWith("standardToggle") is true, and for tallToggle it is
                // false. tallToggle joins the group but is set into no field of setup.
                foreach (var f in pair.Split()) { var t = Toggle(f, group, group, pair.StartsWith(f)); if (f != "tallToggle") Set(setup, f, t); }
            }
            var budget = Widget<Slider>(setup, "budgetSlider");
            budget.wholeNumbers = true;
            // With Slider's default range of 0 to 1 and whole numbers, 1 is the top value.
            budget.value = 1;
            var options = Node("optionsHolder", setup, active: false);
            Set(setup, "optionsHolder", options);
            // These toggles have no group. Only floor and supplyOnly start on.
            foreach (var f in "cladDoor cladFrontReturn cladTransom cladDoorPosts includePins includeProtectivePads floor noFloor supplyOnly supplyInstall".Split())
                Set(setup, f + "Toggle", Toggle(f + "Toggle", options.transform, null, f == "floor" || f == "supplyOnly"));
            // allPages leaves out the header and the footer. The four cab fields take cabs in
            // CabSize order.
            Fill(setup, ("additionalDetailsSO", c.Additional), ("newCabinetDetails", c.NewCab), ("changeCabinetDetails", c.ChangeCab), ("startingPageToShow", panel),
                ("allPages", new List<QuamelioUI> { panel, ceiling, rail, floor }), ("cab2500R", cabs[0]), ("cab2500T", cabs[1]), ("cab3500R", cabs[2]), ("cab3500T", cabs[3]));

            // Detail pages: the option assets their widgets choose between; the rail toggles start as the cabinet does (rails on).
            Fill(rail, ("handrailShapes", Of<HandrailDetailsSO>(c.Rails)), ("bumperShapes", Of<BumperDetailsSO>(c.Bumpers)));
            var positions = "railSide railBack railBent bumperSide bumperBack bumperBent".Split();
            // Position i takes c.Positions[i], the same order Cabinet uses for its RailPositions
            // group. So index 1 is railBack and index 4 is bumperBack, the two parts that get
            // PassThroughRearObject there.
            for (int i = 0; i < positions.Length; i++) Set(rail, positions[i] + "Position", c.Positions[i]);
            // Only the three rail toggles are made here, and all start on; any other toggle field
            // of the page is left to FillWidgets.
            foreach (var f in positions.Take(3)) Widget<Toggle>(rail, f + "Toggle").isOn = true;
            Fill(ceiling, ("ceilingTypes", Of<CeilingDetailsSO>(c.Ceilings)), ("spotLights", c.Lights[0]), ("perimeterLights", c.Lights[1]));
            // The first four kicks are the choices and the fifth is the vents. Of casts each
            // asset, so a wrong asset type throws InvalidCastException at ToList.
            Fill(floor, ("kicksOfChoice", Of<KicksSO>(c.Kicks.Take(4))), ("vents", c.Kicks[4]), ("lowBudgetKickChoices", new List<KickChoices> { KickChoices.FourInch, KickChoices.None }));
            // OptionalTrim is its own hidden page under the panel page, with a Toggle on the same
            // object.
            var trim = Page<OptionalTrim>(panel);
            Add<Toggle>(trim.gameObject);
            Set(trim, "m_BaseSO", c.Trim[0]);

            // The item menus: a template, a scroll view on its page and a category button for each kind of item.
            var items = Add<CreateMenuItemsUI>(Node("CreateMenuItemsUI", menu));
            // The six item kinds are each wired the same way. For CeilingMaterials, the template
            // "CeilingMaterials" under Prefabs goes into items.ceilingMaterialPrefab and
            // c.CeilingMats goes to ceilingTextures. A scroll view of the same name on the ceiling
            // page supplies contentParent_Ceiling, and "CeilingMaterialsButton" on that page gets
            // PopulateMenuFromButtons pointing at the template.
            foreach (var (name, field, content, list, type, id, scroller, page, sos) in new (string, string, string, string, Type, string, Scroller, QuamelioUI, List<BaseClassUI_SO>)[] {
                ("PanelLayouts", "panelLayout", "PanelLayout", "panelDetails", typeof(LayoutItemPrefab), "panel_layout", Scroller.PanelLayout, panel, c.Layouts),
                ("PanelMaterials", "panelMaterial", "PanelMat", "panelTextures", typeof(PanelMaterialItemPrefab), "panel_material", Scroller.PanelTex, panel, c.PanelMats),
                ("ButtonLayouts", "buttonLayout", "Buttons", "buttonLayouts", typeof(ButtonLayoutPrefab), "buttons", Scroller.Buttons, panel, c.ButtonLayouts),
                ("CeilingMaterials", "ceilingMaterial", "Ceiling", "ceilingTextures", typeof(CeilingMaterialItemPrefab), "ceiling_material", Scroller.CeilingTex, ceiling, c.CeilingMats),
                ("HandrailMaterials", "handrailMaterial", "Handrail", "handrailTextures", typeof(HandrailMaterialItemPrefab), "rail_material", Scroller.HandrailTex, rail, c.RailMats),
                ("Flooring", "flooringMaterial", "Flooring", "flooringTextures", typeof(FlooringItemPrefab), "flooring_material", Scroller.FlooringTex, floor, c.Floorings) })
            {
                var go = Node(name, prefabs);
                // The template gets a Toggle whose target graphic is the icon Image, then a label
                // text, then SelectableUIBase with the color block, then the item component of the
                // given type.
                Add<Toggle>(go).targetGraphic = Add<Image>(Node("icon", go));
                AddComponent(Node("label", go), typeof(TMP_Text));
                Set(Add<SelectableUIBase>(go), "colorBlockSO", c.Colors);
                var template = AddComponent(go, type);
                // The regex puts a space before every capital except the first, then lowercases.
                // So "CeilingMaterials" becomes "ceiling materials", while "Flooring" stays
                // "flooring".
                Fill(template, ("menuTitle", Regex.Replace(name, "(?<=.)([A-Z])", " $1").ToLowerInvariant()), ("id", id), ("scroller", scroller));
                // The prefab field holds the template's GameObject, not its item component.
                Set(items, field + "Prefab", go);
                Catalog.Prop(items, list, sos);
                var view = Node(name, page);
                var scroll = Add<ScrollRect>(view);
                Set(Add<ScrollViewFocus>(view), "scroller", scroller);
                // The cast holds because the page has a RectTransform, so view and Content, made
                // under it, get one too.
                scroll.content = (RectTransform)Node("Content", view).transform;
                Set(items, "contentParent_" + content, scroll.content);
                // itemTypeForUI gets the template's item component, which ties the category button
                // to the same template as the scroll view.
                Set(Add<PopulateMenuFromButtons>(Add<Button>(Node(name + "Button", page)).gameObject), "itemTypeForUI", template);
            }

            // The header: its menu toggle opens the pop-up (the panel with its buttons) and fades the dimmer; its sub-menus.
            var popUp = Add<PopUpExtraButtonsUI>(header.gameObject);
            var dimmer = Node("Dimmer", header);
            // The dimmer starts fully transparent; ShowDesign reports this alpha.
            Add<CanvasGroup>(dimmer).alpha = 0f;
            Add<DimmerListenerPopUp>(dimmer);
            // Widget sets header.openMenuToggle, and the same Toggle becomes the pop-up's
            // linkedToggle.
            Set(popUp, "linkedToggle", Widget<Toggle>(header, "openMenuToggle"));
            var popUpMenu = Node("menuTransform", header);
            Set(popUp, "menuTransform", popUpMenu.transform);
            // endPos is the open position. ShowDesign calls the pop-up open only when
            // menuTransform's anchored position equals (0, -300).
            Widget<RectTransform>(popUp, "endPos").anchoredPosition = new Vector2(0f, -300f);
            // Values are boxed and set by reflection, so their types must match the fields
            // exactly. 0.25f fits a float field; a double would throw ArgumentException.
            Fill(popUp, ("tweenDuration", 0.25f), ("startDisabled", true));
            // The four buttons sit under menuTransform, so they move with the pop-up, and each is
            // set into the header field of the same name.
            foreach (var f in new[] { "editCabDetailsButton", "startOverButton", "finishedButton", "quitButton" }) Set(header, f, Add<Button>(Node(f, popUpMenu)));
            var submit = Page<SubmitSaveFileUI>(menu);
            Widget<Toggle>(submit, "m_RememberForFutureDesigns").isOn = true; // on, as HeaderMenuUI starts: details remembered
            // StartOverUI, NameSaveFileUI and SuccessfulSubmissionUI are made inline as hidden
            // pages of the menu.
            Fill(header, ("startOverMenuUI", Page<StartOverUI>(menu)), ("nameSaveFileUI", Page<NameSaveFileUI>(menu)),
                ("submitSaveFileUI", submit), ("successfulSubmissionUI", Page<SuccessfulSubmissionUI>(menu)));

            // The footer: undo, redo and clear, labelled from the detail settings.
            Set(footer, "labels", new[] { "undoButton", "redoButton", "clearButton" }
                .Select(f => (TMP_Text)AddComponent(Node("label", Widget<Button>(footer, f)), typeof(TMP_Text))).ToList());
        }

        // A cabinet: a group for each kind of part, each part standing for its option asset; the defaults a scene holds.
        static CabinetManager Cabinet(CabSize size, GameObject parent, Catalog c, GameObject quote)
        {
            // The cabinet is named after its size, e.g. "Cab3500T".
            var cab = Add<CabinetManager>(Node(size.ToString(), parent));
            // Each option asset becomes one part, named after the asset, in its own group under
            // the cabinet. Panel layouts get a bare node and every other kind gets a placeholder
            // mesh. Each part's thisBaseSO is its asset.
            List<T> Parts<T>(string group, IEnumerable<BaseClassUI_SO> options) where T : ElevatorObjectBase
            {
                var g = Node(group, cab);
                return options.Select(o =>
                {
                    var part = Add<T>(typeof(T) == typeof(PanelLayoutObject) ? Node(o.name, g) : Part(o.name, g));
                    Catalog.Prop(part, "thisBaseSO", o);
                    return part;
                }).ToList();
            }
            var layouts = Parts<PanelLayoutObject>("Layouts", c.Layouts);
            // Each layout gets one part per wall, on that wall's mask layer. layout_grid gets two
            // per wall (Back1, Back2, Left1, Left2, Right1, Right2); the others get Back, Left and
            // Right.
            foreach (var l in layouts)
                foreach (var wall in new[] { "Back", "Left", "Right" })
                    for (int i = 1, n = l.name == "layout_grid" ? 2 : 1; i <= n; i++)
                        Part(n > 1 ? wall + i : wall, l.gameObject).layer = LayerMask.NameToLayer(wall + "Mask");
            var ceilings = Parts<CeilingObject>("Ceilings", c.Ceilings);
            Parts<LightingObject>("Lighting", c.Lights);
            Parts<DoorsObject>("Doors", c.Doors); // the first is the rear door, shown when pass-through
            // Handrails take the first two rail assets, and bumpers take all but the first bumper
            // asset, so the first bumper asset has no part.
            var handrails = Parts<HandrailObject>("Handrails", c.Rails.Take(2));
            Parts<BumperObject>("Bumpers", c.Bumpers.Skip(1));
            var positions = Parts<RailPositionObject>("RailPositions", c.Positions);
            Add<PassThroughRearObject>(positions[1].gameObject);
            // Of the pass-through objects, only the rear bumper's starts disabled.
            Add<PassThroughRearObject>(positions[4].gameObject).startsDisabled = true;
            // kick_none gets no part, so kicks[0] is the first real kick.
            var kicks = Parts<KicksObject>("Kicks", c.Kicks.Where(k => k.id != "kick_none"));
            var buttons = Parts<ButtonLayoutObject>("Buttons", c.ButtonLayouts);
            // buttons[0]'s parent is the Buttons group, so RearButtons sits beside the button
            // layouts.
            Add<ButtonNonPassThrough>(Part("RearButtons", buttons[0].transform.parent.gameObject));
            var walls = Add<WallsParentObject>(Node("Walls", cab)).gameObject;
            foreach (var w in c.Walls) Part(w.name, walls);
            // The third wall in c.Walls order is the one marked for pass-through.
            Add<PassThroughRearObject>(walls.transform.GetChild(2).gameObject);
            var floorPart = Part("Floor", cab.gameObject);
            floorPart.layer = LayerMask.NameToLayer("FloorMask");
            Add<FloorObject>(floorPart);
            var supports = Node("CeilingSupports", cab);
            // Each support part is named after its Option and carries that Option.
            foreach (var o in new[] { Option.SupportFront, Option.SupportBack }) Add<CeilingSupportsObject>(Part(o.ToString(), supports)).option = o;
            // The object defaults take the first part of each kind, and the material and button
            // defaults take the first asset. globalMaterialBaseSO repeats the default panel
            // material.
            Fill(cab, ("cabSize", size), ("quoteObject", quote), ("defaultPanelLayout", layouts[0]), ("defaultCeiling", ceilings[0]), ("defaultHandrail", handrails[0]),
                ("defaultKick", kicks[0]), ("defaultButtonLayout", c.ButtonLayouts[0]), ("defaultPanelMat", c.PanelMats[0]), ("defaultCeilingMat", c.CeilingMats[0]),
                ("defaultFlooringMat", c.Floorings[0]), ("defaultRailMat", c.RailMats[0]), ("globalMaterialBaseSO", c.PanelMats[0]));
            return cab;
        }

        /// <summary>
        /// Fields are set in order. An unknown name throws at that entry, after the earlier ones
        /// are already set.
        /// </summary>
        static void Fill(object target, params (string field, object value)[] fields) { foreach (var (f, v) in fields) Set(target, f, v); }

        static List<T> Of<T>(IEnumerable<BaseClassUI_SO> items) => items.Cast<T>().ToList();

        // A part of a cabinet: an object with a placeholder mesh.
        static GameObject Part(string name, GameObject parent)
        {
            var go = Node(name, parent);
            Add<MeshRenderer>(go);
            // The mesh has no vertices, only unit bounds centered on the origin. The renderer gets
            // no material here, so ShowDesign prints "-" for the part unless something assigns
            // one.
            Add<MeshFilter>(go).mesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
            return go;
        }

        static Toggle Toggle(string name, Component parent, ToggleGroup group, bool on)
        {
            var toggle = Add<Toggle>(Node(name, parent));
            // isOn is set before the group is assigned, and while the toggle has no listener yet.
            toggle.isOn = on;
            toggle.group = group;
            return toggle;
        }

        /// What `show` adds while the design shows: the shown cabinet's visible parts (material, MaterialID, a panel's quote text
        /// and outline), the quote data and optional items, the camera; the header's pop-up and the dimmer.
        internal static void ShowDesign(StringBuilder text)
        {
            // Nothing is written unless a DesignMenuManagerUI is found and its IsVisible returns
            // true.
            if (!(Object.FindObjectOfType<DesignMenuManagerUI>() is DesignMenuManagerUI menu && menu.IsVisible())) return;
            // Formats with the invariant culture, so 53.3 never prints as 53,3 in another locale.
            string Line(FormattableString s) => s.ToString(CultureInfo.InvariantCulture);
            // FindObjectOfType returns only active objects, so an inactive cabinet is never
            // reported.
            if (Object.FindObjectOfType<CabinetManager>() is CabinetManager cab)
            {
                text.AppendLine("cabinet  " + Player.PathOf(cab.transform));
                foreach (var r in cab.GetComponentsInChildren<MeshRenderer>())
                {
                    if (r.name == "Outline_Child") continue;
                    var line = $"  part   {Player.PathOf(r.transform)} = {(r.sharedMaterial != null ? r.sharedMaterial.name : "-")}";
                    if (r.TryGetComponent(out MaterialID id)) line += $" [{id.GetID()}]";
                    if (r.TryGetComponent(out SelectEachPanel panel) && Get<Outline>(panel, "m_Outline") is Outline o)
                        line += Line($" \"{r.GetComponentInChildren<TMP_Text>(true)?.text}\" outline {(o.enabled ? "on" : "off")} {o.OutlineWidth:0.##}");
                    text.AppendLine(line);
                }
                // Expects the Init scene's rig: a CameraReference with a Camera child.
                var rig = Object.FindObjectOfType<CameraReference>();
                var camera = rig.GetComponentInChildren<Camera>();
                // Fields drops null, empty strings and false but keeps zeros, so a numeric field
                // holding 0 still shows.
                text.AppendLine("quote    " + Fields(GlobalWebData.quoteData)).AppendLine("optional " + Fields(GlobalWebData.optionalItems))
                    .AppendLine(Line($"camera   z {camera.transform.localPosition.z:0.00}, field of view {camera.fieldOfView:0.0}, orbit {rig.transform.localEulerAngles}"));
            }
            // A pop-up is reported open at endPos, closed at startPos, and moving anywhere else.
            foreach (var popUp in Object.FindObjectsOfType<PopUpSubMenuUI>())
            {
                var at = Get<RectTransform>(popUp, "menuTransform").anchoredPosition;
                text.AppendLine($"pop-up   {Player.PathOf(popUp.transform)} = " + (at == Get<RectTransform>(popUp, "endPos").anchoredPosition ? "open"
                    : at == Get<RectTransform>(popUp, "startPos").anchoredPosition ? "closed" : "moving"));
            }
            // The alpha prints with 0.##, e.g. 0 at the start and 0.5 halfway.
            foreach (var dimmer in Object.FindObjectsOfType<DimmerListenerPopUp>())
                text.AppendLine(Line($"dimmer   {Player.PathOf(dimmer.transform)} = {dimmer.GetComponent<CanvasGroup>().alpha:0.##}"));
        }

        // The fields that hold something: non-empty strings, true bools, other values.
        static string Fields(object data) => string.Join(", ", data.GetType().GetFields().Select(f => (f.Name, v: f.GetValue(data)))
            .Where(x => !(x.v is null || x.v is "" || x.v is false)).Select(x => x.Name + "=" + x.v));
    }
}
