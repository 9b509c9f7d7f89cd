/*
 * Creates a single LoadingIndicator from the prefab on the first Awake and keeps it across scene
 * loads; later spawners do nothing.
 */
using UnityEngine;

namespace Ixrorio
{
    public class LoadingIndicatorSpawner : MonoBehaviour
    {
        public LoadingIndicator indicatorPrefab = null;

        void Awake()
        {
            if (LoadingIndicator.Singleton == null)
            {
                LoadingIndicator.Singleton = Instantiate(indicatorPrefab) as LoadingIndicator;
                DontDestroyOnLoad(LoadingIndicator.Singleton.gameObject);
            }
        }
    }
}
