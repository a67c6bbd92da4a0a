// Stand-in for Unity's SceneManager (engine not on this machine). Scenes are builders the host registers.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame, as Unity does.
        public static void LoadScene(string sceneName)
        {
            if (!EngineHost.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            EngineHost.pendingScene = sceneName;
        }
    }
}
