/*
 * Fires volleys of pooled projectiles, limited by a minimum delay between shots and by an energy
 * pool that refills over time up to a cap. Fire checks readiness, spreads the shots across an
 * angle, and removes the energy for the whole volley. ShootProjectile copies the weapon's positive
 * override values onto each projectile. It then either places the projectile on the shooter's
 * hyperspace track or gives it a physics velocity, and stops it from colliding with the owner's
 * collider.
 */
using System;
using DarkTonic.MasterAudio;
using PathologicalGames;
using UnityEngine;

namespace Ixrorio {
	public class Weapon : MonoBehaviour {
		[Tooltip("Projectile firing speed")]
		public float projectileSpeed = 30;
		[Tooltip("Required delay between shots")]
		public float fireDelay = 0.25f;
		[Tooltip("Number of projectiles to shoot each time it's fired")]
		public int shotsPerFire = 1;
		[Tooltip("Angle between first and last projectiles if shots per fire > 1")]
		public float shotsAngle = 60;
		[Tooltip("Collider of object owning this weapon (to ignore projectile collisions with this collider)")]
		public Collider owner;
		[Tooltip("Name of icon used by game interface")]
		public string iconName;
		[Tooltip("Muzzle effect when projectile is shot")]
		public GameObject spawnEffect;
		[Tooltip("Sound when projectile is shot")]
		public AudioClip spawnClip;
		[Tooltip("Projectile shot")]
		public GameObject projectilePrefab;
		[Tooltip("Area of region to spawn shots for spread")]
		public float shotRadius;
		[Tooltip("Override for projectile damage")]
		public int damage = 1;
		[Tooltip("Override for projectile lifetime")]
		public float lifetime = 1;
		[Tooltip("Override for projectile spiral")]
		public float spiralHeight;
		[Tooltip("Override for projectile spiral")]
		public float spiralFrequency;
		[Tooltip("Override for projectile")]
		public float splashRange;
		[Tooltip("Override for projectile")]
		public float stunDuration;
		[Tooltip("Current energy")]
		public float shotEnergy;
		[Tooltip("Maximum energy stored")]
		public float shotEnergyMax = 10;
		[Tooltip("Energy required per fire")]
		public float shotEnergyRequired = 1;
		[Tooltip("Energy replenish rate over time")]
		public float shotEnergyReplenishRate = 3;

		public bool ignoreMovementDepth;

		/// <summary>
		/// Seconds since the last volley; Update increases it and Fire sets it back to 0.
		/// </summary>
		private float lastFire;
		public Transform cachedTransform;
		
		private void Awake() {
			cachedTransform = transform;
		}
		
		private void Start() {
			shotEnergy = shotEnergyMax;
			if (ObjectPreloader.Singleton != null) {
				ObjectPreloader.Singleton.Preload("effects", spawnEffect);
				ObjectPreloader.Singleton.Preload("ents", projectilePrefab);
			}
		}
		
		/// <summary>
		/// Energy refills at shotEnergyReplenishRate per second up to shotEnergyMax; with the
		/// defaults, half a second adds 1.5, capped at 10.
		/// </summary>
		protected void Update() {
			lastFire += Time.deltaTime;
			shotEnergy += shotEnergyReplenishRate*Time.deltaTime;
			shotEnergy = Mathf.Min(shotEnergyMax, shotEnergy);
		}
		
		public bool IsReadyToFire() {
			if (lastFire < fireDelay) { return false; }
			// Ready only when there is energy for the whole volley, which Fire then removes.
			if (shotEnergy < shotsPerFire * shotEnergyRequired) { return false; }
			return true;
		}

		/// <summary>
		/// Shot angles start at -shotsAngle/2 and step by shotsAngle/(shotsPerFire-1). Three shots
		/// over 60 give -30, 0 and 30, which are passed on as torques of -120, 0 and 120. Only the
		/// last projectile is returned.
		/// </summary>
		public GameObject Fire(EntMovement movement = null, float dir = 1) {
			if (!IsReadyToFire()) { return null; }

			GameObject firedObject = null;
			float offsetFrom = 0;
			float fireAngle = shotsPerFire > 1 ? -shotsAngle*0.5f : 0;
			for (int c = 0; c < shotsPerFire; c++) {
				Vector3 muzzlePos = cachedTransform.position;
				// With a movement, each shot gets a random offset within ±shotRadius. Without one,
				// the muzzle is shifted along the weapon's up axis instead.
				if (shotRadius > 0) {
					if (movement != null) {
						// Each shot of the volley lands within shotRadius of the centre.
						offsetFrom = (UnityEngine.Random.value-0.5f)*2*shotRadius;
					}
					else {
						Vector2 circle = UnityEngine.Random.insideUnitCircle*shotRadius;
						muzzlePos += cachedTransform.up*circle.y;
					}
				}
				firedObject = ShootProjectile(muzzlePos, movement, dir, offsetFrom, 4*fireAngle);
				if (shotsPerFire > 1) {
					fireAngle += shotsAngle/(shotsPerFire-1);
				}
			}
			shotEnergy -= shotsPerFire * shotEnergyRequired;
			if (spawnEffect != null) {
				Transform pooledMuzzle = PoolManager.Pools["effects"].Spawn(spawnEffect, cachedTransform.position, cachedTransform.rotation);
				PoolManager.Pools["effects"].Despawn(pooledMuzzle, 2f);
			}
			if (spawnClip != null) {
				MasterAudio.PlaySound3DFollowTransformAndForget(spawnClip.name, cachedTransform);
			}
			lastFire = 0;
			return firedObject;
		}

		/// <summary>
		/// Every projectile is scheduled to return to the pool 2 seconds after it spawns. Overrides
		/// that are zero or negative leave the prefab's own values in place.
		/// </summary>
		protected virtual GameObject ShootProjectile(Vector3 pos, EntMovement movement, float dir, float offsetAdjust, float torque) {
			if (projectilePrefab == null) { return null; }
			Transform pooledProjectile = PoolManager.Pools["ents"].Spawn(projectilePrefab, pos, cachedTransform.rotation);
			PoolManager.Pools["ents"].Despawn(pooledProjectile, 2f);
			if (pooledProjectile == null) {
				return null;
			}
			Projectile p = pooledProjectile.GetComponent<Projectile>();
			if (p != null) {
				if (damage > 0) {
					p.damage = damage;
				}
				if (lifetime > 0) {
					p.lifetime = lifetime;
				}
				if (spiralHeight > 0) {
					p.movementTrajectory = Projectile.Movement.Spiral;
					p.spiralHeight = spiralHeight;
					p.spiralFrequency = spiralFrequency;
				}
				if (stunDuration > 0) {
					p.stunDuration = stunDuration;
				}
				if (splashRange > 0) {
					p.splashRange = splashRange;
				}
			}
			
			//related to hyperspace geometry
			if (movement != null && p != null && p.movement != null) {
				p.Restart();
				// Keeps the projectile's speed but takes its direction from dir, so a shooter
				// facing backward fires backward.
				p.movement.speed = dir * Mathf.Abs(p.movement.speed);
				p.movement.Offset = movement.Offset+offsetAdjust;
				p.movement.Distance = movement.Distance;
				p.movement.torque = torque;
				if (!ignoreMovementDepth) {
					p.movement.Depth = movement.Depth;
				}
				p.movement.Initialize();
			}
			else if (pooledProjectile.rigidbody != null && !pooledProjectile.rigidbody.isKinematic) {
        pooledProjectile.rigidbody.velocity = projectileSpeed * cachedTransform.forward;
      }
			
			if (owner != null && owner.enabled && pooledProjectile.collider.enabled) {
				if (p != null) {
					p.owner = owner;
				}
				Physics.IgnoreCollision(pooledProjectile.collider, owner);
			}

			return pooledProjectile.gameObject;
		}
	}
}
