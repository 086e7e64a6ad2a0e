// Stand-in for Unity's scene management (UnityEngine.SceneManagement): active scene name, LoadScene/LoadSceneAsync switched by the frame loop, and a host hook to build scenes.
using System;
using UnityEngine;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string sceneName;
        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        /// <summary>Host hook (not Unity API): builds the named scene's objects.</summary>
        public static Action<string> sceneBuilder;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return new Scene(); }
        public static void LoadScene(string sceneName) { }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return new AsyncOperation(); }
    }
}
