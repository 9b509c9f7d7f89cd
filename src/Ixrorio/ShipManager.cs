/*
 * Keeps the ship catalog, read from the ShipAttributes components on a single object, and tracks
 * which ship is selected. ShipAttributes holds each ship's ids, prefabs, stats and prize weight.
 * The manager is reached through the static Singleton, which ShipManagerSpawner sets. ships is
 * filled in Start, so until then lookups return null and the counts return 0. Selecting a ship
 * raises the ship-selected event, and GetRandomShip draws a ship weighted by prizeChance.
 */
using UnityEngine;
using Soomla.Store;

namespace Ixrorio
{
	public class ShipAttributes : MonoBehaviour
	{
		public string id;
		public string store_id;
		public string displayName;

		public Transform modelPrefab;
		public Transform weaponPrefab;

		public int prizeChance = 1;
		public int attackDamage = 1;
		public int attackRange = 1;
		public int attackRate = 1;
		public int speed = 1;

		/// <summary>
		/// Sets the layer on t and on all of its descendants, depth first.
		/// </summary>
		public static void ChangeLayersRecursively (Transform t, int targetLayer)
		{
			t.gameObject.layer = targetLayer;
			foreach (Transform child in t)
			{
				ChangeLayersRecursively(child, targetLayer);
			}
		}
	}
	
	public class ShipManager : MonoBehaviour
	{
		// statics
		private static ShipManager sm = null;

		public static ShipManager Singleton 
		{
			set { sm = value; }
			get { return sm; }
		}

		public GameObject attributes;

		private ShipAttributes[] ships;
		public int ShipCount { get { return ships != null ? ships.Length : 0; } }

		private int currentShipIndex;
		public int CurrentShipIndex {
			set {
				currentShipIndex = value;
				// The event fires on every set, even for the same index, and the value is not
				// range-checked.
				EventManager.TriggerShipSelected();
			}
			get { return currentShipIndex; }
		}

		public ShipAttributes CurrentShip {
			get { return GetShip(CurrentShipIndex); }
		}

		public int ShipsOwned {
			get {
				if (GameStore.Singleton == null) return 0;
				if (ships == null) return 0;

				int ownedShips = 0;
				int l = ships.Length;
				for (int i = 0; i < l; i++) {
					// A ship counts as owned when the store has no good with its id or when its
					// balance is positive.
					if (StorePackages.GetGoodById(ships[i].id) == null || GameStore.Singleton.GetItemBalance(ships[i].id) > 0) ownedShips++;
				}
				return ownedShips;
			}
		}

		public void Start ()
		{
			// Indices follow the component order on this one object.
			if (attributes != null) ships = attributes.GetComponents<ShipAttributes>();
		}

		/// <summary>
		/// An unknown id leaves the selection unchanged and fires no event.
		/// </summary>
		public void SetCurrentShip(string id)
		{
			if (ships == null) return;

			for (int i = 0; i < ships.Length; i++) {
				if (id == ships[i].id) {
					CurrentShipIndex = i;
					break;
				}
			}
		}

		public ShipAttributes GetShip(int i)
		{
			if (ships == null) return null;
			if (i < 0 || i >= ShipCount) return null;

			return ships[i];
		}

		public ShipAttributes GetShip(string id)
		{
			if (ships == null) return null;

			int l = ships.Length;
			for (int i = 0; i < l; i++) {
				ShipAttributes shipAttributes = ships[i];
				if (id == shipAttributes.id) return shipAttributes;
			}
			return null;
		}

		public ShipAttributes GetRandomShip()
		{
			if (ships == null) return null;

			int total = 0;
			for (int i = 0; i < ships.Length; i++) {
				total += ships[i].prizeChance;
			}

			// Example: weights 1 and 3 give a total of 4 and a rand from 0 to 3; 0 picks the first
			// ship and 1 to 3 pick the second. With a total of 0, rand is 0, no sum exceeds it,
			// and the result is null.
			int rand = Random.Range(0, total);
			int sum = 0;
			for (int i = 0; i < ships.Length; i++) {
				ShipAttributes a = ships[i];
				sum += a.prizeChance;
				if (rand < sum) return a;
			}

			return null;
		}
	}
}
