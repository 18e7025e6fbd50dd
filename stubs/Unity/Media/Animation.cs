// Stand-in for Unity's animation (UnityEngine.Animator, AnimatorStateInfo, Motion, AnimationClip, AnimationEvent,
// RuntimeAnimatorController, StateMachineBehaviour). Plain: nothing is animated; the Animator keeps the last played state
// as data; the host raises its state events and clip events (Host.DriveAnimatorState/DriveAnimationEvents).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private int m_Name;
        private float m_Speed;

        internal AnimatorStateInfo(int hash, float speed)
        {
            m_Name = hash; m_Speed = speed;
        }

        public int shortNameHash => m_Name;
        public float speed => m_Speed;
    }

    public class Motion : Object { }

    public sealed class AnimationEvent
    {
        public AnimationEvent() { }

        public string functionName { get; set; } = "";
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }

        internal AnimationEvent Copy() => (AnimationEvent)MemberwiseClone();
    }

    public sealed class AnimationClip : Motion
    {
        [SerializeField] private float m_Length;
        private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() { }

        public float length => m_Length;
        public AnimationEvent[] events
        {
            get => m_Events.ConvertAll(e => e.Copy()).ToArray();
            set { m_Events.Clear(); if (value != null) foreach (var e in value) AddEvent(e); }
        }
        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt.Copy());
        }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = Array.Empty<AnimationClip>();

        public AnimationClip[] animationClips => (AnimationClip[])m_AnimationClips.Clone();
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        private readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        private void Enter(int hash, int layer)
        {
            if (layer < 0) layer = 0;
            m_States[layer] = new AnimatorStateInfo(hash, m_Speed);
        }

        /// <summary>
        /// All four play calls ignore their time, offset and duration arguments and record the
        /// state at once, with no transition. A layer of -1 is stored as layer 0, while Unity
        /// instead plays the first layer that has the state.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateNameHash, layer);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) => Enter(stateNameHash, layer);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Enter(stateHashName, layer);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(stateHashName, layer);

        /// <summary>
        /// A layer that was never played gives hash 0 here, while Unity reports the layer's default
        /// state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_States.TryGetValue(layerIndex, out var s) ? s : new AnimatorStateInfo(0, m_Speed);

        // Host side: the behaviour of the current state (layer 0) hears it entered or left.
        internal void StandInStateEvent(StateMachineBehaviour state, bool enter)
        {
            if (enter) state.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
            else state.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        // Host side: the clip, playing in the current state, reaches that time: each of its events there is sent to this object's
        // components as Unity sends it (the method by name, with the event or no argument).
        internal void StandInClipEvents(AnimationClip clip, float time)
        {
            foreach (var e in clip.events)
            {
                if (Math.Abs(e.time - time) > 1e-4f) continue;
                e.animatorStateInfo = GetCurrentAnimatorStateInfo(0);
                bool received = false;
                foreach (var c in GetComponents<MonoBehaviour>())
                    for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        var m = t.GetMethod(e.functionName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        var ps = m?.GetParameters();
                        // Only methods with no parameter or a single AnimationEvent parameter
                        // receive the event. Unity also passes a float, int, string or object
                        // parameter to a method that takes one, and this stub's AnimationEvent
                        // carries none of these.
                        if (ps == null || ps.Length > 1 || ps.Length == 1 && ps[0].ParameterType != typeof(AnimationEvent)) continue;
                        received = true;
                        try { m.Invoke(c, ps.Length == 1 ? new object[] { e } : null); }
                        catch (TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
                        break;
                    }
                if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
                    Debug.LogError($"AnimationEvent '{e.functionName}' on animation '{clip.name}' has no receiver!");
            }
        }
    }
}
