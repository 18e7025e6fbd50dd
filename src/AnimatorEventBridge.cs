/*
 * Relays Animator state changes and animation events to C# events, and runs one-shot finish
 * callbacks when a state started through this component reaches a loop point. Start adds two
 * events to every clip of the runtime controller: one at time 0 and one at the clip's end. Unity
 * delivers these events by message to the Animator's GameObject, so the private handlers run only
 * when this component sits beside the Animator. Each handler checks the sign of the state's speed
 * before calling EmitLoopPointEvent. EmitLoopPointEvent runs and drops the queued callbacks whose
 * hash matches the state's shortNameHash, then raises onStateLoopPointReached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio
{
    public class AnimatorEventBridge : QuamelioMonoBehaviour
    {
        /// <summary>
        /// Signature used by onStateEnter and onStateExit, matching the arguments of
        /// StateMachineBehaviour callbacks.
        /// </summary>
        public delegate void StateHandler(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
        /// <summary>
        /// Signature for loop point and animation event listeners; the AnimationEvent carries the
        /// animatorStateInfo of the state that fired it.
        /// </summary>
        public delegate void EventHandler(Animator animator, AnimationEvent arg);

        [SerializeField]
        [ReadOnlyInInspector]
        [AutoFindComponent]
        private Animator m_Animator;

        public Animator animator => m_Animator;

        public event StateHandler onStateEnter;
        public event StateHandler onStateExit;
        public event EventHandler onStateLoopPointReached;
        public event EventHandler onAnimationEvent;

        /// <summary>
        /// One queued finish callback, recorded by the Play and CrossFade methods and consumed by
        /// EmitLoopPointEvent.
        /// </summary>
        private readonly struct AnimationCallback
        {
            public readonly int stateNameHash;
            public readonly int layer;
            public readonly EventHandler eventCallback;

            public AnimationCallback(int stateNameHash, int layer, EventHandler eventCallback)
            {
                this.stateNameHash = stateNameHash;
                this.layer = layer;
                this.eventCallback = eventCallback;
            }
        }

        /// <summary>
        /// Pending finish callbacks in the order they were queued; entries leave the list only when
        /// a matching loop point fires.
        /// </summary>
        private List<AnimationCallback> m_Callbacks = new List<AnimationCallback>();

        /// <summary>
        /// Called by AnimatorStateEventRaiser from a state's OnStateEnter; does nothing when no
        /// listener is attached.
        /// </summary>
        public void RaiseStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            onStateEnter?.Invoke(animator, stateInfo, layerIndex);
        }

        public void RaiseStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            onStateExit?.Invoke(animator, stateInfo, layerIndex);
        }

        /// <summary>
        /// Passes the bridge's own Animator rather than one taken from the event.
        /// </summary>
        public void RaiseEvent(AnimationEvent e)
        {
            onAnimationEvent?.Invoke(animator, e);
        }

        /// <summary>
        /// The callback is queued only when onFinish is non-null, and it fires when the state next
        /// reaches a loop point in its playing direction.
        /// </summary>
        public void Play(int stateNameHash, int layer = 0, float normalizedTime = 0, EventHandler onFinish = default)
        {
            m_Animator.Play(stateNameHash, layer, normalizedTime);
            if (onFinish != default)
            {
                m_Callbacks.Add(new AnimationCallback(stateNameHash, layer, onFinish));
            }
        }

        public void PlayInFixedTime(int stateNameHash, int layer = 0, float fixedTime = 0, EventHandler onFinish = default)
        {
            m_Animator.PlayInFixedTime(stateNameHash, layer, fixedTime);
            if (onFinish != default)
            {
                m_Callbacks.Add(new AnimationCallback(stateNameHash, layer, onFinish));
            }
        }

        public void CrossFade(int stateNameHash, float normalizedTransitionDuration, int layer = 0, float normalizedTimeOffset = 0, float normalizedTransitionTime = 0, EventHandler onFinish = default)
        {
            m_Animator.CrossFade(stateNameHash, normalizedTransitionDuration, layer, normalizedTimeOffset, normalizedTransitionTime);
            if (onFinish != default)
            {
                m_Callbacks.Add(new AnimationCallback(stateNameHash, layer, onFinish));
            }
        }

        public void CrossFadeInFixedTime(int stateNameHash, float fixedTransitionDuration, int layer = 0, float fixedTimeOffset = 0, float normalizedTransitionTime = 0f, EventHandler onFinish = default)
        {
            m_Animator.CrossFadeInFixedTime(stateNameHash, fixedTransitionDuration, layer, fixedTimeOffset, normalizedTransitionTime);
            if (onFinish != default)
            {
                m_Callbacks.Add(new AnimationCallback(stateNameHash, layer, onFinish));
            }
        }

        /// <summary>
        /// The one AnimationEvent instance is reused: time stays 0 through the first loop, and the
        /// second loop moves it to each clip's length.
        /// </summary>
        private void Start()
        {
            var clips = m_Animator.runtimeAnimatorController.animationClips;

            var animEvt = new AnimationEvent();
            // Clips played by an Animator that has no bridge would otherwise log an error for a
            // missing receiver.
            animEvt.messageOptions = SendMessageOptions.DontRequireReceiver;

            animEvt.time = 0;
            animEvt.functionName = nameof(RaiseStateLoopPointReachedForward);

            foreach(var clip in clips)
            {
                // A clip shared by another bridge, or met again after a reload, has its loop point events already.
                if (Array.Exists(clip.events, e => e.functionName == animEvt.functionName)) continue;
                clip.AddEvent(animEvt);
            }

            animEvt.functionName = nameof(RaiseStateLoopPointReachedBackward);

            foreach(var clip in clips)
            {
                if (Array.Exists(clip.events, e => e.functionName == animEvt.functionName)) continue;
                // A 2-second clip gets its second event at time 2, the last frame of forward
                // playback.
                animEvt.time = clip.length;
                clip.AddEvent(animEvt);
            }
        }

        /// <summary>
        /// The event at time 0 is reached at the end of reverse playback, so only a negative speed
        /// passes.
        /// </summary>
        private void RaiseStateLoopPointReachedForward(AnimationEvent e)
        {
            // Not playing backward, don't emit event;
            if (e.animatorStateInfo.speed >= 0) return;

            EmitLoopPointEvent(e);
        }

        /// <summary>
        /// The event at the clip's end counts only when speed is positive; a speed of 0 is rejected
        /// here and in the forward handler.
        /// </summary>
        private void RaiseStateLoopPointReachedBackward(AnimationEvent e)
        {
            // Not playing forward, don't emit event;
            if (e.animatorStateInfo.speed <= 0) return;

            EmitLoopPointEvent(e);
        }

        /// <summary>
        /// i is advanced only when nothing is removed, because RemoveAt shifts later entries down.
        /// For example, with [A, B, A] and state A, index 0 fires and is removed, B moves to 0 and
        /// is skipped, and the second A fires at index 1.
        /// </summary>
        private void EmitLoopPointEvent(AnimationEvent e)
        {
            for(int i = 0; i < m_Callbacks.Count;)
            {
                if(m_Callbacks[i].stateNameHash == e.animatorStateInfo.shortNameHash)
                {
                    m_Callbacks[i].eventCallback(m_Animator, e);
                    m_Callbacks.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }

            // Raised on every accepted loop point, even when no queued callback matched.
            onStateLoopPointReached?.Invoke(m_Animator, e);
        }
    }
}
