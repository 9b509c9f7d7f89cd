/*
 * Creates one LeaderboardManager from the prefab on the first Awake and keeps it across scene
 * loads. Spawners in later scenes find Singleton already set and create nothing.
 */
using UnityEngine;

namespace Ixrorio
{
    public class LeaderboardManagerSpawner : MonoBehaviour 
    {
        public LeaderboardManager prefab = null;

        void Awake()
        {
            if (LeaderboardManager.Singleton == null)
            {
                LeaderboardManager.Singleton = Instantiate(prefab) as LeaderboardManager;
                if (LeaderboardManager.Singleton != null)
                    DontDestroyOnLoad(LeaderboardManager.Singleton.gameObject);
                else
                    Debug.Log("null leaderboard manager");
            }
        }
    }
}
