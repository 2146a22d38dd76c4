/*
 * Loads a scene by name through SceneManager, replacing the currently loaded scenes.
 */
using UnityEngine.SceneManagement;

namespace Utils {
    public static class SceneHelper {
        public static void LoadScene(string sceneName) {
            SceneManager.LoadScene(sceneName);
        }
    }
}
