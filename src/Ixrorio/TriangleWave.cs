using UnityEngine;

namespace Ixrorio
{
public class TriangleWave : MonoBehaviour 
{
	/**
	 * Smooth the parameter value according to the curve y=3x^2-2x^3.
	 * x must be a value between 0 and 1.
	 * 
	 * target smoothing is based on the interpolation profile defined by the smoothstep Hermite cubic.
	 */
	public static float SmoothCurve(float x)
	{
		// Smoothstep with slopes of 0 at both ends. Example: x = 0.25 gives 0.15625, and x = 0.5
		// gives 0.5.
		return x * x * (3-2 * x);
	}
	
	/**
	 * The TriangleWave method returns the equation of a periodic, linear wave 
	 * that varies between 0 and 1 with the specified frequency.
	 * 	
	 * @param float x the input value
	 */
	public static float ValueAt(float x) 
	{
		// Period 1, giving 0 at integer x and 1 at half-integers. Example: x = 0.25 gives 0.5.
		return Mathf.Abs((x + .5f - Mathf.Floor(x + .5f)) * 2 - 1);
	}
	
	/**
	 * Generates a smoothed triangle wave between 0 and 1. 
	 * Obtain a regular triangle wave. Then smooth the triangle wave using the smoothstep Hermite curve.
	 * 
	 * @param float x the input value
	 */
	public static float SmoothTriangleWave(float x) 
	{
		return SmoothCurve(ValueAt(x));
	}
}
}
