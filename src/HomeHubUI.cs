/*
 * Drives the home hub's page switching. Only the current layout's buttons and toggles, mobile or
 * desktop, are wired. Each toggle handler passes one page to PageHandler, which shows that page
 * and hides the others in homePages. In Start the footer's toggles join one ToggleGroup so that
 * only one stays on. A cabinet event shows or hides the resume control. Listeners are added in
 * OnEnable and removed in OnDisable using the same Main.layout branch, so the layout must not
 * change while this component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Quamelio
{
    public class HomeHubUI : QuamelioUI {
        /// <summary>
        /// Hidden when the user returns to customization.
        /// </summary>
        [QuamelioHeader]
        [SerializeField] [ReadOnlyInInspector]
        [AutoFindComponent(Mode = AutoFindMode.Scene)]
        protected MenuManagerUI m_MenuManagerUI = null;
        [SerializeField] [ReadOnlyInInspector]
        [AutoFindComponent(IncludeInactive = true, Mode = AutoFindMode.Scene)]
        protected FooterMenuUI m_FooterMenu = null;
        /// <summary>
        /// The pool of pages that PageHandler shows or hides and FindPage searches; inactive pages
        /// are included.
        /// </summary>
        [SerializeField] [ReadOnlyInInspector]
        [AutoFindComponent(IncludeInactive = true, Mode = AutoFindMode.GrandChildOfTopChild)]
        private QuamelioUI[] homePages = null;
        /// <summary>
        /// Not filled by AutoFind, so it must be assigned by hand; DoShow walks it on every show.
        /// </summary>
        [SerializeField] [Header("Hack fix for Home Page text only (right now). AutoFind Disabled")]
        [ReadOnlyInInspector] protected TMP_Text[] textObjects = null;

        [Space(10)]
        [QuamelioHeader("Mobile Layout", 0, "#002244FF")]
        [SerializeField] private Toggle homeToggle_Mobile = null;
        [SerializeField] private Toggle pdfToggle_Mobile = null;
        [SerializeField] private Button resumeButton_Mobile = null;
        [SerializeField] private Toggle userToggle_Mobile = null;
        [SerializeField] private Toggle settingsToggle_Mobile = null;

        [QuamelioHeader("Desktop Layout", 0, "#69BE28FF")]
        [SerializeField] private Toggle homeToggle_Desktop = null;
        [SerializeField] private Toggle clientPdfToggle_Desktop = null;
        [SerializeField] private Toggle myPdfToggle_Desktop = null;
        [SerializeField] private Button pdfButton_Desktop = null;
        [SerializeField] private Button resumeButton_Desktop = null;
        [SerializeField] private Toggle userToggle_Desktop = null;
        [SerializeField] private Toggle settingsToggle_Desktop = null;
        [SerializeField] private TMP_Text pdfLabel = null;

        /// <summary>
        /// Found on the first return to customization and reused after that.
        /// </summary>
        private DesignMenuManagerUI m_DesignMenuManagerUI = null;
        //============================================================

        protected override void Awake() {
            base.Awake();
            foreach (QuamelioUI page in homePages) { // Hack fix for Home Page Text only, turns on so Auto Find works
                page.gameObject.SetActive(true);
            }
        }
        protected override void Start() {
            base.Start();
            // This makes sure all the toggles are linked to the correct group, 
            // since I use a Tabbed system here instead, i.e. no toggle group
            Toggle[] toggleList = m_FooterMenu.GetComponentsInChildren<Toggle>();
            ToggleGroup toggleGroup = m_FooterMenu.GetComponent<ToggleGroup>();

            // Each toggle found gets the footer's ToggleGroup, so turning one on turns the others
            // off, and their off events hide pages through PageHandler. GetComponentsInChildren
            // without includeInactive skips toggles that are inactive at Start.
            foreach (Toggle toggle in toggleList) {
                toggle.group = toggleGroup;
            }
        }
        protected override void OnEnable()  {
            base.OnEnable();
            // Only one layout's controls are wired; a layout that is neither Mobile nor Desktop
            // wires none, but the cabinet event below is always subscribed.
            if (Main.layout == Layout.Mobile) {
                resumeButton_Mobile.onClick.AddListener(OnReturnToCustomization);
                homeToggle_Mobile.onValueChanged.AddListener(OnHome);
                pdfToggle_Mobile.onValueChanged.AddListener(OnPDF);
                userToggle_Mobile.onValueChanged.AddListener(OnUser);
                settingsToggle_Mobile.onValueChanged.AddListener(OnSettings);
            }
            else if (Main.layout == Layout.Desktop) {
                resumeButton_Desktop.onClick.AddListener(OnReturnToCustomization);
                homeToggle_Desktop.onValueChanged.AddListener(OnHome);
                clientPdfToggle_Desktop.onValueChanged.AddListener(OnClientPDF);
                myPdfToggle_Desktop.onValueChanged.AddListener(OnPDF);
                pdfButton_Desktop.onClick.AddListener(OnPDFShortcut);
                userToggle_Desktop.onValueChanged.AddListener(OnUser);
                settingsToggle_Desktop.onValueChanged.AddListener(OnSettings);
            }
            EventBridge.Cabinet.onIsCabActive += OnCheckForActiveCab;
        }
        protected override void OnDisable() {
            base.OnDisable();
            // Removal must mirror OnEnable exactly, or listeners from an earlier enable stay
            // attached and fire twice.
            if (Main.layout == Layout.Mobile) {
                resumeButton_Mobile.onClick.RemoveListener(OnReturnToCustomization);
                homeToggle_Mobile.onValueChanged.RemoveListener(OnHome);
                pdfToggle_Mobile.onValueChanged.RemoveListener(OnPDF);
                userToggle_Mobile.onValueChanged.RemoveListener(OnUser);
                settingsToggle_Mobile.onValueChanged.RemoveListener(OnSettings);
            }
            else if (Main.layout == Layout.Desktop) {
                resumeButton_Desktop.onClick.RemoveListener(OnReturnToCustomization);
                homeToggle_Desktop.onValueChanged.RemoveListener(OnHome);
                clientPdfToggle_Desktop.onValueChanged.RemoveListener(OnClientPDF);
                myPdfToggle_Desktop.onValueChanged.RemoveListener(OnPDF);
                pdfButton_Desktop.onClick.RemoveListener(OnPDFShortcut);
                userToggle_Desktop.onValueChanged.RemoveListener(OnUser);
                settingsToggle_Desktop.onValueChanged.RemoveListener(OnSettings);
            }
            EventBridge.Cabinet.onIsCabActive -= OnCheckForActiveCab;
        }

        protected override void DoShow() {// Hack fix for Home Page Text only, refreshes the text mesh
            foreach (TMP_Text textMesh in textObjects) {
                // The net size is unchanged; the two assignments themselves are what forces the
                // text to refresh.
                textMesh.fontSize += 1;
                textMesh.fontSize -= 1;
            }
            base.DoShow();
        }

        private void OnCheckForActiveCab(bool isActive) {
            if (Main.layout == Layout.Mobile) {
                // The button's parent is toggled, so anything else under that parent appears and
                // disappears with it.
                resumeButton_Mobile.transform.parent.gameObject.SetActive(isActive);
            }
            else if (Main.layout == Layout.Desktop) {
                resumeButton_Desktop.transform.parent.gameObject.SetActive(isActive);
            }
        }

        private void OnReturnToCustomization() {
            if (m_DesignMenuManagerUI == null) {
                m_DesignMenuManagerUI = FindObjectOfType<DesignMenuManagerUI>();
            }
            m_MenuManagerUI.Hide();
            // The menu manager is hidden before the design menu is shown.
            m_DesignMenuManagerUI.Show();
        }

        public void ToggleHomePage(bool toggle) {
            // Both layouts' home toggles are set on. A Toggle only raises onValueChanged when its
            // value actually changes, so OnHome runs only if the wired toggle was off.
            homeToggle_Mobile.isOn = true;
            homeToggle_Desktop.isOn = true;
        }

        private void OnHome(bool change) { PageHandler(FindPage<HomeUI>(), change); }
        
        private void OnPDF(bool change) {
            // On desktop the save list is cleared and rebuilt from GlobalWebData.userQuotes. This
            // happens on every change, including when the toggle turns off. Each FindPage call
            // repeats the linear search.
            if (Main.layout == Layout.Desktop) {
                FindPage<PdfUI>().RemoveAllSaves();
                FindPage<PdfUI>().SetClientBackButtonBool(false);
                pdfLabel.text = "My Designs";
                FindPage<PdfUI>().SetupPrefabs(GlobalWebData.userQuotes);
            }
            PageHandler(FindPage<PdfUI>(), change);
        }
        private void OnClientPDF(bool change) {
            if (Main.layout == Layout.Desktop) {
                FindPage<PdfUI>().SetClientBackButtonBool(true);
                pdfLabel.text = "Client Designs";
                // The client view opens UsersListUI rather than PdfUI, with the PDF page flagged
                // for a client back button. On mobile this handler does nothing.
                PageHandler(FindPage<UsersListUI>(), change);
            }
        }

        private void OnPDFShortcut() {
            // Going through the toggle lets OnPDF and the group logic run; if the toggle is
            // already on, nothing fires.
            myPdfToggle_Desktop.isOn = true;
        }

        private void OnUser(bool change) { PageHandler(FindPage<UserUI>(), change); }
        
        private void OnSettings(bool change) { PageHandler(FindPage<SettingsUI>(), change); }

        /// <summary>
        /// A show of false hides every visible page, not only pageIn. Example: switching from Home
        /// to User, Home's off event hides all visible pages, and User's on event shows User and
        /// hides the rest.
        /// </summary>
        private void PageHandler(QuamelioUI pageIn, bool show) {
            foreach (QuamelioUI page in homePages) {
                if (page == pageIn && show) {
                    if (!page.IsVisible()){ page.Show(); }
                }
                else {
                    if (page.IsVisible()){ page.Hide(); }
                }
            }
        }

        /// <summary>
        /// Returns the first page whose GameObject carries a PageType component. If none does, it
        /// logs an error and returns null.
        /// </summary>
        private PageType FindPage<PageType>() where PageType : QuamelioUI {
            foreach (QuamelioUI page in homePages) {
                if (page.TryGetComponent(out PageType type)) {
                    return type;
                }
            }
            Debug.LogError("No page was found in array of all pages, PageType");
            return default(PageType);
        }
    }
}
