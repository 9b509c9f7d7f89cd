/*
 * Makes an entity an obstacle that damages what it hits, set in Awake.
 */
using UnityEngine;

namespace Ixrorio {

[RequireComponent(typeof(Collider))]
public class Obstacle : GameEnt {
	protected override void Awake() {
		base.Awake();
		damageOnImpact = true;
		entType = EntType.Obstacle;
	}
}

}
