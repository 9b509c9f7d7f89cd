/*
 * A wheel slot holding reward data (type, id, amount, collect prefabs and duration) and a pair of
 * visuals that Activate swaps between; it starts unhighlighted, and SpinWheel highlights the slot
 * under its trigger.
 */
using UnityEngine;

namespace Ixrorio
{
	[RequireComponent(typeof(Collider))]
	public class SpinWheelReward : MonoBehaviour {
		public enum Type
		{
			Coins,
			SpinAgain
		}

		public Transform activeState;
		public Transform inactiveState;
		public Type type;
		public string id;
		public int amount;
		public GameObject collectedPrefab;
		public GameObject collectedEndPrefab;
		public float collectDuration = 1.0f;

		void Awake ()
		{
			Activate(false);
		}

		public void Activate (bool flag)
		{
			// Either state object may be null; the other is still toggled.
			if (activeState != null) activeState.gameObject.SetActive(flag);
			if (inactiveState != null) inactiveState.gameObject.SetActive(!flag);
		}
	}
}
