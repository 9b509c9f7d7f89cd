/*
 * Detects one-axis swipes from mouse button 0 within a screen region chosen by screenTarget. A
 * press that starts inside the region begins tracking and raises OnSwipeStarted. While the button
 * is held in range, frame deltas are sent as progress until drift on the cross axis exceeds
 * comfortZone. On release, a press shorter than maxSwipeTime that travelled more than minSwipeDist
 * along the axis sets lastSwipe. It then raises OnSwipeCompleted with the total movement, the
 * final frame's movement and the duration.
 */
using UnityEngine;

namespace Ixrorio {

	public class SwipeDetector : MonoBehaviour {

		public delegate void SwipeProgress(Vector3 frameDelta);
		public SwipeProgress OnSwipeProgress;

		public delegate void SwipeStarted();
		public SwipeStarted OnSwipeStarted;

		/// <summary>
		/// The third argument receives the press duration in seconds, as Update passes it.
		/// </summary>
		public delegate void SwipeCompleted(Vector3 delta,Vector3 velocity,float progress);
		public SwipeCompleted OnSwipeCompleted;

		public enum ScreenTarget { Top,Bottom,Center,Left,Right,All}
		public enum SwipeDirection { None,Up,Down,Left,Right }
		public SwipeDirection lastSwipe = SwipeDirection.None;
		public float lastSwipeTime = 0f;

		public ScreenTarget screenTarget = ScreenTarget.All;
		public Vector2 screenArea = new Vector2(0.2f,0.2f); // (0-1)
		public bool isVertical = false;												//	vertical or horizontal
		public float comfortZone = 70f;												// pixels +/-
		public float minSwipeDist = 14f;											// pixels
		public float maxSwipeTime = 0.5f;											// seconds
		
		/// <summary>
		/// In screen pixels with y up, matching Input.mousePosition, so topLeft.y is at least
		/// bottomRight.y.
		/// </summary>
		Vector2 topLeft;
		Vector2 bottomRight;
		float startTime;
		Vector3 startPos;
		Vector3 lastPos;
		
		bool couldBeSwipe;								// input left swipe area but swipe not yet complete
		bool pressBegan;								// the press started in the swipe area
		public bool CouldBeSwipe { get { return couldBeSwipe; } }

		void Start() {
			// Example: a 1000×800 screen with area 0.2 gives halfArea (100, 80), so Top covers y
			// 720 to 800.
			Vector2 halfArea = new Vector2(Screen.width*screenArea.x,Screen.height*screenArea.y)/2;
			switch(screenTarget) {
			case ScreenTarget.Top:
				topLeft = new Vector2(0,Screen.height);
				bottomRight = new Vector2(Screen.width,Screen.height - halfArea.y);
				break;
			case ScreenTarget.Bottom:
				topLeft = new Vector2(0,halfArea.y);
				bottomRight = new Vector2(Screen.width,0);
				break;
			case ScreenTarget.Center:
				// Example: on 1000×800 the centre box spans x 400 to 600 and y 320 to 480.
				topLeft = new Vector2(Screen.width/2 - halfArea.x,(Screen.height/2 + halfArea.y));
				bottomRight = new Vector2(Screen.width/2 + halfArea.x, Screen.height/2 - halfArea.y);
				break;
			case ScreenTarget.Left:
				topLeft = new Vector2(0,Screen.height);
				bottomRight = new Vector2(halfArea.x,0);
				break;
			case ScreenTarget.Right:
				topLeft = new Vector2(Screen.width - halfArea.x,Screen.height);
				bottomRight = new Vector2(Screen.width,0);
				break;
			default:
				topLeft = new Vector2(0,Screen.height);
				bottomRight = new Vector2(Screen.width,0);
				break;
			}
		}
		
		void Update() {
			if(Input.GetMouseButtonDown(0)) {
				//	see if it starts in our designated zone first
				pressBegan = InSwipeRange();
				if(pressBegan) {
					lastSwipe = SwipeDirection.None;
					lastSwipeTime = 0f;
					lastPos = Input.mousePosition;
					couldBeSwipe = true;
					startPos = Input.mousePosition;
					startTime = Time.time;

					// trigger event
					if(OnSwipeStarted != null) OnSwipeStarted();
				}
				
			} else if(Input.GetMouseButton(0)) {
				if(pressBegan && InSwipeRange()) {
					Vector3 delta = Input.mousePosition - startPos;
					// Measures drift on the cross axis. Once it passes comfortZone the press is no
					// longer a swipe, but progress events are still sent while the pointer is in
					// range, for a press that began in it.
					float dist = Mathf.Abs((isVertical)?(delta.x):(delta.y));
					if(dist > comfortZone) {
						couldBeSwipe = false;
					} else {
						Vector3 frameDelta = (Input.mousePosition-lastPos);

						// trigger event
						if(OnSwipeProgress != null) OnSwipeProgress(frameDelta);
					}
					
					// Updated even after drift ends the swipe, so any later progress delta covers
					// only one frame.
					lastPos = Input.mousePosition;
				}
				
			} else if(Input.GetMouseButtonUp(0)) {
				// Only the start and release positions are compared, so a release outside the
				// region still counts.
				if(couldBeSwipe) {
					float time = Time.time - startTime;
					Vector3 swipe = Input.mousePosition - startPos;
					float dist = Mathf.Abs((isVertical)?swipe.y:swipe.x);
					
					// Example: 40 pixels in 0.3 s passes the default limits of 14 pixels and 0.5
					// s.
					if(time < maxSwipeTime && dist > minSwipeDist) {
						float dir = Mathf.Sign((isVertical)?swipe.y:swipe.x);
						if(dir>0) {
							lastSwipe = (isVertical)?SwipeDirection.Up:SwipeDirection.Right;
						} else if(dir<0) {
							lastSwipe = (isVertical)?SwipeDirection.Down:SwipeDirection.Left;
						}
						lastSwipeTime = Time.time;

						// trigger event
						if(OnSwipeCompleted != null) OnSwipeCompleted(swipe,Input.mousePosition-lastPos,lastSwipeTime-startTime);
					}
				}
				
				// Cleared on every release, so CouldBeSwipe is false between presses.
				couldBeSwipe = false;
			}
		}
		
		/// <summary>
		/// All four bounds are inclusive.
		/// </summary>
		bool InSwipeRange() {
			Vector3 mousePos = Input.mousePosition;
			return (mousePos.x >= topLeft.x && mousePos.y <= topLeft.y && 
			        mousePos.x <= bottomRight.x && mousePos.y >= bottomRight.y);
		}
	}
}
