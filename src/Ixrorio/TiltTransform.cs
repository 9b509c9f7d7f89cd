/*
 * Tilts an object with the device accelerometer. Acceleration accumulates into an Euler offset,
 * each axis is clamped to ±maxDistance degrees, and the offset eases back toward zero at
 * returnSpeed. It is optionally applied on top of the rotation captured in Awake, and CurrentTilt
 * exposes the offset to other code.
 */
using UnityEngine;

namespace Ixrorio
{
	public class TiltTransform : MonoBehaviour {

		private Transform cachedTransform;
		private Quaternion startRot;

		public float tiltSpeed = 10;
		public float returnSpeed = 1;
		public float maxDistance = 10;
		public bool applyDirectly = true;

		private Vector3 lookOffset;

		public Quaternion CurrentTilt { get {
				return Quaternion.Euler(lookOffset);
			}
		}

		void Awake ()
		{
			cachedTransform = transform;
			startRot = cachedTransform.rotation;
		}

		void LateUpdate ()
		{
			// Acceleration y feeds Euler x and acceleration x feeds Euler y.
			Vector3 tiltDelta = new Vector3(Input.acceleration.y, Input.acceleration.x, Input.acceleration.z);
			lookOffset += tiltSpeed * Time.deltaTime * tiltDelta;
			lookOffset.x = Mathf.Clamp(lookOffset.x, -maxDistance, maxDistance);
			lookOffset.y = Mathf.Clamp(lookOffset.y, -maxDistance, maxDistance);
			lookOffset.z = Mathf.Clamp(lookOffset.z, -maxDistance, maxDistance);
			// Easing happens after clamping, so even steady input settles just below the clamp.
			lookOffset = Vector3.Lerp(lookOffset, Vector3.zero, returnSpeed * Time.deltaTime);

			if (applyDirectly) {
				cachedTransform.rotation = startRot * CurrentTilt;
			}
		}
	}
}
