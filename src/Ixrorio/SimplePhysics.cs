/*
 * Gives an object light ballistic motion without a Rigidbody. Awake captures the start local pose,
 * lifetime and velocity. BeginSimulation, called on enable by default or by hand, restores them,
 * so each reuse replays the same launch plus optional random spread. Update then applies gravity,
 * enforces an optional height floor, spins the object and counts down its lifetime, hiding it when
 * asked.
 */
using UnityEngine;

namespace Ixrorio
{
	public class SimplePhysics : MonoBehaviour {
		public Vector3 velocity = Vector3.zero;
		public Vector3 velocityRandRange = Vector3.zero;
		public float startSpeed = 5;
		public float lift = 10;
		public float mass = 5;
		public Vector3 gravity = new Vector3(0, -9.8f, 0);
		public float minHeight = float.NegativeInfinity;
		public float rotationSpeed = 400;
		public Vector3 rotationAxis;
		public float lifetime = 2;
		public bool startOnEnable = true;

		public bool hide;
		public bool disableAnimator;

		private Transform cachedTransform;

		private bool started;
		private float startLifetime;
		private Vector3 startUp;
		private Vector3 startLocalPos;
		private Quaternion startLocalRot;
		private Vector3 startVelocity;

		void Awake ()
		{
			cachedTransform = transform;
			startLifetime = lifetime;
			startUp = Vector3.up;
			startLocalPos = cachedTransform.localPosition;
			startLocalRot = cachedTransform.localRotation;
			startVelocity = velocity;
			// A zero axis defaults to world up.
			if (rotationAxis == Vector3.zero) rotationAxis = startUp;
		}
		
		void OnEnable ()
		{
			if (!startOnEnable) return;
			BeginSimulation();
		}
		
		public void BeginSimulation ()
		{
			if (disableAnimator) {
				Animator animator = GetComponent<Animator>();
				if (animator != null) animator.enabled = false;
			}

			lifetime = startLifetime;
			cachedTransform.localPosition = startLocalPos;
			cachedTransform.localRotation = startLocalRot;
			// Launch speed is the stored velocity, plus lift upward, plus startSpeed outward along
			// the start local position. For example, position (1,0,0), startSpeed 5, lift 10 and
			// zero velocity give (5,10,0).
			velocity = startVelocity + Vector3.up * lift + startSpeed * startLocalPos.normalized;
			if (velocityRandRange != Vector3.zero) {
				velocity += new Vector3(Random.Range(-velocityRandRange.x, velocityRandRange.x), Random.Range(-velocityRandRange.y, velocityRandRange.y), Random.Range(-velocityRandRange.z, velocityRandRange.z));
			}
			started = true;
		}
		
		void Update ()
		{
			if (!started) return;
			
			// Gravity is scaled by mass, so mass 5 with -9.8 gives -49 units/s²; heavier objects
			// fall faster.
			velocity += Time.deltaTime * mass * gravity;
			cachedTransform.position += Time.deltaTime * velocity;
			// The floor is measured from the start local height; the default of negative infinity
			// never triggers it.
			if (cachedTransform.localPosition.y - startLocalPos.y <= minHeight) {
				Vector3 pos = cachedTransform.localPosition;
				pos.y = startLocalPos.y + minHeight;
				cachedTransform.localPosition = pos;
			}
			cachedTransform.rotation = cachedTransform.rotation * Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, rotationAxis);
			lifetime -= Time.deltaTime;
			// The object is hidden only when hide is set; otherwise it keeps moving after its
			// lifetime ends.
			if (lifetime < 0 && hide) gameObject.SetActive(false);
		}
	}
}
