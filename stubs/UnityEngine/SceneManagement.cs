// Stand-in for Unity (UnityEngine.SceneManagement): a scene is a name; loading one destroys what is not kept by DontDestroyOnLoad, calls the host's builder (Host.Scenes[name]) and raises sceneLoaded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public int buildIndex => data?.index ?? -1;
        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (var go in Engine.objects) if (go.sceneData == data && go.transform.parent == null) roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        static readonly List<(AsyncOperation op, string name, LoadSceneMode mode, int frame)> loading = new List<(AsyncOperation, string, LoadSceneMode, int)>();
        static Action pending;

        public static Scene GetActiveScene() => new Scene { data = Engine.active };

        // Called inside a frame the load happens at the end of that frame (Unity: "loads in the next frame"); outside one, at once.
        public static void LoadScene(string sceneName)
        {
            if (Host.inStep) pending += () => Load(sceneName, LoadSceneMode.Single);
            else Load(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(Host.SceneNames[sceneBuildIndex]);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            loading.Add((op, sceneName, mode, Time.frameCount));
            return op;
        }

        // Each frame: an operation started on an earlier frame is ready (progress 0.9) and loads once its activation is allowed.
        internal static void TickAsync()
        {
            foreach (var l in loading.ToArray())
            {
                if (l.frame >= Time.frameCount) continue;
                l.op.progress = 0.9f;
                if (!l.op.allowSceneActivation) continue;
                loading.Remove(l);
                Load(l.name, l.mode);
                l.op.progress = 1f;
                l.op.isDone = true;
            }
        }

        internal static void RunPending()
        {
            var p = pending;
            pending = null;
            p?.Invoke();
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var go in Engine.objects.ToArray())
                    if (go.sceneData != Engine.ddol && go.transform.parent == null) Engine.DestroyNow(go);
            if (mode == LoadSceneMode.Single) { Engine.active = new SceneData(sceneName); Time.levelLoad = Time.t; }
            if (Host.Scenes.TryGetValue(sceneName, out var build))
                try { build(); } catch (Exception e) { Debug.LogException(e); }
            sceneLoaded?.Invoke(GetActiveScene(), mode);
        }

        internal static void Reset() { sceneLoaded = null; loading.Clear(); pending = null; }
    }
}
