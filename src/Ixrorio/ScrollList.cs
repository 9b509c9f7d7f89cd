/*
 * Turns a row or column of child objects into a swipe-driven selector. PositionItems lays the
 * active children one spacing apart, and the list then moves its own transform by offset, which
 * runs from 0 down to -spacing × entry count. SwipeDetector events drag the offset directly and
 * seed momentum. Update then applies friction and a pull toward the selected entry.
 * UpdateSelection clamps the offset, rounds it to an index, and on a change raises
 * OnSelection(old, new), plays a sound and swaps materials. AutoScroll takes over with a scripted
 * two-leg motion and blocks swipe input while it runs.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Ixrorio {
	
	[RequireComponent(typeof(SwipeDetector))]
	public class ScrollList : MonoBehaviour {

		public bool isVertical=false;
		public float spacing=50f;
		public float scrollSpeed=2f;
		public AudioClip scrollClip;
		public int scrollStart=0;
		public bool hasMomentum=true;		//	swipes endure beyond their input

		public Material selectedMaterial;
		public Material unselectedMaterial;

		public Action<int,int> OnSelection;

		public Transform cachedTransform;
		/// <summary>
		/// The local position at Awake; every move is this plus Direction × offset.
		/// </summary>
		private Vector3 startOffset=Vector3.zero;
		/// <summary>
		/// With spacing 50, entry 2 is centred at offset -100.
		/// </summary>
		private float offset=0;
		private int activeChildrenCount=0;

		private float momentum=0;
		/// <summary>
		/// Stays -1 until the first UpdateSelection, so the first OnSelection passes -1 as the old
		/// index and skips the sound.
		/// </summary>
		private int selectionIndex=-1;

		private SwipeDetector swipeDetector;
		private bool autoScrolling=false;

		public int CurrentSelection { get { return selectionIndex; } }
		public int NumberOfEntries { get { return activeChildrenCount; } }
		
		void Awake() {
			swipeDetector = GetComponent<SwipeDetector>();
			swipeDetector.OnSwipeStarted += OnSwipeStart;
			swipeDetector.OnSwipeCompleted += OnSwipeEnd;
			swipeDetector.OnSwipeProgress += OnSwipeMove;
			cachedTransform = transform;
			startOffset = cachedTransform.localPosition;

			PositionItems();
			ScrollTo(scrollStart);
		}
		
		void Update() {
			if(hasMomentum) {
				if(autoScrolling) {
					momentum=0;
					return;
				}
				if(swipeDetector.CouldBeSwipe) {
					momentum=0;
					return;
				}
				
				// apply friction
				momentum *= (1f - 0.5f*Time.deltaTime);
				
				//	move towards selection
				
				//	only momentum if we have one
				if(selectionIndex>=0 && selectionIndex<activeChildrenCount) {
					// Example: spacing 50, selection 2, offset -90 gives a delta of -10. That is
					// beyond the 5-unit dead zone, so momentum gains 0.01 × dt × -10 toward -100.
					float offsetdelta = -selectionIndex*spacing - offset;
					if(Mathf.Abs(offsetdelta)>5f) {
						momentum += (.01f*Time.deltaTime*offsetdelta);
					}
				}
				offset += momentum;
			}
			
			UpdateSelection();
		}
		
		private Vector3 Direction { get { return isVertical?Vector3.down:Vector3.right; } }
		
		private void OnSwipeStart() {
			if(autoScrolling) return;
			
			// stop motion on swipe input
			momentum=0;
		}
		
		private void OnSwipeMove(Vector3 frameDelta) {
			if(autoScrolling) return;

			offset += scrollSpeed * ((isVertical) ? (-frameDelta.y) : (frameDelta.x));
			
			// check for a selection change
			UpdateSelection();
		}
		
		private void OnSwipeEnd(Vector3 delta,Vector3 velocity,float duration) {
			if(autoScrolling) return;

			if(duration>0) {
				// Velocity is the pointer movement over the last held frame, as SwipeDetector
				// passes it. The vertical axis is negated because Direction points down.
				momentum = (isVertical) ? (-velocity.y) : (velocity.x);
				
				// if the swipe is too slow, provide momentum using the average speed instead
				if(Mathf.Abs(momentum) < 10f) {
					// Example: delta.x 40 over 0.2 s gives 40 / 10.2, about 3.9.
					momentum = ((isVertical) ? (-delta.y) : (delta.x)) / (duration+10f);
				}
			}
		}

		[ContextMenu("PositionItems")]
		public void PositionItems() {
			// Inactive children are skipped and take no slot, so the active ones sit one spacing
			// apart.
			activeChildrenCount=0;
			for(int i = 0; i<transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				if(child.gameObject.activeSelf) {
					child.transform.localPosition = Direction * (activeChildrenCount*spacing);
					activeChildrenCount++;
				}
			}
		}
		
		public void ScrollTo(int i) {
			// Example: i = 3 with spacing 50 gives -150. Out-of-range indices are clamped by
			// UpdateSelection.
			offset = -(i * spacing);
			UpdateSelection();
		}
		
		public void SmoothScrollTo(int mid,int end,float seconds) {
			// An earlier auto scroll, the only coroutine here, stops before the new one starts.
			StopAllCoroutines();
			StartCoroutine(AutoScroll(mid,end,seconds));
		}
		
		private IEnumerator AutoScroll(int targetIndex,int returnIndex,float seconds) {
			autoScrolling = true;
			
			// The clamp bound lets the offset go one spacing past the last entry. With 4 entries
			// and spacing 50 the bound is -200, while the last entry sits at -150.
			float maxOffset = -spacing*activeChildrenCount;
			float startOffset = Mathf.Clamp(offset,maxOffset,0);
			float targetOffset = Mathf.Clamp((-targetIndex * spacing),maxOffset,0);
			float returnOffset = Mathf.Clamp((-returnIndex * spacing),maxOffset,0);

			float timeElapsed = 0;

			while(timeElapsed < seconds) {
				timeElapsed += Time.deltaTime;

				// The first half of the time eases to the target, and the second half eases to the
				// return index. Each half maps to a SmoothStep parameter from 0 to 1. Example:
				// with seconds 2 and 1.5 s elapsed, the parameter is 0.5.
				if(timeElapsed < 0.5f*seconds) {
					offset = Mathf.SmoothStep(startOffset,targetOffset,2f*timeElapsed/seconds);
				} else {
					offset = Mathf.SmoothStep(targetOffset,returnOffset,2f*(timeElapsed-0.5f*seconds)/seconds);
				}

				UpdateSelection();
				yield return null;
			}

			// The last frame can stop short of the end, so the offset is snapped exactly.
			offset = returnOffset;
			UpdateSelection();

			autoScrolling = false;
		}
		
		private void UpdateSelection() {
			// Leaving either end flips momentum and cuts it to an eighth before the clamp, giving
			// a small bounce.
			if(offset < -spacing*activeChildrenCount || offset>0) {
				momentum *= -0.125f; // damper - bounce back
			}
			offset	= Mathf.Clamp(offset,-spacing*activeChildrenCount,0);
			
			cachedTransform.localPosition = startOffset + Direction*offset;
			
			// Example: offset -120 with spacing 50 gives 2.4, which rounds to 2. Offset -200 gives
			// 4, which equals the count of 4 and is rejected.
			int newselectionIndex = Mathf.RoundToInt(-offset/spacing);
			if(newselectionIndex != selectionIndex && newselectionIndex>=0 && newselectionIndex<activeChildrenCount) {

				// trigger event
				if(OnSelection != null) OnSelection(selectionIndex,newselectionIndex);

				// play sound but not on first invocation
				if(scrollClip!=null && selectionIndex>=0) {
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(scrollClip.name);
				}

				//	change selection
				selectionIndex = newselectionIndex;
				
				// refresh materials
				if(selectedMaterial!=null && unselectedMaterial!=null) {
					RefreshMaterials();
				}
			}
		}

		private void RefreshMaterials() {
			// use the unselect if not found
			int index = 0;
			for(int i = 0; i<transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				if(child.gameObject.activeSelf) {
					Renderer[] renderers = child.GetComponentsInChildren<Renderer>();
					foreach(Renderer r in renderers) {
						// Counts active children only, as PositionItems places them.
						r.material = (index==selectionIndex) ? selectedMaterial : unselectedMaterial;
					}
					index++;
				}
			}
		}
	}
}
