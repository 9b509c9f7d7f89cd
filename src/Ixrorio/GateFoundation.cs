/*
 * A WarpShip that, when restarted, also restarts and reactivates each non-null gate in its array.
 */
using UnityEngine;

namespace Ixrorio {
	public class GateFoundation : WarpShip {
		public Gate[] gates;

		public override void Restart() {
			base.Restart();

			for (int i = 0; i < gates.Length; i++) {
				if (gates[i] != null) {
					gates[i].Restart();
					gates[i].gameObject.SetActive(true);
				}
			}
		}
	}
}
