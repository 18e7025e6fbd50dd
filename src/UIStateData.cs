/*
 * A serializable snapshot of the design UI's widget values, filled in place by SetUIStateData.
 * Each group of fields is passed by reference to one UIEventBridge delegate, and that delegate's
 * handler writes the live widget values into the fields. The null-conditional call skips a
 * delegate that has no handler, so that delegate's fields keep their previous values. The class
 * has no other logic, so a new widget needs a field here as well as a matching delegate and
 * handler.
 */
using System;
using System.Collections.Generic;

namespace Quamelio
{
    // The design UI's widget state: SetUIStateData asks the live UI (through the UIEventBridge OnSet… delegates) to fill it.
    [Serializable]
    public class UIStateData
    {
        // Cabinet configuration
        public int capacity;
        public bool height;
        public bool entrance;

        // Handrails and bumpers
        public int railShape;
        public bool railSide;
        public bool railSideInteractable;
        public bool railBack;
        public bool railBackInteractable;
        public bool railBent;
        public int bumperShape;
        public bool bumperSide;
        public bool bumperBack;
        public bool bumperBent;

        // Flooring
        public int baseboards;
        public bool vents;
        /// <summary>
        /// Starts as an empty list rather than null. The flooring handler receives it by reference,
        /// so it may replace the list itself and not only its contents.
        /// </summary>
        public List<KickChoices> kickChoices = new List<KickChoices>();

        // Ceiling
        public int ceilingType;
        public int lighting;
        public bool perimeter;

        // Footer item lists
        public int panelMat;
        public int ceilingMat;
        public int handrailMat;
        public int layout;
        public int flooring;
        public int buttons;
        public string prefabType;

        public bool optionalTrim;

        public void SetUIStateData()
        {
            UIEventBridge.OnSetCabConfigData?.Invoke(ref capacity, ref height, ref entrance);
            UIEventBridge.OnSetHandrailData?.Invoke(ref railShape, ref railSide, ref railSideInteractable, ref railBack, ref railBackInteractable,
                ref railBent, ref bumperShape, ref bumperSide, ref bumperBack, ref bumperBent);
            UIEventBridge.OnSetFlooringData?.Invoke(ref baseboards, ref vents, ref kickChoices);
            UIEventBridge.OnSetCeilingData?.Invoke(ref ceilingType, ref lighting, ref perimeter);
            UIEventBridge.OnSetFooterUI_PanelMatData?.Invoke(ref panelMat);
            UIEventBridge.OnSetFooterUI_CeilingMatData?.Invoke(ref ceilingMat);
            UIEventBridge.OnSetFooterUI_HandrailMatData?.Invoke(ref handrailMat);
            UIEventBridge.OnSetFooterUI_LayoutData?.Invoke(ref layout);
            UIEventBridge.OnSetFooterUI_FlooringData?.Invoke(ref flooring);
            UIEventBridge.OnSetFooterUI_ButtonsData?.Invoke(ref buttons);
            // Unlike the value-type fields, prefabType is null on a new instance, and it stays
            // null if no handler is attached.
            UIEventBridge.OnSetFooterPrefabType?.Invoke(ref prefabType);
            UIEventBridge.OnSetOptionalTrimToggle?.Invoke(ref optionalTrim);
        }
    }
}
