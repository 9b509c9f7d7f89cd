/*
 * Drives the player ship: Update turns touch or tilt input into a change of the movement Offset
 * and fires when a target exists or Fire1 is held, while LateUpdate bobs the ship and picks the
 * nearest enemy, gate or boss as the current target. Awake subscribes EventManager handlers that
 * OnDestroy removes, and publishes the instance through the static Singleton. Start and the
 * ship-selected event rebuild the model and default weapon from ShipManager's current ship. Weapon
 * pickups swap in a pooled weapon until a delayed Invoke restores the default. Powerups change the
 * live weapon and ship fields directly, and an active shield absorbs a hit before health is
 * touched.
 */
using UnityEngine;

namespace Ixrorio {

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(HyperspaceMovement))]
public class HyperspaceShip : GameEnt {
	/// <summary>
	/// Turns the steering direction into Offset change per second in Update; InitSelectedShip
	/// overwrites it with 100 times the ship speed, and each ShipSpeedUp multiplies it by 1.25.
	/// </summary>
	public float tiltSensitivity = 4f;
	public Animator anim;
	public Transform shipAnchor;
	public bool useAccelerometer = false;
	public Weapon weapon;
	public Weapon superWeapon;
	public bool autoFire = true;
	public bool chargeBoost = true;
	public SplineLineRenderer targetLine;
	public bool ignoreDamage;
	public GameObject shieldEffect;
	public Sidekick sidekick;
	public Magnet magnet;
	
	/// <summary>
	/// Last steering value, set by SetMoveDirection or replaced by the accelerometer's x each frame
	/// when useAccelerometer is on.
	/// </summary>
	private float direction;
	/// <summary>
	/// Weapon created for the selected ship; pickup weapons are temporary and EquipDefaultWeapon
	/// switches back to this one.
	/// </summary>
	private Weapon defaultWeapon;
	/// <summary>
	/// Target chosen in LateUpdate and shown with a crosshair; while it is set and autoFire is on,
	/// Update fires every frame.
	/// </summary>
	private GameEnt currentTargetEnemy;
	/// <summary>
	/// Formation that halted the ship; Update resumes movement once it has no active enemies or is
	/// disabled.
	/// </summary>
	private Formation stopFormation;
	
	public float Distance { get { return movement.Distance; } } 
	public float Offset { get { return movement.Offset; } } 
	/// <summary>
	/// Each of these reads 0 without a weapon, so CanShoot is then true because 0 &gt;= 0.
	/// </summary>
	public float ShotEnergy { get { return weapon != null ? weapon.shotEnergy : 0f; } } 
	public float ShotEnergyMax { get { return weapon != null ? weapon.shotEnergyMax : 0f; } } 
	public float ShotEnergyRequired { get { return weapon != null ? weapon.shotEnergyRequired : 0f; } }

	/// <summary>
	/// Only one ship is tracked: the latest Awake sets it and OnDestroy clears it.
	/// </summary>
	private static HyperspaceShip ship;
	public static HyperspaceShip Singleton {
		get {
			return ship;
		} 
		set {
			ship = value;
		}
	}
	
	protected override void Awake() {
		base.Awake();
		
		EventManager.OnGameStart += OnGameStart;
		EventManager.OnWeaponPickup += OnWeaponPickup;
		EventManager.OnFormationFollow += OnFormationFollow;
		EventManager.OnWarpShipKilled += OnWarpShipKilled;
		EventManager.OnShipSelected += OnShipSelected;
		EventManager.OnPowerup += OnPowerup;
		EventManager.OnPowerupType += OnPowerupType;

		Singleton = this;
		entType = EntType.Player;
		movement = GetComponent<EntMovement>();
		
		// Shield, sidekick and magnet start hidden; only the matching powerups turn them on.
		shieldEffect.SetActive(false);
		sidekick.gameObject.SetActive(false);
		magnet.gameObject.SetActive(false);
		
		if (anim != null) {
			anim.CrossFade("ixroRio", 0.125f);
		}
	}
	
	protected override void Start() {
		base.Start();
		InitSelectedShip();
	}

	private void OnShipSelected() {
		InitSelectedShip();
	}
	
	private void OnPowerupType(PowerupPickup.PowerupType type) {
		switch (type) {
		case PowerupPickup.PowerupType.ShipSpeedUp:
			// Compounds on repeat pickups: 4, then 5, then 6.25.
			tiltSensitivity *= 1.25f;
			break;
		case PowerupPickup.PowerupType.ShipShield:
			shieldEffect.SetActive(true);
			break;
		case PowerupPickup.PowerupType.FireRateUp:
			// Shortens the delay by a fifth each time: 0.5 becomes 0.4, then 0.32.
			weapon.fireDelay /= 1.25f;
			break;
		case PowerupPickup.PowerupType.FireRangeUp:
			weapon.lifetime += 0.25f;
			break;
		case PowerupPickup.PowerupType.FireBurst:
			// Raises the shot count to at least three and leaves larger counts unchanged.
			weapon.shotsPerFire = Mathf.Max(3, weapon.shotsPerFire);
			break;
		case PowerupPickup.PowerupType.ProjectileDamageUp:
			weapon.damage++;
			break;
		case PowerupPickup.PowerupType.ProjectileSpiral:
			weapon.spiralHeight = 50;
			weapon.spiralFrequency = 3;
			break;
		case PowerupPickup.PowerupType.ProjectileSplash:
			// Grows by 2 up to a cap of 4: 0, then 2, then 4, and 4 afterwards.
			weapon.splashRange = Mathf.Min(weapon.splashRange+2, 4f);
			break;
		case PowerupPickup.PowerupType.ProjectileStun:
			weapon.stunDuration += 0.5f;
			break;
		case PowerupPickup.PowerupType.Sidekick:
			sidekick.gameObject.SetActive(true);
			break;
		case PowerupPickup.PowerupType.Magnet:
			magnet.gameObject.SetActive(true);
			break;
		}
	}
	
	private void OnPowerup(PowerupPickup powerup) {
		OnPowerupType(powerup.type);
	}
	
	/// <summary>
	/// Tests the static ship field, which Awake sets before Start runs. Clears the anchor's
	/// children, spawns the selected model under it and takes its Animator, then spawns the ship's
	/// weapon and copies range, damage and rate onto it.
	/// </summary>
	private void InitSelectedShip() {
		if (ShipManager.Singleton != null) {
			ShipAttributes att = ShipManager.Singleton.CurrentShip;
			if (ship != null) {
				RemoveCurrentShip();
				Transform spawned = Instantiate(att.modelPrefab, shipAnchor.position, shipAnchor.rotation) as Transform;
				spawned.parent = shipAnchor;
				anim = spawned.GetComponentInChildren<Animator>();
				tiltSensitivity = 100f * att.speed;
				// SetWeapon reads the current weapon's transform, so a weapon must already be
				// assigned before this call.
				SetWeapon(att.weaponPrefab);
				defaultWeapon = weapon;
				if (weapon != null) {
					weapon.lifetime = att.attackRange;
					weapon.damage = att.attackDamage;
					if (att.attackRate > 0) {
						// An attackRate of 2 gives a fireDelay of 0.25; a rate of 0 or below keeps
						// the prefab's delay.
						weapon.fireDelay = 0.5f / att.attackRate;
					}
				}
			}
		}
	}
	
	private void RemoveCurrentShip() {
		if (shipAnchor.childCount > 0) {
			NGUITools.DestroyChildren(shipAnchor);
		}
	}
	
	/// <summary>
	/// Touch steering entry point; the value persists, so the ship keeps drifting until this is
	/// called again with 0.
	/// </summary>
	public void SetMoveDirection(float dir) {
		direction = dir;
		UpdateTurnAnimation(dir);
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		EventManager.OnGameStart -= OnGameStart;
		EventManager.OnWeaponPickup -= OnWeaponPickup;
		EventManager.OnFormationFollow -= OnFormationFollow;
		EventManager.OnWarpShipKilled -= OnWarpShipKilled;
		EventManager.OnShipSelected -= OnShipSelected;
		EventManager.OnPowerup -= OnPowerup;
		EventManager.OnPowerupType -= OnPowerupType;
		Singleton = null;
	}
	
	protected override void Update () {
		base.Update();
		
		// Nothing steers, fires or resumes unless the game state is Started.
		if (GameManager.Singleton == null || GameManager.Singleton.State != GameManager.GameState.Started) {
			return;
		}
		
		// Input handling: the touch direction set through SetMoveDirection, or the tilt
		float newDirection = direction;
		if (useAccelerometer) {
			newDirection = Input.acceleration.x;
		}
		// Uses the target LateUpdate picked in the previous frame; with a target and Fire1 both
		// active, Fire runs twice in one frame.
		if (autoFire && currentTargetEnemy != null) {
			Fire();
		}
		if (Input.GetButton("Fire1")) {
			Fire();
		}
		
		// A zero direction leaves the turn triggers as they are instead of resetting them.
		if (newDirection != 0) {
			UpdateTurnAnimation(newDirection);
		}
		direction = newDirection;
		
		// With sensitivity 4, a frame of 0.02 seconds and direction 0.5, Offset grows by 0.04.
		movement.Offset += tiltSensitivity * Time.deltaTime * direction;
		
		if (stopFormation != null) {
			if (!movement.IsMoving) {
				if (stopFormation.ActiveEnemiesCount <= 0 || !stopFormation.isActiveAndEnabled) {
					movement.ContinueMoving();
				}
			}
		}
	}
	
	/// <summary>
	/// Values within 0.1 of zero count as no turn: 0.05 resets both triggers, while 0.3 resets Left
	/// and sets Right so only one turn trigger stays pending.
	/// </summary>
	private void UpdateTurnAnimation(float newDirection) {
		if (anim == null) {
			return;
		}
		
		bool isMoving = Mathf.Abs(newDirection) > 0.1f;
		
		if (newDirection > 0 && isMoving) {
			anim.ResetTrigger("ixroRioLeft");
			anim.SetTrigger("ixroRioRight");
		}
		else if (newDirection < 0 && isMoving) {
			anim.ResetTrigger("ixroRioRight");
			anim.SetTrigger("ixroRioLeft");
		}
		else {
			anim.ResetTrigger("ixroRioLeft");
			anim.ResetTrigger("ixroRioRight");
		}
	}
	
	private void LateUpdate() {
		UpdateHover();
		
		// Targeting range is 20 times the weapon lifetime, so a lifetime of 1 gives 20. Enemies
		// are searched in a narrow depth band around the ship, and only if none is found is a Gate
		// obstacle accepted from a wide band at half the range.
		float fireRange = 20f * weapon.lifetime;
		GameEnt newTargetEnemy = GameEnt.FindNearestHyperspace(EntType.Enemy, Distance, Offset, true, movement.Depth-1f, movement.Depth+1f, 0f, fireRange, 40f);
		if (newTargetEnemy == null) {
			GameEnt gate = GameEnt.FindNearestHyperspace(EntType.Obstacle, Distance, Offset, true, movement.Depth-100f, movement.Depth+100f, 0f, 0.5f * fireRange, 360f);
			if (gate != null && gate.GetComponent<Gate>() != null) {
				newTargetEnemy = gate;
			}
		}
		
		GameEnt boss = GameEnt.FindNearestHyperspace(EntType.Boss, Distance, Offset, true, 0f, movement.Depth+1f, 0f, fireRange, 360f);
		if (boss != null) {
			// A boss wins whenever it is nearer in Distance than the other candidate, or when
			// there is no other candidate.
			if (newTargetEnemy == null || boss.movement.Distance < newTargetEnemy.movement.Distance) {
				newTargetEnemy = boss;
			}
		}

		// On a change the old crosshair is hidden, the new one shown, and the event fires once,
		// also when the new target is null.
		if (currentTargetEnemy != newTargetEnemy) {
			if (currentTargetEnemy != null) {
				currentTargetEnemy.ShowCrosshair(false);
				currentTargetEnemy = null;
			}
			if (newTargetEnemy != null) {
				currentTargetEnemy = newTargetEnemy;
				currentTargetEnemy.ShowCrosshair(true);
			}
			EventManager.TriggerTargetChanged(currentTargetEnemy);
		}
		
		if (targetLine != null) {
			targetLine.depth = movement.Depth - 0.5f;
			targetLine.startDistance = Distance+1f;
			targetLine.offset = Offset;
		}
	}
	
	private float hoverTime = 0f;
	private void UpdateHover() {
		float hoverSpeed = 0.5f;
		float hoverAmount = 1f;
		hoverTime += Time.deltaTime;
		// Adds up times sin(pi * 0.5 * t) to the position each frame, so the added term repeats
		// every four seconds.
		cachedTransform.position += cachedTransform.up * Mathf.Sin(Mathf.PI * hoverTime * hoverSpeed) * hoverAmount;
	}
	
	public override void Restart() {
		base.Restart();
		movement.Reset();
		EventManager.TriggerPlayerHealthChanged(health, startHealth);
		if (targetLine != null) {
			targetLine.Reset();
		}
		currentTargetEnemy = null;
		// Cancels any pending restore from a pickup before equipping the default weapon at once.
		CancelInvoke("EquipDefaultWeapon");
		EquipDefaultWeapon();
	}
	
	protected override void OnDamage(int damage, GameEnt attacker) {
		// Zero or negative damage is ignored entirely; otherwise the shield absorbs one hit and
		// switches off, and with ignoreDamage health is untouched while the health event, shake
		// and hit animation still run.
		if (damage <= 0) {
			return;
		}
		if (!ignoreDamage) {
			if (shieldEffect.activeSelf) {
				shieldEffect.SetActive(false);
			} else {
				base.OnDamage(damage, attacker);
			}
		}
		EventManager.TriggerPlayerHealthChanged(health, startHealth);
		EventManager.TriggerShake(0.2f, 0.005f);
		if (anim != null) {
			anim.SetTrigger("ixroRioHitDamage");
		}
	}
	
	protected override void OnDeath(GameEnt attacker, bool showEffect, bool bonusMultiplier) {
		base.OnDeath(attacker, showEffect, bonusMultiplier);
		EventManager.TriggerPlayerKilled();
		cachedRigidbody.gameObject.SetActive(false);
		// The player-death event follows the killed event one second later.
		Invoke("NotifyDeath", 1f);
	}
	
	private void NotifyDeath() {
		EventManager.TriggerPlayerDeath();
	}
	
	public bool CanShoot() {
		return ShotEnergy >= ShotEnergyRequired;
	}
	
	public void Fire() {
		// Homing projectiles get the nearest enemy ahead as their target; the shake happens only
		// when a projectile is produced.
		GameObject projectile = weapon.Fire(movement, 1f);
		if (projectile != null) {
			Projectile data = projectile.GetComponent<Projectile>();
			if (data != null) {
				if (data.movementTrajectory == Projectile.Movement.Homing) {
					// First, try to seek a fresh enemy in the direction we are going.
					GameEnt target = GameEnt.FindNearestHyperspace(EntType.Enemy, Distance, Offset, true, movement.Depth-1f, movement.Depth+5f, 0f, 50f, 180f);
					if (target != null) {
						data.SetHomingTarget(target.cachedTransform);
					}
				}
			}
			EventManager.TriggerShake(0.05f, 0.01f);
		}
	}
	
	public void FireSuperWeapon() {
		if (superWeapon != null) {
			superWeapon.Fire(movement, 1f);
			// Needs a GameManager; each super shot also slows the game and resets the combo to 0.
			GameManager.Singleton.Slowdown(0.5f, 0.75f);
			GameManager.Singleton.Combo = 0;
		}
	}
	
	private void OnFormationFollow(Formation formation) {
		Debug.Log(formation);
		// Only active formations flagged stopsPlayer halt the ship.
		if (formation != null && formation.isActiveAndEnabled && formation.stopsPlayer) {
			stopFormation = formation;
			movement.StopMoving();
		}
	}
	
	private void OnWarpShipKilled(WarpShip enemy, GameEnt attacker) {
		// Drops the crosshair when the targeted warp ship dies; LateUpdate then picks the next
		// target.
		if (currentTargetEnemy == enemy) {
			currentTargetEnemy.ShowCrosshair(false);
			currentTargetEnemy = null;
		}
	}
	
	private void OnGameStart() {
		if (movement != null) {
			movement.ContinueMoving();
		}
	}
	
	private void OnWeaponPickup(WeaponPickup pickup) {
		// Cancelling first keeps timers from stacking, so only the latest pickup's duration
		// counts. A null pickup still cancels the restore and keeps the current weapon.
		CancelInvoke("EquipDefaultWeapon");
		if (pickup != null) {
			SetWeapon(pickup.weaponPrefab.transform);
			EventManager.TriggerWeaponChanged(weapon, pickup.duration);
			Invoke("EquipDefaultWeapon", pickup.duration);
		}
	}
	
	private void SetWeapon(Transform weaponPrefab) {
		// Spawns from the "effects" pool at the current weapon's pose. The replaced weapon is
		// despawned only when it is a pickup weapon, never the default, and the new one is
		// parented to the ship with the ship's collider as owner.
		Transform spawned = PathologicalGames.PoolManager.Pools["effects"].Spawn(weaponPrefab);
		if (spawned != null) {
			Weapon newWeapon = spawned.GetComponent<Weapon>();
			if (newWeapon != null) {
				newWeapon.cachedTransform.position = weapon.cachedTransform.position;
				newWeapon.cachedTransform.rotation = weapon.cachedTransform.rotation;
				// A pooled pickup weapon that is replaced goes back to its pool.
				if (defaultWeapon != null && weapon != defaultWeapon) {
					PathologicalGames.PoolManager.Pools["effects"].Despawn(weapon.transform);
				}
				weapon = newWeapon;
				weapon.owner = collider;
				weapon.cachedTransform.parent = cachedTransform;
			}
		}
	}
	
	private void EquipDefaultWeapon() {
		// A pickup weapon goes back to the pool; the -1 passed to the event below marks the
		// default weapon as having no duration.
		if (weapon != null && weapon != defaultWeapon) {
			PathologicalGames.PoolManager.Pools["effects"].Despawn(weapon.transform);
			weapon = null;
		}
		weapon = defaultWeapon;
		EventManager.TriggerWeaponChanged(weapon, -1);
	}
}
}
