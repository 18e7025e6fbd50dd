// Stand-in for Unity's coroutines and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation, …).
// Not the real Unity: the stand-in's player loop steps each coroutine once a frame (null and numbers wait one frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;       // what the coroutine last yielded
        internal int m_WaitFrame;     // frame of that yield
        internal float m_ResumeAt;    // for WaitForSeconds (Time.time)
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        bool m_IsDone;

        internal AsyncOperation() { }
        public bool isDone => m_IsDone;
        /// <summary>
        /// In Unity, setting allowSceneActivation to false on a scene load holds the operation
        /// short of done. Here it is a plain property that Complete ignores.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        // As Unity: a handler added after completion is called at once.
        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value?.Invoke(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            var handlers = m_Completed;
            m_Completed = null;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> h in handlers.GetInvocationList())
            {
                try { h(this); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: the routine is null."); return null; }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_Running) if (co.m_Owner == owner) co.m_Done = true;
        }

        internal static void Reset() => s_Running.Clear();

        // Coroutine phase of the frame: resumes what waits for a frame, for seconds, for an AsyncOperation or for another coroutine.
        internal static void Tick()
        {
            int frame = PlayerLoop.frameCount;
            foreach (var co in s_Running.ToArray())
            {
                if (co.m_Done || co.m_WaitFrame >= frame) continue;
                // Unity keeps a CustomYieldInstruction such as WaitUntil waiting while its
                // keepWaiting is true, and holds WaitForFixedUpdate until the physics step. Here
                // any yielded value that no case below matches, those included, resumes on the
                // next frame.
                bool ready = co.m_Wait switch
                {
                    WaitForEndOfFrame _ => false,
                    WaitForSeconds _ => Time.time >= co.m_ResumeAt,
                    AsyncOperation op => op.isDone,
                    Coroutine other => other.m_Done,
                    _ => true,
                };
                if (ready) Step(co);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        internal static void EndOfFrame()
        {
            foreach (var co in s_Running.ToArray())
                if (!co.m_Done && co.m_Wait is WaitForEndOfFrame) Step(co);
            s_Running.RemoveAll(c => c.m_Done);
        }

        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (Object.IsNull(co.m_Owner) || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; return; }
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_WaitFrame = PlayerLoop.frameCount;
                if (y is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
        }
    }
}
