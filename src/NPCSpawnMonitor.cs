/*
 * A debug list of spawned NPCs, each coloured by whether it spawned and died inside or outside the
 * camera view. A spawn is registered one frame late. Registration adds a visibility notifier to
 * the NPC's first child renderer, and that notifier later reports through NotifyVisibility.
 * RegisterNPCDeath updates the entry's state. Each change rebuilds the whole text, and entries are
 * never removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NPCSpawnMonitor : MonoBehaviour {
	public Text MonitorText;

	public static NPCSpawnMonitor instance;
	List<NPCSpawnDebugData> mDebugDataList;

	void Awake() {
		instance = this;
		mDebugDataList = new List<NPCSpawnDebugData>();
	}

	public void RegisterNPCSpawn(GameObject obj) {
		StartCoroutine(RegisterNPCSpawn_Internal(obj));
	}

	IEnumerator RegisterNPCSpawn_Internal(GameObject obj) {
		// Waits one frame before reading visibility; an object destroyed in that frame fails the
		// null check and is skipped.
		yield return null;

		if(obj != null) {
			NPCSpawnDebugData data = new NPCSpawnDebugData();
			// Renderer.isVisible is true if any camera renders the object. An object without a
			// renderer counts as not visible and never sends notifications.
			data.visible = AttatchVisibilityNotifier(obj);
			data.spawnedInsideFrustum = data.visible;
			data.obj = obj;
			data.name = obj.name;
			if(data.visible) {
				data.dbgState = NPCDebugState.spawned_inside;
			}
			else {
				data.dbgState = NPCDebugState.spawned_outside;
			}
			data.wasInsideFrustum = data.visible;

			mDebugDataList.Add(data);

			UpdateMonitorText();
		}
	}

	bool AttatchVisibilityNotifier(GameObject obj) {
		bool isVisible = false;
		Renderer rend = obj.GetComponentInChildren<Renderer>();
		if(rend != null) {
			rend.gameObject.AddComponent<NPCSpawnMonitorVisibility>();
			isVisible = rend.isVisible;
		}
		
		return isVisible;
	}

	public void RegisterNPCDeath(GameObject obj) {
		for (int i = 0; i < mDebugDataList.Count; i++) {
			// Only the first entry for the object is updated.
			if(mDebugDataList[i].obj == obj) {
				// Whether the death counts as inside or outside depends on visibility at the time
				// of death, not at spawn.
				if(mDebugDataList[i].visible) {
					mDebugDataList[i].dbgState = NPCDebugState.killed_inside;
				}
				else {
					mDebugDataList[i].dbgState = NPCDebugState.killed_outside;
				}
				UpdateMonitorText();
				break;
			}
		}
	}

	public void NotifyVisibility(GameObject obj, bool visible) {
		for (int i = 0; i < mDebugDataList.Count; i++) {
			if(mDebugDataList[i].obj == obj) {
				mDebugDataList[i].visible = visible;
				// wasInsideFrustum stays true once set. Example: an NPC spawned outside, seen,
				// then killed off-screen is shown in light blue.
				if(visible)
					mDebugDataList[i].wasInsideFrustum = true;
				UpdateMonitorText();
				break;
			}
		}
	}
	void UpdateMonitorText() {
		// The text is rebuilt from the full list every time, so the cost grows with each NPC
		// spawned.
		MonitorText.text = string.Empty;
		for (int i = 0; i < mDebugDataList.Count; i++) {
			string colString = "<color=#FFFFFF>";
			switch (mDebugDataList[i].dbgState)
			{
				case NPCDebugState.killed_inside:
					if(mDebugDataList[i].spawnedInsideFrustum) {
						colString = "<color=#FF8800>";	// spawned inside frustum --> Orange
					}
					else if(mDebugDataList[i].visible) {
						colString = "<color=#11FF11>";	// killed inside frustum --> Lighter green
					}
					else {
						colString = "<color=#00AA00>"; // killed inside frustum, no longer visible --> Normal green
					}
					break;
				case NPCDebugState.killed_outside:
					// Spawning inside the view takes precedence, so such NPCs are orange wherever
					// they die.
					if(mDebugDataList[i].spawnedInsideFrustum) {
						colString = "<color=#FF8800>"; // spawned inside frustum --> Orange
					}
					else if(!mDebugDataList[i].wasInsideFrustum) {
						colString = "<color=#FF0000>"; // killed outside frustum --> Red
					}
					else {
						colString = "<color=#4444FF>"; // killed outside frustum, after being inside --> Light blue
					}
					break;
				case NPCDebugState.spawned_inside:
					if(mDebugDataList[i].visible) {
						colString = "<color=#FFFF00>"; // spawned inside frustum --> Yellow
					}
					else {
						colString = "<color=#888800>"; // spawned inside frustum, already outside frustum --> Olive
					}
					break;
				case NPCDebugState.spawned_outside:
					if(mDebugDataList[i].visible) {
						colString = "<color=#FFFFFF>"; // spawned outside frustum, already visible --> White
					}
					else {
						colString = "<color=#888888>"; // spawned outside frustum --> Gray
					}
					break;
			}
			MonitorText.text += colString;
			MonitorText.text += mDebugDataList[i].name + "</color>\n";
		}
	}

	enum NPCDebugState {
		spawned_outside,
		spawned_inside,
		killed_inside,
		killed_outside
	}

	class NPCSpawnDebugData {
		public GameObject obj;
		public string name;
		public NPCDebugState dbgState;
		public bool visible;
		public bool wasInsideFrustum;
		public bool spawnedInsideFrustum;
	}
}
