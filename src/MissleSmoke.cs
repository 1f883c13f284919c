/*
 * StartDecay schedules Recycle for this trail object after the given number of seconds.
 */
using UnityEngine;

public class MissleSmoke : MonoBehaviour {

	public void StartDecay(float time) {
		Invoke("Decay", time);
	}

	void Decay() {
		gameObject.Recycle();
	}
}
