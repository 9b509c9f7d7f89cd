/*
 * Advances the particle system by unscaled time while timeScale is nearly zero.
 */
using UnityEngine;

namespace Ixrorio
{
public class UnscaledTimeParticle : MonoBehaviour {

	void Update () 
	{
		if (Time.timeScale < 0.01f)
		{
			particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
}
}
