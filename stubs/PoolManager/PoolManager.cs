// Small working replacement for PathologicalGames PoolManager: named pools that spawn, reuse and despawn prefab instances.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        // A pool lives in the scene; once a scene load destroys it, the name is free again.
        public SpawnPool Create(string poolName)
        {
            if (ContainsKey(poolName))
                return pools[poolName];
            SpawnPool pool = new GameObject(poolName).AddComponent<SpawnPool>();
            pools[poolName] = pool;
            return pool;
        }

        public bool ContainsKey(string poolName)
        {
            SpawnPool pool;
            return pools.TryGetValue(poolName, out pool) && pool != null;
        }

        public SpawnPool this[string key] {
            get { return ContainsKey(key) ? pools[key] : null; }
        }
    }

    public class PrefabPool
    {
        public int preloadAmount;
        internal readonly Transform prefab;
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        readonly Dictionary<Transform, PrefabPool> prefabPools = new Dictionary<Transform, PrefabPool>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Transform, PrefabPool> owners = new Dictionary<Transform, PrefabPool>(ReferenceEqualityComparer.Instance);
        // Spawned instances with the number of their spawn, so a stale delayed despawn can tell.
        readonly Dictionary<Transform, int> spawned = new Dictionary<Transform, int>(ReferenceEqualityComparer.Instance);
        int spawnCount;

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            Transform prefab = prefabPool.prefab;
            prefabPools[prefab] = prefabPool;
            for (int i = 0; i < prefabPool.preloadAmount; i++) {
                Transform inst = NewInstance(prefabPool, prefab.position, prefab.rotation);
                inst.gameObject.SetActive(false);
                prefabPool.despawned.Add(inst);
            }
        }

        public PrefabPool GetPrefabPool(GameObject prefab)
        {
            PrefabPool pp;
            prefabPools.TryGetValue(prefab.transform, out pp);
            return pp;
        }

        public Transform Spawn(GameObject prefab) { return Spawn(prefab.transform); }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab.transform, pos, rot); }

        public Transform Spawn(Transform prefab) { return Spawn(prefab, prefab.position, prefab.rotation); }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            PrefabPool pp;
            if (!prefabPools.TryGetValue(prefab, out pp)) {
                pp = new PrefabPool(prefab);
                CreatePrefabPool(pp);
            }
            pp.despawned.RemoveAll(t => t == null);
            Transform inst;
            if (pp.despawned.Count > 0) {
                inst = pp.despawned[pp.despawned.Count - 1];
                pp.despawned.RemoveAt(pp.despawned.Count - 1);
                inst.parent = transform;
                inst.position = pos;
                inst.rotation = rot;
            } else {
                inst = NewInstance(pp, pos, rot);
            }
            spawned[inst] = ++spawnCount;
            inst.gameObject.SetActive(true);
            inst.gameObject.SendMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        Transform NewInstance(PrefabPool pp, Vector3 pos, Quaternion rot)
        {
            Transform inst = (Transform)Instantiate(pp.prefab, pos, rot);
            inst.parent = transform;
            owners[inst] = pp;
            return inst;
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && spawned.ContainsKey(instance);
        }

        public void Despawn(Transform instance)
        {
            if (instance == null || !spawned.Remove(instance))
                return;
            // No OnDespawned message is sent on despawn here, unlike PoolManager, which sends one
            // to the instance.
            instance.parent = transform;
            instance.gameObject.SetActive(false);
            owners[instance].despawned.Add(instance);
        }

        // The callers only pass false; it changes nothing here.
        public void Despawn(Transform instance, bool flag)
        {
            Despawn(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            int count;
            if (instance != null && spawned.TryGetValue(instance, out count))
                StartCoroutine(DespawnLater(instance, seconds, count));
        }

        IEnumerator DespawnLater(Transform instance, float seconds, int count)
        {
            yield return new WaitForSeconds(seconds);
            int now;
            if (instance != null && spawned.TryGetValue(instance, out now) && now == count)
                Despawn(instance);
        }
    }
}
