/*
 * Shows a loading overlay while EventManager reports a scene load: OnSceneLoad shows it, and load
 * completion or Unity's level-loaded callback hides it. Show switches both the camera on this
 * object and the indicator object, and either one may be absent.
 */
using UnityEngine;

namespace Ixrorio
{
    public class LoadingIndicator : MonoBehaviour
    {
        public GameObject indicator;

        private static LoadingIndicator singleton = null;
        /// <summary>
        /// Assigned by LoadingIndicatorSpawner; nothing in this class sets it.
        /// </summary>
        public static LoadingIndicator Singleton
        {
            get { return singleton; }
            set { singleton = value; }
        }

        void Start()
        {
            EventManager.OnSceneLoad += OnSceneLoad;
            EventManager.OnSceneLoadCompleted += OnSceneLoadCompleted;
            Show(false);
        }
        
        void OnDestroy()
        {
            EventManager.OnSceneLoad -= OnSceneLoad;
            EventManager.OnSceneLoadCompleted -= OnSceneLoadCompleted;
        }

        void OnSceneLoad()
        {
            Show(true);
        }

        void OnSceneLoadCompleted()
        {
            Show(false);
        }

        void OnLevelWasLoaded(int level)
        {
            Show(false);
        }

        void Show(bool show)
        {
            if (gameObject.camera != null)
                gameObject.camera.enabled = show;
            if(indicator != null)
                indicator.SetActive(show);
        }
    }
}
