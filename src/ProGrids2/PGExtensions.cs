using UnityEngine;

namespace ProGrids2
{
	public static class PGExtensions
	{
		/// <summary>
		/// Linear scan using Unity's == on Transform. An empty array gives false.
		/// </summary>
		public static bool Contains(this Transform[] t_arr, Transform t)
		{
			for (int i = 0; i < t_arr.Length; i++)
			{
				if (t_arr[i] == t)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds up all axii in a vector3.
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public static float Sum(this Vector3 v)
		{
			return v[0] + v[1] + v[2];
		}

		/// <summary>
		/// http://answers.unity3d.com/questions/904784/how-to-check-if-an-object-is-within-a-cameras-view.html
		/// </summary>
		/// <param name="cam"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		public static bool InFrustum(this Camera cam, Vector3 point)
		{
			var vpt = cam.WorldToViewportPoint(point);
			// Viewport x and y must lie in 0..1 inclusive, and z must not be negative, so points
			// behind the camera are rejected.
			if (vpt.x >= 0 && vpt.x <= 1 && vpt.y >= 0 && vpt.y <= 1 && vpt.z >= 0)
			{
				return true;
			}
			return false;
		}
	}
}
