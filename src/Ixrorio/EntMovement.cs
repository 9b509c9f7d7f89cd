/*
 * Moves an entity along abstract distance, offset and depth coordinates every LateUpdate and
 * passes them to the overridable UpdatePosition, which turns them into a transform. When no
 * Formation owns it, the entity can follow its target at a fixed lead for a limited time, charge
 * the target when close, or start moving once the target comes within range, while its depth can
 * bob between zero and its start depth. Awake copies the start values into the working
 * coordinates, Initialize copies them back, and Reset restores them and clears formation
 * membership. The move and follow events fire only on the transition into each state.
 */
using UnityEngine;

namespace Ixrorio
{
	public class EntMovement : MonoBehaviour
	{
		public delegate void FollowEvent();
		public delegate void MoveEvent();
		public event MoveEvent OnMoveEvent;
		public event MoveEvent OnFollowEvent;
		public void TriggerMoveEvent()
		{
			// Invoking an event that has no subscribers would throw, so the null check keeps the
			// trigger harmless.
			if (OnMoveEvent != null)
			{
				OnMoveEvent();
			}
		}
		public void TriggerFollowEvent()
		{
			if (OnFollowEvent != null)
			{
				OnFollowEvent();
			}
		}
		/// <summary>
		/// Distance units per second, added each frame only while moving and not following.
		/// </summary>
		public float speed = 0.01f;
		public float moveRange = 40;
		/// <summary>
		/// Following happens only while the entity is between followRange - 5 and followRange ahead
		/// of its target, so 15 gives a band of 10 to 15.
		/// </summary>
		public float followRange = 15f;
		public float followDuration = 3f;
		public float chargeRange = 15f;
		public EntMovement target;
		public float torque;
		public bool faceForward;
		public bool comeFromBehind;
		public bool followTarget;
		public bool chargeTarget;
		/// <summary>
		/// +1 while depth rises toward startDepth and -1 while it sinks toward zero.
		/// </summary>
		float floatingDirection = 1f;
		public float startDistance = 0f;
		public float startOffset = 0f;
		public float startDepth = 0f;
		public float targetDepth = 0f;
		float startTargetDepth;

		public float floatingSpeed = 0f;

		protected float distance = 0;
		protected float offset = 0;
		protected float depth = 0;

		protected bool isMoving;
		protected bool isFollowing;
		protected float followTime = 0f;
		
		protected Formation formation = null;		
		protected Transform cachedTransform;

		protected virtual void Awake() {
			cachedTransform = transform;			
			distance = startDistance;
			offset = startOffset;
			depth = startDepth;
			// A targetDepth of zero means no depth target was set, so the entity holds its start
			// depth.
			if (targetDepth == 0)
			{
				targetDepth = depth;
			}
			// Kept so that Reset can undo the drift that floating adds to targetDepth.
			startTargetDepth = targetDepth;
		}

		protected virtual void OnEnable() {
			cachedTransform = transform;
			isMoving = moveRange == 0; // if no move range, move immediately
		}

		protected virtual void OnDisable() {
			if (formation != null) {
				formation.RemoveEnt(this);
			}
		}

		public virtual Vector3 CoordinatesToPosition(float distance, float offset, float depth) {
			return new Vector3(distance, offset, depth);
		}

		public bool IsMoving {
			get {
				return isMoving;
			}
		}

		public bool IsFollowing
		{
			get
			{
				return isFollowing;
			}
			set
			{
				isFollowing = value;
			}
		}

		public bool InFormation {
			get {
				return formation != null;
			}
		}

		/// <summary>
		/// Speed stays zero after Reset clears the formation, so a former member stays still unless
		/// speed is set again.
		/// </summary>
		public void SetFormation(Formation f) {
			formation = f;
			speed = 0; // never move on your own
		}

		/// <summary>
		/// Takes the current working coordinates as the new start values, so a later Reset returns
		/// to this spot.
		/// </summary>
		public void Initialize() {
			startDistance = distance;
			startOffset = offset;
			startDepth = depth;
			startTargetDepth = targetDepth;
			UpdatePosition();

		}

		public float Distance {
			get {
				return distance;
			}
			set {
				distance = value;
			}
		}

		public float Offset {
			get {
				return offset;
			}
			set {
				offset = value;
			}
		}
		public float Depth
		{
			get
			{
				return depth;
			}
			set
			{
				depth = value;
			}
		}

		/// <summary>
		/// Indicates whether entity movement has left the play area.
		/// Used to determine whem an entity can be deactivated and despawned.
		/// </summary>
		/// <returns>The outside level.</returns>
		public virtual bool IsOutsideLevel() {
			return false;
		}

		/// <summary>
		/// Resets to the starting spawn location.
		/// </summary>
		public virtual void Reset() {
			distance = startDistance;
			offset = startOffset;
			depth = startDepth;
			targetDepth = startTargetDepth;
			isFollowing = false;
			formation = null;
			followTime = 0f;
			UpdatePosition();
		}

		void LateUpdate() {
			if (InFormation) { // if in a formation, let the formation decide where to go
				UpdatePosition();
				return;
			}

			// isFollowing is worked out again each frame, and wasFollowing lets the follow event
			// fire only on the change from false to true.
			bool wasFollowing = isFollowing;
			isFollowing = false;

			if (target != null) {
				float targetDist = distance - target.Distance;			
				// Example: followRange 15, target at 100 and entity at 112 give targetDist 12,
				// inside 10 to 15, so distance eases toward 115; once followTime reaches
				// followDuration, following stops until Reset sets followTime back to zero.
				if (followTarget && followTime < followDuration && targetDist <= followRange && targetDist >= followRange - 5f) {
					followTime += Time.deltaTime;
					distance = Mathf.Lerp(distance, target.Distance + followRange, 10 * Time.deltaTime);
					if (!wasFollowing) {
						TriggerFollowEvent();
					}
					isFollowing = true;
				}

				if (!isFollowing) {
					if (chargeTarget && targetDist < chargeRange) {
						// Charging eases both distance and offset toward the target's, and it
						// skips the move check for that frame.
						distance = Mathf.Lerp(distance, target.Distance, 1 * Time.deltaTime);
						ApproachTargetOffset();
					}
					else if (targetDist < (comeFromBehind ?  -moveRange : moveRange)) {	
						ContinueMoving();
					}
				}
			}

			if (isMoving) {
				if (!isFollowing) {
					// While following, the lerp above already set distance, so speed is not added
					// on top.
					distance += speed * Time.deltaTime;
				}
				UpdateTorque();
			}

			if (floatingSpeed > 0) {
				// Example: startDepth 4 and floatingSpeed 1 raise targetDepth by 1 per second up
				// to 4, where the direction flips and it sinks back to 0.
				targetDepth += Time.deltaTime * floatingDirection * floatingSpeed;				
				targetDepth = Mathf.Clamp(targetDepth, 0, startDepth);

				if (targetDepth >= startDepth) {
					floatingDirection = -1f;
				}
				else
				if (targetDepth <= 0) {
					floatingDirection = 1f;
				}
			}
			// Depth always eases toward targetDepth, so any change to targetDepth is reached
			// gradually and never in a jump.
			depth = Mathf.Lerp(depth, targetDepth, 2 * Time.deltaTime);			
			UpdatePosition();
		}

		public void StopMoving() {
			isMoving = false;			
		}

		public void ContinueMoving() {
			// trigger an event when switching to moving state
			if (!isMoving) {
				TriggerMoveEvent();
			}
			isMoving = true;
		}

		/// <summary>
		/// torque shifts the offset at that many units per second while moving.
		/// </summary>
		protected virtual void UpdateTorque() {
			// turn corners
			offset += Time.deltaTime * torque;
		}

		public virtual float OffsetFrom(float other) {
			return offset - other;
		}

		/// <summary>
		/// A missing entity counts as zero offset, so callers without a target need no null check.
		/// </summary>
		public float OffsetFrom(EntMovement other) {
			if (other == null) {
				return 0f;
			}
			return OffsetFrom(other.Offset);
		}

		/// <summary>
		/// Reads target.Offset without a null check, so target must be set; LateUpdate calls this
		/// only inside its target check.
		/// </summary>
		public virtual void ApproachTargetOffset() {
			offset = Mathf.Lerp(offset, target.Offset, Time.deltaTime);
		}

		public float OffsetFromTarget() {
			return OffsetFrom(target);
		}

		public float DisplacementFromTarget() {
			return DisplacementFrom(target);
		}

		public virtual float DisplacementFrom(EntMovement other) {
			if (other == null) {
				return 0f;
			}
			return distance - other.Distance;
		}

		/// <summary>
		/// Empty here, so coordinate changes reach the transform only through an override.
		/// </summary>
		protected virtual void UpdatePosition() {

		}

		/// <summary>
		/// Sets cachedTransform itself so that it works without Awake having run; depth is left
		/// unchanged.
		/// </summary>
		public void EditorUpdatePosition() {
			cachedTransform = transform;			
			distance = startDistance;
			offset = startOffset;

			UpdatePosition();
		}

	}
}
