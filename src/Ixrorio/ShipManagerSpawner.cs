/*
 * Creates the ShipManager once: the first Awake instantiates the prefab into Singleton and keeps
 * it across scene loads, and later spawners find it set and do nothing.
 */
using UnityEngine;

namespace Ixrorio
{
	public class ShipManagerSpawner : MonoBehaviour
	{
		public ShipManager prefab;

		void Awake ()
		{
			if (ShipManager.Singleton == null) {
				ShipManager.Singleton = Instantiate(prefab) as ShipManager;
				if (ShipManager.Singleton != null) DontDestroyOnLoad(ShipManager.Singleton.gameObject);
				else Debug.Log("null ship manager");
			}
		}
	}
}
