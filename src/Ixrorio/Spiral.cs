/*
 * Draws a full-screen spiral wipe with immediate-mode GL after the camera renders, in 0-to-1
 * orthographic screen space. Start builds unit-circle points and a depth falloff. Each frame, four
 * tweens set which stretch of points is drawn, how wide the strip is, how fast it shrinks and
 * where it sits. A white outline strip is drawn first and the black spiral over it. Once the width
 * tween reaches 1, a plain black quad replaces the spiral. Enabling the component restarts all
 * four tweens on the next render.
 */
using UnityEngine;

namespace Ixrorio {
	public class Spiral : MonoBehaviour {
		public int numPoints = 1024;
		public float thetaScale = 0.1f;
		public float maxRadius = 0.5f;
		public float outlineThickness = 0.01f;
		public static Material material;
		
		public TweenPosition tweenPos;
		public TweenScale tweenWidth;
		public TweenScale tweenSpirals;
		public TweenScale tweenGrowth;
		
		private Vector3[] points;
		private float[] pointDepth;
		private float width;
		private bool mustRestart;
		
		/// <summary>
		/// Builds one material from inline shader source, shared by every instance through the
		/// static field and hidden from saving.
		/// </summary>
		static void CreateMaterial() {
			if(!material) {
				material = new Material (
					"Shader \"Spiral/Colored\" {SubShader { Pass { ZWrite Off Cull Off Fog { Mode Off }" +
					"     BindChannels {      Bind \"vertex\", vertex Bind \"color\", color }} } }");
				material.hideFlags = HideFlags.HideAndDontSave;
				material.shader.hideFlags = HideFlags.HideAndDontSave;
			}
		}
		
		void Start () {
			CreateMaterial();
			
			// The array is reallocated only when numPoints changes.
			if(points == null || points.Length!=numPoints){
				points = new Vector3[numPoints];
			}
			
			float theta = 0f;
			// Points are unit-circle positions thetaScale radians apart. With 1024 points and 0.1,
			// that spans about 102 radians, roughly 16 turns.
			for(int i = 0; i < points.Length; i++) {
				float x = Mathf.Cos(theta);
				float y = Mathf.Sin(theta);
				points[i] = new Vector3(x,y,0);
				theta += thetaScale;
			}

			// precalc point depth
			pointDepth = new float[points.Length];
			for(int i = 0; i < points.Length; i++) {
				// Falls from 1 at index 0 toward cos(π/2) = 0 at the last index.
				pointDepth[i] = Mathf.Cos((i*Mathf.PI*0.5f)/numPoints);
			}
		}

		void OnEnable() {
			mustRestart = true;
		}
		
		private void RestartEffect() {
			tweenPos.ResetToBeginning();
			tweenPos.PlayForward();
			
			tweenWidth.ResetToBeginning();
			tweenWidth.PlayForward();
			
			tweenGrowth.ResetToBeginning();
			tweenGrowth.PlayForward();

			tweenSpirals.ResetToBeginning();
			tweenSpirals.PlayForward();

			mustRestart = false;
		}


		void OnPostRender () {
			if(!material) return;
			
			if(mustRestart) RestartEffect();

			GL.PushMatrix();
			GL.LoadOrtho();

			material.SetPass(0);

			// if we're opening up - just draw a square (for performance)
			if(tweenWidth.value.x>=1) {
				GL.Begin(GL.QUADS);
				GL.Color(Color.black);
				GL.Vertex3(0,0,-1);
				GL.Vertex3(0,1,-1);
				GL.Vertex3(1,1,-1);
				GL.Vertex3(1,0,-1);
				GL.End();
			} else {

				// new version draws outline only
				GL.Begin(GL.TRIANGLE_STRIP);
				GL.Color(Color.white);
				// Drawn first at z -2 with extra padding, so with ZWrite off the narrower black
				// strip drawn after covers its middle and leaves an edge. It is drawn only when
				// the span is between 100 and numPoints - 100.
				GenerateSpiral(100,numPoints-100,-2f,outlineThickness);				
				GL.End();

				// render black spiral
				material.SetPass(0);
				GL.Begin(GL.TRIANGLE_STRIP);
				GL.Color(Color.black);
				GenerateSpiral(0,numPoints,-1f,0);
				GL.End();
			}

			GL.PopMatrix();

		}

		void GenerateSpiral(int minSize,int maxSize,float z,float padding=0) {
			float r = maxRadius;
			// Example: tween values 0.25 and 0.75 with 1024 points give indices 256 to 768, a span
			// of 512.
			int start = (int)(Mathf.Clamp01(tweenSpirals.value.x)*numPoints);
			int end = (int)(Mathf.Clamp01(tweenSpirals.value.y)*numPoints);
			
			int drawSize = end - start;
			// Out-of-range spans emit no vertices between Begin and End.
			if(drawSize<minSize || drawSize>maxSize) return;
			
			for(int i = start; i < end; i++) {
				// The strip half-width is padding + max(0.5r, 0.02), scaled per axis by the width
				// tween.
				Vector3 padVector = (padding + Mathf.Max(0.5f*r,0.02f))*tweenWidth.value;

				Vector3 p2 = ScaleVectorFields(r*Vector3.one-padVector ,points[i%numPoints])+tweenPos.value;
				Vector3 p1 = ScaleVectorFields(r*Vector3.one+padVector ,points[i%numPoints])+tweenPos.value;
								
				// The radius shrinks after each pair of vertices, scaled by the growth tween and
				// by the depth, which falls further along the array.
				r = r*tweenGrowth.value.x*pointDepth[i]; // precalced depth
				GL.Vertex3(p1.x,p1.y,p1.z+z); // original CCW
				GL.Vertex3(p2.x,p2.y,p2.z+z); // original CCW
			}
		}

		Vector3 ScaleVectorFields(Vector3 scale,Vector3 v) {
			return new Vector3(scale.x*v.x,scale.y*v.y,scale.z*v.z);
		}
	}
}
