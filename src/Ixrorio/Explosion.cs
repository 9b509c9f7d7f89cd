/*
 * Deals damage to GameEnts inside a sphere and a vertical band, can push nearby rigidbodies, and
 * can request a camera shake. Explode runs 0.01 seconds after the object is enabled or spawned,
 * but only after isReady has been set by the game start event or by an earlier disable. Explode
 * then clears isReady, so each enable or spawn produces one blast. The static game start
 * subscription is added in Awake and removed in OnDestroy.
 */
using UnityEngine;

namespace Ixrorio
{
	public class Explosion : MonoBehaviour
	{

		public enum Target
		{
			Player,
			Enemy,
			All,
			NotPlayer
		}

		public enum Behavior
		{
			Direct
		}

		[Tooltip("radius of explosion force")]
		public float radius = 1.0F;
		[Tooltip("min stength of force applied to nearby rigidbodies")]
		public float powerMin = 0.0F;
		[Tooltip("max stength of force applied to nearby rigidbodies")]
		public float powerMax = 0.0F;
		[Tooltip("additional upward force applied to nearby rigidbodies")]
		public float lift = 0.0F;
		[Tooltip("apply force to rigidbodies")]
		public bool applyForce = false;
		[Tooltip("type of ents damaged")]
		public Target target = Target.All;
		[Tooltip("damage dealt to entities in blast volume")]
		public int damage = 1;
		[Tooltip("height range for dealing damage")]
		public float damageHeightTolerance = 2f;
		[Tooltip("trigger camera shake")]		
		public float shakeIntensity = 0.2f;
		public float shakeDecay = 0.005f;

		private bool isReady = false;

		void Awake () {
			EventManager.OnGameStart += OnGameStart;
		}

		void OnDestroy() {
			EventManager.OnGameStart -= OnGameStart;
		}

		void OnDisable() {
			// avoid explode being called again before we spawn it over and over
			CancelInvoke("Explode");
			// This lets the next enable or pool spawn explode without waiting for another game
			// start.
			isReady = true;
		}

		void OnGameStart() {
			isReady = true;
		}

		void OnEnable() {
			if (isReady) {
				// add delay before instantiating explosion
				CancelInvoke("Explode");
				Invoke ("Explode", 0.01F);
			}
		}

		/// <summary>
		/// Both OnEnable and this spawn callback can run for one spawn, and cancelling before each
		/// Invoke leaves just one Explode pending.
		/// </summary>
		void OnSpawned() {
			if (isReady) {
				// add delay before instantiating explosion
				CancelInvoke("Explode");
				Invoke ("Explode", 0.01F);
			}
		}

		public void Explode() {
			// With no GameManager the explosion still goes off; it is skipped only when the state
			// is Menu.
			if (GameManager.Singleton != null)
			{
				if (GameManager.Singleton.State == GameManager.GameState.Menu)
				{
					return;
				}
			}

			foreach (Collider explosionHit in Physics.OverlapSphere(transform.position, radius)) {
				
				var ent = explosionHit.gameObject.GetComponent<GameEnt>();
				if (ent != null)
				{
					// check height
					var height = ent.cachedTransform.position.y - transform.position.y;
					// Absolute vertical gap: an entity at y 3 above a blast at y 0.5 gives 2.5,
					// which misses a tolerance of 2.
					var heightDif = height > 0 ? height : -height;
					if (heightDif < damageHeightTolerance)
					{
						// Player and Enemy test the entity's type flags, NotPlayer hits any entity
						// without the Player flag, and All hits every entity in the band.
						if ((ent.Type & GameEnt.EntType.Player) != 0 && target == Target.Player ||
							 (ent.Type & GameEnt.EntType.Enemy) != 0 && target == Target.Enemy ||
				  				((ent.Type & GameEnt.EntType.Player) == 0 && target == Target.NotPlayer) ||
							 target == Target.All)
						{
							ent.TakeDamage(damage, ent);
						}
					}
				}

				// knock the player around
				if (applyForce)
				{
					if (explosionHit.rigidbody != null)
					{
						if (!explosionHit.rigidbody.isKinematic)
						{
							// With powerMin and powerMax both zero, the push has no strength; the
							// force falls off over twice the damage radius.
							var explosionPower = Random.Range(powerMin, powerMax);
							explosionHit.rigidbody.AddExplosionForce(explosionPower, transform.position, radius * 2, lift);
						}
					}
				}				
			}

			// A shake is requested only when shakeIntensity is positive.
			if (shakeIntensity > 0)
				EventManager.TriggerShake(shakeIntensity, shakeDecay);

			isReady = false;
		}
	}

	
}
