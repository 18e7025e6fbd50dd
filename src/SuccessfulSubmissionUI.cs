/*
 * A confirmation panel shown after a submission. It responds to the shared show/hide event when
 * the event carries its exact runtime type, and dims the background to 0.25 while it is visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class SuccessfulSubmissionUI : QuamelioUI
    {

        [QuamelioHeader]
        [SerializeField] Button m_BackButton;
        

        protected override void OnEnable()
        {
            base.OnEnable();
            EventBridge.Menu.onShowHideMenu += OnShowHideMenu;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBridge.Menu.onShowHideMenu -= OnShowHideMenu;
        }

        protected override void DoShow()
        {
            base.DoShow();
            // The dimming is set after the base show and reset to 0 before the base hide, so the
            // effect lasts exactly as long as the panel is shown.
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0.25f);
        }

        protected override void DoHide()
        {
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0f);
            base.DoHide();
        }

        void OnShowHideMenu(System.Type type, bool show)
        {
            // Events for other menu types are ignored, so one broadcast can target a single panel.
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

        /// <summary>
        /// Exposed so other code can attach the back action.
        /// </summary>
        public Button backButton { get { return m_BackButton; } }
    }
}
