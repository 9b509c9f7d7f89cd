/*
 * Drives a pooled projectile that flies straight, in a spiral or homing, and dies on impact, when
 * its lifetime runs out or when it leaves the level. OnEnable records the start pose and schedules
 * OutOfTime. OnDisable cancels that call and clears the owner. Restart resets the spiral phase,
 * the homing speed and the target, so each pooled reuse starts fresh. Update steers through the
 * track offset when an EntMovement is present and through the rigidbody velocity otherwise.
 * Collisions and qualifying triggers go to Impact, which kills the projectile, spawns a splash
 * effect sized to splashRange and stuns a hit WarpShip.
 */
using UnityEngine;
using PathologicalGames;

namespace Ixrorio
{
	[RequireComponent(typeof(Collider))]
	public class Projectile : GameEnt
	{
		public enum Movement
		{
			Straight,
			Spiral,
			Homing
		}
		[Tooltip("Projectile is automatically destroyed at the end of its lifetime")]
		public float lifetime = 5;
		[Tooltip("Face movement direction")]
		public bool faceVelocity = true;
		
		[Tooltip("Projectile trajectory")]
		public Movement movementTrajectory;
		[Tooltip("Effect spawned when projectile collides with something")]
		public Transform impactEffect;
		[Tooltip("Sound played when projectile collides with something")]
		public AudioClip impactClip;
		
		[Tooltip("Homing projectile: strength of force for keeping up with target")]
		public float targetForce = 0.25f;
		[Tooltip("Homing projectile: friction which causes homing to gradually slide toward target")]
		public float targetLag = 0.1f;
		[Tooltip("Homing projectile: is player the target of the projectile?")]
		public bool targetPlayer;
		
		[Tooltip("Spiral projectile: vertical distance of spiral motion")]
		public float spiralHeight = 1;
		[Tooltip("Spiral projectile: frequency of spiral motion")]
		public float spiralFrequency = 2;
		
		[Tooltip("Effect spawned when projectile deals splash damage")]
		public Transform splashEffectPrefab;
		
		public float splashRange;
		public float stunDuration;
		
		public Transform homingTarget;
		
		/// <summary>
		/// Spiral phase. It advances by spiralFrequency per second, feeds the triangle wave, and
		/// returns to zero in Restart.
		/// </summary>
		private float t;
		/// <summary>
		/// Homing speed along the track offset. It is damped through targetLag, pushed by
		/// targetForce, and reset to zero in Restart.
		/// </summary>
		private float hyperspaceVelocity;
		/// <summary>
		/// Cached from homingTarget in OnEnable or SetHomingTarget. When it is null, homing steers
		/// the rigidbody velocity instead of the track offset.
		/// </summary>
		private EntMovement homingTargetMovement;
		
		protected override void Awake()
		{
			base.Awake();
			
			entType = EntType.Projectile;
			// May be null. Update checks it before the spiral step and before the out-of-level
			// test.
			movement = GetComponent<EntMovement>();
		}
		
		void OnEnable ()
		{
			startPos = cachedTransform.position;
			startRot = cachedTransform.rotation;
			if (homingTarget != null) {
				homingTargetMovement = homingTarget.GetComponent<EntMovement>();
			}
			// A lifetime of zero or less means no timeout. CancelInvoke in OnDisable drops a
			// pending call, so a despawned projectile cannot die during a later reuse.
			if (lifetime > 0) Invoke("OutOfTime", lifetime);
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			CancelInvoke();
			owner = null;
		}
		
		public override void Restart()
		{
			base.Restart();
			
			t = 0;
			hyperspaceVelocity = 0;
			homingTarget = null;
		}
		
		protected override void Update ()
		{
			base.Update();
			
			if (cachedRigidbody != null)
			{
				// A zero velocity has no direction, so the facing is left unchanged.
				if (faceVelocity && cachedRigidbody.velocity != Vector3.zero)
				{
					cachedTransform.forward = cachedRigidbody.velocity.normalized;
				}

				if (movementTrajectory == Movement.Spiral) {
					t += spiralFrequency * Time.deltaTime;
					if (movement != null) {
						// When track movement exists the spiral is applied as an offset speed of up
						// to spiralHeight a second; otherwise the vertical velocity is overwritten
						// while x and z are kept.
						movement.Offset += spiralHeight * TriangleWave.SmoothTriangleWave(t) * Time.deltaTime;
					} else if (!cachedRigidbody.isKinematic) {
						cachedRigidbody.velocity = cachedRigidbody.velocity.x * Vector3.right + spiralHeight * TriangleWave.SmoothTriangleWave(t) * Vector3.up + cachedRigidbody.velocity.z * Vector3.forward;
					}
				}
				else if (movementTrajectory == Movement.Homing) {
					if (homingTarget != null) {
						// An inactive target kills the projectile at once, and the return skips
						// the rest of Update for this frame.
						if (!homingTarget.gameObject.activeInHierarchy) {
							OnDeath(null, true, false);
							return;
						} else {
							if (homingTargetMovement != null) {
								// The damping multiplies the speed by 1 - dt/targetLag each frame.
								// For example, dt 0.02 and targetLag 0.1 keep 80% of the speed.
								hyperspaceVelocity *= (1-Time.deltaTime/targetLag);
								// The speed is pushed in proportion to the offset gap to the
								// target, like a spring, so a larger gap accelerates faster.
								hyperspaceVelocity += targetForce * movement.OffsetFrom(homingTargetMovement);
								movement.Offset += hyperspaceVelocity * Time.deltaTime;
							} else {
								Vector3 delta = homingTarget.position - cachedTransform.position;
								// The projectile steers only while the target lies ahead (positive
								// dot with forward); once past the target it keeps its last
								// velocity. The new speed always has magnitude targetForce.
								if (!cachedRigidbody.isKinematic && Vector3.Dot(delta, cachedTransform.forward) > 0) {
									cachedRigidbody.velocity = targetForce * delta.normalized;
								}
							}
						}
					}
				}
			}
			
			if (movement != null) {
				// The projectile also dies once DisplacementFromTarget drops below -10 while its
				// movement has a target.
				if (movement.IsOutsideLevel() || (movement.target != null && movement.DisplacementFromTarget() < -10)) {
					OnDeath(null, true, false);
				}
			}
		}
		
		protected override void OnCollisionEnter(Collision col)
		{
			base.OnCollisionEnter(col);
			Impact(col.gameObject);
		}
		
		protected override void OnTriggerEnter(Collider otherCollider)
		{
			base.OnTriggerEnter(otherCollider);
			// Triggers cause an impact only against objects carrying a GameEnt, while collisions
			// cause an impact against anything.
			if (otherCollider.GetComponent<GameEnt>() != null) {
				Impact (otherCollider.gameObject);
			}
		}

		/// <summary>
		/// Passing null stops homing, because Update checks homingTarget before it uses the cached
		/// movement.
		/// </summary>
		public void SetHomingTarget(Transform target) {
			homingTarget = target;
			if (target != null) {
				homingTargetMovement = target.GetComponent<EntMovement>();
			}
		}
		
		private void Impact(GameObject objHit) {
			// Requires positive lastDamage, and skips the owner so the shooter is not hit by its
			// own shot.
			if (lastDamage > 0 && owner != objHit)
			{
				// The kill is credited to the owner's GameEnt, or to nobody when there is no
				// owner.
				OnDeath(owner != null ? owner.GetComponent<GameEnt>() : null, true, false);
				
				if (splashRange > 0 && splashEffectPrefab != null)
				{
					Transform splashInstance = PoolManager.Pools["effects"].Spawn(splashEffectPrefab, cachedTransform.position, cachedTransform.rotation);
					// Despawning is scheduled two seconds out on the same "effects" pool.
					PoolManager.Pools["effects"].Despawn(splashInstance, 2.0f);
					Explosion explosion = splashInstance.GetComponent<Explosion>();
					if (explosion != null) {
						explosion.radius = splashRange;
						// Radius and uniform scale both follow splashRange; for example, range 3
						// gives scale (3,3,3).
						splashInstance.localScale = Vector3.one * splashRange;
					}
				}
				
				if (objHit != null) {
					WarpShip warpShip = objHit.GetComponent<WarpShip>();
					if (warpShip != null) {
						warpShip.Stun(stunDuration);
					}
				}
			}
		}
		
		private void OutOfTime() {
			OnDeath(null, true, false);
		}
	}
}
