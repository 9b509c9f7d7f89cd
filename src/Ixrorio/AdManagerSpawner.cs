using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0109 
/// Defines the ixrorio namespace.
namespace Ixrorio {
	/// Defines the ad manager spawner.
	/// Causes an ad manager to be continuously present during ad serving.
	/// @note To get to the ad manager, you do:  AdManager.Singleton
	public class AdManagerSpawner : MonoBehaviour {

		/// The am prefab.
		public AdManager amPrefab;

		/// Executes the awake action.
		private void Awake(){
			// Only the first spawner creates a manager; spawners in later scenes find the kept one
			// and do nothing.
			if (AdManager.Singleton == null)  {
				AdManager.Singleton = Instantiate (amPrefab) as AdManager;
				if (AdManager.Singleton != null) {
					// Kept across scene loads so a single manager serves every scene.
					DontDestroyOnLoad (AdManager.Singleton.gameObject);
				}else{
					Debug.Log("null ad manager");
				}
	
			}
		}
	}

}//ixrorio
