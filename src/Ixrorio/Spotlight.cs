/*
 * Draws a black mask with a circular hole as a GL overlay after the camera renders. The hole's
 * size and centre come from the TweenScale and TweenPosition on the same object. Start builds a
 * closed ring of unit-circle points. Each frame, a triangle strip joins each scaled ring point to
 * a point 10 units further out in the same direction. When the scale is 0.01 or less, a
 * full-screen black quad is drawn instead.
 */
using UnityEngine;

namespace Ixrorio {
	[RequireComponent(typeof(TweenPosition),typeof(TweenScale))]
	public class Spotlight : MonoBehaviour {
		public float thetaScale = 0.1f;
		public float rotationSpeed = 0.5f;
		
		private Vector3[] points;
		private Vector3[] uvs;

		public static Material material;

		// tween
		private TweenPosition tweenPos;
		private TweenScale tweenScale;
		private bool mustRestart;
		private float angle;
		
		static void CreateMaterial() {
			if(!material) {
				material = new Material (
					"Shader \"Spotlight/Colored\" {SubShader { Pass { ZWrite Off Cull Off Fog { Mode Off }" +
					"     BindChannels {      Bind \"vertex\", vertex Bind \"color\", color }} } }");
				material.hideFlags = HideFlags.HideAndDontSave;
				material.shader.hideFlags = HideFlags.HideAndDontSave;
			}
		}
		
		void Start () {
			CreateMaterial();

			// With thetaScale 0.1 there are 62 segments and 64 slots. The loop visits angles 0 to
			// 6.3, which fills all 64 slots and runs just past 2π to close the ring.
			int segments = (int)((2*Mathf.PI)/thetaScale);
			points = new Vector3[segments + 2];
			
			int i = 0;
			for(float r = 0; r <= 2*Mathf.PI + thetaScale; r += thetaScale) {
				float x = Mathf.Cos(r);
				float y = Mathf.Sin(r);
				Vector3 p = new Vector3(x,y,0);
				points[i] = p;
				i = i+1;
			}

			float s = 1f/points.Length;
			uvs = new Vector3[2*points.Length];
			for(int j = 0; j < points.Length; j++) {
				float u = j*s;
				uvs[2*j]	= new Vector3(u,1,0);
				uvs[2*j+1]	= new Vector3(u,0,0);
			}
		}
		
		void OnEnable() {
			mustRestart = true;
		}
		
		private void RestartEffect() {
			// The tweens are looked up here, on the first render after each enable, rather than in
			// Start.
			tweenPos = GetComponent<TweenPosition>();
			tweenScale = GetComponent<TweenScale>();
			if(tweenPos != null) {
				tweenPos.ResetToBeginning();
				tweenPos.PlayForward();
			}
			
			if(tweenScale != null) {
				tweenScale.ResetToBeginning();
				tweenScale.PlayForward();
			}

			mustRestart = false;
		}

		void OnPostRender () {
			if(!material) return;
			
			if(mustRestart) RestartEffect();
			// If either tween is missing, nothing is drawn.
			if(tweenPos == null || tweenScale == null) return;

			GL.PushMatrix();
			GL.LoadOrtho();
			GL.LoadIdentity();

			material.SetPass(0);

			// if we're opening up - just draw a square (for performance)
			if(tweenScale.value.x<=0.01f) {
				GL.Begin(GL.QUADS);
				GL.Color(Color.black);
				GL.Vertex3(0,0,-1);
				GL.Vertex3(0,1,-1);
				GL.Vertex3(1,1,-1);
				GL.Vertex3(1,0,-1);
				GL.End();
			} else {
				GL.Begin(GL.TRIANGLE_STRIP);
				GL.Color(Color.black);
				GenerateSpotlight();
				GL.End();
			}
			
			GL.PopMatrix();
			
		}

		void GenerateSpotlight() {
			for(int i = 0; i < points.Length; i++) {
				Vector3 scaled = ScaleVectorFields(tweenScale.value,points[i]);
				Vector3 p1 = scaled+tweenPos.value;
				// Ten units out lies far beyond the 0-to-1 view, so the strip covers everything
				// outside the hole.
				Vector3 p2 = 10f*scaled.normalized+tweenPos.value;
				GL.Vertex3(p2.x,p2.y,p2.z);
				GL.Vertex3(p1.x,p1.y,p1.z);
			}
		}
		
		Vector3 ScaleVectorFields(Vector3 scale,Vector3 v) {
			return new Vector3(scale.x*v.x,scale.y*v.y,scale.z*v.z);
		}
	}
}
