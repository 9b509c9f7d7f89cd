/*
 * Creates the GameManager from a prefab when a spawner wakes and none exists, and keeps it alive
 * across scene loads.
 */
using UnityEngine;

namespace Ixrorio {
	public class GameManagerSpawner : MonoBehaviour {

		public GameManager prefab;

		void Awake() {

			if (GameManager.Singleton == null) {
				GameManager.Singleton = Instantiate(prefab) as GameManager;

				if (GameManager.Singleton != null)
					DontDestroyOnLoad(GameManager.Singleton.gameObject);
				else Debug.Log("null game manager");
			}
		}
	}
}
