/*
 * Presents one selectable option whose label and icon come from a BaseClassUI_SO handed to
 * InstantiateScriptableObject, which also subscribes the item to budget broadcasts. Each broadcast
 * runs CheckBudget, which uses BudgetAccepted against the item's excluded budget to activate or
 * deactivate the GameObject. OnEnable hides the item again while it is outside the budget. Turning
 * the toggle on raises onBaseSOItemEvent with the item's ScriptableObject, and subclasses extend
 * Instantiation and OnEventTriggered.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class ItemPrefabBaseClass : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [SerializeField, ReadOnlyInInspector] private BaseClassUI_SO thisBaseSO;
        [SerializeField] [ReadOnlyInInspector] [AutoFindComponent( AutoFindMode.Child )] private TMP_Text label;
        [SerializeField] [ReadOnlyInInspector] [AutoFindComponent( AutoFindMode.Child )] private Image icon;
        [SerializeField] [ReadOnlyInInspector] [AutoFindComponent( AutoFindMode.Self )] private Toggle toggle;
        [SerializeField] [ReadOnlyInInspector] [AutoFindComponent( AutoFindMode.Self )] private SelectableUIBase selectableUI;
        [SerializeField] private string menuTitle;
        [SerializeField] private string id;
        [SerializeField] private Scroller scroller;
        [Space( 10 )]
        [SerializeField] Budget budgetToExclude; //This is to disable the item object. If the budget is All, then it will be set active or inactive.
        /// <summary>
        /// Starts false, so an item enabled before any budget broadcast deactivates itself in
        /// OnEnable.
        /// </summary>
        private bool withinBudget = false;
        protected virtual void Instantiation()
        {
            this.label.text = this.thisBaseSO.label_UI;
            this.icon.sprite = this.thisBaseSO.icon;
        }

        /// <summary>
        /// Copies the excluded budget from the ScriptableObject over the Inspector value. The
        /// onSetBudget subscription lasts until OnDestroy, so it keeps running while the item is
        /// inactive and can reactivate it.
        /// </summary>
        public void InstantiateScriptableObject( BaseClassUI_SO baseSO )
        {
            this.thisBaseSO = baseSO;
            this.budgetToExclude = baseSO.budgetToExclude;

            EventBridge.Server.onSetBudget += CheckBudget;
            this.Instantiation();
        }

        /// <summary>
        /// On desktop the item's own scroller gets the focus, and on mobile Scroller.Single does.
        /// </summary>
        protected virtual void SetScrollViewTarget()
        {
            if ( Main.layout == Layout.Desktop )
            {
                EventBridge.UX.onSetScrollViewFocus.Invoke( toggle , scroller );
            }
            if ( Main.layout == Layout.Mobile )
            {
                EventBridge.UX.onSetScrollViewFocus.Invoke( toggle , Scroller.Single );
            }
        }

        public void AssignToggleGroup( ToggleGroup group )
        {
            this.toggle.group = group;
        }

        private void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            // Returning early leaves the toggle unhooked while the item is out of budget.
            if ( withinBudget == false ) { this.gameObject.SetActive( false ); return; }
            this.AddEvents();
        }

        public void AddEvents()
        {
            this.toggle.onValueChanged.AddListener( this.OnEventTriggered );
        }

        protected virtual void OnDisable()
        {
            this.RemoveEvents();
        }

        private void OnDestroy()
        {
            EventBridge.Server.onSetBudget -= CheckBudget;
        }

        public void RemoveEvents()
        {
            this.toggle.onValueChanged.RemoveListener( this.OnEventTriggered );
        }

        private void CheckBudget( Budget budgetIn )
        {
            // The result is stored before any activation change, so OnEnable can use it later.
            withinBudget = BudgetAccepted( budgetIn );

            // Returns if the Unity object has already been destroyed.
            if ( this == null ) { return; }
            if ( this.gameObject.activeSelf && withinBudget == false )
            {
                this.gameObject.SetActive( false );
                return;
            }
            // On mobile an accepted item is reactivated only when its runtime type matches the
            // current menu type, so items belonging to other menus stay hidden.
            if ( this.gameObject.activeSelf == false && withinBudget )
            {
                if ( Main.layout == Layout.Desktop )
                {
                    this.gameObject.SetActive( true );
                    return;
                }
                else if ( Main.layout == Layout.Mobile )
                {
                    if ( this.GetType() == GlobalWebData.currentMenuType )
                    {
                        this.gameObject.SetActive( true );
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the same event as switching the toggle on, without touching the toggle.
        /// </summary>
        public void TriggerIsOnEvent()
        {
            EventBridge.Cabinet.onBaseSOItemEvent?.Invoke( this.thisBaseSO, false );
        }

        //Check the budget to see if it sets active or inactive.
        public bool BudgetAccepted( Budget budgetIn )
        {
            // None or All accepts every item. Low accepts an item whose excluded budget is None
            // and rejects one excluded at All or Low.
            if ( budgetIn == Budget.None || budgetIn == Budget.All ) { return true; }
            if ( budgetIn == Budget.Low )
            {
                QuamelioLog.Log( $"This item's budget is {budgetToExclude}" );
                if ( budgetToExclude == Budget.None )
                {
                    return true;
                }
                if ( budgetToExclude == Budget.All )
                {
                    return false;
                }
            }
            return false;
        }

        protected virtual void OnEventTriggered( bool isOn )
        {
            // Only switching the toggle on raises the event; switching it off sends nothing.
            if ( isOn ) { EventBridge.Cabinet.onBaseSOItemEvent?.Invoke( this.thisBaseSO, false ); }
        }

        public string GetLabelUI()
        {
            return this.thisBaseSO.label_UI;
        }

        public string GetID()
        {
            return this.id;
        }

        public BaseClassUI_SO GetBaseSO()
        {
            return this.thisBaseSO;
        }

        public Toggle GetToggle()
        {
            return this.toggle;
        }

        public SelectableUIBase GetSelectableUIBase()
        {
            return this.selectableUI;
        }

        public string GetMenuTitle()
        {
            return this.menuTitle;
        }

        public void SetMenuTitle( string menu )
        {
            this.menuTitle = menu;
        }

        /// <summary>
        /// Lets other code run the virtual handler, so any subclass override also applies.
        /// </summary>
        public void RunEventTrigger( bool isOn )
        {
            this.OnEventTriggered( isOn );
        }

        public Scroller GetScroller()
        {
            return this.scroller;
        }
    }
}
