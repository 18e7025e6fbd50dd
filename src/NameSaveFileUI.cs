/*
 * Provides a dialog for naming a save file. It opens or closes when onShowHideMenu names its own
 * type, and dims the background while shown. Its input field and three buttons are exposed through
 * getters for other code to wire up.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Quamelio
{
    public class NameSaveFileUI : QuamelioUI
    {
        [QuamelioHeader]
        [SerializeField] private TMP_InputField fileNameInput;
        [SerializeField] private Button resumeButton;
        [SerializeField] private Button saveFileButton;
        [SerializeField] private Button submitFileButton;

        protected override void OnEnable()
        {
            base.OnEnable();
            EventBridge.Menu.onShowHideMenu += this.OnShowHideMenu;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBridge.Menu.onShowHideMenu -= this.OnShowHideMenu;
        }

        protected override void DoShow()
        {
            base.DoShow();
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0.25f, 0.25f);
        }

        protected override void DoHide()
        {
            // The background fades back before the base hide runs, the reverse of the order in
            // DoShow.
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0f, 0.25f);
            base.DoHide();
        }

        private void OnShowHideMenu( System.Type type, bool show )
        {
            // Requests for any other type are ignored.
            if ( type == this.GetType() )
            {
                if ( show )
                {
                    this.Show( new QuamelioUITransition(), null );
                }
                else
                {
                    this.Hide( new QuamelioUITransition(), null );
                }
            }
        }

        public TMP_InputField GetFileNameInputField()
        {
            return this.fileNameInput;
        }

        public Button GetResumeButton()
        {
            return this.resumeButton;
        }

        public Button GetSaveFileButton()
        {
            return this.saveFileButton;
        }

        public Button GetSubmitFileButton()
        {
            return this.submitFileButton;
        }
    }
}
