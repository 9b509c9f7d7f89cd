/*
 * Pulls collectibles that enter its sphere trigger toward itself: the coroutine disables their
 * movement, eases them closer each frame while they stay active, uncollected and within 10 units,
 * then enables their movement again. SetRadius resizes the trigger.
 */
using System.Collections;
using UnityEngine;

namespace Ixrorio {

[RequireComponent(typeof(SphereCollider))]
public class Magnet : MonoBehaviour {
	private SphereCollider sphereCollider;
	private Transform cachedTransform;
	
	public void Awake() {
		sphereCollider = GetComponent<SphereCollider>();
		cachedTransform = transform;
	}
	
	public void SetRadius(float radius) {
		sphereCollider.radius = radius;
	}
	
	public void OnTriggerEnter(Collider collider) {
		Collection c = collider.GetComponent<Collection>();
		if (c != null && c.gameObject.activeInHierarchy) {
			StartCoroutine("AttractCollection", c);
		}
	}
	
	IEnumerator AttractCollection(Collection c) {
		HyperspaceMovement movement = c.GetComponent<HyperspaceMovement>();
		if (movement != null) {
			movement.enabled = false;
		}
		while (c.gameObject.activeInHierarchy && !c.Collected && Vector3.Distance(c.cachedTransform.position, cachedTransform.position) < 10f) {
			// Closes 10 * deltaTime of the remaining gap per frame: at 0.02 seconds, 20 percent.
			c.cachedTransform.position = Vector3.Lerp(c.cachedTransform.position, cachedTransform.position, 10f * Time.deltaTime);
			yield return null;
		}
		if (movement != null) {
			movement.enabled = true;
		}
	}
}

}
