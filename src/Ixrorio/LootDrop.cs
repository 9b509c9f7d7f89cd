/*
 * Spawns amount pickups from the "ents" pool when SpawnDrops is called and scatters them around
 * the dropper's Distance and Offset; without a HyperspaceMovement on this object it does nothing.
 */
using UnityEngine;
using PathologicalGames;

namespace Ixrorio {

public class LootDrop : MonoBehaviour {
	public Transform prefab;
	public bool mobileOnly = false;
	public int amount = 1;
	public float radius = 2f;
	public float targetDepth = 8f;
	
	public void SpawnDrops() {
		HyperspaceMovement dropper = GetComponent<HyperspaceMovement>();
		if (dropper == null) {
			return;
		}
		
		Transform tf = transform;
		for (int i = 0; i < amount; i++) {
			// Spawn a new pickup.
			Transform spawned = PoolManager.Pools["ents"].Spawn(prefab);
			if (spawned != null) {
				// Schedules each drop to return to the pool after 10 seconds, whether or not it is
				// collected.
				PoolManager.Pools["ents"].Despawn(spawned, 10f);
				spawned.position = tf.position;
				spawned.rotation = tf.rotation;
				// Set movement.
				EntMovement movement = spawned.GetComponent<EntMovement>();
				if (movement != null) {
					// With radius 2, drops land up to 10 away in Distance (x scaled by 5) and up
					// to 2 in Offset, at a quarter of the dropper's Depth.
					Vector2 circle = Random.insideUnitCircle * radius;
					movement.Distance = dropper.Distance + circle.x * 5f;
					movement.Offset = dropper.Offset + circle.y;
					movement.Depth = dropper.Depth * 0.25f;
					movement.torque = 10f * circle.y;
					movement.targetDepth = targetDepth;
					movement.Initialize();
				}
			}
		}
	}
}

}
