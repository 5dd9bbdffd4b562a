// Stand-in for UnityEngine.SceneManagement: LoadScene unloads the current scene (raising its
// events) and has the host build the named one through SceneManager.builder.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        private static Scene active;
        /// <summary>Set by the host: builds the objects of the named scene.</summary>
        public static Action<string> builder;
        public static event Action<Scene> sceneUnloaded;

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single && active.isLoaded)
            {
                var old = active;
                Engine.Clear(true);
                sceneUnloaded?.Invoke(old);
            }
            active = new Scene { name = name };
            builder?.Invoke(name);
        }
    }
}
