/*
 * A panel-material list item that answers footer queries and restores its selected state from
 * saved UI data. It matches the saved value by its position among its siblings. The panel-material
 * query stays subscribed from Awake to OnDestroy, so it answers even while the item is disabled.
 * The footer item-type query is attached only while the item is switched on, and it detaches
 * itself after one answer.
 */
using UnityEngine;
using Quamelio;

namespace Quamelio
{
    public class PanelMaterialItemPrefab : ItemPrefabBaseClass
    {
        private void Awake()
        {
            UIEventBridge.OnSetFooterUI_PanelMatData += OnSetFooterUI_PanelMatData;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UIEventBridge.OnGetUIData += OnGetGUIData;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            UIEventBridge.OnGetUIData -= OnGetGUIData;
        }
        protected override void OnEventTriggered(bool isOn)
        {
            base.OnEventTriggered(isOn);

            // Removing the handler before adding it keeps at most one subscription, however many
            // times the item is turned on.
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
            if (isOn) UIEventBridge.OnSetFooterPrefabType += OnSetFooterPrefabType;
        }

        private void OnDestroy()
        {
            UIEventBridge.OnSetFooterUI_PanelMatData -= OnSetFooterUI_PanelMatData;
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
        }

        protected override void Instantiation()
        {
            base.Instantiation();

            // Each instance is renamed from its label, such as "Panel_Material Oak" for a label
            // "Oak".
            name = "Panel_Material " + GetLabelUI();
        }

        void OnSetFooterUI_PanelMatData(ref int panelMat)
        {
            // Only the toggled-on item writes its sibling index, so with the third child selected
            // panelMat becomes 2. Other items leave the value untouched.
            if (GetToggle().isOn)
            {
                panelMat = this.transform.GetSiblingIndex();
            }
        }

        private void OnSetFooterPrefabType(ref string itemType)
        {
            itemType = GetID();
            // This is a one-shot answer. The item answers again only after OnEventTriggered(true)
            // re-subscribes it.
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
        }

        void OnGetGUIData(UIStateData data)
        {
            // Unity's overloaded null check is true for a destroyed component whose handler is
            // still being called.
            if (this == null)
            {
                return;
            }

            // The saved panelMat is a sibling index, so the restore depends on the children
            // keeping their order.
            if (this.transform.GetSiblingIndex() == data.panelMat)
            {
                // An item already on returns early, which also skips scrolling to it.
                if (GetToggle().isOn)
                {
                    return;
                }
                GetToggle().SetIsOnWithoutNotify(true);
                GetSelectableUIBase().SetIsOnWithoutNotify(true);
                SetScrollViewTarget();
            }
            else
            {
                GetToggle().SetIsOnWithoutNotify(false);
                GetSelectableUIBase().SetIsOnWithoutNotify(false);
            }

        }
    }

}
