/*
 * Sends its renderer's visibility changes to the monitor, naming the NPC by the root of the
 * hierarchy. The monitor only matches the entry if the registered object is that root.
 */
using UnityEngine;

public class NPCSpawnMonitorVisibility : MonoBehaviour {
	void OnBecameInvisible() {
		if(NPCSpawnMonitor.instance != null) {
			NPCSpawnMonitor.instance.NotifyVisibility(transform.root.gameObject, false);
		}
	}

	void OnBecameVisible() {
		if(NPCSpawnMonitor.instance != null) {
			NPCSpawnMonitor.instance.NotifyVisibility(transform.root.gameObject, true);
		}
	}
}
