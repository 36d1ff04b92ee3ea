// Stand-in for Unity's scene management (not Unity): scenes are builders that the start registers with a name
// and a build index; a load happens at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.loaded.TryGetValue(handle, out var s) ? s.name : null;
        public int buildIndex => SceneManager.loaded.TryGetValue(handle, out var s) ? s.index : -1;
        /// <summary>
        /// Only the active scene counts as loaded, and the DontDestroyOnLoad scene never does,
        /// unlike Unity, where every loaded scene reports true.
        /// </summary>
        public bool isLoaded => SceneManager.loaded.ContainsKey(handle) && handle > 0 && (handle == SceneManager.activeHandle)
                                && handle != SceneManager.unloadingHandle;
        public bool IsValid() => SceneManager.loaded.ContainsKey(handle);
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.objects.Where(g => g && g.transform.parent == null && !g.asset && g.sceneHandle == h).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        internal static int activeHandle;
        // The scene whose objects are being destroyed by a load: no longer loaded for them.
        internal static int unloadingHandle;
        static int nextHandle;
        static readonly List<(string name, int index, Action build)> registry = new List<(string, int, Action)>();
        internal static readonly Dictionary<int, (string name, int index)> loaded = new Dictionary<int, (string, int)>
        { [DontDestroyHandle] = ("DontDestroyOnLoad", -1) };
        static (string name, int index, Action build)? toLoad;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCountInBuildSettings => registry.Count;
        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static Scene GetSceneByName(string name) =>
            new Scene(loaded.Where(p => p.Key > 0 && p.Value.name == name).Select(p => p.Key).DefaultIfEmpty(0).First());
        public static Scene GetSceneByBuildIndex(int index) =>
            new Scene(loaded.Where(p => p.Key > 0 && p.Value.index == index).Select(p => p.Key).DefaultIfEmpty(0).First());

        /// <summary>
        /// The mode is ignored in both overloads: an additive load replaces the active scene and
        /// sceneLoaded reports Single, unlike Unity, which keeps the existing scenes for Additive.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => Queue(registry.FindIndex(r => r.name == name), name);
        public static void LoadScene(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(registry.FindIndex(r => r.index == buildIndex), buildIndex.ToString());

        static void Queue(int i, string what)
        {
            if (i < 0) { Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings"); return; }
            toLoad = registry[i];
        }

        // Stand-in only: the start registers each scene's builder, name and build index.
        internal static void StandInRegister(string name, int buildIndex, Action build) => registry.Add((name, buildIndex, build));

        internal static void StandInLoadPending()
        {
            while (toLoad.HasValue)
            {
                var next = toLoad.Value;
                toLoad = null;
                Scene old = GetActiveScene();
                unloadingHandle = old.handle;
                foreach (GameObject g in Engine.objects.Where(g => g && g.transform.parent == null && !g.asset && g.sceneHandle != DontDestroyHandle).ToList())
                    Engine.DestroyNow(g);
                unloadingHandle = 0;
                Engine.invokes.RemoveAll(i => !i.owner);
                if (loaded.Remove(old.handle)) sceneUnloaded?.Invoke(old);
                int handle = ++nextHandle;
                loaded[handle] = (next.name, next.index);
                activeHandle = handle;
                Console.WriteLine("[Scene] " + next.name);
                Engine.building++;
                Engine.buildHandle = handle;
                try { next.build(); }
                catch (Exception e) { StandIn.PrintException(e); }
                finally { Engine.building--; Engine.buildHandle = 0; }
                Engine.levelLoadTime = Time.time;
                Engine.ActivatePending(Engine.pending);
                activeSceneChanged?.Invoke(old, GetActiveScene());
                sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
            }
        }
    }
}
