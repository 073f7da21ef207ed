// Stand-in for UnityEngine.SceneManagement: scenes by name from the player's registry, loaded at
// the end of the frame (single or additive), or asynchronously with allowSceneActivation.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return true; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive, false);
        }

        public static void LoadScene(int buildIndex) { LoadScene(Engine.SceneName(buildIndex)); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.QueueLoad(sceneName, false, true);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveScene, buildIndex = Engine.ActiveSceneIndex };
        }
    }
}
