/*
 * A companion that trails an anchor and zaps nearby enemies. LateUpdate eases it toward the
 * anchor. MaybeAttack runs every 0.35 seconds, searches around followMovement's track position,
 * and on a find shakes the view, kicks the sidekick back and starts Attack. Attack draws a
 * two-point trail for about 0.05 seconds, then deals 1 damage credited to HyperspaceShip.Singleton
 * and spawns an impact effect. currentEnemy is shared between the two methods and is cleared when
 * Attack finishes.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

namespace Ixrorio
{
	public class Sidekick : MonoBehaviour
	{
		public Transform cachedTransform;
		public Transform followAnchor;
		public float followSpeed = 5;
		public HyperspaceMovement followMovement;
		public LineRenderer attackTrail;
		public Transform attackEffectPrefab;
		public Transform impactEffectPrefab;
		
		private GameEnt currentEnemy;
		
		void Awake ()
		{
			cachedTransform = transform;
			attackTrail.enabled = false;
		}
		
		void Start ()
		{
			InvokeRepeating("MaybeAttack", 0.35f, 0.35f);
		}
		
		void LateUpdate ()
		{
			// The blend factor is followSpeed*dt; for example, 5*0.02 closes 10% of the gap each
			// frame.
			cachedTransform.position = Vector3.Lerp(cachedTransform.position, followAnchor.position, followSpeed * Time.deltaTime);
			cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, followAnchor.rotation, followSpeed * Time.deltaTime);
		}
		
		private void MaybeAttack ()
		{
			// Only depths within 2 of the follower's depth are searched; the other arguments are
			// passed through as given.
			currentEnemy = GameEnt.FindNearestHyperspace(GameEnt.EntType.Enemy, followMovement.Distance, followMovement.Offset, true, followMovement.Depth - 2, followMovement.Depth + 2, 0, 40, 60);
			if (currentEnemy != null) {
				EventManager.TriggerShake(0.0025f, 0.01f);
				// The 0.2-unit kickback is smoothed out again by LateUpdate.
				cachedTransform.position += 0.2f * Vector3.back;
				StartCoroutine(Attack());
			}
		}
		
		private IEnumerator Attack ()
		{
			if (currentEnemy == null || !currentEnemy.gameObject.activeSelf) yield break;
			
			Vector3 startPos = cachedTransform.position;
			Vector3 targetPos = currentEnemy.transform.position;
			Vector3 targetDelta = targetPos - startPos;
			float targetDistance = targetDelta.magnitude;
			// Zero distance leaves nothing to draw.
			if (targetDistance == 0) yield break;
			
			if (attackEffectPrefab != null) {
				Transform effectInstance = PoolManager.Pools["effects"].Spawn(attackEffectPrefab, startPos, Quaternion.identity);
				// Parenting makes the effect follow the sidekick until it is despawned two seconds
				// later.
				effectInstance.parent = cachedTransform;
				PoolManager.Pools["effects"].Despawn(effectInstance, 2);
			}
			
			attackTrail.SetVertexCount(2);
			attackTrail.SetPosition(0, startPos);
			attackTrail.SetPosition(1, targetPos);
			attackTrail.enabled = true;

			float timeElapsed = 0;
			// The trail ends are refreshed every frame, so for about 0.05 seconds they track both
			// moving ends.
			while (timeElapsed < 0.05f) {
				yield return null;
				if (currentEnemy != null) {
					attackTrail.SetPosition(0, cachedTransform.position);
					attackTrail.SetPosition(1, currentEnemy.transform.position);
				}
				timeElapsed += Time.deltaTime;
			}
			
			attackTrail.enabled = false;

			// Damage is dealt only if the enemy is still active and has health left, so an already
			// dead enemy is not hit again.
			if (currentEnemy != null && currentEnemy.gameObject.activeInHierarchy) {
				GameEnt ent = currentEnemy.GetComponent<GameEnt>();
				if (ent != null && ent.Health > 0) ent.TakeDamage(1, HyperspaceShip.Singleton);
			}

			if (impactEffectPrefab != null && currentEnemy != null) {
				Transform impactInstance = PoolManager.Pools["effects"].Spawn(impactEffectPrefab, currentEnemy.transform.position, Quaternion.identity);
				PoolManager.Pools["effects"].Despawn(impactInstance, 2);
			}
			
			currentEnemy = null;
		}
		
		private Vector3 Randomize (Vector3 newVector, float deviation)
		{
			newVector += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * deviation;
			newVector.Normalize();
			return newVector;
		}
	}
}
