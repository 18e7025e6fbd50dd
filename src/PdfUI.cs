/*
 * Lists the user's saved quotes as instantiated entries, orders them by a chosen sort mode, and
 * runs a form that submits business details with a selected save. SetupPrefabs creates one entry
 * per quote and starts a cover-image download for each; when a download finishes or fails, the
 * entry is filled in, added to m_UserSaves and the list is re-sorted. SortFiles stores the mode
 * that the SortFilesList comparer reads, then moves each entry's sibling index to match. OnEnable
 * picks the content parent by layout and adds the listeners that OnDisable removes, so it must run
 * before SetupPrefabs or RemoveAllSaves. On submit, the form text goes into buildingDetails and
 * GlobalWebData, is saved to or deleted from PlayerPrefs, and the quote is then updated on the
 * server.
 */
using DG.Tweening;
using Michsky.MUIP;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Quamelio.QuamelioWeb;

namespace Quamelio
{
   public class PdfUI : QuamelioUI
   {
      [QuamelioHeader]
      [SerializeField, ReadOnlyInInspector, AutoFindComponent(AutoFindMode.Scene, true)] protected HomeHubUI m_HomeHub;

      [SerializeField] private GameObject savePrefab;
      [SerializeField] private SubmitSaveFileUI submitSaveFileUI;
      [SerializeField] private SuccessfulSubmissionUI successfulSubmissionUI;
      [SerializeField] private Transform mobileContentObject;
      [SerializeField] private Transform desktopContentObject;
      [SerializeField] private Button backButton;
      [SerializeField] private GameObject guestModeSaveData;
      /// <summary>
      /// Set only in OnEnable from Main.layout, to the desktop or mobile parent; every entry is
      /// instantiated under it.
      /// </summary>
      private Transform contentObject;
      /// <summary>
      /// Sort mode read by SortFilesList, since List.Sort passes the comparer only the two items.
      /// </summary>
      private int m_SortedBy;
      /// <summary>
      /// When true, the desktop back button opens UsersListUI instead of HomeUI.
      /// </summary>
      private bool m_ClientPdfsBackButton = false;
      /// <summary>
      /// Filled by the form's end-edit handlers and again from the field text on submit.
      /// </summary>
      private BuildingDetails buildingDetails;


      [QuamelioHeader("Desktop Only", 14, "cyan")]
      [SerializeField] private TMP_Dropdown m_SortBy;

      /// <summary>
      /// An entry is added only when its cover request completes, so this list can hold fewer items
      /// than the instantiated children for a while.
      /// </summary>
      private List<SaveFilePrefab> m_UserSaves = new List<SaveFilePrefab>();
      /// <summary>
      /// Starts true and follows the remember toggle; on submit it decides whether details are
      /// saved to or deleted from PlayerPrefs.
      /// </summary>
      private bool rememberBusinessDetails = true;

      protected override void Awake()
      {
         base.Awake();

         submitSaveFileUI.gameObject.SetActive(true);
         successfulSubmissionUI.gameObject.SetActive(true);
      }

      protected override void OnEnable()
      {
         base.OnEnable();

         // Only the desktop layout wires the back button and sort dropdown; mobile hides the back
         // button. Both layouts set contentObject.
         switch (Main.layout)
         {
            case Layout.Desktop:
               backButton.onClick.AddListener(OnBackButtonClick);
               m_SortBy.onValueChanged.AddListener(OnSorted);
               contentObject = desktopContentObject;
               break;
            case Layout.Mobile:
               backButton.gameObject.SetActive(false);
               contentObject = mobileContentObject;
               break;
         }

         #region Submit Save File Page
         submitSaveFileUI.businessNameInput.onEndEdit.AddListener(OnEditBusinessName);
         submitSaveFileUI.businessAddressInput.onEndEdit.AddListener(OnEditBusinessAddress);
         submitSaveFileUI.businessOwnerInput.onEndEdit.AddListener(OnEditBusinessOwner);
         submitSaveFileUI.numberOfElevatorsInput.onEndEdit.AddListener(OnEditNumberOfElevators);

         submitSaveFileUI.backButton.onClick.AddListener(OnSubmitPageBackButton);
         submitSaveFileUI.submitFileButton.onClick.AddListener(OnSubmitPageSubmitButton);
         submitSaveFileUI.rememberForFutureDesigns.onValueChanged.AddListener(OnRememberForFutureDesigns);

         // The success back button carries two listeners: one hides the submit menu and the other
         // hides the success panel.
         successfulSubmissionUI.backButton.onClick.AddListener(OnSuccessBackButton);
         successfulSubmissionUI.backButton.onClick.AddListener(OnCloseSuccessFullUI);
         #endregion

      }

      protected override void OnDisable()
      {
         // Mirrors OnEnable, which added these two listeners only on desktop.
         if (Main.layout == Layout.Desktop)
         {
            backButton.onClick.RemoveListener(OnBackButtonClick);
            m_SortBy.onValueChanged.RemoveListener(OnSorted);
         }

         base.OnDisable();
         #region Submit Save File Page
         submitSaveFileUI.businessNameInput.onEndEdit.RemoveListener(OnEditBusinessName);
         submitSaveFileUI.businessAddressInput.onEndEdit.RemoveListener(OnEditBusinessAddress);
         submitSaveFileUI.businessOwnerInput.onEndEdit.RemoveListener(OnEditBusinessOwner);
         submitSaveFileUI.numberOfElevatorsInput.onEndEdit.RemoveListener(OnEditNumberOfElevators);

         submitSaveFileUI.backButton.onClick.RemoveListener(OnSubmitPageBackButton);
         submitSaveFileUI.submitFileButton.onClick.RemoveListener(OnSubmitPageSubmitButton);
         submitSaveFileUI.rememberForFutureDesigns.onValueChanged.RemoveListener(OnRememberForFutureDesigns);

         successfulSubmissionUI.backButton.onClick.RemoveListener(OnSuccessBackButton);
         successfulSubmissionUI.backButton.onClick.RemoveListener(OnCloseSuccessFullUI);
         #endregion
      }

      /// <summary>
      /// Each save gets an entry right away, but it is set up later inside the cover-image
      /// callbacks. The spinner is shown once per save and hidden once per callback.
      /// </summary>
      public void SetupPrefabs(List<UserQuote> saves)
      {
         if (saves.Count > 0)
         {
            foreach (var save in saves)
            {
               //Initialize a all variables for each children under the parent
               GameObject saveObj = Instantiate(savePrefab, contentObject);
               SaveFilePrefab saveFile = saveObj.GetComponent<SaveFilePrefab>();
               string saveData = MiniJSON.Json.Serialize(save.data);
               EventBridge.Menu.onShowSpinner.Invoke(true);
               StartCoroutine(VelvavanWeb.GetCoverPhoto(save.coverImageEndpoint, (Texture2D texture) =>
               {
                  // Builds a sprite covering the whole texture, pivoted at its centre, at 100
                  // pixels per unit.
                  Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
                  saveFile.SetupPrefab(save.id, saveData, save.name, save.pdfEndpoint, save.completed, sprite);
                  m_UserSaves.Add(saveFile);
                  if (m_SortBy != null) SortFiles(m_SortBy.value);
                  EventBridge.Menu.onShowSpinner.Invoke(false);

               }, () =>
               {
                  // The failure callback sets up the entry without a cover sprite, so it is still
                  // listed and sorted.
                  saveFile.SetupPrefab(save.id, saveData, save.name, save.pdfEndpoint, save.completed);
                  m_UserSaves.Add(saveFile);
                  if (m_SortBy != null) SortFiles(m_SortBy.value);

                  EventBridge.Menu.onShowSpinner.Invoke(false);
               }));
            }

            // Sets the dropdown to mode 2, newest first. On desktop this fires OnSorted while the
            // list is still short, so SortFiles returns early; each later callback re-sorts with
            // this value.
            if (m_SortBy != null)
               m_SortBy.value = 2;
         }
         else
         {
            // With no saves there are no callbacks to hide the spinner, so it is hidden here.
            EventBridge.Menu.onShowSpinner.Invoke(false);
         }
      }

      /// <summary>
      /// Destroys every SaveFilePrefab object under the content parent and empties the tracking
      /// list. Unity's Destroy takes effect at the end of the frame.
      /// </summary>
      public void RemoveAllSaves()
      {
         foreach (Component comp in contentObject.GetComponentsInChildren(typeof(SaveFilePrefab)))
         {
            Destroy(comp.gameObject);
         }
         m_UserSaves.Clear();
      }

      protected override void DoShow()
      {
         base.DoShow();
         // The guest notice is visible only while the user is a guest.
         guestModeSaveData.SetActive(GlobalWebData.isGuest);
      }

      #region Save List
      /// <summary>
      /// Only forgets the entries; their objects stay in the scene.
      /// </summary>
      public void ClearSavesList()
      {
         m_UserSaves.Clear();
      }

      public void AddSaveToList(SaveFilePrefab save)
      {
         m_UserSaves.Add(save);
      }

      public void RemoveSaveFromList(SaveFilePrefab save)
      {
         m_UserSaves.Remove(save);
      }
      #endregion

      #region Submit Save File
      private void DoSubmitFile(bool submit)
      {
         EventBridge.Menu.onShowSpinner?.Invoke(true);
         // Sends the selected save's ID and file name with true and nulls for the other fields. On
         // success it closes the submit menu, shows the success panel and raises a reload of the
         // saves.
         VelvavanWeb.UpdateQuote(GlobalWebData.user, submitSaveFileUI.GetSaveFileToSubmit().GetSaveID(), submitSaveFileUI.GetSaveFileToSubmit().GetFileName(), null, null, true, null, null, null, null, null, null, null, null, () => {
            EventBridge.Menu.onShowHideMenu?.Invoke(typeof(SubmitSaveFileUI), false);
            successfulSubmissionUI.Show();
            EventBridge.Server.onReloadSaves?.Invoke();
         },
         ErrorHandler);
      }

      /// <summary>
      /// Hides the spinner and logs the error; the submit panel stays open.
      /// </summary>
      private void ErrorHandler(UnityWebRequest request, string error, JsonResult jsonResult, object callbackData)
      {
         EventBridge.Menu.onShowSpinner.Invoke(false);
         QuamelioLog.LogError(error);
      }
      void OnEditBusinessName(string value)
      {
         buildingDetails.buildingName = value;
      }

      void OnEditBusinessAddress(string value)
      {
         buildingDetails.buildingAddress = value;
      }

      void OnEditBusinessOwner(string value)
      {
         buildingDetails.buildingOwner = value;

      }

      void OnEditNumberOfElevators(string value)
      {
         buildingDetails.numberOfElevators = value;
      }

      void OnSubmitPageBackButton()
      {
         submitSaveFileUI.Hide();
      }

      private void OnSuccesfulSubmission()
      {
         EventBridge.Menu.onShowHideMenu?.Invoke(typeof(SubmitSaveFileUI), false);
         successfulSubmissionUI.Show();
      }

      void OnSuccessBackButton()
      {
         EventBridge.Menu.onShowHideMenu?.Invoke(typeof(SubmitSaveFileUI), false);
      }

      void OnCloseSuccessFullUI()
      {
         successfulSubmissionUI.Hide();
      }
      #endregion

      #region Submit Save File Page (Bottom Left Submit Button)
      /// <summary>
      /// Reads each field's current text directly, so the submitted values match the screen even if
      /// an end-edit event has not fired.
      /// </summary>
      void OnSubmitPageSubmitButton() //This relates to Inputs located at the bottom left corner of the Submit Save File page
      {
         buildingDetails.buildingName = submitSaveFileUI.businessNameInput.text;
         buildingDetails.buildingAddress = submitSaveFileUI.businessAddressInput.text;
         buildingDetails.buildingOwner = submitSaveFileUI.businessOwnerInput.text;
         buildingDetails.numberOfElevators = submitSaveFileUI.numberOfElevatorsInput.text;

         GlobalWebData.buildingDetails = buildingDetails;
         GlobalWebData.quoteData.buildingName = buildingDetails.buildingName;
         GlobalWebData.quoteData.buildingAddress = buildingDetails.buildingAddress;
         GlobalWebData.quoteData.buildingOwner = buildingDetails.buildingOwner;
         GlobalWebData.quoteData.numberOfElevators = buildingDetails.numberOfElevators;

         // Unchecking remember deletes any stored details, so the form will not be pre-filled next
         // time.
         if (rememberBusinessDetails)
         {
            PlayerPrefsUtil.SaveBuildingDetails(GlobalWebData.buildingDetails);
         }
         else
            PlayerPrefsUtil.DeleteBusinessDetails();

         DoSubmitFile(true);
      }

      void OnRememberForFutureDesigns(bool isOn)
      {
         rememberBusinessDetails = isOn;
      }


      /// <summary>
      /// Hides this page after showing the page chosen by m_ClientPdfsBackButton.
      /// </summary>
      void OnBackButtonClick()
      {
         //Reverse back to the previous page that the guest clicked from.
         if (m_ClientPdfsBackButton)
         {
            FindObjectOfType<UsersListUI>(true).Show();
         }
         else
         {
            FindObjectOfType<HomeUI>(true).Show();

         }
         Hide();
      }

      void OnSorted(int sortBy)
      {
         SortFiles(sortBy);
      }
      #endregion

      /// <summary>
      /// With zero or one entry it returns before storing sortBy, so m_SortedBy keeps its previous
      /// mode. After sorting, list index i becomes sibling index i, so entries appear in list
      /// order, e.g. the third sorted entry gets index 2.
      /// </summary>
      public void SortFiles(int sortBy)
      {
         if (m_UserSaves.Count <= 1)
            return;

         m_SortedBy = sortBy;

         m_UserSaves.Sort(SortFilesList);

         for (int i = 0; i < m_UserSaves.Count; i++)
         {
            m_UserSaves[i].transform.SetSiblingIndex(i);
         }
      }

      /// <summary>
      /// Modes 0 and 1 compare file names ascending and descending; modes 2 and 3 compare
      /// timestamps newest-first and oldest-first; any other value falls back to ascending names.
      /// For example, in mode 2 timestamps 9 and 5 put the 9 entry first, because the arguments are
      /// swapped.
      /// </summary>
      int SortFilesList(SaveFilePrefab save1, SaveFilePrefab save2)
      {
         switch (m_SortedBy)
         {
            //SortFilename abc
            case 0:

               return save1.GetFileName().CompareTo(save2.GetFileName());

            //SortFilename cba
            case 1:

               return save2.GetFileName().CompareTo(save1.GetFileName());

            //Date Updated New to Old
            case 2:

               return save2.GetTimeStamp().CompareTo(save1.GetTimeStamp());

            //Date Updated Old to New
            case 3:

               return save1.GetTimeStamp().CompareTo(save2.GetTimeStamp());

            default:

               return save1.GetFileName().CompareTo(save2.GetFileName());
         }
      }

      /// <summary>
      /// Returns the live list rather than a copy, so callers' changes affect sorting here.
      /// </summary>
      public List<SaveFilePrefab> GetSavesList()
      {
         return m_UserSaves;
      }

      public bool GetClientBackButtonBool()
      {
         return m_ClientPdfsBackButton;
      }

      public void SetClientBackButtonBool(bool value)
      {
         m_ClientPdfsBackButton = value;
      }
   }
}
