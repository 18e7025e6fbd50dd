// Stand-in for Unity's Input System package (UnityEngine.InputSystem.InputAction). Plain: no device is read; the host drives an
// action's value and phase (Host.DriveInput -> StandInDrive), which raises started/performed/canceled as the package would.
using System;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled = 0, Waiting = 1, Started = 2, Performed = 3, Canceled = 4 }

    public enum InputActionType { Value = 0, Button = 1 }

    [Serializable]
    public sealed class InputAction
    {
        public struct CallbackContext
        {
            private readonly InputAction m_Action;
            private readonly InputActionPhase m_Phase;
            private readonly object m_Value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            { m_Action = action; m_Phase = phase; m_Value = value; }

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(m_Value);
            public override string ToString() => $"{{ action={m_Action?.name} phase={m_Phase} value={m_Value} }}";
        }

        [SerializeField] private string m_Name = "";
        [SerializeField] private InputActionType m_Type;

        private bool m_Enabled;
        private InputActionPhase m_Phase = InputActionPhase.Disabled;
        private object m_Value;
        private bool m_Pressed;
        private int m_PressFrame = int.MinValue;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction() { }
        /// <summary>
        /// The binding, interactions, processors and expected control type are dropped, so the
        /// action has no bindings and changes only when the host drives it.
        /// </summary>
        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            m_Name = name ?? ""; m_Type = type;
        }

        public string name => m_Name;

        public void Enable()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            m_Phase = InputActionPhase.Waiting;
        }

        public void Disable()
        {
            if (!m_Enabled) return;
            bool wasActive = m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed;
            m_Enabled = false;
            if (wasActive) canceled?.Invoke(new CallbackContext(this, InputActionPhase.Canceled, m_Value));
            m_Phase = InputActionPhase.Disabled;
            m_Pressed = false;
            m_Value = null;
        }

        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(m_Value);
        public bool IsPressed() => m_Enabled && m_Pressed;
        // The host drives input between frames, as the Input System updates before a frame: a press "this frame" is one made
        // since the previous frame ran, seen by the frame that follows it.
        public bool WasPressedThisFrame() => m_Enabled && PlayerLoop.frameCount == m_PressFrame + 1;

        // Host side: sets the value ReadValue returns and raises the event of the phase; ignored while disabled.
        internal void StandInDrive(object value, InputActionPhase phase)
        {
            // The value is stored before the enabled check, so ReadValue on a disabled action
            // returns the last driven value, while Unity gives the type's default for a disabled
            // action.
            m_Value = value;
            if (!m_Enabled) return;
            int frame = PlayerLoop.frameCount;
            bool pressed = phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
            if (pressed && m_Type != InputActionType.Value) pressed = value == null || IsActuated(value);
            if (pressed && !m_Pressed) m_PressFrame = frame;
            m_Pressed = pressed;
            m_Phase = phase == InputActionPhase.Canceled ? InputActionPhase.Waiting : phase;
            var ctx = new CallbackContext(this, phase, value);
            switch (phase)
            {
                case InputActionPhase.Started: started?.Invoke(ctx); break;
                case InputActionPhase.Performed: performed?.Invoke(ctx); break;
                case InputActionPhase.Canceled: canceled?.Invoke(ctx); break;
            }
        }

        private static bool IsActuated(object value) => value switch
        {
            null => false,
            bool b => b,
            float f => Math.Abs(f) > 0.5f,
            double d => Math.Abs(d) > 0.5,
            int i => i != 0,
            Vector2 v => v.sqrMagnitude > 0f,
            Vector3 v3 => v3.sqrMagnitude > 0f,
            _ => true,
        };

        private static TValue Convert<TValue>(object value) where TValue : struct
        {
            switch (value)
            {
                case null: return default;
                case TValue t: return t;
            }
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from an action whose value is a '{value.GetType().Name}'");
        }

        public override string ToString() => m_Name;
    }
}
