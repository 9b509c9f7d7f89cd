/*
 * Draws a line along HyperspaceManager's path. It starts at startDistance and samples every
 * stepDistance across totalDistance, pushing each point depth units out at offset degrees around
 * the path. Points are smoothed toward their new targets each frame. The points buffer is sized in
 * OnEnable and Reset, so Reset must follow any change to totalDistance or stepDistance.
 */
using UnityEngine;

namespace Ixrorio
{
	[RequireComponent(typeof(LineRenderer))]
	public class SplineLineRenderer : MonoBehaviour {
		public float startDistance;
		public float stepDistance = 1;
		public float totalDistance;
		public float offset;
		public float depth;
		public float interpolationSpeed = 10;
		
		private LineRenderer lineRenderer;
		private Vector3[] points;
		
		void Awake ()
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
		
		void OnEnable ()
		{
			points = new Vector3[GetSegments()];
			if (lineRenderer != null) lineRenderer.enabled = true;
		}
		
		void OnDisable ()
		{
			if (lineRenderer != null) lineRenderer.enabled = false;
		}
		
		public void Reset ()
		{
			points = new Vector3[GetSegments()];
		}
		
		/// <summary>
		/// The count truncates; for example, 10/3 gives 3 points.
		/// </summary>
		private int GetSegments () { return (int)(totalDistance / stepDistance); }
		
		void LateUpdate () {
			if (lineRenderer != null && stepDistance > 0) {
				
				if (HyperspaceManager.Singleton == null) return;
				float d = startDistance;
				int segments = GetSegments();
				lineRenderer.SetVertexCount(segments);
				for (int i = 0; i < segments; i++) {
					Vector3 readPos;
					Quaternion readRot;
					HyperspaceManager.Singleton.InterpolateByDistance(d, out readPos, out readRot);
					float rad = Mathf.Deg2Rad * offset;
					// An offset of 0 points along the path's right and 90 along its up.
					Vector3 dir = readRot * (Vector3.up * Mathf.Sin(rad) + Vector3.right * Mathf.Cos(rad));
					Vector3 pos = readPos + depth * dir;
					Vector3 interpPos = pos;
					// A zero entry counts as unset, so the first frame places points directly with
					// no smoothing.
					if (points[i] != Vector3.zero) interpPos = Vector3.Lerp(points[i], pos, interpolationSpeed * Time.deltaTime);
					points[i] = interpPos;
					lineRenderer.SetPosition(i, interpPos);
					d += stepDistance;
				}
			}
		}
	}
}
