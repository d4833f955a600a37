/*
 * Spawns 30 RandomFlyItem and ElfinItem pairs from the "niao" pool, one pair every 0.1 seconds,
 * and sets each ElfinAI target to its paired RandomFlyItem.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class FlyTest : MonoBehaviour {

	private SpawnPool spawnpool;

	void Start () {
		StartCollectLogic ();
	}

	private void StartCollectLogic() {
		spawnpool = PoolManager.Pools ["niao"];
		StartCoroutine("InitElfin");
	}


	private IEnumerator InitElfin() {
		int count = 30;
		while (count>0) {

			Transform randomFlyItem = spawnpool.Spawn(spawnpool.prefabs["RandomFlyItem"], Vector3.zero, Quaternion.identity);	
			Transform elfinItem = spawnpool.Spawn(spawnpool.prefabs["ElfinItem"], Vector3.zero, Quaternion.identity);
			elfinItem.GetComponent<ElfinAI>().target = randomFlyItem.gameObject;
			count -= 1;
			// With 30 pairs, spawning takes about 3 seconds.
			yield return new WaitForSeconds(0.1f);
		}
	}

	void Update () {
	
	}
}
