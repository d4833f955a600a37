// Stand-in for PathologicalGames' SpawnPool: a scene object that makes instances of its prefabs and keeps the
// despawned ones (inactive, under the pool) for reuse. A layout declares it as
// `SpawnPool(poolName=Elfin; prefabList=[res:Prefabs/ElfinItem_1 | res:Prefabs/ElfinItem_2])`; prefabs are keyed by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public List<Transform> prefabList = new List<Transform>();
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();
        public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

        // How many instances are spawned now.
        public int Count
        {
            get
            {
                int n = 0;
                foreach (PrefabPool p in prefabPools)
                {
                    n += p.spawned.Count;
                }
                return n;
            }
        }

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                // Takes the object's name as it stands; PoolManager's SpawnPool strips "Pool" and
                // "(Clone)" from it.
                poolName = gameObject.name;
            }
            PoolManager.Pools[poolName] = this;
            foreach (Transform prefab in prefabList)
            {
                if (prefab != null)
                {
                    _perPrefabPoolOptions.Add(new PrefabPool(prefab));
                }
            }
            foreach (PrefabPool p in _perPrefabPoolOptions)
            {
                CreatePrefabPool(p);
            }
        }

        void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this)
            {
                PoolManager.Pools.Remove(poolName);
            }
        }

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (prefabPools.Contains(prefabPool) || prefabPool.prefab == null)
            {
                return;
            }
            prefabPools.Add(prefabPool);
            prefabs[prefabPool.prefab.name] = prefabPool.prefab;
            while (prefabPool.made < prefabPool.preloadAmount)
            {
                prefabPool.despawned.Add(Make(prefabPool, prefabPool.prefab.position, prefabPool.prefab.rotation));
            }
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            PrefabPool pp = prefabPools.Find(p => p.prefab == prefab);
            if (pp == null)
            {
                pp = new PrefabPool(prefab) { preloadAmount = 0 };
                CreatePrefabPool(pp);
            }
            pp.despawned.RemoveAll(t => t == null);
            Transform inst;
            if (pp.despawned.Count > 0)
            {
                inst = pp.despawned[0];
                pp.despawned.RemoveAt(0);
                inst.parent = transform;
            }
            else
            {
                inst = Make(pp, pos, rot);
            }
            inst.position = pos;
            inst.rotation = rot;
            pp.spawned.Add(inst);
            // No OnSpawned message is broadcast here, unlike PoolManager's SpawnPool.
            inst.gameObject.SetActive(true);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            PrefabPool pp = prefabPools.Find(p => p.spawned.Contains(instance));
            if (pp == null)
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " is not spawned here");
                return;
            }
            pp.spawned.Remove(instance);
            pp.despawned.Add(instance);
            if (instance != null)
            {
                instance.gameObject.SetActive(false);
            }
        }

        public void DespawnAll()
        {
            foreach (PrefabPool pp in prefabPools)
            {
                foreach (Transform t in pp.spawned.ToArray())
                {
                    Despawn(t);
                }
            }
        }

        Transform Make(PrefabPool pp, Vector3 pos, Quaternion rot)
        {
            Transform inst = (Transform)Instantiate((Object)pp.prefab, pos, rot);
            inst.gameObject.SetActive(false);
            inst.name = pp.prefab.name + (++pp.made).ToString("000");
            inst.parent = transform;
            return inst;
        }
    }
}
