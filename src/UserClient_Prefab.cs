/*
 * Drives one row of the client list. A caller sets the displayed name and the client's profile,
 * and the row's button asks the web layer for that client's quotes. The request pairs the client's
 * id with the signed-in user's API token and user type, and a spinner is shown while it runs. On
 * success the PDF view is cleared, filled with the returned quotes and shown in place of the
 * client list, which is hidden. On failure the spinner is turned off and the error is logged.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Quamelio
{
    // One row of the client list: the client's name; its button opens that client's designs.
    public class UserClient_Prefab : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [SerializeField, ReadOnlyInInspector, AutoFindComponent(AutoFindMode.Child)] private TMP_Text nameText;
        [SerializeField, ReadOnlyInInspector, AutoFindComponent(AutoFindMode.Self)] private Button openButton;

        private UserProfile m_Profile;

        private void OnEnable()
        {
            openButton.onClick.AddListener(OnOpenDesigns);
        }

        private void OnDisable()
        {
            openButton.onClick.RemoveListener(OnOpenDesigns);
        }

        public void SetUserName(string name)
        {
            nameText.text = name;
        }

        public void SetProfile(UserProfile profile)
        {
            m_Profile = profile;
        }

        public UserProfile GetProfile()
        {
            return m_Profile;
        }

        private void OnOpenDesigns()
        {
            // SetProfile must have run before this, since the client id comes from m_Profile.
            User client = new User
            {
                id = m_Profile.id,
                apiToken = GlobalWebData.user.apiToken,
                userType = GlobalWebData.user.userType
            };

            EventBridge.Menu.onShowSpinner?.Invoke(true);
            VelvavanWeb.GetAllQuotes(client, true, OnGetClientQuotesSuccess, ErrorHandler);
        }

        private void OnGetClientQuotesSuccess(List<UserQuote> quotes)
        {
            PdfUI pdfUI = FindObjectOfType<PdfUI>(true);
            pdfUI.RemoveAllSaves();
            pdfUI.SetupPrefabs(quotes); // turns the spinner off once the covers are in

            FindObjectOfType<UsersListUI>(true).Hide();
            pdfUI.Show();
        }

        private void ErrorHandler(UnityWebRequest request, string error, QuamelioWeb.JsonResult jsonResult, object callbackData)
        {
            EventBridge.Menu.onShowSpinner?.Invoke(false);
            QuamelioLog.LogError(error);
        }
    }
}
