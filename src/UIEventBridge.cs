/*
 * Holds ref-parameter delegates that let UI code read setting values from handlers: the caller
 * declares local variables, invokes the field with them, then reads back what the handlers wrote.
 * With several handlers attached, each receives the same variables in turn, so a later handler
 * sees and may overwrite an earlier one's values. With none attached, invoking throws
 * NullReferenceException unless the caller uses ?.Invoke. Fields here start with capital On,
 * unlike those in EventBridge.
 */
namespace Quamelio
{
    public static class UIEventBridge
    {
        // Panel Data Events
        public delegate void SetCabConfigUI(ref int capacity, ref bool height, ref bool entrance);
        public static SetCabConfigUI OnSetCabConfigData;

        /// <summary>
        /// Fills rail and bumper settings in one call; the two Interactable flags are extra outputs
        /// next to railSide and railBack, with no bumper counterparts.
        /// </summary>
        public delegate void SetHandrailUI(ref int railShape, ref bool railSide, ref bool railSideInteractable, ref bool railBack, ref bool railBackInteractable,
                ref bool railBent, ref int bumperShape, ref bool bumperSide, ref bool bumperBack, ref bool bumperBent);
        public static SetHandrailUI OnSetHandrailData;

        /// <summary>
        /// kickChoices is a ref List, so a handler may fill the caller's list or replace it with a
        /// new one.
        /// </summary>
        public delegate void SetFlooringUI(ref int baseboards, ref bool vents, ref System.Collections.Generic.List<KickChoices> kickChoices);
        public static SetFlooringUI OnSetFlooringData;

        public delegate void SetCeilingUI(ref int ceilingType, ref int lighting, ref bool perimeter);
        public static SetCeilingUI OnSetCeilingData;

        public delegate void SetFooterUI_PanelMat(ref int panelMat);
        public static SetFooterUI_PanelMat OnSetFooterUI_PanelMatData;

        public delegate void SetFooterUI_CeilingMat(ref int ceilingMat);
        public static SetFooterUI_CeilingMat OnSetFooterUI_CeilingMatData;

        public delegate void SetFooterUI_HandrailMat(ref int handrailMat);
        public static SetFooterUI_HandrailMat OnSetFooterUI_HandrailMatData;

        public delegate void SetFooterUI_Layout(ref int layout);
        public static SetFooterUI_Layout OnSetFooterUI_LayoutData;

        public delegate void SetFooterUI_Flooring(ref int flooring);
        public static SetFooterUI_Flooring OnSetFooterUI_FlooringData;

        public delegate void SetFooterUI_Buttons(ref int buttons);
        public static SetFooterUI_Buttons OnSetFooterUI_ButtonsData;

        public delegate void SetFooterPrefabType(ref string prefabType);
        public static SetFooterPrefabType OnSetFooterPrefabType;

        public delegate void SetStartingUndoState();
        public static SetStartingUndoState OnSetStartingUndoState;

        public delegate void SetOptionalTrimToggle(ref bool optionalTrim);
        public static SetOptionalTrimToggle OnSetOptionalTrimToggle;

        /// <summary>
        /// Unlike the others, UIStateData is passed by value, so a handler gets the object but
        /// cannot replace the caller's variable.
        /// </summary>
        public delegate void GetUIData(UIStateData uiData);
        public static GetUIData OnGetUIData;
    }
}
