// Stand-in for Unity's player loop, Time and the host side of the player (UnityEngine.Host, the one class Unity lacks).
// Not the real Unity: a single-threaded frame driven by the host (tests), on the real clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Threading;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        static readonly object s_Lock = new object();
        static readonly Queue<Action> s_Queue = new Queue<Action>();
        internal static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        static double s_LastFrame;
        internal static float s_Delta, s_Time;
        internal static bool s_InFrame;

        internal static int frameCount { get; private set; }

        // Thread-safe; the action runs at the start of the next frame, on the main thread.
        internal static void RunOnMainThread(Action a) { lock (s_Lock) s_Queue.Enqueue(a); }

        internal static void Reset()
        {
            lock (s_Lock) s_Queue.Clear();
            frameCount = 0;
            s_Clock.Restart();
            s_LastFrame = 0;
            s_Delta = s_Time = 0;
        }

        internal static void RunFrame()
        {
            if (s_InFrame) throw new InvalidOperationException("Host.RunFrame called from inside a frame.");
            s_InFrame = true;
            try
            {
                double now = s_Clock.Elapsed.TotalSeconds;
                // Frame deltas are capped at 0.1 seconds here, unlike Unity, whose default maximum
                // delta time is a third of a second.
                s_Delta = (float)Math.Min(now - s_LastFrame, 0.1);
                s_LastFrame = now;
                s_Time += s_Delta;
                frameCount++;

                int n;
                lock (s_Lock) n = s_Queue.Count;
                for (int i = 0; i < n; i++)
                {
                    Action a;
                    lock (s_Lock) a = s_Queue.Dequeue();
                    try { a(); }
                    catch (Exception e) when (!(e is SceneComposeException)) { Debug.LogException(e); }
                }
                Safe(Lifecycle.RunStarts);
                // FixedUpdate runs exactly once per frame here, and Time.deltaTime inside it is
                // still the variable frame delta. Unity instead runs FixedUpdate zero or more
                // times per frame on a fixed timestep and reports that timestep there.
                Safe(() => Lifecycle.RunTick(m => m.FixedUpdate));
                Safe(Coroutines.Tick);
                Safe(global::MEC.Timing.StandInUpdate);
                Safe(() => Lifecycle.RunTick(m => m.Update));
                Safe(() => Lifecycle.RunTick(m => m.LateUpdate));
                Safe(global::DG.Tweening.DOTween.StandInUpdate);
                // OnGUI is called once per frame here, unlike Unity, which calls it once for each
                // GUI event, such as layout and repaint.
                Safe(() => Lifecycle.RunTick(m => m.OnGUI));
                Safe(Coroutines.EndOfFrame);
                Safe(Lifecycle.FlushDestroys);
            }
            finally { s_InFrame = false; }
        }

        static void Safe(Action phase)
        {
            try { phase(); }
            catch (Exception e) when (!(e is SceneComposeException)) { Debug.LogException(e); }
        }
    }

    // Thrown out of Host.Start/RunFrame when a registered scene's compose callback fails (a host bug, not a player error).
    internal sealed class SceneComposeException : Exception
    {
        internal SceneComposeException(string scene, Exception inner) : base("Composing scene '" + scene + "' failed: " + inner.Message, inner) { }
    }

    public class Time
    {
        public static float deltaTime => PlayerLoop.s_Delta;
        public static float time => PlayerLoop.s_Time;
        public static float realtimeSinceStartup => (float)PlayerLoop.s_Clock.Elapsed.TotalSeconds;
    }

    public static class Host
    {
        static readonly Dictionary<Assembly, List<(MethodInfo method, RuntimeInitializeLoadType type)>> s_InitMethods =
            new Dictionary<Assembly, List<(MethodInfo, RuntimeInitializeLoadType)>>();

        // Build order = first-registration order; registering a name again replaces its composer.
        public static void RegisterScene(string name, Action compose) => SceneManager.Register(name, compose);

        // Quits the previous run (if any) and starts the player: [RuntimeInitializeOnLoadMethod]s around loading scene 0.
        public static void Start()
        {
            if (PlayerLoop.s_InFrame) throw new InvalidOperationException("Host.Start called from inside a frame.");
            Lifecycle.ResetWorld();
            Coroutines.Reset();
            SceneManager.Reset();
            PlayerLoop.Reset();
            Application.targetFrameRate = -1;
            global::MEC.Timing.StandInReset();
            global::DG.Tweening.DOTween.StandInReset();
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.Reload();
            var methods = FindInitMethods();
            foreach (var t in new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                                      RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad })
                RunInit(methods, t);
            SceneManager.LoadFirstScene();
            RunInit(methods, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        public static void RunFrame() => PlayerLoop.RunFrame();

        // Runs frames (paced to Application.targetFrameRate, 60 by default) for that many real seconds; at least one frame.
        public static void RunFrames(float seconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            do PacedFrame(sw); while (sw.Elapsed.TotalSeconds < seconds);
        }

        // Runs frames until the condition holds (checked before each frame) or the timeout passes; returns the condition.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                PacedFrame(sw);
            }
            return true;
        }

        public static void SetPointerHits(params Collider[] hits) => Physics.StandInSetHits(hits);
        public static void DriveInput(InputAction action, object value, InputActionPhase phase) => action.StandInDrive(value, phase);
        public static void DriveAnimatorState(Animator animator, StateMachineBehaviour state, bool enter) => animator.StandInStateEvent(state, enter);
        public static void DriveAnimationEvents(Animator animator, AnimationClip clip, float time) => animator.StandInClipEvents(clip, time);

        static void PacedFrame(System.Diagnostics.Stopwatch sw)
        {
            var begin = sw.Elapsed.TotalSeconds;
            PlayerLoop.RunFrame();
            double interval = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            double rest = interval - (sw.Elapsed.TotalSeconds - begin);
            if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
        }

        static void RunInit(List<(MethodInfo method, RuntimeInitializeLoadType type)> methods, RuntimeInitializeLoadType type)
        {
            foreach (var (m, t) in methods)
                if (t == type) Lifecycle.Call(null, m);
        }

        // Static parameterless methods marked [RuntimeInitializeOnLoadMethod] in the assemblies that use this one: those loaded,
        // and those beside the program (as Unity loads every script assembly), so a project not yet touched is found too.
        static List<(MethodInfo, RuntimeInitializeLoadType)> FindInitMethods()
        {
            var self = typeof(Object).Assembly.GetName().Name;
            var users = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == self)).ToList();
            foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    using (var pe = new PEReader(File.OpenRead(path)))
                    {
                        if (!pe.HasMetadata) continue;
                        var md = pe.GetMetadataReader();
                        if (!md.IsAssembly || !md.AssemblyReferences.Any(h => md.GetString(md.GetAssemblyReference(h).Name) == self)) continue;
                    }
                    var name = AssemblyName.GetAssemblyName(path);
                    if (!users.Any(a => a.GetName().Name == name.Name)) users.Add(Assembly.Load(name));
                }
                catch (Exception) { }
            }
            var result = new List<(MethodInfo, RuntimeInitializeLoadType)>();
            foreach (var asm in users)
            {
                if (!s_InitMethods.TryGetValue(asm, out var list))
                {
                    list = new List<(MethodInfo, RuntimeInitializeLoadType)>();
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a
                                && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                                list.Add((m, a.loadType));
                    s_InitMethods[asm] = list;
                }
                result.AddRange(list);
            }
            return result;
        }
    }
}
