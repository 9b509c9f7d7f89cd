/*
 * Octopus enemy whose arms are spread evenly around the ring and kept at its Distance every frame.
 * Once the target is within shootRange, NextFire chains itself through Invoke, firing one living
 * arm at a time in a back-and-forth sweep. When no arm has health left it dies half a second
 * later, and its death deals 9999 damage to every arm.
 */
using UnityEngine;

namespace Ixrorio {
public class Octopus : WarpShip {
	public OctopusArm[] limbs;
	public float fireRate = 0.5f;
	private int lastArmIndex = -1;
	private bool fireCCW = false;
	private OctopusArm lastArmFired;
	private bool isAttacking = false;
	
	protected override void Start() {
		base.Start();
		for (int i = 0; i < limbs.Length; i++) {
			// Four limbs start at offsets 0, 90, 180 and 270.
			limbs[i].movement.startOffset = 360f * i / limbs.Length;
			limbs[i].movement.startDistance = movement.startDistance;
		}
	}
	
	public override void Restart() {
		base.Restart();
		// Stops both the firing chain and any pending Suicide.
		CancelInvoke();
		isAttacking = false;
		lastArmFired = null;
		for (int i = 0; i < limbs.Length; i++) {
			limbs[i].movement.Distance = movement.Distance;
			limbs[i].movement.Offset = movement.Offset;
			limbs[i].Restart();
			limbs[i].gameObject.SetActive(true);
		}
	}
	
	void OnEnable() {
		EnableLimbs(true);
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		EnableLimbs(false);
	}
	
	private void EnableLimbs(bool enable) {
		for (int i = 0; i < limbs.Length; i++) {
			if (limbs[i] != null) {
				limbs[i].gameObject.SetActive(enable);
			}
		}
	}
	
	protected override void Update() {
		base.Update();
		
		// Update limb offsets.
		for (int i = 0; i < limbs.Length; i++) {
			limbs[i].movement.Offset = (360f * i) / limbs.Length;
			limbs[i].movement.Distance = movement.Distance;
		}
		
		// Attack check.
		if (movement.target != null && !isAttacking) {
			float dist = movement.DisplacementFromTarget();
			if (dist < shootRange) {
				isAttacking = true;
				NextFire();
			}
		}
	}
	
	public void OnLostLimb(OctopusArm arm, GameEnt attacker) {
		if (LimbsRemaining <= 0) {
			Invoke("Suicide", 0.5f);
		}
	}

	#region Arm Firing	
	private void NextFire() {
		
		// Search for the next valid arm to fire.
		OctopusArm arm = null;
		int n = LimbsRemaining;
		
		// The index bounces at the ends, so with 3 arms it visits 0, 1, 2, 2, 1, 0, and skipping
		// the arm just fired gives 0, 1, 2, 1, 0. A repeat is allowed when only one arm remains;
		// if no arm qualifies, the chain stops.
		for (int i = 0; i < limbs.Length*2; ++i) {
		
			lastArmIndex += (fireCCW ? -1 : 1);
			if (lastArmIndex >= limbs.Length || lastArmIndex < 0) {
				fireCCW = !fireCCW;
				lastArmIndex = (fireCCW ? limbs.Length-1 : 0);
			}
			
			if (limbs[lastArmIndex].isActiveAndEnabled && limbs[lastArmIndex].health > 0) {
				if (limbs[lastArmIndex] != lastArmFired || n == 1) {
					arm = limbs[lastArmIndex];
					break;
				}
			}
		}
		
		// If it's valid, fire it.
		if (arm != null) {
			arm.weapon.Fire(arm.movement, -1f);
			lastArmFired = arm;
			// A lone arm fires at half the rate: a fireRate of 0.5 gives 1 second between shots.
			float dt = (n == 1 ? 2f*fireRate : fireRate);
			Invoke("NextFire", dt);
		}
	}
	#endregion

	/// <summary>
	/// Counts limbs by health, whether or not they are active.
	/// </summary>
	private int LimbsRemaining {
		get {
			int n = 0;
			for (int i = 0; i < limbs.Length; i++) {
				if (limbs[i].health > 0) {
					n++;
				}
			}
			return n;
		}
	}
	
	private void Suicide() {
		// The death is credited to the player ship.
		OnDeath(HyperspaceShip.Singleton, true, false);
	}
	
	protected override void OnDeath(GameEnt attacker, bool showEffect = true, bool bonusMultiplier = false) {
		base.OnDeath(attacker, showEffect, bonusMultiplier);
		for (int i = 0; i < limbs.Length; i++) {
			limbs[i].TakeDamage(9999, attacker);
		}
	}
}
}
