/*
 * Collectible that picks a random powerup type when randomize is set, takes its display name from
 * names, raises the powerup event that HyperspaceShip applies, and then collects without the
 * multiplier.
 */
using UnityEngine;

namespace Ixrorio {

[RequireComponent(typeof(Collider))]
public class PowerupPickup : Collection {
	public enum PowerupType {
		FireRateUp,
		FireRangeUp,
		FireBurst,
		ProjectileDamageUp,
		ProjectileSpiral,
		ProjectileSplash,
		ProjectileStun,
		ShipSpeedUp,
		ShipShield,
		Sidekick,
		Magnet,
		Count
	}
	
	/// <summary>
	/// Entries follow the enum order and are indexed by the type's value; Count has no entry.
	/// </summary>
	public static string[] names = new string[] {
		"PowerupFireRate",
		"PowerupFireRange",
		"PowerupSpreadShot",
		"PowerupFireDamage",
		"PowerupSpiralShot",
		"PowerupSplashDamage",
		"PowerupStunShot",
		"PowerupDodge",
		"PowerupShield",
		"PowerupSidekick",
		"PowerupMagnet"
	};
	
	public PowerupType type;
	public bool randomize = true;
	
	public override void Collect(bool useMultiplier) {
		if (randomize) {
			// The integer upper bound is exclusive, so Count itself is never chosen.
			type = (PowerupType)Random.Range(0, (int)PowerupType.Count);
		}
		displayName = names[(int)type];	
		
		EventManager.TriggerPowerup(this);
		
		base.Collect(false);
	}
	
	public static PowerupType RandomType() {
		return (PowerupType)Random.Range(0, (int)PowerupType.Count);
	}
}

}
