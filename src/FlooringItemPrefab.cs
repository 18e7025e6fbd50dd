/*
 * A flooring option in the menu that reports and restores the floor choice by its position among
 * its siblings. The footer queries read the selected item's sibling index and id, while
 * OnGetUIData pushes a stored state back, switching on the item whose index matches and switching
 * the rest off without raising toggle events.
 */
namespace Quamelio
{
    public class FlooringItemPrefab : ItemPrefabBaseClass
    {
        /// <summary>
        /// Subscribed here and dropped only in OnDestroy, so this item still answers the footer's
        /// flooring query while disabled.
        /// </summary>
        private void Awake()
        {
            UIEventBridge.OnSetFooterUI_FlooringData += OnSetFooterUI_FlooringData;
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

            // Removing before adding keeps one subscription at most, however often the toggle
            // turns on; turning off leaves none.
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
            if (isOn) UIEventBridge.OnSetFooterPrefabType += OnSetFooterPrefabType;
        }

        private void OnDestroy()
        {
            UIEventBridge.OnSetFooterUI_FlooringData -= OnSetFooterUI_FlooringData;
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
        }

        protected override void Instantiation()
        {
            base.Instantiation();

            name = "Flooring_Material " + GetLabelUI();
        }

        void OnSetFooterUI_FlooringData(ref int flooring)
        {
            if (GetToggle().isOn)
            {
                flooring = this.transform.GetSiblingIndex();
            }
        }

        private void OnSetFooterPrefabType(ref string itemType)
        {
            itemType = GetID();
            // Unsubscribing itself means the id answers one footer query per selection.
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
        }

        void OnGetGUIData(UIStateData data)
        {
            // Unity's overloaded == catches an item that is destroyed but still subscribed.
            if (this == null)
            {
                return;
            }

            // Example: with data.flooring 2 only the third child turns on, so reordering children
            // changes what a stored index selects.
            if (this.transform.GetSiblingIndex() == data.flooring)
            {
                if (GetToggle().isOn)
                {
                    // An item that is already on keeps its state and does not scroll the view
                    // again.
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
