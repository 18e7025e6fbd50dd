/*
 * Drives the login form: it takes email and password from the input fields, sends them to
 * VelvavanWeb.LogIn, and on success stores the user in GlobalWebData. It then chains profile,
 * quote and notification requests before moving the menu to the home hub. Guest credentials skip
 * the profile and quote steps. Every request shares ErrorHandler, which hides the spinner and
 * shows the error. Quote lists fill the PDF page and, on desktop, the home page; a reload-saves
 * event clears both and fetches them again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Quamelio;

namespace Quamelio
{
public class LoginUI : QuamelioUI
{
    //Auto finds for other UI's for setting back on login reset
    [QuamelioHeader]
    [ReadOnlyInInspector][AutoFindComponent(AutoFindMode.Scene, false)] [SerializeField] protected MenuManagerUI m_MenuManagerUI;
    [ReadOnlyInInspector][AutoFindComponent(AutoFindMode.Scene, true)] [SerializeField] protected HomeHubUI m_HomeHubUI;
    [ReadOnlyInInspector][AutoFindComponent(AutoFindMode.Scene, true)] [SerializeField] protected FooterMenuUI m_FooterUI;
    [ReadOnlyInInspector][AutoFindComponent(AutoFindMode.Scene, true)] [SerializeField] protected PdfUI m_PdfUI;
    [ReadOnlyInInspector][AutoFindComponent(AutoFindMode.Scene, true)] [SerializeField] protected HomeUI m_HomeUI;
    [ReadOnlyInInspector][AutoFindComponent(AutoFindMode.Scene, true)] [SerializeField] protected ResetPasswordUI m_ResetPasswordUI;

    [Space(10)]

    [SerializeField] Button loginButton;
    [SerializeField] Button forgetPWButton;
    [SerializeField] Toggle rememberMeToggle;
    [SerializeField] TMP_InputField emailInput;
    [SerializeField] TMP_InputField passwordInput;
    [SerializeField] TMP_Text errorDisplayer;

    /// <summary>
    /// Hold the credentials last committed by the fields through onEndEdit, or passed to SetLogin;
    /// OnLogin reads these rather than the fields' live text.
    /// </summary>
    private string emailText;
    private string passwordText;
    protected override void Awake()
    {
        base.Awake();

        m_ResetPasswordUI.gameObject.SetActive(true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Listeners are added here and removed in OnDisable, so re-enabling the page does not
        // stack duplicate handlers.
        loginButton.onClick.AddListener(OnLogin);
        forgetPWButton.onClick.AddListener(OnPasswordReset);
        emailInput.onEndEdit.AddListener(OnEmailEdit);
        passwordInput.onEndEdit.AddListener(OnPasswordEdit);
        EventBridge.Server.onReloadSaves += OnReloadSaves;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        loginButton.onClick.RemoveListener(OnLogin);
        forgetPWButton.onClick.RemoveListener(OnPasswordReset);
        emailInput.onEndEdit.RemoveListener(OnEmailEdit);
        passwordInput.onEndEdit.RemoveListener(OnPasswordEdit);
        EventBridge.Server.onReloadSaves -= OnReloadSaves;
    }

    /// <summary>
    /// Sets the credentials directly and submits at once, bypassing the input fields, which keep
    /// their current text.
    /// </summary>
    public void SetLogin(string email, string password)
    {
        emailText = email;
        passwordText = password;
        OnLogin();
    }

    public void ClearLogin()
    {
        emailText = null;
        passwordText = null;
        emailInput.text = "";
        passwordInput.text = "";
    }

    private void OnLogin()
    {
        EventBridge.Menu.onShowSpinner.Invoke(true);

        // Guest mode needs both values to equal "guest" ignoring case, so "Guest" and "GUEST" also
        // count; a null email or password gives false.
        GlobalWebData.isGuest = string.Equals(emailText, "guest", System.StringComparison.OrdinalIgnoreCase) && string.Equals(passwordText, "guest", System.StringComparison.OrdinalIgnoreCase);
        VelvavanWeb.LogIn(emailText, passwordText, GlobalWebData.isGuest, (user) =>
        {
            GlobalWebData.user = user;

            //Toggle control for remember me, to disable tokens from previous logins.
            if (rememberMeToggle.isOn)
            {
                // MenuManagerUI.OnStateActive checks for this "Token" key at startup to attempt a
                // remembered login.
                PlayerPrefs.SetString("Token", user.apiToken);
            }
            else
            {
                PlayerPrefs.DeleteKey("Token");
            }
            PlayerPrefs.Save();
            // Guests go straight to the hub after requesting notifications, and the spinner hides
            // here because no profile or quote request follows on this path.
            if (GlobalWebData.isGuest)
            {
                VelvavanWeb.GetNotificationsAll(user, GlobalWebData.isGuest, OnNotificationsSuccess, ErrorHandler);
                EventBridge.Menu.onShowSpinner.Invoke(false);
                m_MenuManagerUI.AddToPageStack(m_HomeHubUI);
                m_FooterUI.Show();
            }
            else
            {
                // Non-guests continue in OnProfileSuccess; the spinner stays up until the quotes
                // arrive, the profile is refused, or a request fails.
                VelvavanWeb.GetUserProfile(user.apiToken, GlobalWebData.isGuest, OnProfileSuccess, ErrorHandler);
            }
        }, ErrorHandler);
    }

    /// <summary>
    /// Public so MenuManagerUI's remembered login can reuse it. On desktop a non-elevated profile
    /// is refused: the error shows, the login page is pushed if it isn't already visible, and the
    /// chain stops before GlobalWebData is touched.
    /// </summary>
    public void OnProfileSuccess(UserProfile userProfile)
    {
        //Redundant Login Validation
        if(Main.layout == Layout.Desktop && !userProfile.isElevated)
        {
            errorDisplayer.text = "Your account does not have access. Please contact admin.";
            if (!IsVisible())
            {
                m_MenuManagerUI.AddToPageStack(this);
            }
            EventBridge.Menu.onShowSpinner.Invoke(false);
            return;
        }

        // The profile's userType is set on the user read from GlobalWebData, written back, and
        // that updated user is then sent with the quote request.
        User user = GlobalWebData.user;
        user.userType = userProfile.userType;
        GlobalWebData.user = user;
        GlobalWebData.userProfile = userProfile;
        m_MenuManagerUI.AddToPageStack(m_HomeHubUI);
        m_FooterUI.Show();

        VelvavanWeb.GetAllQuotes(user, false, OnGetAllQuotesSuccess, ErrorHandler);
    }

    private void OnGetAllQuotesSuccess(List<UserQuote> userQuotes)
    {
        // Notifications are requested first and the spinner hides. Quotes fill the PDF page on
        // every layout, but only on desktop are they cached in GlobalWebData and shown on the home
        // page.
        VelvavanWeb.GetNotificationsAll(GlobalWebData.user, false, OnNotificationsSuccess, ErrorHandler);
        EventBridge.Menu.onShowSpinner.Invoke(false);
        m_PdfUI.SetupPrefabs(userQuotes);

        if (Main.layout == Layout.Desktop)
        {
            GlobalWebData.userQuotes = userQuotes;
            m_HomeUI.SetupPrefabs(userQuotes);
        }
    }

    private void OnNotificationsSuccess(List<Notification> notifications)
    {
        EventBridge.Server.onPostNotifications?.Invoke(notifications);
    }

    /// <summary>
    /// Shared failure path for every request in the login chain, including the GetAllQuotes call
    /// from OnReloadSaves.
    /// </summary>
    private void ErrorHandler(UnityWebRequest request, string error, QuamelioWeb.JsonResult jsonResult, object callbackData)
    {
        EventBridge.Menu.onShowSpinner.Invoke(false);
        QuamelioLog.LogError(error);
        errorDisplayer.text = error;
    }

    private void OnReloadSaves()
    {
        //Hide save prefabs to load new ones
        m_PdfUI.RemoveAllSaves();
        m_HomeUI.RemoveAllSaves();
        // Refetches with the stored user; the result goes through OnGetAllQuotesSuccess as at
        // login, which also requests notifications again.
        VelvavanWeb.GetAllQuotes(GlobalWebData.user, false, OnGetAllQuotesSuccess, ErrorHandler);
    }

    private void OnPasswordReset()
    {
        m_ResetPasswordUI.Show();
    }

    private void OnEmailEdit(string text)
    {
        emailText = text;
    }

    private void OnPasswordEdit(string text)
    {
        passwordText = text;
    }

    protected override void DoHide()
    {
        base.DoHide();
        // Clearing the selection keeps keyboard focus off a field on the hidden page.
        EventSystem.current.SetSelectedGameObject(null);
    }

    protected override void DoShow()
    {
        base.DoShow();
        if (emailInput.gameObject != null)
        {
            // Focuses the email field when the page appears, so typing goes there first.
            EventSystem.current.SetSelectedGameObject(emailInput.gameObject);
        }
    }

    public void SetErrorText(string text)
    {
        errorDisplayer.text = text;
    }
}
}
