// Stand-in for PathologicalGames' PrefabPool: one prefab of a SpawnPool with its spawned and despawned instances.
// The limit and cull settings are kept but not enforced.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public bool limitInstances;
        public bool limitFIFO;
        public int limitAmount = 100;
        public bool cullDespawned;
        public int cullAbove = 50;
        public int cullMaxPerPass = 5;
        public int cullDelay = 60;

        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();
        internal int made;

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }
    }
}
