/*
 * After startDelay, fires the Animator's "Pressed" and then "Release" triggers, and plays an
 * optional UITweener forward for its duration and then in reverse. With loop set, the sequence
 * repeats every startDelay plus loopDelay seconds, which is 1 s with the defaults.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio
{
    public class JiggleItem : MonoBehaviour
    {
        public float startDelay = 0.5f;
        public float loopDelay = 0.5f;
        public bool autoStart;
        public bool loop;
		public UITweener tweenSync;
        private Animator itemAnimator;

        void OnEnable()
        {
            itemAnimator = gameObject.GetComponent<Animator>();
            if (autoStart)
                Jiggle();
        }

        public void Jiggle()
        {
            // Restarting cancels both Bounce and BeginTween. The activeInHierarchy check is there
            // because coroutines cannot start on an inactive object.
            StopAllCoroutines();
            if (gameObject.activeInHierarchy)
                StartCoroutine("Bounce");
        }

        private IEnumerator Bounce()
        {
            yield return new WaitForSeconds(startDelay);
            itemAnimator.SetTrigger("Pressed");
            itemAnimator.SetTrigger("Release");

			StartCoroutine("BeginTween");

            if (loop)
            {
                yield return new WaitForSeconds(loopDelay);
                // Calling Jiggle from inside Bounce stops this coroutine and starts a fresh one.
                Jiggle();
            }
        }

		private IEnumerator BeginTween()
		{	
			if (tweenSync != null)
			{
				tweenSync.gameObject.SetActive(true);
				tweenSync.ResetToBeginning();
				tweenSync.PlayForward();
				
				yield return new WaitForSeconds(tweenSync.duration);
				
				tweenSync.PlayReverse();
			}
		}
    }
}
