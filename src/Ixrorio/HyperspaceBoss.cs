/*
 * A boss WarpShip that copies the player's lateral offset each frame. It fires from its left and
 * right weapons in turn when its target is ahead and within range.
 */
using UnityEngine;

namespace Ixrorio {
	[RequireComponent(typeof(HyperspaceMovement))]
	public class HyperspaceBoss : WarpShip {
		
		public Weapon weaponLeft;
		public Weapon weaponRight;
		
		/// <summary>
		/// Index 0 means the left arm fired last and 1 the right.
		/// </summary>
		private int lastArmIndex = 0;
		
		public float fireDelay = 0.25f;
		private float lastFire = 0;

		protected override void Awake () {
			base.Awake ();

			entType = EntType.Boss;
		}
		
		protected override void LateUpdate ()
		{
            base.LateUpdate();

            // Runs after the base LateUpdate so the copied offset wins.
            if (HyperspaceShip.Singleton != null && HyperspaceShip.Singleton.movement != null)
                movement.Offset = HyperspaceShip.Singleton.movement.Offset;
        }
		
		protected override void Attack() {
			
			// Time builds up every call and resets only when a shot is fired, so shots come at
			// most once per fireDelay.
			lastFire += Time.deltaTime;
			
			if (lastFire < fireDelay) return;
			if (!IsVisible) return;
			if (stunned) return;
			
			// Only fire if in proper range
			if (movement.target != null)
			{
				float displacement = movement.DisplacementFromTarget();
				// The displacement times this sign must be negative for the target to count as in
				// front. Facing forward with a displacement of -20 passes; the absolute value must
				// also lie between minShootDistance and shootRange.
				float facingForwards = movement.faceForward ? 1 : -1;
				float absDisplacement = Mathf.Abs(displacement); 
				
				// In front and in range
				if (displacement * facingForwards < 0 && absDisplacement > minShootDistance && absDisplacement < shootRange)
				{
					float offset = movement.OffsetFromTarget();
					// Fires only when the target's lateral offset is within maxShootOffset.
					if (offset <= maxShootOffset)
					{
						ShootProjectile();
						lastFire = 0;
					}
				}
			}
		}

		private void ShootProjectile()
		{
			// Flips between 0 and 1, so the first shot comes from the right weapon.
			lastArmIndex = (1 + lastArmIndex)%2;
			
			Weapon currentWeapon = ((lastArmIndex==0)?weaponLeft:weaponRight);
			GameObject projectile = currentWeapon.Fire(movement, -1.0f);
			if (projectile != null)
			{
				HyperspaceMovement projMovement = projectile.GetComponent<HyperspaceMovement>();
				if (projMovement != null)
				{
					// Moves the shot 60 units to the firing arm's side (left is -60) at a depth of
					// 7.5.
					projMovement.Offset = movement.Offset + ((lastArmIndex == 0)?-60:60);
					projMovement.Depth = 7.5f;
					
				}
				
				Projectile shotProjectile = projectile.GetComponent<Projectile>();
				// Homing shots are aimed at the player's transform when a player exists.
				if (shotProjectile != null && shotProjectile.movementTrajectory == Projectile.Movement.Homing && HyperspaceShip.Singleton != null)
				{
					shotProjectile.SetHomingTarget(HyperspaceShip.Singleton.cachedTransform);
				}
				
				if (anim != null) anim.SetTrigger ("enemyWarpShoot");
			}
		}
	}
}
