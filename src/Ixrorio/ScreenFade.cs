/*
 * Plays a start and an end fade effect by activating their objects, and reports completion through
 * EventManager once the set duration has passed in real time. Begin events are matched by name and
 * only act when the name passed equals this GameObject's name. The start effect is switched off on
 * completion; the end effect stays on.
 */
using UnityEngine;

namespace Ixrorio
{
    public class ScreenFade : MonoBehaviour
    {
        public GameObject startEffect, endEffect;
        public float startDuration = 1f;
        public float endDuration = 1f;
        public bool autoStart = true;
	
        private bool beganStart = false;
        private bool beganEnd = false;
        private float beginStartTime;
        private float beginEndTime;

        void Start()
        {
            EventManager.OnBeginStartFade += OnBeginStartFade;
            EventManager.OnBeginEndFade += OnBeginEndFade;
            if (startEffect != null)
            {
                if (autoStart)
                    BeginStartFade();
                else
                    startEffect.SetActive(false);
            }
            if (endEffect != null)
            {
                endEffect.SetActive(false);
            }
        }
	
        void OnDestroy()
        {
            EventManager.OnBeginStartFade -= OnBeginStartFade;
            EventManager.OnBeginEndFade -= OnBeginEndFade;
        }

        void Update()
        {
            // Uses real time, so fades still complete while Time.timeScale is zero.
            if (beganStart && Time.realtimeSinceStartup - beginStartTime > startDuration)
                StartFadeCompleted();

            if (beganEnd && Time.realtimeSinceStartup - beginEndTime > endDuration)
                EndFadeCompleted();
        }

        void OnBeginStartFade(string name)
        {
            if (this.name == name)
                BeginStartFade();
        }

        void OnBeginEndFade(string name)
        {
            if (this.name == name)
                BeginEndFade();
        }

        void BeginStartFade()
        {
            if (startEffect != null)
            {
                CancelInvoke();
                if (endEffect != null)
                    endEffect.SetActive(false);
                // Deactivating and then activating restarts the effect even if it is already
                // running.
                startEffect.SetActive(false);
                startEffect.SetActive(true);
                beganStart = true;
                beginStartTime = CurrentTime;
            }
        }

        void BeginEndFade()
        {
            if (endEffect != null)
            {
                CancelInvoke();
                if (startEffect != null)
                    startEffect.SetActive(false);
                endEffect.SetActive(false);
                endEffect.SetActive(true);
                beganEnd = true;
                beginEndTime = CurrentTime;
            }
        }

        float CurrentTime
        {
            // Before game time starts, the start time is recorded as 0, so elapsed time counts
            // from application start. With startDuration 1 and realtimeSinceStartup already at 3,
            // the fade completes on the first Update.
            get { return (Time.time <= 0f) ? 0f : Time.realtimeSinceStartup; }
        }

        void StartFadeCompleted()
        {
            beganStart = false;
            startEffect.SetActive(false);
            EventManager.TriggerCompletedStartFade();
        }

        void EndFadeCompleted()
        {
            beganEnd = false;
            EventManager.TriggerCompletedEndFade();
        }
    }
}
