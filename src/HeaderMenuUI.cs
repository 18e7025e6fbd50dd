/*
 * Runs the design screen's header menu, whose toggle fades a dimmer and whose buttons lead to
 * quitting, restarting the design scene, editing cab details, or saving and submitting a quote.
 * OnEnable subscribes every handler and OnDisable removes the same set, so the dialogs only
 * respond while this component is enabled. Saving goes from OnFinished to the name dialog, then
 * either straight to DoSaveFile(false) or through the submit page, which stores building details
 * and calls DoSaveFile(true). The fields fileName, timeStamp, buildingDetails and textures carry
 * state between these steps, and the server's success event moves the flow on to the success
 * dialog.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MEC;
using TMPro;
using UnityEngine.SceneManagement;

namespace Quamelio
{
    /// <summary>
    /// Switches between four dialogs (start over, name save file, submit, success) by calling Show
    /// and Hide on them; at most one is shown by any one handler.
    /// </summary>
    public class HeaderMenuUI : QuamelioUI
    {
        /// <summary>
        /// Sits on the same object; HidePopUp is called before each sub-menu opens, so the header
        /// menu closes first.
        /// </summary>
        [QuamelioHeader]
        [AutoFindComponent(AutoFindMode.Self)]
        [ReadOnlyInInspector]
        [SerializeField]
        private PopUpSubMenuUI popUpSubMenuUI;
    
        /// <summary>
        /// Faded in and out by the open/close toggle through TweenFade.
        /// </summary>
        [AutoFindComponent(AutoFindMode.Child)]
        [ReadOnlyInInspector]
        [SerializeField]
        private DimmerListenerPopUp dimmer;

        [AutoFindComponent(AutoFindMode.Parent)]
        [ReadOnlyInInspector]
        [SerializeField]
        private DesignMenuManagerUI m_DesignMenuManager;

        [SerializeField]
        private Toggle openMenuToggle;
        
        [SerializeField]
        private Button quitButton;

        [SerializeField]
        private Button startOverButton;

        [SerializeField]
        private Button editCabDetailsButton;

        [SerializeField]
        private Button finishedButton;

        [Header("Sub Menus")]
        [SerializeField]
        private StartOverUI startOverMenuUI;

        [SerializeField]
        private NameSaveFileUI nameSaveFileUI;

        [SerializeField]
        private SubmitSaveFileUI submitSaveFileUI;

        [SerializeField]
        private SuccessfulSubmissionUI successfulSubmissionUI;

        /// <summary>
        /// Built in OnFinished from the user's first name and used as the starting text of the file
        /// name field.
        /// </summary>
        private string defaultFileName;
        /// <summary>
        /// Holds the name sent with the save; set in OnFinished and replaced whenever the name
        /// field finishes editing.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Captured when the name dialog opens, not at save time, so every save from that dialog
        /// carries the same stamp.
        /// </summary>
        private string timeStamp;
        private string localTime;

        private BuildingDetails buildingDetails;
        /// <summary>
        /// Reused across saves: cleared in DoSaveFile, then filled by the screenshot handler
        /// through a ref argument.
        /// </summary>
        private List<Texture2D> textures = new List<Texture2D>();
        /// <summary>
        /// Mirrors the submit page's remember toggle and starts true, so details are kept unless
        /// the user unticks it.
        /// </summary>
        private bool rememberBusinessDetails = true;

        #region
        protected override void Awake()
        {
            base.Awake();
            // Makes the dimmer child active even if it was left inactive in the scene; from then
            // on its visibility is driven by TweenFade.
            if(!dimmer.gameObject.activeSelf)
            {
                dimmer.gameObject.SetActive(true);
            }
        }

        protected override void OnEnable()
        {
            // Every listener added here has a matching RemoveListener in OnDisable; a listener
            // added without its removal would fire twice after the object is disabled and enabled
            // again.
            openMenuToggle.onValueChanged.AddListener(OnOpenCloseButton);
            quitButton.onClick.AddListener(OnQuit);
            startOverButton.onClick.AddListener(OnStartOver);
            editCabDetailsButton.onClick.AddListener(OnEdiCabDetails);
            finishedButton.onClick.AddListener(OnFinished);
            startOverMenuUI.GetStartOverButton().onClick.AddListener(OnConfirmStartOver);
            // Both Resume buttons share OnCancelPopUp, which hides whichever dialog is visible.
            startOverMenuUI.GetResumeButton().onClick.AddListener(OnCancelPopUp);
            nameSaveFileUI.GetSaveFileButton().onClick.AddListener(OnConfirmSaveFile);
            nameSaveFileUI.GetResumeButton().onClick.AddListener(OnCancelPopUp);
            nameSaveFileUI.GetFileNameInputField().onEndEdit.AddListener(OnChangeFileName);
            nameSaveFileUI.GetSubmitFileButton().onClick.AddListener(OnGoToSubmitPage);
            submitSaveFileUI.businessNameInput.onEndEdit.AddListener(OnEditBusinessName);
            submitSaveFileUI.businessAddressInput.onEndEdit.AddListener(OnEditBusinessAddress);
            submitSaveFileUI.businessOwnerInput.onEndEdit.AddListener(OnEditBusinessOwner);
            submitSaveFileUI.numberOfElevatorsInput.onEndEdit.AddListener(OnEditNumberOfElevators);
            submitSaveFileUI.backButton.onClick.AddListener(OnSubmitPageBackButton);
            submitSaveFileUI.submitFileButton.onClick.AddListener(OnSubmitPageSubmitButton);
            submitSaveFileUI.rememberForFutureDesigns.onValueChanged.AddListener(OnRememberForFutureDesigns);
            // The success dialog's back button has two listeners: the first hides the dialog, and
            // the second hides it again and reopens the name dialog.
            successfulSubmissionUI.backButton.onClick.AddListener(OnCloseSuccessFullUI);
            successfulSubmissionUI.backButton.onClick.AddListener(OnSuccessBackButton);
            // The server event is a C# event, so it is removed in OnDisable to stop a disabled
            // menu from reacting to submissions.
            EventBridge.Server.onSuccessfulSubmission += OnSuccesfulSubmission;
        }

        protected override void OnDisable()
        {
            openMenuToggle.onValueChanged.RemoveListener(OnOpenCloseButton);
            quitButton.onClick.RemoveListener(OnQuit);
            startOverButton.onClick.RemoveListener(OnStartOver);
            editCabDetailsButton.onClick.RemoveListener(OnEdiCabDetails);
            finishedButton.onClick.RemoveListener(OnFinished);
            startOverMenuUI.GetStartOverButton().onClick.RemoveListener(OnConfirmStartOver);
            startOverMenuUI.GetResumeButton().onClick.RemoveListener(OnCancelPopUp);
            nameSaveFileUI.GetSaveFileButton().onClick.RemoveListener(OnConfirmSaveFile);
            nameSaveFileUI.GetResumeButton().onClick.RemoveListener(OnCancelPopUp);
            nameSaveFileUI.GetFileNameInputField().onEndEdit.RemoveListener(OnChangeFileName);
            nameSaveFileUI.GetSubmitFileButton().onClick.RemoveListener(OnGoToSubmitPage);
            submitSaveFileUI.businessNameInput.onEndEdit.RemoveListener(OnEditBusinessName);
            submitSaveFileUI.businessAddressInput.onEndEdit.RemoveListener(OnEditBusinessAddress);
            submitSaveFileUI.businessOwnerInput.onEndEdit.RemoveListener(OnEditBusinessOwner);
            submitSaveFileUI.numberOfElevatorsInput.onEndEdit.RemoveListener(OnEditNumberOfElevators);
            submitSaveFileUI.backButton.onClick.RemoveListener(OnSubmitPageBackButton);
            submitSaveFileUI.submitFileButton.onClick.RemoveListener(OnSubmitPageSubmitButton);
            submitSaveFileUI.rememberForFutureDesigns.onValueChanged.RemoveListener(OnRememberForFutureDesigns);
            successfulSubmissionUI.backButton.onClick.RemoveListener(OnCloseSuccessFullUI);
            successfulSubmissionUI.backButton.onClick.RemoveListener(OnSuccessBackButton);
            EventBridge.Server.onSuccessfulSubmission -= OnSuccesfulSubmission;
        }

        /// <summary>
        /// Returns UTC; callers convert it to local time for display or keep it as UTC for the
        /// stored stamp.
        /// </summary>
        private DateTime GetTimeStamp()
        {
            return DateTime.UtcNow;
        }

        private void OnQuit()
        {
            // Invoked without a null check, so this event needs a subscriber, unlike the footer
            // event below.
            EventBridge.Menu.onQuitToMenu.Invoke();
            popUpSubMenuUI.HidePopUp();
            EventBridge.Menu.onHideShowFooterMenu?.Invoke(true);
        }

        private void OnStartOver()
        {
            popUpSubMenuUI.HidePopUp();
            startOverMenuUI.Show();
        }

        private void OnConfirmStartOver()
        {
            startOverMenuUI.Hide();
            EventBridge.Menu.onShowSpinner?.Invoke(true);
            // Runs through MEC's Timing, with the spinner already shown while the scene reloads.
            Timing.RunCoroutine(RestartDesignScene());

            IEnumerator<float> RestartDesignScene()
            {
                yield return Timing.WaitForSeconds(1f);
                // The completion callbacks chain the steps, so the old design scene is fully
                // unloaded before the new one loads, and customization starts only after loading
                // completes.
                SceneManager.UnloadSceneAsync(Main.design).completed += (a) =>
                {
                    Main.LoadDesignScene().completed += (b) =>
                    {
                        Timing.RunCoroutine(StartNewCustomization());
                    };
                };
            }

            IEnumerator<float> StartNewCustomization()
            {
                // Waits one frame after loading completes before starting a new customization and
                // hiding the spinner.
                yield return Timing.WaitForOneFrame;
                EventBridge.Scene.onStartNewCustomization.Invoke();
                EventBridge.Menu.onShowSpinner?.Invoke(false);
                
                yield return Timing.WaitForOneFrame;
                EventBridge.Menu.onHideShowFooterMenu?.Invoke(false);

                yield return Timing.WaitForOneFrame;
                // The footer is told to hide once more, one frame after the first call.
                EventBridge.Menu.onHideShowFooterMenu?.Invoke(false);
            }
        }
       

        private void OnCancelPopUp()
        {
            if(startOverMenuUI.IsVisible())
            {
                startOverMenuUI.Hide();
            }

            if(nameSaveFileUI.IsVisible())
            {
                nameSaveFileUI.Hide();
            }
        }

        private void OnEdiCabDetails()
        {
            EventBridge.Cabinet.onChangeCabinetDetails.Invoke();
            popUpSubMenuUI.HidePopUp();
        }

        private void OnFinished()
        {
            popUpSubMenuUI.HidePopUp();
            nameSaveFileUI.Show();
            // A first name X gives the default name "X's Quote".
            defaultFileName = $"{GlobalWebData.userProfile.firstName}'s Quote";
            localTime = $"{GetTimeStamp().ToLocalTime().ToShortDateString()} {GetTimeStamp().ToLocalTime().ToShortTimeString()}";
            fileName = defaultFileName ?? "";
            // Prefills the field and focuses it; fileName keeps the default unless onEndEdit later
            // reports a new value.
            nameSaveFileUI.GetFileNameInputField().text = fileName;
            nameSaveFileUI.GetFileNameInputField().ActivateInputField();
            // Uses the custom format month/day/two-digit year and 24-hour time; the "/" in the
            // format is replaced by the current culture's date separator.
            timeStamp = GetTimeStamp().ToUniversalTime().ToString("MM/dd/yy HH:mm:ss") ?? "";
        }

        private void OnOpenCloseButton(bool toggle)
        {
            // A true toggle value fades the dimmer in and a false one fades it out.
            dimmer.TweenFade(toggle);
        }

        private void OnConfirmSaveFile()
        {
            DoSaveFile(false);
        }

        /// <summary>
        /// The order matters: textures are cleared and the optional quote fields are copied first,
        /// then the spinner shows, then the screenshot handler fills textures, and only then does
        /// the save handler get the name, stamp, images and submit flag.
        /// </summary>
        private void DoSaveFile(bool submit)
        {
            textures.Clear();
            SetOptionalQuoteData();
            EventBridge.Menu.onShowSpinner?.Invoke(true);
            EventBridge.Server.onTakeScreenShots?.Invoke(ref textures);
            EventBridge.Server.onSaveSaveData?.Invoke(fileName, timeStamp, textures, submit);
        }

        private void OnChangeFileName(string value)
        {
            // A null value is stored as an empty string, so the save never gets a null name.
            fileName = value ?? "";
        }

        private void OnGoToSubmitPage()
        {
            nameSaveFileUI.Hide();
            submitSaveFileUI.Show();
        }

        private void OnCloseSuccessFullUI()
        {
            successfulSubmissionUI.Hide();
        }

        /// <summary>
        /// The four edit handlers store values as soon as a field finishes editing; the submit
        /// button reads all four fields again anyway.
        /// </summary>
        private void OnEditBusinessName(string value)
        {
            buildingDetails.buildingName = value;
        }

        private void OnEditBusinessAddress(string value)
        {
            buildingDetails.buildingAddress = value;
        }

        private void OnEditBusinessOwner(string value)
        {
            buildingDetails.buildingOwner = value;
        }

        private void OnEditNumberOfElevators(string value)
        {
            buildingDetails.numberOfElevators = value;
        }

        private void OnSubmitPageBackButton()
        {
            submitSaveFileUI.Hide();
            nameSaveFileUI.Show();
        }

        /// <summary>
        /// Raised by the server code after a submission succeeds; it replaces the submit page with
        /// the success dialog.
        /// </summary>
        private void OnSuccesfulSubmission()
        {
            submitSaveFileUI.Hide();
            successfulSubmissionUI.Show();
        }

        private void OnSuccessBackButton()
        {
            successfulSubmissionUI.Hide();
            nameSaveFileUI.Show();
        }

        private void OnSubmitPageSubmitButton()
        {
            // Reads the inputs directly so that text whose editing never ended is still included.
            buildingDetails.buildingName = submitSaveFileUI.businessNameInput.text;
            buildingDetails.buildingAddress = submitSaveFileUI.businessAddressInput.text;
            buildingDetails.buildingOwner = submitSaveFileUI.businessOwnerInput.text;
            buildingDetails.numberOfElevators = submitSaveFileUI.numberOfElevatorsInput.text;
            // The details are stored both as the global building details and in the matching quote
            // fields, so the quote sent by DoSaveFile contains them.
            GlobalWebData.buildingDetails = buildingDetails;
            GlobalWebData.quoteData.buildingName = buildingDetails.buildingName;
            GlobalWebData.quoteData.buildingAddress = buildingDetails.buildingAddress;
            GlobalWebData.quoteData.buildingOwner = buildingDetails.buildingOwner;
            GlobalWebData.quoteData.numberOfElevators = buildingDetails.numberOfElevators;

            // When the toggle is off, stored details are deleted rather than just left unsaved, so
            // they are not offered again.
            if (rememberBusinessDetails)
            {
                PlayerPrefsUtil.SaveBuildingDetails(GlobalWebData.buildingDetails);
            }
            else
            {
                PlayerPrefsUtil.DeleteBusinessDetails();
            }

            DoSaveFile(true);
        }

        private void OnRememberForFutureDesigns(bool isOn)
        {
            rememberBusinessDetails = isOn;
        }

        /// <summary>
        /// Copies the current optional item choices into the quote data on every save, so the saved
        /// quote matches the latest selection.
        /// </summary>
        private void SetOptionalQuoteData()
        {
            GlobalWebData.quoteData.cladDoor = GlobalWebData.optionalItems.cladDoor;
            GlobalWebData.quoteData.cladFrontReturn = GlobalWebData.optionalItems.cladFrontReturn;
            GlobalWebData.quoteData.cladTransom = GlobalWebData.optionalItems.cladTransom;
            GlobalWebData.quoteData.cladDoorPosts = GlobalWebData.optionalItems.cladDoorPosts;
            GlobalWebData.quoteData.includePadPins = GlobalWebData.optionalItems.includePadPins;
            GlobalWebData.quoteData.includeProtectivePads = GlobalWebData.optionalItems.includeProtectivePads;
            GlobalWebData.quoteData.floor = GlobalWebData.optionalItems.floor;
            GlobalWebData.quoteData.noFloor = GlobalWebData.optionalItems.noFloor;
            GlobalWebData.quoteData.supplyOnly = GlobalWebData.optionalItems.supplyOnly;
            GlobalWebData.quoteData.supplyInstall = GlobalWebData.optionalItems.supplyInstall;
        }
        #endregion
    }
}
