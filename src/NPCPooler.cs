using UnityEngine;

using System.Collections;

/// <summary>
/// Creates and then recycles Count copies of each prefab and its debris up front, so the pool
/// already holds them when enemies spawn.
/// </summary>
public class NPCPooler : MonoBehaviour {

	//Struct to pool NPC objects
	[System.Serializable]
	public struct PooledNPC{
		public GameObject Prefab;
		public int Count;
		public GameObject[] DebrisPrefabs;
	}

	//Public variables
	public PooledNPC[] PooledNPCObjects;


	//Init before level starts
	private IEnumerator Start () {

		//Pre instantiate all required objects to the pool
		for (int i = 0; i < PooledNPCObjects.Length; i++) {

			//Spawn object according to the given count
			for (int j = 0; j < PooledNPCObjects[i].Count; j++) {

				((GameObject)ObjectPoolExtensions.Spawn(PooledNPCObjects[i].Prefab, Vector3.zero, Quaternion.identity)).Recycle();

				//Spawn all added debris too
				for (int k = 0; k < PooledNPCObjects[i].DebrisPrefabs.Length; k++) {

					((GameObject)ObjectPoolExtensions.Spawn (PooledNPCObjects [i].DebrisPrefabs[k], Vector3.zero, Quaternion.identity)).Recycle();
				}
			}
		
				// Spreads the work over frames, one entry per frame, to avoid a single long stall.
				yield return null;
		}
	}


}
