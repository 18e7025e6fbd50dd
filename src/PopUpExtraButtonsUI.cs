/*
 * Extends the pop-up sub-menu with lists of extra buttons that open or close it, and with callers
 * that slide it to an alternate position. When a linked toggle exists, open and close requests set
 * the toggle, so the toggle's listener in the base class runs the tween and the toggle stays in
 * step with the menu. The alternate-position callers may be toggles or buttons. The exact runtime
 * type of the first entry decides how the whole list is wired.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class PopUpExtraButtonsUI : PopUpSubMenuUI
    {
        [QuamelioHeader]
        [SerializeField] List<Button> activationCallers;
        /// <summary>
        /// Each button in this list closes the menu through the overridden OnButtonDeActivate.
        /// </summary>
        [SerializeField] List<Button> deactivationCallers;
        /// <summary>
        /// All entries must have the same concrete type as the first. A mixed list fails at the
        /// cast, and a subclass of Toggle or Button matches neither check.
        /// </summary>
        [SerializeField] List<Selectable> altPositionCallers;

        protected override void OnEnable()
        {
            base.OnEnable();

            if (activationCallers.Count > 0)
            {
                foreach (var caller in activationCallers)
                {
                    caller.onClick.AddListener(OnButtonActivate);
                }
            }

            if (deactivationCallers.Count > 0)
            {
                foreach (var caller in deactivationCallers)
                {
                    caller.onClick.AddListener(OnButtonDeActivate);
                }
            }

            if (altPositionCallers.Count > 0)
            {
                // GetType is compared exactly, so a subclass of Toggle or Button matches neither
                // branch and the list is left unwired.
                if (altPositionCallers[0].GetType() == typeof(Toggle))
                {
                    foreach (var caller in altPositionCallers)
                    {
                        ((Toggle)caller).onValueChanged.AddListener(OnAltPosActivateToggle);
                    }
                }

                if (altPositionCallers[0].GetType() == typeof(Button))
                {
                    foreach (var caller in altPositionCallers)
                    {
                        ((Button)caller).onClick.AddListener(OnAltPosActivate);
                    }
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (activationCallers.Count > 0)
            {
                foreach (var caller in activationCallers)
                {
                    caller.onClick.RemoveListener(OnButtonActivate);
                }
            }

            if (deactivationCallers.Count > 0)
            {
                foreach (var caller in deactivationCallers)
                {
                    caller.onClick.RemoveListener(OnButtonDeActivate);
                }
            }

            // Listeners are removed using the same first-entry type test, so they match the way
            // OnEnable wired them.
            if (altPositionCallers.Count > 0)
            {
                if (altPositionCallers[0].GetType() == typeof(Button))
                {
                    foreach (var caller in altPositionCallers)
                    {
                        ((Button)caller).onClick.RemoveListener(OnAltPosActivate);
                    }
                }

                if (altPositionCallers[0].GetType() == typeof(Toggle))
                {
                    foreach (var caller in altPositionCallers)
                    {
                        ((Toggle)caller).onValueChanged.RemoveListener(OnAltPosActivateToggle);
                    }
                }
            }
        }

        protected override void OnButtonActivate()
        {
            // Routing through the toggle lets the base toggle listener run the tween. Calling the
            // base method here would move the menu while the toggle stays off.
            if (GetToggle() != null)
            {
                SetToggle(true);
                return;
            }
            base.OnButtonActivate();
        }

        /// <summary>
        /// This override also receives the base class's close-pop-up event, so closing by enum also
        /// switches the linked toggle off.
        /// </summary>
        protected override void OnButtonDeActivate()
        {
            if (GetToggle() != null)
            {
                SetToggle(false);
                return;
            }
            base.OnButtonDeActivate();
        }

        void OnAltPosActivate()
        {
            base.OnActivateAltPosition();
        }

        void OnAltPosActivateToggle(bool toggle)
        {
            // An unchecked toggle calls the base close directly and skips the override, so the
            // linked toggle is not changed here.
            if (!toggle)
            {
                base.OnButtonDeActivate();
            }
            else
            {
                base.OnActivateAltPosition();
            }
        }
    }
}
