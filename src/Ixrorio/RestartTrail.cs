/*
 * Disabling negates the trail's time, keeping its length in the magnitude; enabling restores the
 * positive value after restartDelay seconds. A time of zero is left unchanged.
 */
using UnityEngine;

namespace Ixrorio
{
    [RequireComponent(typeof(TrailRenderer))]
    public class RestartTrail : MonoBehaviour
    {
        public float restartDelay = 0.02f;

        private TrailRenderer tr;

	    void Awake ()
        {
            tr = GetComponent<TrailRenderer>();
        }
	
        void OnEnable()
        {
            Invoke("ResetTrail", restartDelay);
        }

        void OnDisable()
        {
            if (tr.time > 0)
                tr.time *= -1;
        }

        void ResetTrail()
        {
            if (tr.time < 0)
                tr.time *= -1;
        }
    }
}
