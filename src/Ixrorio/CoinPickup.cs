/*
 * Shows a "+amount" emote and raises the coin pickup event, then runs the shared base collect
 * steps.
 */
using UnityEngine;

namespace Ixrorio
{
    [RequireComponent(typeof(Collider))]
	public class CoinPickup : Collection
	{
		public override void Collect(bool useMultiplier)
        {
            ShowEmote("+" + amount);

            EventManager.TriggerCoinsPickup(this);

			base.Collect(false);
        }
    }
}
