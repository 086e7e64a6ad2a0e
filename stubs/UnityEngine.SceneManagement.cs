// Stand-in for Unity's scene management (UnityEngine.SceneManagement): active scene name, LoadScene/LoadSceneAsync switched by the frame loop, and a host hook that builds a scene's objects.
using System;
using UnityEngine;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        internal string m_name;
        public string name { get { return m_name; } }
    }

    public static class SceneManager
    {
        /// <summary>Host hook (not Unity API): called with the new scene's name after the old scene's objects
        /// (all but DontDestroyOnLoad ones) are destroyed, before sceneLoaded fires; builds what the scene holds.</summary>
        public static Action<string> sceneBuilder;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static string activeScene = "Boot";
        static string pendingScene;
        static AsyncOperation pendingOperation;

        public static Scene GetActiveScene() { return new Scene { m_name = activeScene }; }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pendingScene = sceneName;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        // At the start of the next frame: old scene out, new scene named, built by the host, then sceneLoaded.
        internal static void SwitchIfPending()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            AsyncOperation op = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.m_destroyed && (object)go.m_transform.m_parent == null && !go.m_dontDestroy) Engine.DestroyNow(go);
            activeScene = name;
            if (sceneBuilder != null) sceneBuilder(name);
            op.progress = 1f;
            op.isDone = true;
            Action<Scene, LoadSceneMode> handlers = sceneLoaded;
            if (handlers == null) return;
            foreach (Action<Scene, LoadSceneMode> h in handlers.GetInvocationList())
            {
                try { h(GetActiveScene(), LoadSceneMode.Single); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }

        internal static void ResetScenes(string sceneName)
        {
            activeScene = sceneName;
            pendingScene = null;
            pendingOperation = null;
            sceneLoaded = null;
        }
    }
}
