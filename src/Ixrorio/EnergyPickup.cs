/*
 * Raises the energy pickup event, then runs the shared collect steps, which deactivate the object.
 */
using UnityEngine;

namespace Ixrorio
{
	[RequireComponent(typeof(Collider))]
	public class EnergyPickup : Collection
    {
		public override void Collect(bool useMultiplier)
        {
            EventManager.TriggerEnergyPickup(this);
			base.Collect(false);
        }
    }
}
