/*
 * Keeps the optional-trim toggle, the stored quote data and the cabinet events in step. User
 * clicks go through OnToggle, which updates GlobalWebData.quoteData and notifies the cabinet.
 * Restored UI state goes through OnGetUIData, which sets the toggle without notification and then
 * raises only the trim-state event. Other code can show or hide the panel through an event, and
 * can read the current value through a ref-parameter query.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class OptionalTrim : QuamelioUI
    {
        [QuamelioHeader(null, 0, "#FFF4BDFF")]
        [AutoFindComponent(AutoFindMode.Self, false)]
        [ReadOnlyInInspector]
        [SerializeField] Toggle m_Toggle;

        [SerializeField] BaseClassUI_SO m_BaseSO;


        protected override void OnEnable()
        {
            base.OnEnable();
            EventBridge.UX.onShowOptionalTrimToggle += OnShowToggle;
            UIEventBridge.OnSetOptionalTrimToggle += OnSetTrimToggleUI;
            UIEventBridge.OnGetUIData += OnGetUIData;


            // The listener is added on every enable and removed in OnDisable, so it is attached
            // once while the panel is active.
            m_Toggle.onValueChanged.AddListener(OnToggle);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBridge.UX.onShowOptionalTrimToggle -= OnShowToggle;
            UIEventBridge.OnSetOptionalTrimToggle -= OnSetTrimToggleUI;
            UIEventBridge.OnGetUIData -= OnGetUIData;

            m_Toggle.onValueChanged.RemoveListener(OnToggle);
        }

        protected override void DoShow()
        {
            // Pulls the stored value into the toggle before showing. If the value differs and the
            // listener is attached, the change runs OnToggle.
            m_Toggle.isOn = GlobalWebData.quoteData.optionalTrim;
            base.DoShow();
        }

        void OnToggle(bool isOn)
        {
            EventBridge.Cabinet.onSetOptionalTrimState?.Invoke(isOn);
            // A user toggle also sends the base SO with false. Restoring saved state in
            // OnGetUIData does not send this event.
            EventBridge.Cabinet.onBaseSOItemEvent?.Invoke(m_BaseSO, false);

            GlobalWebData.quoteData.optionalTrim = isOn;
        }

        void OnShowToggle(bool show)
        {
            if (show)
            {
                Show();
                return;
            }

            Hide();
        }

        /// <summary>
        /// Query handler: each caller passes a bool by reference and receives the toggle's current
        /// state.
        /// </summary>
        void OnSetTrimToggleUI(ref bool optionalTrim)
        {
            optionalTrim = m_Toggle.isOn;
        }

        private void OnGetUIData(UIStateData data)
        {
            GlobalWebData.quoteData.optionalTrim = data.optionalTrim;

            // Writing the state silently avoids OnToggle, so the restore does not send the base-SO
            // event again.
            if (data.optionalTrim)
            {
                m_Toggle.SetIsOnWithoutNotify(true);
            }
            else
            {
                m_Toggle.SetIsOnWithoutNotify(false);
            }

            // Because the silent set skips listeners, the cabinet is told the restored state
            // explicitly here.
            EventBridge.Cabinet.onSetOptionalTrimState?.Invoke(m_Toggle.isOn);
        }
    }
}
