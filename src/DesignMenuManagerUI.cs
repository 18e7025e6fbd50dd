/*
 * Shows and hides the design menu as a whole and routes to its detail pages. Awake switches every
 * child page on and Start hides the menu; it is shown again when a new customization starts or
 * save data loads, and hidden on quit to menu. On mobile, three buttons open the handrail, ceiling
 * and flooring pages directly; on desktop, IDs sent through onShowHideDetailPage switch on the
 * matching header toggle instead. Main.layout is read on every enable and disable to decide which
 * of these is hooked up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class DesignMenuManagerUI : QuamelioUI
    {
        [QuamelioHeader]
        [SerializeField, AutoFindComponent(AutoFindMode.Child, true), ReadOnlyInInspector] QuamelioUI[] allPages;

        Stack<QuamelioUI> pageStack;


        [SerializeField, AutoFindComponent(AutoFindMode.Child, true), ReadOnlyInInspector] HandrailDetailsUI handrailDetailsPage;
        [SerializeField, AutoFindComponent(AutoFindMode.Child, true), ReadOnlyInInspector] CeilingDetailsUI ceilingDetailsPage;
        [SerializeField, AutoFindComponent(AutoFindMode.Child, true), ReadOnlyInInspector] FlooringDetailsUI flooringDetailsPage;
        [SerializeField, AutoFindComponent(AutoFindMode.Child, true), ReadOnlyInInspector] InitialCabSetupUI startingConfigPage;


        [Header("Mobile Layout Only")]
        [SerializeField] Button handrailDetailsButton;
        [SerializeField] Button ceilingDetailsButton;
        [SerializeField] Button flooringDetailsButton;

        [Header("Desktop Layout Only")]
        [SerializeField] PanelDetailsUI panelDetailsPage;

        [SerializeField] Toggle handrailToggle;
        [SerializeField] Toggle ceilingToggle;
        [SerializeField] Toggle panelToggle;
        [SerializeField] Toggle flooringToggle;


        /// <summary>
        /// Rebuilt in OnEnable, holding the four detail pages that HideDesignPages can hide.
        /// </summary>
        List<QuamelioUI> allDetailPages = new List<QuamelioUI>();

        protected override void Awake()
        {
            base.Awake();

            // Setup Pages
            foreach (var page in allPages)
            {
                page.gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// Starts hidden with a default transition; the menu comes back through
        /// OnStartNewCustomization or OnLoadSaveData.
        /// </summary>
        protected override void Start()
        {
            // Hide all pages on start
            Hide(new QuamelioUITransition());
        }

        protected override void OnEnable()
        {
            base.OnEnable();


            // Cleared first so repeated enables do not add the same pages again.
            allDetailPages.Clear();
            allDetailPages.Add(handrailDetailsPage);
            allDetailPages.Add(ceilingDetailsPage);
            allDetailPages.Add(flooringDetailsPage);
            allDetailPages.Add(panelDetailsPage);

            // The branch taken here must match the one taken in OnDisable, so Main.layout has to
            // stay the same while this component is enabled, or the matching removal is skipped.
            if (Main.layout == Layout.Mobile)
            {
                if (handrailDetailsButton != null)
                    handrailDetailsButton.onClick.AddListener(OnHandrailDetailsSelected);
                if (ceilingDetailsButton != null)
                    ceilingDetailsButton.onClick.AddListener(OnCeilingDetailsSelected);
                if (flooringDetailsButton != null)
                    flooringDetailsButton.onClick.AddListener(OnFlooringDetailsSelected);
            }
            else if (Main.layout == Layout.Desktop)
            {
                EventBridge.DesktopLayout.onShowHideDetailPage += OnShowHideDetailPage;
            }

            EventBridge.Scene.onStartNewCustomization += OnStartNewCustomization;
            EventBridge.Server.onLoadSaveData += OnLoadSaveData;
            EventBridge.Menu.onQuitToMenu += OnQuitToMenu;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (Main.layout == Layout.Mobile)
            {
                if (handrailDetailsButton != null)
                    handrailDetailsButton.onClick.RemoveListener(OnHandrailDetailsSelected);
                if (ceilingDetailsButton != null)
                    ceilingDetailsButton.onClick.RemoveListener(OnCeilingDetailsSelected);
                if (flooringDetailsButton != null)
                    flooringDetailsButton.onClick.RemoveListener(OnFlooringDetailsSelected);
            }
            else if (Main.layout == Layout.Desktop)
            {
                EventBridge.DesktopLayout.onShowHideDetailPage -= OnShowHideDetailPage;
            }

            EventBridge.Scene.onStartNewCustomization -= OnStartNewCustomization;
            EventBridge.Server.onLoadSaveData -= OnLoadSaveData;
            EventBridge.Menu.onQuitToMenu -= OnQuitToMenu;
        }

        /// <summary>
        /// The buttons, panel layout and panel material IDs share the panel toggle, and an unknown
        /// ID does nothing. Setting isOn goes through Toggle's normal setter, so its value-changed
        /// listeners fire when the value changes.
        /// </summary>
        void OnShowHideDetailPage(string id)
        {
            if (id == "buttons" || id == "panel_layout" || id == "panel_material")
            {
                SetHeaderTogglesDesktop(panelToggle);
            }
            else if (id == "rail_material")
            {
                SetHeaderTogglesDesktop(handrailToggle);
            }
            else if (id == "flooring_material")
            {
                SetHeaderTogglesDesktop(flooringToggle);
            }
            else if (id == "ceiling_material")
            {
                SetHeaderTogglesDesktop(ceilingToggle);
            }
        }
        /// <summary>
        /// Hides every page in allDetailPages except uiPage, each with a default transition;
        /// passing null hides all four.
        /// </summary>
        void HideDesignPages(QuamelioUI uiPage)
        {
            foreach (var page in allDetailPages)
            {
                if (page == uiPage)
                    continue;
                else
                    page.Hide(new QuamelioUITransition());
            }
        }
        void SetHeaderTogglesDesktop(Toggle toggle)
        {
            toggle.isOn = true;
        }
        /// <summary>
        /// Leaves only the given header toggle on without firing value-changed callbacks.
        /// allowSwitchOff is raised on each group first so toggles can be turned off, then set to
        /// false whatever it was before. Each toggle needs a group and a SelectableUIBase
        /// component. Example: passing ceilingToggle leaves ceiling on and the other three off; a
        /// toggle outside these four turns all of them off.
        /// </summary>
        void SetTogglesOffDesktop(Toggle toggle)
        {
            ceilingToggle.group.allowSwitchOff = true;
            handrailToggle.group.allowSwitchOff = true;
            panelToggle.group.allowSwitchOff = true;
            flooringToggle.group.allowSwitchOff = true;

            ceilingToggle.SetIsOnWithoutNotify(ceilingToggle == toggle);
            ceilingToggle.GetComponent<SelectableUIBase>().SetIsOnWithoutNotify(ceilingToggle == toggle);
            handrailToggle.SetIsOnWithoutNotify(handrailToggle == toggle);
            handrailToggle.GetComponent<SelectableUIBase>().SetIsOnWithoutNotify(handrailToggle == toggle);
            panelToggle.SetIsOnWithoutNotify(panelToggle == toggle);
            panelToggle.GetComponent<SelectableUIBase>().SetIsOnWithoutNotify(panelToggle == toggle);
            flooringToggle.SetIsOnWithoutNotify(flooringToggle == toggle);
            flooringToggle.GetComponent<SelectableUIBase>().SetIsOnWithoutNotify(flooringToggle == toggle);

            ceilingToggle.group.allowSwitchOff = false;
            handrailToggle.group.allowSwitchOff = false;
            panelToggle.group.allowSwitchOff = false;
            flooringToggle.group.allowSwitchOff = false;
        }
        void OnHandrailDetailsSelected()
        {
            handrailDetailsPage.Show(new QuamelioUITransition());
        }

        void OnCeilingDetailsSelected()
        {
            ceilingDetailsPage.Show(new QuamelioUITransition());
        }

        void OnFlooringDetailsSelected()
        {
            flooringDetailsPage.Show(new QuamelioUITransition());
        }

        void OnStartNewCustomization()
        {
            Show(new QuamelioUITransition());
        }

        /// <summary>
        /// Shows the menu before asking the starting configuration page to set its starting page.
        /// </summary>
        void OnLoadSaveData(ElevatorStateData data)
        {
            Show(new QuamelioUITransition());

            startingConfigPage.SetStartingPage();
        }

        void OnQuitToMenu()
        {
            Hide(new QuamelioUITransition());
        }
    }
}
