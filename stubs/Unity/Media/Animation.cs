// Stand-in for Unity's animation (UnityEngine.Animator, AnimatorStateInfo, Motion, AnimationClip, AnimationEvent,
// RuntimeAnimatorController, StateMachineBehaviour). Plain: nothing is animated; the Animator keeps the last played state
// and its parameters as data; the host raises its state events and clip events (Host.DriveAnimatorState/DriveAnimationEvents).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private int m_FullPath;
        private int m_Name;
        private float m_Length;
        private float m_NormalizedTime;
        private float m_Speed;
        private float m_SpeedMultiplier;
        private bool m_Loop;

        internal AnimatorStateInfo(int hash, float normalizedTime, float speed)
        {
            m_FullPath = hash; m_Name = hash; m_NormalizedTime = normalizedTime; m_Speed = speed; m_SpeedMultiplier = 1f; m_Length = 0f; m_Loop = false;
        }

        public int fullPathHash => m_FullPath;
        public int nameHash => m_FullPath;
        public int shortNameHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => m_SpeedMultiplier;
        public bool loop => m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_Name; }
    }

    public class Motion : Object { }

    public sealed class AnimationEvent
    {
        public AnimationEvent() { }

        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }

        internal AnimationEvent Copy() => (AnimationEvent)MemberwiseClone();
    }

    public sealed class AnimationClip : Motion
    {
        [SerializeField] private float m_Length;
        [SerializeField] private float m_FrameRate = 60f;
        [SerializeField] private bool m_Legacy;
        private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() { }

        public float length => m_Length;
        public float frameRate { get => m_FrameRate; set => m_FrameRate = value; }
        public bool legacy { get => m_Legacy; set => m_Legacy = value; }
        public AnimationEvent[] events
        {
            get => m_Events.ConvertAll(e => e.Copy()).ToArray();
            set { m_Events.Clear(); if (value != null) foreach (var e in value) AddEvent(e); }
        }
        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) throw new ArgumentNullException(nameof(evt));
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
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private bool m_ApplyRootMotion;
        private readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }
        public bool isInitialized => m_Controller != null;
        public int layerCount => 1;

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

        private void Enter(int hash, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            m_States[layer] = new AnimatorStateInfo(hash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime, m_Speed);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateNameHash, layer, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Enter(StringToHash(stateName), layer, 0f);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) => Enter(stateNameHash, layer, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Enter(StringToHash(stateName), layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Enter(stateHashName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(StringToHash(stateName), layer, 0f);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => Enter(stateHashName, layer, 0f);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_States.TryGetValue(layerIndex, out var s) ? s : new AnimatorStateInfo(0, 0f, m_Speed);

        public void SetTrigger(string name) => m_Parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Parameters[id] = true;
        public void ResetTrigger(string name) => m_Parameters[StringToHash(name)] = false;
        public void ResetTrigger(int id) => m_Parameters[id] = false;
        public void SetBool(string name, bool value) => m_Parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_Parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_Parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Parameters.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void Rebind() { m_States.Clear(); m_Parameters.Clear(); }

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
