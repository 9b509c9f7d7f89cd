/*
 * Drives an enemy ship that moves along the hyperspace track through its EntMovement. Each
 * LateUpdate it adds up a sideways force from avoiding other ships and steering toward the player,
 * turns it into movement along Offset, and may begin an attack. An attack shows a tell, briefly
 * drops the shield, and fires half a second later. Every ship joins a shared static list, which is
 * used for avoidance and for counting live ships. On death it raises an event, shows score text,
 * releases the ships held in childrenOnDeath at its own position and picks one loot drop using
 * weights that were normalised once in Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixrorio {
	[RequireComponent(typeof(EntMovement))]
	public class WarpShip : GameEnt {
		public enum Subtype {
			Drone,
			HeavyDrone,
			Asteroid,
			UFO,
			Sidekick,
			Wall,
			Fodder,
			Barrel,
			Snake,
			Octopus,
			SpacePig
		};

		[Tooltip("Enemy subtype")]
		public Subtype subtype;
		[Tooltip("Weapon used")]
		public Weapon weapon; 
		[Tooltip("Shoot when within range of player and a weapon is equipped")]
		public float shootRange = 20f;
		[Tooltip("Shoot when player is beyond this distance and a weapon is equipped")]
		public float minShootDistance = 10f;
		public float maxShootOffset = 30f;
		[Tooltip("tell effect prefab")]
		public GameObject shootTellPrefab;
		[Tooltip("Moves towards player along wormhole circumference")]
		public float attackFacingForce = 1;
		[Tooltip("Auto disable when player moves distance ahead")]
		public float disableAfterDistance = 10;
		[Tooltip("Attempt to avoid incoming ships")]
		public bool avoidShips = true;
		[Tooltip("Liklihood of extra critical hit damage")]
		public float criticalHitProbability = 0.125f;
		public GameObject damageHudTextPrefab;
		public GameObject scoreHudTextPrefab;
		[Tooltip("Spawns prefab when it is killed")]
		public Transform childrenOnDeath;
		public Transform[] lootDrops;
		public float[] dropRates;
		public Transform stunnedEffect;
		public Transform shieldEffect;
		public bool reactToDamage = true;
		public int points = 10;
		public float shieldAttackDuration = 1;
		public bool enableShield;

		/// <summary>
		/// Holds every WarpShip from Awake to OnDestroy, including pooled inactive ones, so readers
		/// filter by activeInHierarchy.
		/// </summary>
		private static List<WarpShip> ships = new List<WarpShip>();
		private bool shielded;
		private Transform tellEffectInstance;

		protected bool stunned;
		public Animator anim;

		/// <summary>
		/// Sideways force collected during one frame; LateUpdate integrates it into angularSpeed,
		/// which then moves Offset.
		/// </summary>
		private float force;
		private float angularSpeed;
		private HUDText damageText;
		private Transform childrenOnDeathInstance;

		public static int ShipsRemaining {
			get {
				int shipCount = ships.Count;
				int remaining = 0;
				for (int c = 0; c < shipCount; c++) {
					if (ships[c].gameObject.activeInHierarchy) {
						remaining++;
					}
				}
				return remaining;
			}
		}

		protected override void Awake() {
			base.Awake();
			if (stunnedEffect != null) {
				stunnedEffect.gameObject.SetActive(false);
			}
			// Shield follows enableShield from Awake, so the pieces a ship leaves on death, which are
			// never restarted, get the real setting too; Restart applies it again.
			if (enableShield) {
				EnableShield();
			} else {
				DisableShield();
			}
			entType = EntType.Enemy;
			movement = GetComponent<EntMovement>();
			movement.StopMoving();
			ships.Add(this);
			// Runs once, so dropRates are already fractions summing to 1 when DropLoot reads them.
			NormalizeLootDrops();
		}

		protected override void Start() {
			base.Start();
			if (ObjectPreloader.Singleton != null) {
				ObjectPreloader.Singleton.Preload("effects", shootTellPrefab);
			}
		}

		protected override void OnDestroy() {
			if (childrenOnDeathInstance != null) {
				Destroy(childrenOnDeathInstance.gameObject);
				childrenOnDeathInstance = null;
			}
			ships.Remove(this);
			base.OnDestroy();
		}

		public override void Restart() {
			base.Restart();
			force = 0;
			angularSpeed = 0;
			// A ship that comes from behind stays hidden until its movement starts; LateUpdate
			// shows it once IsMoving is true.
			Show(!movement.comeFromBehind);
			movement.Reset();
			movement.StopMoving();
			damageText = null;
			ShowCrosshair(false);
			Unstun();
			// Shield is cleared first so a pending EnableShield invoke is cancelled, then turned
			// back on only if enabled.
			DisableShield();
			PrepareEffects();
			if (enableShield) {
				EnableShield();
			}
		}

		/// <summary>
		/// The kill event is raised before base death handling. The child ships then inherit the
		/// ship's distance and depth. On hyperspace movement each child's offset is shifted by its
		/// torque divided by 2π, so a torque of π moves it 0.5 along the offset.
		/// </summary>
		protected override void OnDeath(GameEnt attacker, bool showEffect = true, bool bonusMultiplier = false) {
			EventManager.TriggerWarpShipKilled(this, attacker);
			base.OnDeath(attacker, showEffect, bonusMultiplier);

			if (tellEffectInstance != null) {
				PathologicalGames.PoolManager.Pools["effects"].Despawn(tellEffectInstance, false);
				tellEffectInstance = null;
			}
			if (points > 0 && scoreHudTextPrefab != null && CountsTowardsCombo(attacker)) {
				ShowEmote(scoreHudTextPrefab, "+" + points);
			}
			if (childrenOnDeathInstance != null) {
				childrenOnDeathInstance.position = cachedTransform.position;
				childrenOnDeathInstance.rotation = cachedTransform.rotation;
				childrenOnDeathInstance.gameObject.SetActive(true);
				bool isHyperSpaceMovement = movement is HyperspaceMovement;
				var entMovements = childrenOnDeathInstance.GetComponentsInChildren<EntMovement>();
				foreach (var em in entMovements) {
          em.Distance = movement.Distance;
					if (isHyperSpaceMovement) {
						em.Offset = movement.Offset + em.torque/(2*Mathf.PI);
					}
          em.Depth = movement.Depth;
          em.gameObject.SetActive(true);
        }
			}
			DropLoot();
		}

		/// <summary>
		/// Attack and FireWeapon do nothing while stunned. Each Stun queues its own Unstun, and
		/// because Unstun cancels all pending ones, the stun ends at the earliest queued time.
		/// </summary>
		public void Stun(float duration) {
			stunned = true;
			Invoke("Unstun", duration);
			if (stunnedEffect != null) {
				stunnedEffect.gameObject.SetActive(true);
			}
		}

		private void Unstun() {
			stunned = false;
			CancelInvoke("Unstun");
			if (stunnedEffect != null) {
				stunnedEffect.gameObject.SetActive(false);
			}
		}

		private void EnableShield() {
			shielded = true;
			if (shieldEffect != null) {
				shieldEffect.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Also cancels any EnableShield queued by PrepareWeaponFire, so the shield can't come back
		/// on by itself.
		/// </summary>
		private void DisableShield() {
			shielded = false;
			CancelInvoke("EnableShield");
			if (shieldEffect != null) {
				shieldEffect.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Scales the weights so they sum to 1; for example {1, 3} becomes {0.25, 0.75}. Nothing
		/// changes when an array is missing, the lengths differ, or the total is not positive.
		/// </summary>
		private void NormalizeLootDrops() {
			if (lootDrops == null || dropRates == null) { return; }
			if (lootDrops.Length != dropRates.Length) { return; }
			float totalLiklihood = 0;
			for (int c = 0; c < dropRates.Length; c++) {
				totalLiklihood += dropRates[c];
			}
			if (totalLiklihood > 0) {
				for (int c = 0; c < dropRates.Length; c++) {
					dropRates[c] /= totalLiklihood;
				}
			}
		}

		/// <summary>
		/// Picks one entry by walking the running sum of the weights. With {0.25, 0.75} and a roll
		/// of 0.6, the sum reaches 0.25 (no) and then 1.0 (yes), so entry 1 drops. A null entry
		/// means no drop. The spawned drop copies the ship's track position and is returned to the
		/// pool after 6 seconds.
		/// </summary>
		private void DropLoot() {
			if (lootDrops == null || dropRates == null) { return; }
			if (lootDrops.Length != dropRates.Length) { return; }
			float liklihood = UnityEngine.Random.value;
			float currentLiklihood = 0;
			for (int c = 0; c < lootDrops.Length; c++) {
				currentLiklihood += dropRates[c];
				if (liklihood <= currentLiklihood) {
					if (lootDrops[c] == null) { return; }
					Transform drop = PathologicalGames.PoolManager.Pools["ents"].Spawn(lootDrops[c]);
					PathologicalGames.PoolManager.Pools["ents"].Despawn(drop, 6);
					drop.position = cachedTransform.position;
					drop.rotation = cachedTransform.rotation;
					EntMovement em = drop.GetComponent<EntMovement>();
					if (em != null) {
						em.Distance = movement.Distance;
						em.Offset = movement.Offset;
						em.Depth = movement.Depth;
						em.Initialize();
					}
					LootDrop lootDrop = drop.GetComponent<LootDrop>();
					if (lootDrop != null) {
						lootDrop.SpawnDrops();
					}
					break;
				}
			}
		}

		/// <summary>
		/// angularSpeed decays by the factor (1 - deltaTime) each frame, so steering fades without
		/// new force. force is cleared before AvoidShips and Move add to it, and the resulting
		/// speed is clamped to ±20.
		/// </summary>
		protected virtual void LateUpdate() {
			if (GameManager.Singleton != null) {
				movement.target = GameManager.Singleton.CurrentPlayerTargetMovement;
			}
			angularSpeed *= 1-Time.deltaTime;
			force = 0;
			AvoidShips();
			Attack();
			Move();
			if (movement.IsMoving) {
				Show(true);
			}
			if (force != 0) {
				angularSpeed += force * Time.deltaTime;
				angularSpeed = Mathf.Clamp(angularSpeed, -20, 20);
				movement.Offset += angularSpeed * Time.deltaTime;
			}
			if (movement != null) {
				// Leaving the level counts as a death with no attacker. Falling further than
				// disableAfterDistance behind the target only despawns the ship, with no death
				// effects.
				if (movement.IsOutsideLevel()) {
					OnDeath(null, true);
				}
				else if (movement.target != null && movement.DisplacementFromTarget() < -disableAfterDistance) {
					Despawn();
				}
			}
		}

		/// <summary>
		/// For other active ships within 1 depth and 20 distance, it adds a push that falls off
		/// with the square of the offset gap; for example, a gap of 10 gives 20000/100 = 200. Gaps
		/// of 0.1 or less are skipped, which keeps the force from growing without limit.
		/// </summary>
		private void AvoidShips() {
			if (movement.InFormation) { return; }
			if (!avoidShips) { return; }
			if (!IsVisible) { return; }

			int shipCount = ships.Count;
			for (int c = 0; c < shipCount; c++) {
				WarpShip ship = ships[c];
				if (ship == this || !ship.gameObject.activeInHierarchy) { continue; }
				float depthGap = movement.Depth - ship.movement.Depth;
				float distanceGap = movement.DisplacementFrom(ship.movement); 
				if ((depthGap > 0 ? depthGap : -depthGap) <= 1) {
					if ((distanceGap > 0 ? distanceGap : -distanceGap) < 20) {
						float diff = -movement.OffsetFrom(ship.movement);
						if ((diff > 0 ? diff : -diff) > 0.1f) {
							force += 20000*Mathf.Sign(diff)/(diff*diff);
						}
					}
				}
			}
		}

		protected virtual void Attack() {
			if (weapon == null) { return; }
			if (!IsVisible) { return; }
			if (stunned) { return; }
			if (movement.target != null) {
				float d = movement.DisplacementFromTarget();
				float flipFacing = movement.faceForward ? 1 : -1;
				float ad = Mathf.Abs(d);
				// The displacement, multiplied by the facing sign, must be negative and its size
				// must lie between minShootDistance and shootRange. With the defaults, d = -15
				// facing forward qualifies, while d = -5 is too close.
				if (d * flipFacing < 0 && ad > minShootDistance && ad < shootRange) {
					float offsetFrom = Mathf.Abs(movement.OffsetFromTarget());
					if (offsetFrom <= maxShootOffset) {
						PrepareWeaponFire();
					}
				}
			}
		}

		/// <summary>
		/// The IsInvoking check keeps a single shot pending at a time. The shield drops for
		/// shieldAttackDuration, the tell plays, and the shot fires 0.5 s later.
		/// </summary>
		private void PrepareWeaponFire() {
			if (weapon.IsReadyToFire() && !IsInvoking("FireWeapon")) {
				if (enableShield && !IsInvoking("EnableShield")) {
					DisableShield();
					Invoke("EnableShield", shieldAttackDuration);
				}

				if (anim != null) {
					anim.SetTrigger("enemyWarpTell");
				}
				if (shootTellPrefab != null && tellEffectInstance == null) {
					tellEffectInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(shootTellPrefab);
					if (tellEffectInstance != null) {
						tellEffectInstance.parent = cachedTransform;
						tellEffectInstance.localPosition = Vector3.zero;
					}
				}
				Invoke("FireWeapon", 0.5f);
			}
		}

		protected virtual void FireWeapon() {
			// Checked again because the ship may be stunned during the delay after the tell. Fire
			// returns null if the weapon stopped being ready in the meantime.
			if (stunned) { return; }
			GameObject projectile = weapon.Fire(movement, movement.faceForward ? 1 : -1);
			if (projectile != null) {
				Projectile p = projectile.GetComponent<Projectile>();
				if (p != null && GameManager.Singleton != null && p.movementTrajectory == Projectile.Movement.Homing) {
					p.SetHomingTarget(GameManager.Singleton.CurrentPlayerTarget);
				}
				if (anim != null) {
					anim.SetTrigger("enemyWarpShoot");
				}
			}
		}

		/// <summary>
		/// A shield absorbs all damage. If the ship is inactive after base handling, it has died
		/// and nothing more happens.
		/// </summary>
		protected override void OnDamage(int damage, GameEnt attacker) {
			if (shielded) { return; }
			base.OnDamage(damage, attacker);
			if (!gameObject.activeSelf) { return; }

			// A critical hit needs a random roll under criticalHitProbability and no countdown
			// already running (detonationTime < 0). It starts a 1-second countdown and deals 1
			// extra damage through this same method.
			if (emotePrefab != null && UnityEngine.Random.value < criticalHitProbability && detonationTime < 0) {
				string label = SmartLocalization.LanguageManager.Instance.GetTextValue("CriticalHitLabel");
				ShowEmote(label);
				StartDestroyCountdown(1);
				OnDamage(1, attacker);
			}

			if (anim != null) {
				anim.SetTrigger("enemyHitDamage");
			}

			if (damageHudTextPrefab != null) {
				// Hits add to the same HUD text until Restart clears damageText.
				if (damageText != null) {
					damageText.Add(-damage, Color.white);
				}
				else {
					damageText = ShowEmote(damageHudTextPrefab, -damage);
				}
			}
			if (reactToDamage && movement != null) {
				// Knockback moves the ship 1 distance unit against the way it faces.
				movement.Distance += movement.faceForward ? -1 : 1;
			}
		}

		/// <summary>
		/// Steers toward the target's offset in proportion to attackFacingForce, and only while the
		/// collected force is under 30 in size.
		/// </summary>
		protected virtual void Move() {
			if (movement.InFormation) { return; }
			if (!IsVisible) { return; }
			if (movement.IsFollowing) {
				if ((force > 0 ? force : -force) < 30) { 
					force += attackFacingForce * movement.OffsetFromTarget();
				}
			}
		}

		/// <summary>
		/// The death children are instantiated once and kept inactive until OnDeath shows them;
		/// OnDestroy destroys them together with the ship.
		/// </summary>
		protected override void PrepareEffects() {
			base.PrepareEffects();
			if (childrenOnDeath != null) {
				if (childrenOnDeathInstance == null) {
					childrenOnDeathInstance = Instantiate(childrenOnDeath) as Transform;
				}
				childrenOnDeathInstance.gameObject.SetActive(false);
			}
		}
	}
}
