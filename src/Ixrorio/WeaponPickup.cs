/*
 * A pickup that carries a weapon prefab and a duration; collecting it raises a weapon-pickup event
 * and never applies the multiplier.
 */
using UnityEngine;

namespace Ixrorio {
	[RequireComponent(typeof(Collider))]
	public class WeaponPickup : Collection {
		public Weapon weaponPrefab;
		public float duration = 10;

		public override void Collect(bool useMultiplier) {
			EventManager.TriggerWeaponPickup(this);
			base.Collect(false);
		}
	}
}
