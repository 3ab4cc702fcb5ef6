/*
 * Base of the app delegate, the component on the SceneController prefab that the controller
 * tells about the app's lifecycle: init once, then become-active and resign-active in turn, and
 * quit. The steps do nothing here; the game's AppDelegate overrides them.
 */
using UnityEngine;

namespace Alpha {

    public class AppDelegateBase : MonoBehaviour {
        /// <summary>
        /// Starts true because SceneController.Init calls ApplicationBecomeActive itself without
        /// setting it; SceneController.OnApplicationPause keeps it in step after that.
        /// </summary>
        public bool IsActive = true;

        protected internal virtual void ApplicationInit() {
        }

        protected internal virtual void ApplicationQuit() {
        }

        protected internal virtual void ApplicationBecomeActive() {
        }

        protected internal virtual void ApplicationResignActive() {
        }
    }
}
