/*
 * A start-over dialog that dims the background to 0.25 while shown. It exposes its two buttons so
 * other code can attach their actions.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Quamelio
{
    public class StartOverUI : QuamelioUI
    {
        [QuamelioHeader]
        [SerializeField] Button resumeButton;
        [SerializeField] Button startOverButton;

        protected override void DoShow()
        {
            base.DoShow();
            // The dimming is requested after the base show and cleared to 0 before the base hide.
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0.25f);
        }

        protected override void DoHide()
        {
            EventBridge.UX.onSetBackgroundEffect?.Invoke(0f);
            base.DoHide();
        }

        public Button GetResumeButton()
        {
            return resumeButton;
        }

        public Button GetStartOverButton()
        {
            return startOverButton;
        }
    }
}
