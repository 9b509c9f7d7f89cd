/*
 * Turns off vsync once at start. Every frame after that, it copies target into
 * Application.targetFrameRate whenever the two differ and logs each change.
 */
using UnityEngine;

namespace Ixrorio
{
	public class TargetFrameRate : MonoBehaviour 
	{
		public int target = 60;
		
		void Start()
		{
            QualitySettings.vSyncCount = 0;
		}
		
		void Update()
		{
            if (target != Application.targetFrameRate)
            {
                Application.targetFrameRate = target;
                Debug.Log("Set target frame rate to " + target);
			}
		}	
	}
}
