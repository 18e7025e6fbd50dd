// Stand-in for the MEC plug-in (More Effective Coroutines, namespace MEC). Not the real plug-in: IEnumerator<float> coroutines
// stepped once a frame by the host's player loop (Timing.StandInUpdate), with MEC's float-yield protocol: a value at or below
// LocalTime (0, WaitForOneFrame) resumes next frame, a later value (WaitForSeconds) resumes once LocalTime reaches it, NaN
// (WaitUntilDone) resumes once the awaited coroutine ends or the operation is done. RunCoroutine runs the first step at once.
// Every segment runs in StandInUpdate, in enum order (SlowUpdate every frame too).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public enum Segment { Invalid = -1, Update, FixedUpdate, LateUpdate, SlowUpdate, RealtimeUpdate, EditorUpdate, EditorSlowUpdate, EndOfFrame, ManualTimeframe }

    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        private readonly int m_Id; // 0 = the default, invalid handle
        internal CoroutineHandle(int id) { m_Id = id; }
        internal int Id => m_Id;
        public bool Equals(CoroutineHandle other) => m_Id == other.m_Id;
        public override bool Equals(object other) => other is CoroutineHandle h && h.m_Id == m_Id;
        public override int GetHashCode() => m_Id;
        public override string ToString() => "CoroutineHandle(" + m_Id + ")";
    }

    /// <summary>
    /// Timing here has no pausing, tags or layers, which MEC's Timing offers with its own
    /// RunCoroutine and KillCoroutines overloads and PauseCoroutines.
    /// </summary>
    public class Timing : MonoBehaviour
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        private sealed class Routine
        {
            public CoroutineHandle handle;
            public IEnumerator<float> body;
            public Segment segment;
            public float resumeAt = float.NegativeInfinity;
            public Func<bool> waitDone; // set by WaitUntilDone
            public bool running;        // inside MoveNext now
            public bool killed;
        }

        private static readonly List<Routine> s_Routines = new List<Routine>();
        private static readonly Dictionary<int, Routine> s_ByHandle = new Dictionary<int, Routine>();
        private static int s_NextId;
        private static Func<bool> s_PendingWait;
        private static CoroutineHandle s_Current;
        private static float s_LocalTime;
        private static Timing s_Instance;
        private static readonly Segment[] s_Order = { Segment.FixedUpdate, Segment.Update, Segment.RealtimeUpdate, Segment.EditorUpdate,
            Segment.SlowUpdate, Segment.EditorSlowUpdate, Segment.LateUpdate, Segment.EndOfFrame, Segment.ManualTimeframe };

        // The MEC controller object ("Timing Controller"), made on first use and kept across scene loads.
        public static Timing Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    var go = new GameObject("Timing Controller");
                    s_Instance = go.AddComponent<Timing>();
                    DontDestroyOnLoad(go);
                }
                return s_Instance;
            }
            set { s_Instance = value; }
        }

        public CoroutineHandle currentCoroutine => s_Current;
        public static float LocalTime => s_LocalTime;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) => RunCoroutine(coroutine, Segment.Update);

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            if (coroutine == null || segment == Segment.Invalid) return default;
            var r = new Routine { handle = new CoroutineHandle(++s_NextId), body = coroutine, segment = segment };
            s_Routines.Add(r);
            s_ByHandle[r.handle.Id] = r;
            Step(r); // MEC runs the first step at once
            return r.handle;
        }

        public static CoroutineHandle CallDelayed(float delay, Action action)
        {
            return action == null ? default : RunCoroutine(DelayedCall(delay, action));
        }

        private static IEnumerator<float> DelayedCall(float delay, Action action)
        {
            yield return WaitForSeconds(delay);
            action();
        }

        public static bool IsRunning(CoroutineHandle handle) => s_ByHandle.ContainsKey(handle.Id);

        public static int KillCoroutines()
        {
            var all = new List<Routine>(s_Routines);
            foreach (var r in all) Kill(r);
            return all.Count;
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            if (!s_ByHandle.TryGetValue(handle.Id, out var r)) return 0;
            Kill(r);
            return 1;
        }

        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return s_LocalTime + waitTime;
        }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (!IsRunning(otherCoroutine)) return 0f;
            s_PendingWait = () => !IsRunning(otherCoroutine);
            return float.NaN;
        }

        public static float WaitUntilDone(AsyncOperation operation)
        {
            if (operation == null || operation.isDone) return 0f;
            s_PendingWait = () => operation.isDone;
            return float.NaN;
        }

        private static void Kill(Routine r)
        {
            if (r.killed) return;
            r.killed = true;
            s_Routines.Remove(r);
            s_ByHandle.Remove(r.handle.Id);
            if (!r.running)
            {
                try { r.body.Dispose(); } catch (Exception e) { UnityEngine.Debug.LogException(e); } // runs its finally blocks
            }
        }

        // Runs one step of r; returns false when it ended.
        private static bool Step(Routine r)
        {
            var saved = s_Current;
            s_Current = r.handle;
            s_PendingWait = null;
            r.running = true;
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); more = false; }
            finally { r.running = false; s_Current = saved; }
            var wait = s_PendingWait;
            s_PendingWait = null;
            if (r.killed) return false;
            if (!more) { Kill(r); return false; }
            float v = r.body.Current;
            if (float.IsNaN(v))
            {
                r.waitDone = wait;
                r.resumeAt = float.NegativeInfinity;
            }
            else
            {
                r.waitDone = null;
                r.resumeAt = v;
            }
            return true;
        }

        internal static void StandInUpdate()
        {
            // One clock, advanced by the scaled Time.deltaTime, serves every segment. MEC keeps a
            // time for each segment, such as the fixed step for FixedUpdate and unscaled time for
            // RealtimeUpdate, so WaitForSeconds in those segments can resume at other moments here
            // than in MEC.
            s_LocalTime += Time.deltaTime;
            var snapshot = s_Routines.ToArray(); // ones started during this pass wait for the next frame
            foreach (var segment in s_Order)
            {
                foreach (var r in snapshot)
                {
                    if (r.killed || r.segment != segment) continue;
                    if (r.waitDone != null)
                    {
                        bool done;
                        try { done = r.waitDone(); } catch (Exception e) { UnityEngine.Debug.LogException(e); done = true; }
                        if (!done) continue;
                        r.waitDone = null;
                    }
                    else if (r.resumeAt > s_LocalTime) continue;
                    Step(r);
                }
            }
        }

        internal static void StandInReset()
        {
            s_Routines.Clear();
            s_ByHandle.Clear();
            s_PendingWait = null;
            s_Current = default;
            s_LocalTime = 0f;
            s_Instance = null;
        }
    }
}
