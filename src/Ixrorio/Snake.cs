/*
 * A WarpShip whose body segments trail the head along the track at fixed spacing and sway in a
 * traveling sine wave. Awake starts every segment at the head's offset and depth, spaced
 * segmentLength apart, and zeroes their own speed and torque so only this class moves them.
 * Restart lines them up again, and the segments are enabled and disabled together with the snake.
 * LateUpdate places each segment and copies its position into the LineRenderer.
 */
using UnityEngine;
using PathologicalGames;

namespace Ixrorio
{
	public class Snake : WarpShip
	{
		public EntMovement[] segments;
		public float amplitude = 2;
		public float frequency = 3;
		public float curvature = 1;
		public float segmentLength = 2;
		
		private LineRenderer lineRenderer;
		private float t;
		
		protected override void Awake ()
		{
			base.Awake();
			reactToDamage = false;
			lineRenderer = GetComponent<LineRenderer>();
			for (int i = 0; i < segments.Length; i++) {
				if (segments[i] != null) {
					segments[i].startOffset = movement.startOffset;
					segments[i].startDistance = movement.startDistance + (i * segmentLength);
					segments[i].startDepth = movement.startDepth;
					segments[i].speed = 0;
					segments[i].torque = 0;
				}
			}
		}
		
		public override void Restart ()
		{
			base.Restart();
			for (int i = 0; i < segments.Length; i++) {
				if (segments[i] != null) {
					segments[i].Distance = movement.Distance + (i * segmentLength);
					segments[i].Offset = movement.Offset;
				}
			}
		}
		
		void OnEnable ()
		{
			EnableSegments(true);
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			EnableSegments(false);
		}
		
		private void EnableSegments (bool enable)
		{
			for (int i = 0; i < segments.Length; i++) {
				if (segments[i] != null) segments[i].gameObject.SetActive(enable);
			}
		}
		
		protected override void LateUpdate ()
		{
			base.LateUpdate();

			t += frequency * Time.deltaTime;
			for (int i = 0; i < segments.Length; i++) {
				if (segments[i] != null) {
					// Each segment lags the phase by i*curvature. With amplitude 2, curvature 1
					// and t 0, segment 2 sits at 2*sin(-2), about -1.82, from the head's offset.
					float snakeOffset = movement.Offset + (amplitude * Mathf.Sin(t - (i * curvature)));
					segments[i].Offset = snakeOffset;
					segments[i].Distance = movement.Distance + (i * segmentLength);
					
					// Vertex index matches the segment index, so the LineRenderer needs at least
					// segments.Length vertices; a null segment leaves its vertex unchanged.
					lineRenderer.SetPosition(i, segments[i].transform.position);
				}
			}
		}
	}
}
