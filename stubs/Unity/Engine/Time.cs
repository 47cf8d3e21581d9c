// Stand-in for UnityEngine (Unity engine): Time, Resources and UnityEngine.SceneManagement.SceneManager, driven by EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Time
    {
        internal static double _time, _unscaledTime, _deltaTime, _unscaledDeltaTime, _fixedTime;
        internal static int _frameCount;
        public static float time => (float)_time;
        public static float deltaTime => (float)_deltaTime;
        public static float unscaledTime => (float)_unscaledTime;
        public static float unscaledDeltaTime => (float)_unscaledDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount => _frameCount;
        public static float realtimeSinceStartup => (float)EngineHost._clock.Elapsed.TotalSeconds;
    }

    public sealed partial class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            EngineHost._resources.TryGetValue(Normal(path), out var asset);
            return Pick(asset, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var prefix = Normal(path);
            var list = new List<T>();
            foreach (var pair in EngineHost._resources)
                if ((prefix == "" || string.Equals(pair.Key, prefix, StringComparison.OrdinalIgnoreCase) || pair.Key.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase)) && Pick(pair.Value, typeof(T)) is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>
        /// The returned operation is already complete and nothing is unloaded, unlike Unity, which
        /// frees unreferenced assets and finishes the operation later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

        internal static string Normal(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        static Object Pick(Object asset, Type type)
        {
            if (asset == null || type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public partial class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(EngineHost.SceneIndex(sceneName), null);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            EngineHost.RequestScene(sceneBuildIndex, op);
            return op;
        }
    }
}
