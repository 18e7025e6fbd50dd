/*
 * Specializes the item for layout choices: the GameObject name includes the label, and while its
 * toggle is on the item answers footer queries with its sibling index and its ID. Incoming UI
 * state selects the item whose sibling index matches the saved layout without raising toggle
 * events. The LPTrim option decides whether the optional trim toggle is shown.
 */
namespace Quamelio
{
    public class LayoutItemPrefab : ItemPrefabBaseClass
    {
        protected override void Instantiation()
        {
            base.Instantiation();
            this.name = $"Panel_Layout {this.GetLabelUI()}";
        }

        private void Awake()
        {
            UIEventBridge.OnSetFooterUI_LayoutData += this.OnSetFooterUI_LayoutData;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UIEventBridge.OnGetUIData += this.OnGetGUIData;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            UIEventBridge.OnGetUIData -= this.OnGetGUIData;
        }

        private void OnDestroy()
        {
            UIEventBridge.OnSetFooterUI_LayoutData -= this.OnSetFooterUI_LayoutData;
            UIEventBridge.OnSetFooterPrefabType -= this.OnSetFooterPrefabType;
        }

        protected override void OnEventTriggered( bool isOn )
        {
            base.OnEventTriggered( isOn );

            // Unsubscribing first prevents a duplicate handler. Only an item switched on stays
            // subscribed to answer the next footer type query.
            UIEventBridge.OnSetFooterPrefabType -= this.OnSetFooterPrefabType;
            if ( isOn ) UIEventBridge.OnSetFooterPrefabType += this.OnSetFooterPrefabType;
            if ( this.GetBaseSO().optionType == Option.LPTrim )
            {
                EventBridge.UX.onShowOptionalTrimToggle?.Invoke(isOn);
            }
        }

        private void OnSetFooterUI_LayoutData( ref int layout )
        {
            // Only the item whose toggle is on writes, giving its position among its siblings.
            // Otherwise the caller's value is left as it was.
            if ( this.GetToggle().isOn )
            {
                layout = this.transform.GetSiblingIndex();
            }
        }

        private void OnSetFooterPrefabType( ref string itemType )
        {
            itemType = this.GetID();
            // Removes itself after answering, so each switch-on answers one query.
            UIEventBridge.OnSetFooterPrefabType -= this.OnSetFooterPrefabType;
        }

        private void OnGetGUIData( UIStateData data )
        {
            if ( this == null ) { return; }

            if ( this.transform.GetSiblingIndex() == data.layout )
            {
                // An item that is already on returns here, so the scroll focus and the trim toggle
                // event are not repeated.
                if ( this.GetToggle().isOn ) { return; }
                this.GetToggle().SetIsOnWithoutNotify( true );
                this.GetSelectableUIBase().SetIsOnWithoutNotify( true );
                this.SetScrollViewTarget();
                if ( this.GetBaseSO().optionType == Option.LPTrim )
                {
                    EventBridge.UX.onShowOptionalTrimToggle?.Invoke(true);
                }
                else
                {
                    EventBridge.UX.onShowOptionalTrimToggle?.Invoke(false);
                }
            }
            else
            {
                this.GetToggle().SetIsOnWithoutNotify( false );
                this.GetSelectableUIBase().SetIsOnWithoutNotify( false );
            }
        }
    }
}
