/*
 * Describes requests to change the active state as immutable values built by three factories, plus
 * a state that ignores every lifecycle call and never raises changes.
 */
using System;
using UnityEngine;

namespace Quamelio
{
	public struct StateChange
	{
		public enum Type
		{
			Pop,
			Push,
			Switch
		}

		public delegate void Handler(StateChange stateChange);

		/// <summary>
		/// Pop carries no state or callback, so both stay null.
		/// </summary>
		public static StateChange Pop() => new StateChange { type = Type.Pop };
		/// <summary>
		/// The optional popCallback travels with the push request and is null when omitted.
		/// </summary>
		public static StateChange Push(IState state, Action popCallback = null) => new StateChange { type = Type.Push, state = state, popCallback = popCallback };
		public static StateChange Switch(IState state) => new StateChange { type = Type.Switch, state = state };

		public Type type { get; private set; }
		public IState state { get; private set; }
		public Action popCallback { get; private set; }
	}

	public class NullState : QuamelioMonoBehaviour, IState
	{
		/// <summary>
		/// Empty accessors discard subscribers, so this state never raises a change.
		/// </summary>
		public event StateChange.Handler onChangeState { add { } remove { } }
		public void OnStateActive() { }
		public void OnStateBegin() { }
		public void OnStateUpdate(StateEvent stateEvent) { }
		public void OnStateEnd() { }
		public void OnStateInactive() { }
	}
}
