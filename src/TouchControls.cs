/*
 * Holds five Input System actions under two action maps: Touch, with primary and secondary finger
 * contact and position, and NonTouch, with zoom. Enable and Disable switch all five actions
 * together, so a caller enables the wrapper once and then reads actions through the Touch or
 * NonTouch properties. Each property access builds a small struct that holds only a reference back
 * to the wrapper, so every struct hands out the same shared action instances.
 */
using UnityEngine.InputSystem;

namespace Quamelio
{
    // The shape of the class the Input System generates from the TouchControls actions asset:
    // the action map Touch (finger contacts and positions) and the action map NonTouch (mouse-wheel zoom).
    public class TouchControls
    {
        /// <summary>
        /// Each action is made once per wrapper and never replaced, so callbacks added to an action
        /// stay attached across Enable and Disable.
        /// </summary>
        private readonly InputAction m_Touch_PrimaryFingerContact = new InputAction("PrimaryFingerContact");
        private readonly InputAction m_Touch_PrimaryFingerPosition = new InputAction("PrimaryFingerPosition");
        private readonly InputAction m_Touch_SecondaryTouchContact = new InputAction("SecondaryTouchContact");
        private readonly InputAction m_Touch_SecondaryFingerPosition = new InputAction("SecondaryFingerPosition");
        private readonly InputAction m_NonTouch_Zoom = new InputAction("Zoom");

        /// <summary>
        /// A new struct is built on every access; copying it is cheap because it holds only the
        /// wrapper reference.
        /// </summary>
        public TouchActions Touch => new TouchActions(this);
        public NonTouchActions NonTouch => new NonTouchActions(this);

        public void Enable()
        {
            m_Touch_PrimaryFingerContact.Enable();
            m_Touch_PrimaryFingerPosition.Enable();
            m_Touch_SecondaryTouchContact.Enable();
            m_Touch_SecondaryFingerPosition.Enable();
            m_NonTouch_Zoom.Enable();
        }

        /// <summary>
        /// Disabling stops all five actions, the zoom action included, so neither map can be turned
        /// off on its own through this class.
        /// </summary>
        public void Disable()
        {
            m_Touch_PrimaryFingerContact.Disable();
            m_Touch_PrimaryFingerPosition.Disable();
            m_Touch_SecondaryTouchContact.Disable();
            m_Touch_SecondaryFingerPosition.Disable();
            m_NonTouch_Zoom.Disable();
        }

        public struct TouchActions
        {
            private readonly TouchControls m_Wrapper;
            public TouchActions(TouchControls wrapper) { m_Wrapper = wrapper; }

            public InputAction PrimaryFingerContact => m_Wrapper.m_Touch_PrimaryFingerContact;
            public InputAction PrimaryFingerPosition => m_Wrapper.m_Touch_PrimaryFingerPosition;
            public InputAction SecondaryTouchContact => m_Wrapper.m_Touch_SecondaryTouchContact;
            public InputAction SecondaryFingerPosition => m_Wrapper.m_Touch_SecondaryFingerPosition;
        }

        public struct NonTouchActions
        {
            private readonly TouchControls m_Wrapper;
            public NonTouchActions(TouchControls wrapper) { m_Wrapper = wrapper; }

            public InputAction Zoom => m_Wrapper.m_NonTouch_Zoom;
        }
    }
}
