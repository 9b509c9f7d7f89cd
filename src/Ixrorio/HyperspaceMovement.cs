/*
 * Places an ent on the tunnel path from distance along it, offset as an angle in degrees around
 * its axis, and depth as the radius from that axis, resolved through HyperspaceManager.
 */
using UnityEngine;

namespace Ixrorio
{
	public class HyperspaceMovement : EntMovement {
		public override Vector3 CoordinatesToPosition(float distance, float offset, float depth)
		{
			if (HyperspaceManager.Singleton == null)
				return Vector3.zero;
			
			Vector3 interpolated;
			Quaternion orientation;
			HyperspaceManager.Singleton.InterpolateByDistance(distance, out interpolated, out orientation);
			
			float angleOffset = Mathf.Deg2Rad * offset;
			// The angle sweeps the orientation's local X-Y plane: offset 90 with depth 7 lands 7
			// units along the rotated up axis.
			Vector3 side = Vector3.up * Mathf.Sin(angleOffset) + Vector3.right * Mathf.Cos(angleOffset);
			return interpolated + depth * (orientation * side);
		}
		
		protected override void Awake()
		{
			base.Awake();
			UpdatePosition();
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
			UpdatePosition();
		}
		
		public override bool IsOutsideLevel()
		{
			if (HyperspaceManager.Singleton != null)
				return distance >= HyperspaceManager.Singleton.TotalDistance;
			return false;
		}
		
		protected override void UpdatePosition()
		{
			// Return the position of the ship along the path
			if (HyperspaceManager.Singleton == null)
				return;
				
		    Vector3 interpolated;
		    Quaternion orientation;
			HyperspaceManager.Singleton.InterpolateByDistance(distance, out interpolated, out orientation);
			float angleOffset = Mathf.Deg2Rad * offset;
			Vector3 side = Vector3.up * Mathf.Sin(angleOffset) + Vector3.right * Mathf.Cos(angleOffset);
			transform.position = interpolated + depth * (orientation * side);
			
			Vector3 forward = orientation * Vector3.forward;
			if (!faceForward)
				forward *= -1;
			// Up points back toward the path axis; with faceForward false the ent looks backward
			// along the path.
			transform.rotation = Quaternion.LookRotation(forward, -(orientation * side));
		}
		
		float NormalizeAngle(float angle)
		{
			float ang = angle;
			// One wrap only, so just inputs in [-360, 720) land in [0, 360).
			if (angle >= 360)
	        	ang -= 360;
	    	else if (angle < 0)
	        	ang += 360;
			return ang;
		}
		
		public override float OffsetFrom(float other)
		{
			// Signed shortest difference: offset 350 and other 10 give 20.
			return Mathf.DeltaAngle(offset, other);
		}
		
		public override void ApproachTargetOffset()
		{
			offset = Mathf.LerpAngle(offset, target.Offset, Time.deltaTime);
		}
	}
}
