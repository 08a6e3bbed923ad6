using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SeldaDex.SceneManagement {
    /// <summary>
    /// Loads one scene at a time in the background. The callback is told when the scene is ready;
    /// the switch happens when it is loaded with activation allowed, or on ActivateScene.
    /// </summary>
    public class SceneLoader {
        private class LoadWatcher : MonoBehaviour { }

        public static SceneLoader Instance { get; } = new SceneLoader();

        private AsyncOperation loadOperation;
        private LoadWatcher watcher;

        private SceneLoader() { }

        public void SwitchScene(string sceneName, Action<string> onLoaded = null, bool activateWhenLoaded = false) {
            if (watcher == null) {
                watcher = new GameObject("SceneLoader").AddComponent<LoadWatcher>();
                UnityEngine.Object.DontDestroyOnLoad(watcher.gameObject);
            }
            loadOperation = SceneManager.LoadSceneAsync(sceneName);
            loadOperation.allowSceneActivation = activateWhenLoaded;
            watcher.StartCoroutine(WatchLoad(loadOperation, sceneName, onLoaded));
        }

        /// <summary>Lets the scene in loading switch in; calling it again changes nothing.</summary>
        public void ActivateScene() {
            if (loadOperation != null) {
                loadOperation.allowSceneActivation = true;
            }
        }

        private IEnumerator WatchLoad(AsyncOperation operation, string sceneName, Action<string> onLoaded) {
            // Without activation a load stops at 0.9 until it is allowed in.
            while (operation.progress < 0.9f) {
                yield return null;
            }
            onLoaded?.Invoke(sceneName);
        }
    }
}
