/*
 * One row in a list of saved files. SetupPrefab fills it from save data in JSON and from server
 * fields. OnEnable wires the buttons and OnDisable unwires them. Edit sends the parsed data out
 * through the event bridge, and View opens the PDF link. Delete and rename go through the web
 * service: the spinner stays visible until the success callback or ErrorHandler hides it. Submit
 * opens the submit menu and passes this row to it.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using System;

namespace Quamelio
{
    public class SaveFilePrefab : QuamelioMonoBehaviour
    {
        [QuamelioHeader(null, 0, null, true)]
        [SerializeField]
        private Button editButton;

        [SerializeField]
        private Button viewButton;

        [SerializeField]
        private Button deleteButton;

        [SerializeField]
        private Button renameButton;

        [SerializeField]
        private Button viewClientInfoButton;

        [SerializeField]
        private TMP_Text filenameText;

        [SerializeField]
        private TMP_Text timeStampText;

        [SerializeField]
        private TMP_InputField renameInput;

        [SerializeField]
        private Button renameButtonTapName;

        [Space(10)]
        [SerializeField]
        private Image icon;

        [SerializeField]
        private GameObject notSubmitted;

        [SerializeField]
        private GameObject submitted;

        [SerializeField]
        private Button submitButton;

        private string saveData;

        private string pdfURL;

        private string id;

        private DateTime timeStamp;

        private ElevatorStateData m_Data;

        /// <summary>
        /// On the mobile layout the rename and client-info buttons are hidden, though their
        /// listeners stay wired.
        /// </summary>
        void Start()
        {
            //! If Mobile, quick fix for this prefab
            if (Main.layout == Layout.Mobile)
            {
                if (renameButton != null) renameButton.gameObject.SetActive(false);
                if (viewClientInfoButton != null) viewClientInfoButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Listeners are added on every enable and removed in OnDisable, so turning the row off and
        /// on does not register a handler twice.
        /// </summary>
        protected void OnEnable()
        {
            if (editButton != null)
            {
                editButton.onClick.AddListener(OnEdit);
            }

            if (viewButton != null)
            {
                viewButton.onClick.AddListener(OnView);
            }

            if (deleteButton != null)
            {
                deleteButton.onClick.AddListener(OnDelete);
            }

            if (renameButton != null)
            {
                renameButton.onClick.AddListener(OnRename);
            }

            if (viewClientInfoButton != null)
            {
                viewClientInfoButton.onClick.AddListener(OnViewClient);
            }

            if (renameInput != null)
            {
                // onEndEdit fires when editing is committed or the field loses focus, and that
                // starts the server rename.
                renameInput.onEndEdit.AddListener(OnNameRenamed);
            }

            if (renameButtonTapName != null)
            {
                // Tapping the file name starts the same rename as the rename button.
                renameButtonTapName.onClick.AddListener(OnRename);
            }

            if(submitButton != null)
            {
                submitButton.onClick.AddListener(OnSubmitForQuote);
            }
        }

        protected void OnDisable()
        {
            if (editButton != null)
            {
                editButton.onClick.RemoveListener(OnEdit);
            }

            if (viewButton != null)
            {
                viewButton.onClick.RemoveListener(OnView);
            }

            if (deleteButton != null)
            {
                deleteButton.onClick.RemoveListener(OnDelete);
            }

            if (renameButton != null)
            {
                renameButton.onClick.RemoveListener(OnRename);
            }

            if (viewClientInfoButton != null)
            {
                viewClientInfoButton.onClick.RemoveListener(OnViewClient);
            }

            if (renameInput != null)
            {
                renameInput.onEndEdit.RemoveListener(OnNameRenamed);
            }

            if (renameButtonTapName != null)
            {
                renameButtonTapName.onClick.RemoveListener(OnRename);
            }

            if (submitButton != null)
            {
                submitButton.onClick.RemoveListener(OnSubmitForQuote);
            }
        }

        /// <summary>
        /// Every serialized reference used here except icon must be assigned, because only the
        /// sprite is checked before use.
        /// </summary>
        public void SetupPrefab(string saveId, string data, string label, string url, int completedInt, Sprite sprite = null)
        {
            m_Data = JsonUtility.FromJson<ElevatorStateData>(data);
            // The label replaces the file name from the JSON, so Edit loads the data under the
            // name shown in the row.
            m_Data.fileName = label;

            filenameText.text = label;
            pdfURL = url;
            id = saveId;

            bool completed;

            // Any nonzero value counts as submitted, for example 1 or -1.
            if (completedInt == 0) completed = false;
            else completed = true;

            // A failed parse leaves timeStamp at DateTime.MinValue, while the text still shows the
            // raw string.
            DateTime.TryParse(m_Data.timeStamp, out timeStamp);

            timeStampText.text = m_Data.timeStamp;

            submitted.SetActive(completed);
            notSubmitted.SetActive(!completed);

            // A row already submitted cannot be submitted again.
            submitButton.interactable = !completed;

            if (sprite == null) return; // Don't override to an empty sprite
            icon.sprite = sprite;
        }

        private void OnEdit()
        {
            // The row's own m_Data instance is passed, so a listener that changes it also changes
            // what this row sends next time.
            EventBridge.Server.onLoadSaveData?.Invoke(m_Data);
        }

        private void OnView()
        {
            // The link is the web host concatenated directly with the stored relative PDF path.
            Application.OpenURL(VelvavanWeb.Host + pdfURL);
        }

        private void OnDelete()
        {
            // Show Spinner;
            EventBridge.Menu.onShowSpinner.Invoke(true);

            // On success the row is removed from the PdfUI list before the GameObject is
            // destroyed; on failure ErrorHandler only hides the spinner.
            VelvavanWeb.DeleteFile(GlobalWebData.user, id, () =>
            {
                // A PdfUI must exist in the scene, because the result of the lookup is used
                // without a check.
                FindObjectOfType<PdfUI>().RemoveSaveFromList(this);
                Destroy(gameObject);
                EventBridge.Menu.onShowSpinner.Invoke(false);

            }, ErrorHandler);
        }

        private void OnSubmitForQuote()
        {

            // Show Submit For Quote UI Here
            EventBridge.Menu.onShowHideMenu?.Invoke(typeof(SubmitSaveFileUI), true);
            EventBridge.Server.onPrefabToSubmit?.Invoke(this);
        }

        /// <summary>
        /// Shared by delete and rename, so a failure in either hides the spinner and logs the error
        /// text.
        /// </summary>
        private void ErrorHandler(UnityWebRequest request, string error, QuamelioWeb.JsonResult jsonResult, object callbackData)
        {
            EventBridge.Menu.onShowSpinner.Invoke(false);
            QuamelioLog.LogError(error);
        }

        /// <summary>
        /// Swaps the label for the input field and gives it focus, so typing starts at once.
        /// </summary>
        private void OnRename()
        {
            filenameText.gameObject.SetActive(false);
            renameInput.gameObject.SetActive(true);
            renameInput.Select();
            renameInput.ActivateInputField();
        }

        private void OnNameRenamed(string newName)
        {
            EventBridge.Menu.onShowSpinner?.Invoke(true);
            // Only the name is sent. The label, the saved data and the swap back to the label
            // happen only on success, so after a failure the input field stays open.
            VelvavanWeb.UpdateQuote(GlobalWebData.user, id, newName, null, null, false, null, null, null, null, null, null, null, null, () =>
            {
                filenameText.text = newName;
                m_Data.fileName = newName;
                filenameText.gameObject.SetActive(true);
                renameInput.gameObject.SetActive(false);
                EventBridge.Menu.onShowSpinner?.Invoke(false);
            }, ErrorHandler);
        }

        private void OnViewClient()
        {
            UserProfile profile = default(UserProfile);
            UserUI userUI = FindObjectOfType<UserUI>();
            PdfUI pdfUI = FindObjectOfType<PdfUI>();

            userUI.SetUserInfo(profile);
            // The PdfUI is hidden and the user UI is shown with the PdfUI as its back target.
            pdfUI.Hide(default);
            userUI.UIShowWithBack(pdfUI);
        }

        /// <summary>
        /// Returns the displayed label, which follows successful renames.
        /// </summary>
        public string GetFileName()
        {
            return filenameText.text;
        }

        public DateTime GetTimeStamp()
        {
            return timeStamp;
        }

        public string GetSaveID()
        {
            return id;
        }
    }
}
