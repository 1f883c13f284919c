/*
 * Gives each enemy vehicle's audio source a random pitch between 0.2 and 0.5 on Awake.
 */
using UnityEngine;

public class VehicleEnemySoundControl : MonoBehaviour {
	AudioSource vehicleSound;

	void Awake () 
	{
		vehicleSound = GetComponent <AudioSource> ();

		vehicleSound.pitch = Random.Range(0.2f,0.5f);
	}
}
