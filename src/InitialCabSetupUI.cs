/*
 * Drives the initial cabinet setup panel. The capacity dropdown and the height and entrance
 * toggles set isLarge, isTall and isPassThrough, and DoSelectCapacity maps these to one of four
 * CabinetManager references. The panel opens either for a new customization or to change details,
 * and each path wires the start button to a different one-shot handler. That handler sends the
 * chosen cabinet through onStartingConfig and publishes the budget taken from the slider. The
 * slider also narrows the capacity options, optional-item toggles write straight into
 * GlobalWebData.optionalItems, and saved or UI state arriving through events is pushed back into
 * the controls.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using DG.Tweening;

namespace Quamelio 
{
    public class InitialCabSetupUI : QuamelioUI
    {
        [QuamelioHeader]
        [SerializeField] private TMP_Dropdown capacityDropDown;
        [SerializeField] private Toggle standardToggle;
        [SerializeField] private Toggle frontToggle;
        [SerializeField] private Toggle passThroughToggle;
        [SerializeField] private Button startCustomizingButton;

        /// <summary>
        /// There is one CabinetManager per capacity and height pair, and DoSelectCapacity picks
        /// among them. The pass-through choice is sent alongside the cabinet rather than held in a
        /// separate one.
        /// </summary>
        [SerializeField] private CabinetManager cab2500R;
        [SerializeField] private CabinetManager cab2500T;
        [SerializeField] private CabinetManager cab3500R;
        [SerializeField] private CabinetManager cab3500T;

        [SerializeField] private TMP_Text title;
        [SerializeField] private TMP_Text buttonLabel;

        //New UI items
        // -- Optional Menu    
        [QuamelioHeader("New Additional Options", color: "orange")]
        [SerializeField] private Toggle openOptionalDropdown;
        [SerializeField] private TMP_Text openOptionsText;
        [SerializeField] private GameObject optionsHolder;
        [SerializeField] private Toggle cladDoorToggle;
        [SerializeField] private Toggle cladFrontReturnToggle;
        [SerializeField] private Toggle cladTransomToggle;
        [SerializeField] private Toggle cladDoorPostsToggle;
        [SerializeField] private Toggle includePinsToggle;
        [SerializeField] private Toggle includeProtectivePadsToggle;
        [SerializeField] private Toggle floorToggle;
        [SerializeField] private Toggle noFloorToggle;
        [SerializeField] private Toggle supplyOnlyToggle;
        [SerializeField] private Toggle supplyInstallToggle;
        /// <summary>
        /// Refreshed after every optional toggle change, on enable, and when a new customization
        /// resets the floor and supply choices.
        /// </summary>
        [SerializeField] private AdditionalCabinDetailsSO additionalDetailsSO;

        [Header("Budget Slider")]
        [SerializeField] private Slider budgetSlider;

        [Header( "New Cabinet or Change Details Settings" )]
        [SerializeField] private CabinetDetailsSO newCabinetDetails;
        [SerializeField] private CabinetDetailsSO changeCabinetDetails;
        [SerializeField] private Button closeButton;

        [Header("Desktop Layout Only")]
        [SerializeField] private QuamelioUI startingPageToShow;
        [SerializeField] private float fadeDuration = 0.25f;
        [SerializeField] private System.Collections.Generic.List<QuamelioUI> allPages;

        /// <summary>
        /// Awake fills this with the dropdown's options as set up in the scene, so a full budget
        /// can restore them after the low budget has swapped in the single small-cabinet list
        /// below.
        /// </summary>
        private TMPro.TMP_Dropdown.OptionDataList bothCabsOptionList = new TMPro.TMP_Dropdown.OptionDataList();
        private TMPro.TMP_Dropdown.OptionDataList smallCabOnlyOptionList = new TMPro.TMP_Dropdown.OptionDataList();

        [SerializeField, ReadOnlyInInspector]
        private CabinetManager cabSelected;
        /// <summary>
        /// All three flags start false, so until a control reports a value the selection is the
        /// standard-height 2500 cabinet with a front entrance.
        /// </summary>
        private bool isTall;
        private bool isLarge;
        private bool isPassThrough;

        protected override void Awake()
        {
            base.Awake();

            // Captured here, before OnBudgetSlider can replace the dropdown's options.
            this.bothCabsOptionList.options = this.capacityDropDown.options;

            // The low-budget list has one entry, so its only index is 0, which OnCapacitySelected
            // treats as the small capacity.
            TMP_Dropdown.OptionData smallCab = new TMP_Dropdown.OptionData();
            smallCab.text = "2500#";
            this.smallCabOnlyOptionList.options.Add( smallCab );
        }
        
        protected override void OnEnable()
        {
            this.AddEvents();
            // Runs before DoSelectCapacity so the optional items match the shared data as soon as
            // the panel is enabled.
            this.additionalDetailsSO.UpdateToggles();

            EventBridge.Scene.onStartNewCustomization += this.OnStartNewCustomization;
            EventBridge.Cabinet.onChangeCabinetDetails += this.OnChangeCabinetDetails;
            EventBridge.Server.onLoadSaveData += this.OnLoadSaveData;

            UIEventBridge.OnSetCabConfigData += this.OnSetCabConfigData;

            if ( this.openOptionalDropdown != null )
            {
                this.openOptionalDropdown.onValueChanged.AddListener( this.OnOptionalMenuSelected );
            }

            UIEventBridge.OnGetUIData += this.OnGetUIData;

            // Picks a cabinet from the current flags so cabSelected is set when the panel opens.
            this.DoSelectCapacity();
        }

        private void AddEvents()
        {
            this.capacityDropDown.onValueChanged.AddListener( this.OnCapacitySelected );
            this.standardToggle.onValueChanged.AddListener( this.OnHeightSelected );
            this.frontToggle.onValueChanged.AddListener( this.OnEntranceSelected );
            this.closeButton.onClick.AddListener( this.OnCloseButton );
            this.budgetSlider.onValueChanged.AddListener( OnBudgetSlider );

            // Each optional toggle writes its own field of GlobalWebData.optionalItems and then
            // refreshes the toggles from the ScriptableObject. No reference to these lambdas is
            // kept, so RemoveEvents clears these toggles with RemoveAllListeners.
            this.cladDoorToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.cladDoor = isOn; this.additionalDetailsSO.UpdateToggles(); } );
            this.cladFrontReturnToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.cladFrontReturn = isOn; this.additionalDetailsSO.UpdateToggles(); } );
            this.cladTransomToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.cladTransom = isOn; this.additionalDetailsSO.UpdateToggles(); } );
            this.cladDoorPostsToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.cladDoorPosts = isOn; this.additionalDetailsSO.UpdateToggles(); } );

            this.includePinsToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.includePadPins = isOn; this.additionalDetailsSO.UpdateToggles(); } ); 
            this.includeProtectivePadsToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.includeProtectivePads = isOn; this.additionalDetailsSO.UpdateToggles(); } ); 

            this.floorToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.floor = isOn; this.additionalDetailsSO.UpdateToggles(); } ); 
            this.noFloorToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.noFloor = isOn; this.additionalDetailsSO.UpdateToggles(); } ); 

            this.supplyOnlyToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.supplyOnly = isOn; this.additionalDetailsSO.UpdateToggles(); } ); 
            this.supplyInstallToggle.onValueChanged.AddListener( ( isOn ) => { GlobalWebData.optionalItems.supplyInstall = isOn; this.additionalDetailsSO.UpdateToggles(); } );
        }

        protected override void OnDisable()
        {
            this.RemoveEvents();
            
            EventBridge.Scene.onStartNewCustomization -= this.OnStartNewCustomization;
            EventBridge.Cabinet.onChangeCabinetDetails -= this.OnChangeCabinetDetails;
            EventBridge.Server.onLoadSaveData -= this.OnLoadSaveData;
            
            UIEventBridge.OnSetCabConfigData -= this.OnSetCabConfigData;
            if ( this.openOptionalDropdown != null )
            {
                this.openOptionalDropdown.onValueChanged.RemoveListener( this.OnOptionalMenuSelected );
            }

            UIEventBridge.OnGetUIData -= this.OnGetUIData;
        }

        private void RemoveEvents()
        {
            this.capacityDropDown.onValueChanged.RemoveListener( this.OnCapacitySelected );
            this.standardToggle.onValueChanged.RemoveListener( this.OnHeightSelected );
            this.frontToggle.onValueChanged.RemoveListener( this.OnEntranceSelected );
            this.closeButton.onClick.RemoveListener( this.OnCloseButton );
            this.budgetSlider.onValueChanged.RemoveListener( this.OnBudgetSlider );

            this.cladDoorToggle.onValueChanged.RemoveAllListeners();
            this.cladFrontReturnToggle.onValueChanged.RemoveAllListeners();
            this.cladTransomToggle.onValueChanged.RemoveAllListeners();
            this.cladDoorPostsToggle.onValueChanged.RemoveAllListeners();

            this.includePinsToggle.onValueChanged.RemoveAllListeners();
            this.includeProtectivePadsToggle.onValueChanged.RemoveAllListeners();

            this.floorToggle.onValueChanged.RemoveAllListeners();
            this.noFloorToggle.onValueChanged.RemoveAllListeners();

            this.supplyOnlyToggle.onValueChanged.RemoveAllListeners();
            this.supplyInstallToggle.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Only the ends of the slider map to a budget: 1 or more gives All, 0 or less gives Low,
        /// and any value in between leaves the stored budget as it was.
        /// </summary>
        private void SetBudgetFromSlider( float value )
        {
            if ( value >= 1 )
            {
                GlobalWebData.quoteData.budget = Budget.All;
            }
            else if ( value <= 0 )
            {
                GlobalWebData.quoteData.budget = Budget.Low;
            }
        }

        /// <summary>
        /// At 0 the dropdown is limited to the 2500# entry and set to index 0. At 1 the full list
        /// captured in Awake returns, and the current index is kept.
        /// </summary>
        private void OnBudgetSlider( float value )
        {
            if ( value >= 1 )
            {
                this.capacityDropDown.options = this.bothCabsOptionList.options;
            }
            else if ( value <= 0 )
            {
                this.capacityDropDown.options = this.smallCabOnlyOptionList.options;
                this.capacityDropDown.value = 0;
            }
        }

        /// <summary>
        /// Restores the slider from the stored budget on each show: Low gives 0 and every other
        /// budget gives 1. When the value changes, the listener added in AddEvents also swaps the
        /// capacity options through OnBudgetSlider.
        /// </summary>
        private void SetBudgetSlider()
        {
            switch ( GlobalWebData.quoteData.budget )
            {
                case Budget.Low:
                    this.budgetSlider.value = 0;
                    break;

                case Budget.All:
                default:
                    this.budgetSlider.value = 1;
                    break;
            }
        }

        /// <summary>
        /// Two flags choose among four cabinets. For example, isLarge true with isTall false
        /// selects cab3500R, and both false selects cab2500R.
        /// </summary>
        private void DoSelectCapacity()
        {
            if ( this.isLarge )
            {
                if ( this.isTall )
                {
                    this.cabSelected = this.cab3500T;
                }
                else
                {
                    this.cabSelected = this.cab3500R;
                }
            }
            else
            {
                if ( this.isTall )
                {
                    this.cabSelected = this.cab2500T;
                }
                else
                {
                    this.cabSelected = this.cab2500R;
                }
            }
        }

        /// <summary>
        /// Swaps the heading and the start button text so the same panel serves both the new and
        /// the change flows.
        /// </summary>
        public void SetDetailsSO( CabinetDetailsSO details )
        {
            this.title.text = details.title;
            this.buttonLabel.text = details.buttonLabel;
        }

        protected override void DoShow()
        {
            base.DoShow();

            this.SetBudgetSlider();
            // Fades the canvas group in and dims the background by 0.25 over 0.25 seconds.
            this.m_CanvasGroup.DOFade( 1, this.fadeDuration );
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0.25f, 0.25f );
        }

        protected override void DoHide()
        {
            // The base hide runs only after the fade-out completes, in OnHidden, so the panel
            // stays in place while it fades. The background effect starts returning to 0 straight
            // away.
            this.m_CanvasGroup.DOFade( 0.0f, this.fadeDuration ).OnComplete( this.OnHidden );
            EventBridge.UX.onSetBackgroundEffect?.Invoke( 0, 0.25f );
        }

        private void OnHidden()
        {
            base.DoHide();
            // Collapses the optional items menu so the next show starts with it closed.
            this.openOptionalDropdown.isOn = false;
        }

        /// <summary>
        /// Resets the floor and supply options to floor with supply only and hides the close
        /// button. It also wires the start button to OnStartCustomizingButton, which removes itself
        /// after one click.
        /// </summary>
        private void OnStartNewCustomization()
        {
            this.SetDetailsSO( this.newCabinetDetails );

            GlobalWebData.optionalItems.floor = true;
            GlobalWebData.optionalItems.supplyOnly = true;
            GlobalWebData.optionalItems.noFloor = false;
            GlobalWebData.optionalItems.supplyInstall = false;

            this.additionalDetailsSO.UpdateToggles();

            this.closeButton.gameObject.SetActive( false );

            this.startCustomizingButton.onClick.AddListener( this.OnStartCustomizingButton );
            this.Show( new QuamelioUITransition(), null );

            // These resets come after Show. They raise their listeners only when a value actually
            // changes, so the flags and cabSelected follow standard height, front entrance and the
            // first capacity. The cabinet selected at that point is then deactivated.
            this.standardToggle.isOn = true;
            this.frontToggle.isOn = true;
            this.capacityDropDown.value = 0;
            this.cabSelected.gameObject.SetActive( false );
        }

        /// <summary>
        /// Opens the same panel for editing with the close button visible. The start button is
        /// wired to OnSaveChanges, which both it and OnCloseButton remove again.
        /// </summary>
        private void OnChangeCabinetDetails()
        {
            this.SetDetailsSO( this.changeCabinetDetails );
            this.closeButton.gameObject.SetActive( true );

            this.startCustomizingButton.onClick.AddListener( this.OnSaveChanges );
            this.Show( new QuamelioUITransition(), null );
        }

        /// <summary>
        /// Index 0 is 2500# and index 1 is 3500#. Any other index falls back to the small capacity.
        /// </summary>
        private void OnCapacitySelected( int index )
        {
            switch ( index )
            {
                // 2500#
                case ( 0 ):
                    this.isLarge = false;
                    break;

                // 3500#
                case ( 1 ):
                    this.isLarge = true;
                    break;

                default:
                    this.isLarge = false;
                    break;
            }

            this.DoSelectCapacity();
        }

        private void OnHeightSelected( bool toggle )
        {
            // The standard toggle being on means standard height, so isTall is the toggle's
            // inverse.
            if ( toggle )
            {
                // Standard Height
                this.isTall = false;
            }
            else
            {
                // Tall Height
                this.isTall = true;
            }

            this.DoSelectCapacity();
        }

        private void OnEntranceSelected( bool toggle )
        {
            // Front entrance on means not pass-through.
            this.isPassThrough = !toggle;
        }

        /// <summary>
        /// Hides the panel and sends the selected cabinet and pass-through flag through
        /// onStartingConfig. It then stores and publishes the budget taken from the slider, shows
        /// the desktop starting page if needed, and finally unhooks itself.
        /// </summary>
        private void OnStartCustomizingButton()
        {
            this.Hide( new QuamelioUITransition(), null );
            EventBridge.Scene.onStartingConfig.Invoke( this.cabSelected, this.isPassThrough, true );
            this.SetBudgetFromSlider( this.budgetSlider.value );
            EventBridge.Server.onSetBudget?.Invoke(GlobalWebData.quoteData.budget);
            this.SetStartingPage();

            this.startCustomizingButton.onClick.RemoveListener( this.OnStartCustomizingButton );
        }

        public void SetStartingPage()
        {
            if ( Main.layout == Layout.Desktop )
            {
                bool pagesActive = false;
                // One visible page is enough to skip the starting page. On the mobile layout
                // nothing is shown here.
                foreach ( QuamelioUI page in this.allPages )
                {
                    if ( page.IsVisible() )
                    {
                        pagesActive = true;
                    }
                }
                if ( !pagesActive )
                {
                    this.startingPageToShow.Show( new QuamelioUITransition() );
                }
            }
        }

        /// <summary>
        /// Performs the same confirmation as OnStartCustomizingButton but without the starting
        /// page. Here the panel hides only after the configuration and budget have been sent.
        /// </summary>
        private void OnSaveChanges()
        {
            EventBridge.Scene.onStartingConfig.Invoke( this.cabSelected, this.isPassThrough, true );
            this.SetBudgetFromSlider( this.budgetSlider.value );
            EventBridge.Server.onSetBudget?.Invoke(GlobalWebData.quoteData.budget);
            this.startCustomizingButton.onClick.RemoveListener( this.OnSaveChanges );
            this.Hide( new QuamelioUITransition(), null );
        }

        /// <summary>
        /// Hides without sending any configuration. Removing OnSaveChanges keeps a later
        /// OnChangeCabinetDetails from adding a second copy of it.
        /// </summary>
        private void OnCloseButton()
        {
            this.Hide( new QuamelioUITransition(), null );
            this.startCustomizingButton.onClick.RemoveListener( this.OnSaveChanges );
        }

        /// <summary>
        /// Answers the query through its ref arguments: capacity is the dropdown index, height is
        /// true for standard height, and entrance is true for a front entrance.
        /// </summary>
        private void OnSetCabConfigData( ref int capacity, ref bool height, ref bool entrance )
        {
            capacity = this.capacityDropDown.value;
            height = this.standardToggle.isOn;
            entrance = this.frontToggle.isOn;
        }

        //OPTIONAL MENU
        private void OnOptionalMenuSelected( bool isOn )
        {
            // If no options holder is assigned, neither the holder nor the label text is touched.
            if ( this.optionsHolder != null )
            {
                this.optionsHolder.SetActive( isOn );
                // The rich-text label points the arrow up while the menu is open and down while it
                // is closed.
                this.openOptionsText.text = isOn ? "Optional Items <color=#67BE27> ▲" : "Optional Items <color=#67BE27> ▼";
            }
        }

        private void OnLoadSaveData( ElevatorStateData data )
        {
            // Publishes the loaded budget so items listening through CheckBudget show or hide.
            // Each optional toggle is then set from the saved quote data, and SetIsOnWithoutNotify
            // keeps the listeners from AddEvents from running.
            EventBridge.Server.onSetBudget?.Invoke(data.GetQuoteData().budget);
            QuamelioLog.Log($"quote data budget from loaded data is {data.GetQuoteData().budget}");

            this.cladDoorToggle.SetIsOnWithoutNotify( data.GetQuoteData().cladDoor );
            this.cladFrontReturnToggle.SetIsOnWithoutNotify( data.GetQuoteData().cladFrontReturn );
            this.cladTransomToggle.SetIsOnWithoutNotify( data.GetQuoteData().cladTransom );
            this.cladDoorPostsToggle.SetIsOnWithoutNotify( data.GetQuoteData().cladDoorPosts );

            this.includePinsToggle.SetIsOnWithoutNotify( data.GetQuoteData().includePadPins );
            this.includeProtectivePadsToggle.SetIsOnWithoutNotify( data.GetQuoteData().includeProtectivePads );

            this.floorToggle.SetIsOnWithoutNotify( data.GetQuoteData().floor );
            this.noFloorToggle.SetIsOnWithoutNotify( data.GetQuoteData().noFloor );

            this.supplyOnlyToggle.SetIsOnWithoutNotify( data.GetQuoteData().supplyOnly );
            this.supplyInstallToggle.SetIsOnWithoutNotify( data.GetQuoteData().supplyInstall );
        }

        private void OnGetUIData( UIStateData data )
        {
            // Removing the listeners first stops the control changes below from triggering the
            // handlers. The handlers are then called directly with the incoming values: capacity
            // 1, height false and entrance true selects cab3500T and leaves isPassThrough false.
            // The listeners are restored at the end.
            this.RemoveEvents();
            this.capacityDropDown.value = data.capacity;

            this.standardToggle.isOn = data.height;
            // A false entrance turns the pass-through toggle on, rather than turning the front
            // toggle off.
            if ( data.entrance == true )
            {
                this.frontToggle.isOn = true;
            }
            else
            {
                this.passThroughToggle.isOn = true;
            }
            this.OnCapacitySelected( data.capacity );
            this.OnHeightSelected( data.height );
            this.OnEntranceSelected( data.entrance );

            this.AddEvents();
        }
    }
}
