/*
 * A submit dialog for a saved design. Each time it is shown, it pre-fills the business fields from
 * stored building details. It also remembers the last save file announced on the server event.
 * Another object opens or closes it with a show/hide event that carries this exact runtime type.
 * The input fields, buttons and the remember toggle are exposed read-only for other code to read
 * and wire.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Quamelio
{
    public class SubmitSaveFileUI : QuamelioUI
    {
        [QuamelioHeader]
        [SerializeField] TMP_InputField m_BusinessNameInput;
        [SerializeField] TMP_InputField m_BusinessAddressInput;
        [SerializeField] TMP_InputField m_BusinessOwnerInput;
        [SerializeField] TMP_InputField m_NumberOfElevatorsInput;
        [SerializeField] Button m_BackButton;
        [SerializeField] Button m_SubmitFileButton;
        [SerializeField] Toggle m_RememberForFutureDesigns;

        /// <summary>
        /// Holds the last prefab sent through onPrefabToSubmit. Announcements made while this
        /// object is disabled are missed.
        /// </summary>
        [SerializeField, ReadOnlyInInspector] SaveFilePrefab m_SaveFileToSubmit;

        public TMP_InputField businessNameInput { get { return m_BusinessNameInput;} }
        public TMP_InputField businessAddressInput { get { return m_BusinessAddressInput;} }
        public TMP_InputField businessOwnerInput { get { return m_BusinessOwnerInput;} }
        public TMP_InputField numberOfElevatorsInput { get { return m_NumberOfElevatorsInput;} }
        public Button backButton { get { return m_BackButton;} }
        public Button submitFileButton { get { return m_SubmitFileButton;} }
        public Toggle rememberForFutureDesigns { get { return m_RememberForFutureDesigns; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            EventBridge.Menu.onShowHideMenu += OnShowHideMenu;
            // Both subscriptions last only while the object is enabled.
            EventBridge.Server.onPrefabToSubmit += OnPrefabToSubmit;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBridge.Menu.onShowHideMenu -= OnShowHideMenu;
            EventBridge.Server.onPrefabToSubmit -= OnPrefabToSubmit;
        }

        void OnPrefabToSubmit(SaveFilePrefab saveFile)
        {
            m_SaveFileToSubmit = saveFile;
        }

        public SaveFilePrefab GetSaveFileToSubmit()
        {
            return m_SaveFileToSubmit;
        }

        protected override void DoShow()
        {
            base.DoShow();
            // The stored details are fetched again for each field, and any earlier edits are
            // overwritten each time the dialog is shown.
            m_BusinessNameInput.text = PlayerPrefsUtil.GetBuildingDetails().buildingName;
            m_BusinessAddressInput.text = PlayerPrefsUtil.GetBuildingDetails().buildingAddress;
            m_BusinessOwnerInput.text = PlayerPrefsUtil.GetBuildingDetails().buildingOwner;
            m_NumberOfElevatorsInput.text = PlayerPrefsUtil.GetBuildingDetails().numberOfElevators;
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0.25f);
        }

        protected override void DoHide()
        {
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0f);
            base.DoHide();
        }

        void OnShowHideMenu(System.Type type, bool show)
        {
            // The comparison uses the exact runtime type, so a derived class responds only to its
            // own type.
            if (type == this.GetType())
            {
                if (show)
                {
                    Show();
                    return;
                }
                Hide();
            }
        }
    }
}
