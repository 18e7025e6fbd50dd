/*
 * A handrail material option that takes part in the footer and undo state through its sibling
 * index. OnSetFooterUI_HandrailMatData writes the index of the toggled item, and
 * OnSetFooterPrefabType gives its id once. OnGetUIData restores data.handrailMat by switching
 * matching and non-matching items without notifying their toggles.
 */
namespace Quamelio
{
    public class HandrailMaterialItemPrefab : ItemPrefabBaseClass
    {
        /// <summary>
        /// This lives from Awake to OnDestroy, unlike the OnGetUIData subscription, which lasts
        /// only while the item is enabled.
        /// </summary>
        private void Awake()
        {
            UIEventBridge.OnSetFooterUI_HandrailMatData += OnSetFooterUI_HandrailMatData;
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

            // The unsubscribe comes first, so repeated on events never stack the handler.
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
            if (isOn) UIEventBridge.OnSetFooterPrefabType += OnSetFooterPrefabType;
        }

        private void OnDestroy()
        {
            UIEventBridge.OnSetFooterUI_HandrailMatData -= OnSetFooterUI_HandrailMatData;
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
        }

        protected override void Instantiation()
        {
            base.Instantiation();

            name = "Handrail_Material " + GetLabelUI();
        }

        void OnSetFooterUI_HandrailMatData(ref int handrailMat)
        {
            if (GetToggle().isOn)
            {
                // Only a toggled item writes, so the ref value stays as passed when no item is on.
                handrailMat = this.transform.GetSiblingIndex();
            }
        }

        private void OnSetFooterPrefabType(ref string itemType)
        {
            itemType = GetID();
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
        }

        void OnGetGUIData(UIStateData data)
        {
            // Unity's == reports a destroyed component as null, so a stale subscription does
            // nothing.
            if (this == null)
            {
                return;
            }

            // Example: data.handrailMat 0 turns on the first child and turns off its siblings.
            if (this.transform.GetSiblingIndex() == data.handrailMat)
            {
                if (GetToggle().isOn)
                {
                    return;
                }
                // Both the toggle and the selectable are set without notify, so restoring fires no
                // change handlers.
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
