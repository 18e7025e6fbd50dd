/*
 * Slides a menu RectTransform between a start, an end and an optional alternate anchored position
 * with DOTween. OnEnable reads the three target positions from marker transforms and wires the
 * optional linked toggle and buttons. It also subscribes to a global close event that is filtered
 * by PopUpEnum. The open and close handlers are virtual, so subclasses can redirect them while the
 * listeners registered here still dispatch to the overrides.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quamelio
{
    public class PopUpSubMenuUI : QuamelioMonoBehaviour
    {
        #region Variables

        [QuamelioHeader]
        [SerializeField] RectTransform startPos;
        [SerializeField] RectTransform endPos;
        [SerializeField] RectTransform altPos;
        /// <summary>
        /// Seconds for each DOAnchorPos tween. Zero makes the move effectively instant.
        /// </summary>
        [SerializeField] float tweenDuration;
        [SerializeField] RectTransform menuTransform;
        [SerializeField] Toggle linkedToggle;
        [SerializeField] Button activateButton;
        [SerializeField] Button deactivateButton;
        /// <summary>
        /// When set, the menu snaps to the start position on every enable, without a tween.
        /// </summary>
        [SerializeField] bool startDisabled;
        [SerializeField] PopUpEnum popUpEnum;

        private Vector2 startVector;
        private Vector2 endVector;
        private Vector2 altVector;
        /// <summary>
        /// A single cached delegate is kept, so OnDisable can remove the same instance that
        /// OnEnable added. A fresh lambda would not match.
        /// </summary>
        private UnityAction<bool> linkedToggleListener;
        #endregion
        protected virtual void OnEnable()
        {
            // Positions are re-read on every enable, so markers moved while the menu was disabled
            // take effect the next time it is enabled.
            startVector = startPos.anchoredPosition;
            endVector = endPos.anchoredPosition;
            // Without altPos, altVector is not updated, and OnActivateAltPosition moves to
            // whatever value it already holds.
            if (altPos != null)
            {
                altVector = altPos.anchoredPosition;
            }

            if (linkedToggle != null)
            {
                if (linkedToggleListener == null)
                {
                    linkedToggleListener = delegate
                    {
                        OnToggleChanged(linkedToggle);
                    };
                }
                linkedToggle.onValueChanged.AddListener(linkedToggleListener);
            }

            if (activateButton != null)
            {
                activateButton.onClick.AddListener(OnButtonActivate);
            }

            if (deactivateButton != null)
            {
                deactivateButton.onClick.AddListener(OnButtonDeActivate);
            }

            EventBridge.Menu.onClosePopUpMenu += OnClosePopUp;

            if (startDisabled)
                SetToStartPosition();
        }

        protected virtual void OnDisable()
        {
            if (linkedToggle != null && linkedToggleListener != null)
            {
                linkedToggle.onValueChanged.RemoveListener(linkedToggleListener);
            }

            if (activateButton != null)
            {
                activateButton.onClick.RemoveListener(OnButtonActivate);
            }

            if (deactivateButton != null)
            {
                deactivateButton.onClick.RemoveListener(OnButtonDeActivate);
            }

            EventBridge.Menu.onClosePopUpMenu -= OnClosePopUp;
        }

        void SetToStartPosition()
        {
            menuTransform.anchoredPosition = startVector;
        }

        #region Public Methods

        /// <summary>
        /// With a linked toggle, switching it off makes its listener tween the menu to start. If
        /// the toggle is already off, no event fires and nothing moves.
        /// </summary>
        public void HidePopUp()
        {
            if (linkedToggle == null)
            {
                OnButtonDeActivate();
                return;
            }

            linkedToggle.isOn = false;
        }

        /// <summary>
        /// Both branches start a new tween from the current position, so switching quickly reverses
        /// the move partway through.
        /// </summary>
        public void OnToggleChanged(Toggle toggle)
        {
            if (toggle.isOn)
            {
                menuTransform.DOAnchorPos(endVector, tweenDuration);
                return;
            }

            menuTransform.DOAnchorPos(startVector, tweenDuration);
        }

        protected virtual void OnButtonActivate()
        {
            menuTransform.DOAnchorPos(endVector, tweenDuration);
        }

        protected virtual void OnButtonDeActivate()
        {
            menuTransform.DOAnchorPos(startVector, tweenDuration);
        }

        protected virtual void OnActivateAltPosition()
        {
            menuTransform.DOAnchorPos(altVector, tweenDuration);
        }

        /// <summary>
        /// Every pop-up hears the global close event, and only the one whose popUpEnum matches
        /// closes.
        /// </summary>
        protected virtual void OnClosePopUp(PopUpEnum thisMenu)
        {
            if (thisMenu == popUpEnum)
            {
                OnButtonDeActivate();
                return;
            }

        }

        /// <summary>
        /// Requires a linked toggle. Setting isOn runs the toggle listener, and so the tween, only
        /// when the value changes.
        /// </summary>
        public void SetToggle(bool value)
        {
            linkedToggle.isOn = value;
        }

        public Toggle GetToggle()
        {
            return linkedToggle;
        }


        #endregion
    }
}
