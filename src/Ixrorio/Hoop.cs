/*
 * A ring the player flies through. On contact it spawns a line of pooled rewards leading toward
 * the next hoop, then removes itself.
 */
using System;
using PathologicalGames;
using UnityEngine;

namespace Ixrorio {
	[RequireComponent(typeof(Collider),typeof(HyperspaceMovement))]
	public class Hoop : GameEnt {
		public Transform rewardPrefab;
		public int rewardCount = 10;
		public float rewardSpacing = 2.0f;

		protected override void Start () {
			base.Start ();
			entType = EntType.Hoop;
			movement = GetComponent<EntMovement>();
		}

		protected override void OnTriggerEnter (Collider collider) {
			GameEnt ent = collider.GetComponent<GameEnt> ();
			// Checks the Player bit of the type mask, so only player ents collect the hoop.
			if(ent!=null && (ent.Type & EntType.Player)!=0){
				GenerateReward();
				OnDeath (null, true, false);
			}
		}

		private void GenerateReward() {
			// Looks for another hoop starting one unit past this one's distance, using the search
			// limits given here.
			GameEnt nextHoop = FindNearestHyperspace( EntType.Hoop, movement.Distance + 1, movement.Offset, true, 0, 10.0f, 0, 50.0f, 360.0f);

			float endDistance = movement.Distance + rewardSpacing * rewardCount;
			float endOffset = movement.Offset;
			float deltaDistance = rewardSpacing;
			float deltaOffset = 0;

			if (nextHoop != null) {
				endDistance = nextHoop.movement.Distance;
				endOffset = nextHoop.movement.Offset;
				// Dividing by rewardCount + 1 places the rewards strictly between the hoops. With
				// hoops at 0 and 55 and 10 rewards, the spacing is 5 and rewards sit at 5 through
				// 50. With no next hoop, they sit 2 apart from 2 to 20 at a fixed offset.
				deltaDistance = (endDistance - movement.Distance)/(rewardCount + 1);
				deltaOffset = (endOffset - movement.Offset)/(rewardCount + 1);
			}

			float distance = movement.Distance;
			float offset = movement.Offset;

			for (int i = 0; i < rewardCount; i++) {
				distance += deltaDistance;
				offset += deltaOffset;

				Transform reward = PoolManager.Pools["ents"].Spawn(rewardPrefab.gameObject);

				GameEnt rewardEnt = reward.GetComponent<GameEnt>();
				if (rewardEnt != null) {
					// Marks the pooled instance before Restart, then places it along the line.
					rewardEnt.preallocated = true;
					rewardEnt.Restart();
				}

				EntMovement rewardMovement = reward.GetComponent<EntMovement>();
				rewardMovement.Offset = offset;
				rewardMovement.Distance = distance;
			}
		}
	}
}
