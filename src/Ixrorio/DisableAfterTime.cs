using UnityEngine;

/// Defines the ixrorio namespace.
namespace Ixrorio {
	/// Disables After requested time elapses.
public class DisableAfterTime : MonoBehaviour {
		/// The lifetime.
		public float lifetime;

		/// Executes the enable action.
		private void OnEnable() {
			// The timer restarts on every enable; lifetime is in seconds.
			Invoke("DisableMe", lifetime);
		}

		/// Executes the disable action.
		private void OnDisable() {
			// Dropping the pending call keeps an earlier timer from cutting a re-enable short.
			CancelInvoke();
		}

		/// Disables me.
		private void DisableMe() {
			if(gameObject != null) {
				gameObject.SetActive(false);
			}
		}
	}

}
