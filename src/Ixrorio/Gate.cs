/*
 * An obstacle that keeps its distance tied to a parent's movement. When the player comes within
 * proximity, it turns on its collider and slides its depth toward targetOffset.
 */
using UnityEngine;

namespace Ixrorio {
	[RequireComponent(typeof(HyperspaceMovement))]
	public class Gate : Obstacle {
		public float distanceOffset = 0.0f;
		public float proximity = 10;
		public float speed = 0;
		public float targetOffset = 5.0f;
		public bool isMoving = false;
		public AudioClip completedClip;

		public Gate otherGate;
		public EntMovement parentMovement;

		protected override void Awake () {
			base.Awake ();

			movement = GetComponent<HyperspaceMovement> ();
			entType = EntType.Obstacle;

			// Stops the paired gate from colliding with this one; otherGate must be assigned.
			Physics.IgnoreCollision(otherGate.collider, collider);

			// The offset is added to the parent's distance when a parent exists, otherwise to the
			// gate's own starting distance.
			if (parentMovement != null)
				movement.Distance = parentMovement.Distance + distanceOffset;
			else
				movement.Distance += distanceOffset;
		}

		public override void Restart() {
			base.Restart();

			isMoving = false;
			// Restart disarms the gate until the player comes close again.
			collider.enabled = false;

			if (parentMovement != null)
				movement.Distance = parentMovement.Distance + distanceOffset;
		}

		protected override void Update () {
			base.Update ();

			// Follows the parent every frame so the gate moves with it.
			if (parentMovement != null)
				movement.Distance = parentMovement.Distance + distanceOffset;

			if (isMoving) {
				// Depth eases toward targetOffset at deltaTime × speed per frame, so a speed of 0
				// leaves it still.
				movement.Depth = Mathf.Lerp(movement.Depth, targetOffset, Time.deltaTime * speed);
			} else if (GameManager.Singleton != null) {
				EntMovement target = GameManager.Singleton.CurrentPlayerTargetMovement;

				// Compares the absolute displacement along the track, so the player can trigger
				// the gate from either side.
				if (target != null && Mathf.Abs(movement.DisplacementFrom(target)) < proximity) {
					isMoving = true;
					collider.enabled = true;
				}
			}
		}
		
	}
}
