// Stand-in for the Unity engine's SceneManager and Scene: one scene is loaded at a time. A load ends
// the old scene's objects (all but the DontDestroyOnLoad ones) at the end of the current frame and runs
// the builder the host registered with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(sceneName, null);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            EngineHost.RequestLoad(sceneName, op);
            return op;
        }

        public static Scene GetActiveScene() => new Scene { name = EngineHost.sceneName };

        // Only the active scene is ever loaded, at index 0.
        public static Scene GetSceneAt(int index) => GetActiveScene();
    }
}
