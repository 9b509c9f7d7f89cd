/*
 * Turns this object each LateUpdate to face the player ship; the target is read once in Start, so
 * if no ship exists then this object never rotates.
 */
using UnityEngine;

namespace Ixrorio {

public class LookAtPlayer : MonoBehaviour
{
	private Transform target;
	private Transform cachedTransform;
	
	void Start()
	{
		cachedTransform = transform;
		if (HyperspaceShip.Singleton != null)
		{
			target = HyperspaceShip.Singleton.cachedTransform;
		}
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		Vector3 relativePos = target.position - cachedTransform.position;
        cachedTransform.rotation = Quaternion.LookRotation(relativePos);
	}
}

}
