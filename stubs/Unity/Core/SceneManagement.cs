// Stand-in for Unity's scene management (UnityEngine.SceneManagement). Not the real Unity: scenes are built by the host's
// registered compose callbacks (build order = registration order); loads and unloads happen on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal int handle;
        internal string name;
        internal int buildIndex = -1;
        internal bool isLoaded, composing;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        SceneData data => SceneManager.Lookup(m_Handle);

        public int handle => m_Handle;
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data?.isLoaded == true;
        public bool IsValid() => data != null;
        public int rootCount => data?.roots.Count ?? 0;
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (data != null) rootGameObjects.AddRange(data.roots);
        }

        /// <summary>
        /// This stub overrides Equals and GetHashCode but defines no == or != operators, unlike
        /// Unity's Scene, which has both, so code that compares two scenes with == will not compile
        /// against it.
        /// </summary>
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public class SceneManager
    {
        static readonly List<(string name, Action compose)> s_Registered = new List<(string, Action)>();
        static readonly List<SceneData> s_Scenes = new List<SceneData>();          // loaded or loading, in load order
        static readonly Dictionary<int, SceneData> s_ByHandle = new Dictionary<int, SceneData>();
        static SceneData s_Active, s_Composing;
        static SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        static SceneData s_Loose = new SceneData { name = "" };   // objects made while no scene is loaded join the next one composed
        static int s_NextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount => s_Scenes.Count;
        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Scenes.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_Scenes[index].handle);
        }
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in s_Scenes) if (s.name == name) return new Scene(s.handle);
            return default;
        }
        public static bool SetActiveScene(Scene scene)
        {
            var d = Lookup(scene.handle);
            if (d == null || !d.isLoaded || d == s_DontDestroy) return false;
            s_Active = d;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(BuildIndexOf(sceneName), mode, sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode, "#" + sceneBuildIndex);

        static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode, string asked)
        {
            if (index < 0 || index >= s_Registered.Count)
            {
                Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var data = NewScene(index);
            var op = new AsyncOperation();
            void Activate()
            {
                if (!op.allowSceneActivation) { PlayerLoop.RunOnMainThread(Activate); return; }
                LoadNow(data, mode);
                op.Complete();
            }
            // Loading takes two frames, so the scenes already loaded run their Starts before it ends.
            PlayerLoop.RunOnMainThread(() => PlayerLoop.RunOnMainThread(Activate));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var data = Lookup(scene.handle);
            if (data == null || !data.isLoaded || data == s_DontDestroy) { Debug.LogError("Scene to unload is invalid"); return null; }
            if (s_Scenes.FindAll(s => s.isLoaded).Count <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + data.name + "(" + data.buildIndex + "), is not supported.");
                return null;
            }
            var op = new AsyncOperation();
            PlayerLoop.RunOnMainThread(() => { if (s_Scenes.Contains(data)) UnloadNow(data); op.Complete(); });
            return op;
        }

        // ---- stand-in internals ----
        internal static SceneData Lookup(int handle) => handle != 0 && s_ByHandle.TryGetValue(handle, out var d) ? d : null;

        internal static void Register(string name, Action compose)
        {
            int i = s_Registered.FindIndex(r => r.name == name);
            if (i >= 0) s_Registered[i] = (name, compose); else s_Registered.Add((name, compose));
        }

        internal static int BuildIndexOf(string nameOrPath)
        {
            var name = Path.GetFileNameWithoutExtension(nameOrPath ?? "");
            return s_Registered.FindIndex(r => string.Equals(r.name, name, StringComparison.OrdinalIgnoreCase));
        }

        static SceneData NewScene(int index)
        {
            var data = new SceneData { handle = ++s_NextHandle, name = s_Registered[index].name, buildIndex = index };
            s_ByHandle[data.handle] = data;
            s_Scenes.Add(data);
            return data;
        }

        // Single unloads the others; the composer runs (its new objects land in the scene), then Awake/OnEnable, sceneLoaded.
        static void LoadNow(SceneData data, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var other in s_Scenes.ToArray()) if (other != data && other.isLoaded) UnloadNow(other);
            var prev = s_Composing;
            s_Composing = data;
            data.composing = data.isLoaded = true;
            data.roots.AddRange(s_Loose.roots);
            foreach (var go in s_Loose.roots) go.m_RootScene = data;
            s_Loose.roots.Clear();
            try { s_Registered[data.buildIndex].compose?.Invoke(); }
            catch (Exception e) { throw new SceneComposeException(data.name, e); }
            finally { data.composing = false; s_Composing = prev; }
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
            foreach (var root in data.roots.ToArray()) Lifecycle.Refresh(root);
            Raise(sceneLoaded, h => h(new Scene(data.handle), mode));
        }

        static void UnloadNow(SceneData data)
        {
            data.isLoaded = false;
            foreach (var root in data.roots.ToArray()) Lifecycle.DestroyNow(root);
            Raise(sceneUnloaded, h => h(new Scene(data.handle)));
            s_Scenes.Remove(data);
            s_ByHandle.Remove(data.handle);
            if (s_Active == data) s_Active = s_Scenes.Find(s => s.isLoaded);
        }

        // Each handler runs even if another throws (the exception is logged, as Unity does).
        static void Raise<T>(T handlers, Action<T> call) where T : Delegate
        {
            if (handlers == null) return;
            foreach (T h in handlers.GetInvocationList())
            {
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void LoadFirstScene()
        {
            if (s_Registered.Count > 0) LoadNow(NewScene(0), LoadSceneMode.Single);
        }

        internal static void AttachNew(GameObject go)
        {
            var target = s_Composing ?? (s_Active != null && s_Active.isLoaded ? s_Active : s_Loose);
            target.roots.Add(go);
            go.m_RootScene = target;
        }

        internal static void MoveToDontDestroy(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (Object.IsNull(go)) return;
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_RootScene?.roots.Remove(go);
            s_DontDestroy.roots.Add(go);
            go.m_RootScene = s_DontDestroy;
            Lifecycle.Refresh(go); // wakes it if it was made while its scene was being composed
        }

        // Root objects of loaded scenes, then DontDestroyOnLoad, then objects made before any scene.
        internal static IEnumerable<GameObject> AllRoots()
        {
            foreach (var s in s_Scenes.ToArray())
                if (s.isLoaded) foreach (var go in s.roots.ToArray()) yield return go;
            foreach (var go in s_DontDestroy.roots.ToArray()) yield return go;
            foreach (var go in s_Loose.roots.ToArray()) yield return go;
        }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_ByHandle.Clear();
            s_Active = s_Composing = null;
            s_DontDestroy = new SceneData { handle = ++s_NextHandle, name = "DontDestroyOnLoad", isLoaded = true };
            s_ByHandle[s_DontDestroy.handle] = s_DontDestroy;
            s_Loose = new SceneData { name = "" };
        }
    }

    public static class SceneUtility
    {
        // Accepts a scene name or a path such as "Assets/Scenes/Menu.unity" (matched by file name).
        public static int GetBuildIndexByScenePath(string scenePath) => SceneManager.BuildIndexOf(scenePath);
    }
}
