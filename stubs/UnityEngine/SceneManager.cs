// Stand-in for Unity's UnityEngine.SceneManagement: LoadScene and LoadSceneAsync act at the end of
// the frame, through the Engine host, which builds the scene from the builder registered for it.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveSceneName };
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestScene(sceneName);
        }
    }
}
