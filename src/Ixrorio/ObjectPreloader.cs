/*
 * Warms up pooled prefabs. Preload starts a coroutine that registers the prefab with a named
 * PoolManager pool and spawns one instance in front of the main camera, with audio muted, for one
 * frame. It then despawns the instance and restores sound. Singleton points at the most recently
 * awakened instance and is cleared when that instance is destroyed. CancelAll stops every pending
 * warmup.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace Ixrorio
{
    public class ObjectPreloader : MonoBehaviour
    {
        private static ObjectPreloader preloader;
        public static ObjectPreloader Singleton
        {
            get { return preloader; }
            set { preloader = value; }
        }
	
        public void Preload(string poolName, GameObject proto)
        {
            if (proto != null)
            {
                StartCoroutine(Warmup(poolName, proto));
            }
        }

        public void Preload(string poolName, Transform proto)
        {
            if (proto != null)
            {
                Preload(poolName, proto.gameObject);
            }
        }

        public void CancelAll()
        {
            StopAllCoroutines();
        }

        void Awake()
        {
            Singleton = this;
        }

        void OnDestroy()
        {
            if (Singleton == this)
                Singleton = null;
        }

        /// <summary>
        /// Does nothing if the pool name is unknown or the prefab already has a prefab pool there,
        /// so each prefab is warmed at most once per pool.
        /// </summary>
        IEnumerator Warmup(string poolName, GameObject proto)
        {
            if (proto == null)
                yield break;

            // check that the pool exists.
            if (!PoolManager.Pools.ContainsKey(poolName))
                yield break;

            // check that the prefab doesn't already exist.
            if (PoolManager.Pools[poolName].GetPrefabPool(proto) != null)
                yield break;
            
            // add the prefab to the pool
            PrefabPool prefabpool = new PrefabPool(proto.transform);
            // The new prefab pool preloads ten instances when it is created.
            prefabpool.preloadAmount = 10;
            PoolManager.Pools[poolName].CreatePrefabPool(prefabpool);
            Transform instance = PoolManager.Pools[poolName].Spawn(proto);
            if (instance == null)
                yield break;

            // put in front of the camera and mute all sounds
            MasterAudio.MuteEverything();
            // Placing it 100 units along the camera's forward puts the instance in view for the
            // frame it exists.
            if (Camera.main != null)
                instance.position = Camera.main.transform.position +
                    100f * Camera.main.transform.forward;

            // disable all sound components
            EventSounds[] soundEvents = instance.GetComponentsInChildren<EventSounds>();
            for (int i = 0; i < soundEvents.Length; i ++)
                soundEvents[i].enabled = false;
            
            AudioSource[] sounds = instance.GetComponentsInChildren<AudioSource>();
            for (int i = 0; i < sounds.Length; i ++)
                sounds[i].enabled = false;
                
            // wait for one frame
            string instanceName = instance.name;
	        yield return new WaitForEndOfFrame();
            // Despawns only if the pool still counts the instance as spawned. Otherwise the name
            // is logged and its sound components stay disabled.
            if (instance != null && PoolManager.Pools[poolName].IsSpawned(instance))
            {
                PoolManager.Pools[poolName].Despawn(instance, false);
                
                // reenable sound components
                for (int i = 0; i < soundEvents.Length; i ++)
                    soundEvents[i].enabled = true;
                for (int i = 0; i < sounds.Length; i ++)
                    sounds[i].enabled = true;
            }
            else
                Debug.Log("could not despawn " + instanceName);
	        
            // stop mixer and unmute
            MasterAudio.StopMixer();
            MasterAudio.UnmuteEverything();
        }
    }
}
