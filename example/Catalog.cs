// The start: does the Unity player's part. The catalog: the ScriptableObject assets of the Design scene (options, detail
// settings, screenshot properties), each option with a blank placeholder sprite and material named after its label.
using System;
using System.Collections.Generic;
using System.Linq;
using Quamelio;
using TMPro;
using UnityEngine;
using static Velvavan.Example.Composer;

namespace Velvavan.Example
{
    /// <summary>
    /// Builds every asset of the Design scene in memory. The field initializers run first and
    /// create the option lists and the named assets. The constructor body then fills the assets'
    /// private-setter properties through Props and Prop.
    /// </summary>
    sealed class Catalog
    {
        // Options as "id:Label[:Option[:budgetToExclude]]"; budgetToExclude All hides the item under a Low budget.
        public readonly List<BaseClassUI_SO>
            Layouts = Items<PanelLayoutSO>(Option.NA, "layout_classic:Classic", "layout_grid:Grid", "layout_lptrim:LP Trim:LPTrim"),
            PanelMats = Items<PanelMaterialSO>(Option.Wall, "panel_stainless:Satin Stainless", "panel_bronze:Brushed Bronze:Wall:All", "panel_oak:Oak Laminate"),
            CeilingMats = Items<CeilingMaterialSO>(Option.Ceiling, "ceiling_white:White", "ceiling_mirror:Mirror"),
            Floorings = Items<FlooringMaterialSO>(Option.NA, "floor_granite:Granite", "floor_vinyl:Vinyl"),
            RailMats = Items<HandrailMaterialSO>(Option.RailMaterial, "rail_steel:Steel", "rail_brass:Brass"),
            ButtonLayouts = Items<ButtonLayoutSO>(Option.NA, "buttons_single:Single Column", "buttons_double:Double Column"),
            Ceilings = Items<CeilingDetailsSO>(Option.Ceiling, "ceiling_flat:Flat", "ceiling_coffered:Coffered:SupportFront", "ceiling_valance:Valance:SupportBack"),
            Lights = Items<LightingSO>(Option.NA, "light_spot:Spot lights", "light_perimeter:Perimeter lights"),
            Rails = Items<HandrailDetailsSO>(Option.NA, "shape_round:Round", "shape_square:Square", "shape_none:None"),
            Bumpers = Items<BumperDetailsSO>(Option.Bumper, "bumper_none:None", "bumper_flat:Flat", "bumper_round:Round"),
            Positions = Items<RailPositionSO>(Option.NA, "pos_side:Side", "pos_back:Back", "pos_bent:Bent",
                "pos_bumper_side:Bumper side:Bumper", "pos_bumper_back:Bumper back:Bumper", "pos_bumper_bent:Bumper bent:Bumper"),
            Kicks = Items<KicksSO>(Option.NA, "kick_4:4\" Kicks", "kick_6:6\" Kicks", "kick_all:All Kicks", "kick_none:None", "kick_vents:Vents"),
            Doors = Items<DoorsSO>(Option.NA, "door_rear:Rear door", "door_front:Front door"),
            Walls = Items<WallsSO>(Option.NA, "wall_left:Left wall", "wall_right:Right wall", "wall_back:Back wall"),
            Trim = Items<OptionalTrimSO>(Option.LPTrim, "trim_lp:Optional trim");
        /// <summary>
        /// Details is created empty here and gets its titles, footer labels and dropdown option
        /// lists in the constructor.
        /// </summary>
        public readonly DesignDetailSettingsSO Details = Asset<DesignDetailSettingsSO>("DesignDetailSettings");
        public readonly PanelSelectPropertiesSO Outline = Asset<PanelSelectPropertiesSO>("PanelSelectProperties");
        /// <summary>
        /// Colors and Additional get only a name; the constructor sets nothing on them.
        /// </summary>
        public readonly ColorBlockVariableSO Colors = Asset<ColorBlockVariableSO>("ColorBlock");
        public readonly AdditionalCabinDetailsSO Additional = Asset<AdditionalCabinDetailsSO>("AdditionalCabinDetails");
        /// <summary>
        /// Both fields are the same asset type and differ only in the title and button label the
        /// constructor gives them.
        /// </summary>
        public readonly CabinetDetailsSO NewCab = Asset<CabinetDetailsSO>("NewCabinet"), ChangeCab = Asset<CabinetDetailsSO>("ChangeCabinet");
        /// <summary>
        /// Blank&lt;Material&gt; builds a new Standard-shader material with no texture, named
        /// "Flat".
        /// </summary>
        public readonly Material Flat = Blank<Material>("Flat");
        /// <summary>
        /// Filled in the constructor with one entry per view, in the order of the views array.
        /// </summary>
        public readonly List<ScreenShotPropertiesSO> Shots = new();

        /// <summary>
        /// The outline animations come from EaseInOut(0, 1-a, 1, a). With a=1 the curve rises from
        /// 0 to 1 (widen). With a=0 it falls from 1 to 0, and the last two entries (narrow, flash)
        /// are both falling curves.
        /// </summary>
        public Catalog()
        {
            // The low-budget lists drop one index from the full list. Rails (Round, Square, None)
            // without index 1 gives Round, None. Bumpers (None, Flat, Round) without 2 gives None,
            // Flat. Ceilings (Flat, Coffered, Valance) without 2 gives Flat, Coffered. The
            // lighting options are three fixed texts, not the labels of the two Lights items.
            Props(Details, ("footerLabels", new List<string> { "Undo", "Redo", "Clear" }),
                ("handrailDetailsTitle", "Handrails and bumpers"), ("handrailShapeOptionData", Options(Rails)), ("lowBudgetHandrailShapeOptionData", Options(Rails, 1)),
                ("bumperShapeOptionData", Options(Bumpers)), ("lowBudgetBumperShapeOptionData", Options(Bumpers, 2)),
                ("ceilingDetailsTitle", "Ceiling"), ("ceilingOptionData", Options(Ceilings)), ("lowBudgetCeilingOptionData", Options(Ceilings, 2)),
                ("lightingOptionData", Options(new[] { "Spot lights", "Spot and perimeter", "Perimeter only" })),
                ("panelDetailsTitle", "Wall panels"), ("flooringDetailsTitle", "Flooring"), ("flooringSubTitle", "Baseboards and vents"));
            // The selection outline: its colours (selected, flashed), its animations (widen, narrow, flash) and width.
            Props(Outline, ("outlineColors", new[] { Color.green, Color.yellow }.Select(c => Props(Asset<ColorFieldSO>("OutlineColor"), ("value", c))).ToArray()),
                ("outlineAnims", new[] { 1f, 0f, 0f }.Select(a => Props(Asset<AnimationCurveFieldSO>("OutlineAnim"), ("value", AnimationCurve.EaseInOut(0f, 1f - a, 1f, a)))).ToArray()),
                ("outlineMaterial", Blank<Material>("Outline")), ("outlineWidth", 6f));
            // The new-cabinet asset shows its title and button label when a customization starts.
            Props(NewCab, ("title", "New cabinet"), ("buttonLabel", "Start customizing"));
            Props(ChangeCab, ("title", "Change cabinet details"), ("buttonLabel", "Save changes"));
            // The eight pictures of a quote in CreateQuote's order; the flat ones look straight at one surface, orthographic, on its layer.
            var views = new[] { ("cover", 15f, 30f, ""), ("front", 0f, 0f, ""), ("back", 0f, 180f, ""), ("flat_back", 0f, 180f, "BackMask"),
                ("flat_left", 0f, 90f, "LeftMask"), ("flat_right", 0f, -90f, "RightMask"), ("flat_ceiling", -90f, 0f, "CeilingMask"), ("flat_floor", 90f, 0f, "FloorMask") };
            // An empty layer means every layer (mask -1) and a perspective view. A named layer
            // means only that layer's mask and an orthographic view of size 1.5. Pitch -90 faces
            // the ceiling and 90 the floor. The cover view is 800x512; every other view is
            // 512x512.
            foreach (var (name, pitch, yaw, layer) in views)
                Shots.Add(Props(Asset<ScreenShotPropertiesSO>(name), ("filename", name), ("cameraAnchorRotation", Quaternion.Euler(pitch, yaw, 0f)),
                    ("cameraAnchorPosition", Vector3.zero), ("cameraLayerMask", (LayerMask)(layer == "" ? -1 : LayerMask.GetMask(layer))),
                    ("isOrthographic", layer != ""), ("orthographicSize", 1.5f), ("screenshotWidth", name == "cover" ? 800 : 512), ("screenshotHeight", 512)));
        }

        /// Sets an auto-property with a private setter (its backing field), as an asset holds it.
        public static void Prop(object target, string property, object value) => Set(target, $"<{property}>k__BackingField", value);

        /// <summary>
        /// Sets the pairs in order, then returns the same target, so a call can sit inside an
        /// initializer or a Select.
        /// </summary>
        static T Props<T>(T target, params (string property, object value)[] values)
        {
            // Each property name resolves to its auto-property backing field through Prop, so a
            // name must match a declared auto-property.
            foreach (var (property, value) in values) Prop(target, property, value);
            return target;
        }

        /// <summary>
        /// The asset lives only in memory. Its name is the one given and is also the Object name
        /// shown in the hierarchy.
        /// </summary>
        static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Supports only Sprite and Material. Any other T gets a Material, and the final cast
        /// throws.
        /// </summary>
        static T Blank<T>(string name) where T : UnityEngine.Object
        {
            // A sprite gets its own new 1x1 texture, with a rect covering the whole texture and
            // its pivot at the corner.
            UnityEngine.Object blank = typeof(T) == typeof(Sprite) ? Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) : new Material(Shader.Find("Standard"));
            blank.name = name;
            return (T)blank;
        }

        /// <summary>
        /// Parses each spec into one asset, keeping the spec order. "panel_bronze:Brushed
        /// Bronze:Wall:All" gives id panel_bronze, label Brushed Bronze, optionType Wall and
        /// budgetToExclude All.
        /// </summary>
        static List<BaseClassUI_SO> Items<T>(Option option, params string[] specs) where T : BaseClassUI_SO => specs.Select(spec =>
        {
            // The split is on every ':', so a label containing ':' would shift the later parts.
            var p = spec.Split(':');
            var item = Asset<T>(p[0]);
            item.id = p[0];
            item.label_UI = p[1];
            // A third part overrides the list-wide option. Enum.Parse throws on a name that is not
            // an Option member.
            item.optionType = p.Length > 2 ? Enum.Parse<Option>(p[2]) : option;
            item.budgetToExclude = p.Length > 3 ? Enum.Parse<Budget>(p[3]) : Budget.None;
            // The blank material and icon are named after the label, while the asset itself is
            // named after the id.
            return (BaseClassUI_SO)Props(item, ("material", Blank<Material>(p[1])), ("icon", Blank<Sprite>(p[1])));
        }).ToList();

        // The labels of the options as dropdown options, without the one at `skip` (a low-budget list).
        static TMP_Dropdown.OptionDataList Options(List<BaseClassUI_SO> items, int skip = -1) => Options(items.Where((_, i) => i != skip).Select(i => i.label_UI));

        /// <summary>
        /// Builds one OptionData per text, in order, with the list built at once. In the list
        /// overload the default skip of -1 matches no index, so every label is kept.
        /// </summary>
        static TMP_Dropdown.OptionDataList Options(IEnumerable<string> texts) => new() { options = texts.Select(t => new TMP_Dropdown.OptionData(t)).ToList() };
    }
}
