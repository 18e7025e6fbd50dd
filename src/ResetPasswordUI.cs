/*
 * Password-reset dialog. OnSend sends the trimmed email to VelvavanWeb.ResetPassword and shows the
 * spinner until the request answers. The success callback or ErrorHandler then hides the spinner
 * and writes the outcome into messageText. Listeners are added in OnEnable and removed in
 * OnDisable, so re-enabling the page does not add them twice.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Quamelio
{
    public class ResetPasswordUI : QuamelioUI
    {
        [QuamelioHeader]
        [SerializeField] private TMP_InputField emailInput;
        [SerializeField] private Button sendButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private TMP_Text messageText;

        /// <summary>
        /// The {0} placeholder is filled with the trimmed email by OnSend's success callback.
        /// </summary>
        [Space(10)]
        [SerializeField, TextArea(1, 2)] private string sentMessage = "If an account exists for {0}, a link to reset its password has been sent.";

        protected override void OnEnable()
        {
            base.OnEnable();
            sendButton.onClick.AddListener(OnSend);
            closeButton.onClick.AddListener(OnClose);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            sendButton.onClick.RemoveListener(OnSend);
            closeButton.onClick.RemoveListener(OnClose);
        }

        protected override void DoShow()
        {
            base.DoShow();
            // Clears the message from the previous attempt each time the dialog is shown.
            messageText.text = "";
        }

        private void OnSend()
        {
            // A null input text becomes "", so the request never receives null.
            string email = emailInput.text?.Trim() ?? "";

            EventBridge.Menu.onShowSpinner?.Invoke(true);
            VelvavanWeb.ResetPassword(email, () =>
            {
                // The spinner is hidden on the success path and on the error path, so it does not
                // stay on screen.
                EventBridge.Menu.onShowSpinner?.Invoke(false);
                messageText.text = string.Format(sentMessage, email);
            }, ErrorHandler);
        }

        private void ErrorHandler(UnityWebRequest request, string error, QuamelioWeb.JsonResult jsonResult, object callbackData)
        {
            EventBridge.Menu.onShowSpinner?.Invoke(false);
            QuamelioLog.LogError(error);
            // The error text is shown to the user as it was received.
            messageText.text = error;
        }

        private void OnClose()
        {
            Hide();
        }
    }
}
