/*
 * Keeps a stack of menu pages: pushing hides the current top and shows the new page, and popping
 * hides the top and shows the page below. The back button follows whether more than one page is
 * stacked, and AddToPageStack hides it, with the logo, whenever the home hub is visible. When the
 * state machine activates it, it routes startup by layout and by whether a "Token" was saved. It
 * then either restores a remembered login through LoginUI.OnProfileSuccess or opens the welcome or
 * login page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Quamelio;

namespace Quamelio
{
public class MenuManagerUI : QuamelioUI, IState
{
    [QuamelioHeader]
    [ReadOnlyInInspector][AutoFindComponent(AutoFindMode.Child)] [SerializeField] private QuamelioUI[] allPages;
    [SerializeField] private Button backButton;
    [SerializeField] private GameObject logo;
    /// <summary>
    /// The top is the page currently shown; ResetStack empties it without hiding anything, so the
    /// next push hides no page.
    /// </summary>
    private Stack<QuamelioUI> pageStack = new();

    protected override void Awake()
    {
        base.Awake();

        foreach (QuamelioUI quamelioUI in allPages)
        {
            quamelioUI.gameObject.SetActive(true);
        }

        if (logo != null)
        {
            logo.SetActive(true);
        }

        if (backButton != null)
        {
            backButton.gameObject.SetActive(true);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        backButton.onClick.AddListener(PopFromPageStack);
        EventBridge.Menu.onQuitToMenu += OnQuitToMenu;
        EventBridge.Server.onLoadSaveData += HideOnLoadSaveData;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        backButton.onClick.RemoveListener(PopFromPageStack);
        EventBridge.Menu.onQuitToMenu -= OnQuitToMenu;
        EventBridge.Server.onLoadSaveData -= HideOnLoadSaveData;
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Returns the first page in allPages whose GameObject carries a PageType component; if none
    /// does, it logs an error and returns null.
    /// </summary>
    public PageType FindPage<PageType>() where PageType : QuamelioUI
    {
        //Find the page called
        foreach (QuamelioUI ui in allPages)
        {
            PageType foundPage;

            if (ui.TryGetComponent(out foundPage))
            {
                return foundPage;
            }
        }

        Debug.LogError("No page was found in array of all pages, PageType");
        return null;
    }

    public void AddToPageStack(QuamelioUI obj)
    {
        if (pageStack.Count > 0)
        {
            pageStack.Peek().Hide();
        }

        pageStack.Push(obj);
        obj.Show();

        // Example: with [Welcome] stacked, pushing Login gives a count of 2, so the back button
        // shows. Once HomeHubUI is pushed and visible, the back button and logo hide whatever the
        // count. Expects a HomeHubUI among allPages.
        if (!FindPage<HomeHubUI>().IsVisible())
        {
            backButton.gameObject.SetActive(pageStack.Count > 1);
        }
        else
        {
            backButton.gameObject.SetActive(false);
            if (logo != null)
            {
                logo.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Popping an empty stack does nothing; if one page is left after the pop, the back button
    /// hides.
    /// </summary>
    public void PopFromPageStack()
    {
        if (pageStack.Count > 0)
        {
            pageStack.Pop().Hide();
            if (pageStack.Count > 0)
            {
                pageStack.Peek().Show();
            }
        }

        backButton.gameObject.SetActive(pageStack.Count > 1);

    }

    public void ResetStack()
    {
        pageStack.Clear();
    }

    protected override void DoShow()
    {
        // Cabinet state is broadcast before the base show runs.
        EventBridge.Cabinet.onIsCabActive.Invoke(GetIfCabIsActive());
        base.DoShow();
    }

    protected override void DoHide()
    {
        base.DoHide();
        EventBridge.Menu.onHideShowFooterMenu?.Invoke(false);
    }

    //Checks if a cabinet manager is active, accounts for multiple camera systems by checking all instances
    private bool GetIfCabIsActive()
    {
        // isActive is overwritten on each pass, so the result follows the last instance found;
        // finding none gives false.
        CabinetManager[] cabManager = FindObjectsOfType<CabinetManager>(false);
        bool isActive = false;

        foreach (CabinetManager cab in cabManager)
        {
            if (cab.gameObject.activeSelf)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
        }
        return isActive;
    }

    /// <summary>
    /// Rebuilds the user from the stored token and cached profile, then requests the profile.
    /// Success continues in LoginUI.OnProfileSuccess, and failure pushes the login page with an
    /// expired-login message.
    /// </summary>
    private void GetRememberedProfile()
    {
        LoginUI loginUI = FindPage<LoginUI>();
        EventBridge.Menu.onShowSpinner.Invoke(true);
        GlobalWebData.user = GetUser();
        VelvavanWeb.GetUserProfile(PlayerPrefs.GetString("Token"), GlobalWebData.isGuest, loginUI.OnProfileSuccess, (request, error, jsonResult, callBackData) =>
        {
            AddToPageStack(FindPage<LoginUI>());
            EventBridge.Menu.onShowSpinner.Invoke(false);
            QuamelioLog.LogError(error);
            loginUI.SetErrorText("Your log in has expired, please sign in again.");
        });
    }

    //Get saved user profile from player prefs
    private User GetUser()
    {
        // Only apiToken comes from PlayerPrefs; the other fields are taken from
        // GlobalWebData.userProfile as it stands now.
        return new User
        {
            apiToken = PlayerPrefs.GetString("Token"),
            email = GlobalWebData.userProfile.email,
            id = GlobalWebData.userProfile.id,
            isValid = GlobalWebData.userProfile.isValid,
            userType = GlobalWebData.userProfile.userType
        };

    }

    private void OnQuitToMenu()
    {
        Show();
    }

    /// <summary>
    /// Any save-data load hides the whole menu; OnQuitToMenu shows it again.
    /// </summary>
    private void HideOnLoadSaveData(ElevatorStateData data)
    {
        Hide();
    }

    #region IState management

    public event StateChange.Handler onChangeState;

    public void OnStateBegin()
    {
    }

    public void OnStateActive()
    {

        //In the boot scene, if app wasn't logged in
        if (Main.layout == Layout.Mobile)
        {
            // On mobile the welcome page is pushed first either way; a saved token also starts the
            // remembered login, which pushes the login page on top if it fails.
            if (PlayerPrefs.HasKey("Token"))
            {
                AddToPageStack(FindPage<WelcomeUI>());
                GetRememberedProfile();
            }
            else
            {
                AddToPageStack(FindPage<WelcomeUI>());
            }

        }
        else if (Main.layout == Layout.Desktop)
        {
            // On desktop a saved token skips the login page unless the remembered login fails.
            if (PlayerPrefs.HasKey("Token"))
            {
                 GetRememberedProfile();
            }
            else
            {
                AddToPageStack(FindPage<LoginUI>());
            }
            if(backButton != null)
            {
                backButton.gameObject.SetActive(false);
            }
        }
    }

    public void OnStateUpdate(StateEvent stateEvent)
    {
    }

    public void OnStateInactive()
    {
    }

    public void OnStateEnd()
    {
    }

    #endregion

}
}
