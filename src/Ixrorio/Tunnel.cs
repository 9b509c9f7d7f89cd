/*
 * Holds a tunnel's spawn weight and minimum difficulty; the tunnel is current once the game
 * difficulty reaches minDifficulty, or always if there's no GameManager.
 */
using UnityEngine;

namespace Ixrorio {
	public class Tunnel : MonoBehaviour {
		public float minDifficulty;
		public float liklihood = 1;
		private float normalizedLiklihood = 1;

		public float NormalizedLiklihood {
			get {return normalizedLiklihood;}
			set {normalizedLiklihood = value;}
		}

		public bool IsCurrentDifficulty {
			get {
				if (GameManager.Singleton == null) { return true; }
				return GameManager.Singleton.CurrentDifficulty >= minDifficulty;
			}
		}
	}
}
