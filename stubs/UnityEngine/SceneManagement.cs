// Stand-in for the Unity engine's scene manager: the host registers a builder per scene name (the
// stand-in for the scene file); a load replaces the scene at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void RegisterScene(string sceneName, Action builder)
        {
            builders[sceneName] = builder;
        }

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        /// <summary>
        /// Destroys every root not kept by DontDestroyOnLoad, builds the new scene, wakes it and
        /// raises sceneLoaded; Start follows on the next frame.
        /// </summary>
        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            active = new Scene { name = pending };
            pending = null;
            foreach (var root in Engine.Roots.Where(go => !go.dontDestroy))
            {
                Engine.DestroyNow(root);
            }
            Engine.building++;
            builders[active.name]();
            Engine.building--;
            foreach (var root in Engine.Roots.Where(go => go.activeSelf))
            {
                Engine.Wake(root);
            }
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
