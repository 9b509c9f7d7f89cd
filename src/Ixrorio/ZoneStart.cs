/*
 * Marks the object where a hyperspace zone begins.
 */
using UnityEngine;

namespace Ixrorio {
	public class ZoneStart : MonoBehaviour {
		public HyperspaceGenerator.Zone zone;
	}
}
