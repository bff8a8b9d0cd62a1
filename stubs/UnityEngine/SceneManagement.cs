// Stand-in for the Unity engine's UnityEngine.SceneManagement: the one scene the host builds.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get { return "Main"; } }
        public GameObject[] GetRootGameObjects() { return Engine.RootObjects(); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(); }
    }
}
