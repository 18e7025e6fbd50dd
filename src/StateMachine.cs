/*
 * Keeps states in a list used as a stack. A push deactivates the old top, subscribes to the new
 * state's onChangeState, then calls OnStateBegin and OnStateActive. A pop unsubscribes and ends
 * the top state, reactivates the state below it, and only then runs that entry's pop callback.
 * States ask for changes through their event, which OnChangeState routes back to PopState,
 * PushState or ChangeState.
 */
using System;
using System.Collections.Generic;

namespace Quamelio
{
    // A stack of IStates: the top one is active and gets the events; a state asks for changes through its onChangeState.
    public class StateMachine : IStateMachine
    {
        /// <summary>
        /// popCallback comes only from a Push request raised by a state; a public PushState stores
        /// null.
        /// </summary>
        private struct Entry
        {
            public IState state;
            public Action popCallback;
        }

        private readonly string m_Name;
        private readonly bool m_LogStateChanges;
        private readonly List<Entry> m_Stack = new List<Entry>();

        public StateMachine(string name, bool logStateChanges = false)
        {
            m_Name = name;
            m_LogStateChanges = logStateChanges;
        }

        /// <summary>
        /// This is null on an empty stack, so SendEvent and the deactivate and reactivate calls do
        /// nothing then.
        /// </summary>
        private IState top => m_Stack.Count > 0 ? m_Stack[m_Stack.Count - 1].state : null;

        public void PushState(IState state)
        {
            PushState(state, null);
        }

        private void PushState(IState state, Action popCallback)
        {
            // A null push is ignored, so ChangeState(null) only pops.
            if (state == null)
                return;

            // The old top is made inactive before the new entry is added, so only one state is
            // active at a time.
            top?.OnStateInactive();
            m_Stack.Add(new Entry { state = state, popCallback = popCallback });
            // The machine subscribes before OnStateBegin, so a state can already ask for a change
            // from OnStateBegin.
            state.onChangeState += OnChangeState;
            LogChange("Push", state);
            state.OnStateBegin();
            state.OnStateActive();
        }

        public void PopState()
        {
            if (m_Stack.Count == 0)
                return;

            Entry entry = m_Stack[m_Stack.Count - 1];
            m_Stack.RemoveAt(m_Stack.Count - 1);
            // The machine unsubscribes before OnStateEnd, so a change requested while ending no
            // longer reaches it.
            entry.state.onChangeState -= OnChangeState;
            LogChange("Pop", entry.state);
            entry.state.OnStateEnd();
            // The revealed state is active again before the callback runs, so the callback sees
            // the new top.
            top?.OnStateActive();
            entry.popCallback?.Invoke();
        }

        public void ChangeState(IState state)
        {
            // On an empty stack the pop does nothing, so this becomes a plain push.
            PopState();
            PushState(state);
        }

        public bool IsActiveState(IState state)
        {
            return ReferenceEquals(top, state);
        }

        public void SendEvent(StateEvent stateEvent)
        {
            top?.OnStateUpdate(stateEvent);
        }

        // Ends every state, top first, and empties the stack.
        public void Purge()
        {
            // Unlike PopState, Purge reactivates no state and runs no pop callbacks.
            while (m_Stack.Count > 0)
            {
                Entry entry = m_Stack[m_Stack.Count - 1];
                m_Stack.RemoveAt(m_Stack.Count - 1);
                entry.state.onChangeState -= OnChangeState;
                LogChange("Purge", entry.state);
                entry.state.OnStateEnd();
            }
        }

        private void OnChangeState(StateChange stateChange)
        {
            // Switch replaces whatever state is on top at that moment. A type not listed here is
            // ignored.
            switch (stateChange.type)
            {
                case StateChange.Type.Pop:
                    PopState();
                    break;
                case StateChange.Type.Push:
                    PushState(stateChange.state, stateChange.popCallback);
                    break;
                case StateChange.Type.Switch:
                    ChangeState(stateChange.state);
                    break;
            }
        }

        private void LogChange(string change, IState state)
        {
            // Depth is the count after the change: a push counts the new state, and a pop or purge
            // no longer counts the removed one.
            if (m_LogStateChanges)
                QuamelioLog.Log($"{m_Name}: {change} {state.GetType().Name} (depth {m_Stack.Count})");
        }
    }
}
