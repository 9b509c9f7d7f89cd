/*
 * Base pickup: its trigger collider lets a player-typed entity call Collect once, which marks it
 * collected, spawns an optional pooled effect that is despawned after 2 seconds, plays an optional
 * sound and deactivates the object. OnEnable calls Restart, which clears the flag so a re-enabled
 * pickup can be collected again. Start preloads both effect prefabs into the "effects" pool when a
 * preloader exists. LateUpdate removes the pickup through OnDeath once its movement reports it
 * outside the level, or reports a distance at or below zero.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace Ixrorio
{
	[RequireComponent(typeof(Collider))]
    public class Collection : GameEnt
    {
        /// <summary>
        /// NumTypes is the count of rarities (4), not a rarity that can be assigned.
        /// </summary>
        public enum Rarity
        {
            Common,
            Uncommon,
            Rare,
            Star,
            NumTypes,
        }

        [Tooltip("Sound played when the item is collected")]
        public AudioClip collectionClip;
        [Tooltip("Effect spawned when the item is collected")]
        public GameObject collectEffectPrefab;
        [Tooltip("Effect spawned and animated when the item is collected")]
        public GameObject collectedPrefab;
		
		public Rarity rarity;
		public string displayName;

        public int amount = 1;
		
		protected bool collected;
		
		public bool Collected
		{
			get { return collected; }
		}

        protected override void Awake()
        {
            base.Awake();
            entType = EntType.Collectable;
            canAttack = false;
            movement = GetComponent<EntMovement>();
        }
		
		protected override void Start()
		{
			base.Start();
			
			if(ObjectPreloader.Singleton != null)
			{
				if(collectEffectPrefab != null)
				{
					ObjectPreloader.Singleton.Preload("effects", collectEffectPrefab);
					
				}
				
				if(collectedPrefab != null)
				{
					ObjectPreloader.Singleton.Preload("effects", collectedPrefab);
				}
			}
		}

        void OnEnable()
        {
            Restart();
        }
		
		public override void Restart()
		{
			base.Restart();
			collected = false;
		}
		
		protected override void OnTriggerEnter(Collider collider)
		{
			if(!collected)
			{
				GameEnt e = collider.GetComponent<GameEnt>();
	
				// Type is a bit flag, so any entity whose type includes the Player bit collects
				// the item, whatever other bits it has.
				if(e != null && (e.Type & EntType.Player) != 0)
				{
					Collect(false);
				}
			}
		}
		
		public virtual void Collect(bool useMultiplier)
		{
			// Set before deactivation so later OnTriggerEnter calls skip collection; overrides
			// that do their own work before calling base.Collect still see it false while that
			// work runs.
			collected = true;
			
			if(collectEffectPrefab != null)
			{
				Transform e = PoolManager.Pools["effects"].Spawn(collectEffectPrefab, cachedTransform.position, Quaternion.identity);
				PoolManager.Pools["effects"].Despawn(e, 2f);
			}
			
			if(collectionClip != null)
			{
                MasterAudio.PlaySoundAndForget(collectionClip.name);
			}
			
			gameObject.SetActive(false);
		}

		void LateUpdate()
		{
			if(movement != null)
			{
				if (movement.IsOutsideLevel() || movement.Distance <= 0)
					OnDeath(null, true);
			}
		}
    }
}
