/*
 * Power-up carrier that plays its appear sound 2 seconds after Start and removes a chain below
 * half health. DropPowerUp triggers a player shout, then spawns a random prefab aimed at the
 * nearest player.
 */
using UnityEngine;

public class PowerUpTruck : MonoBehaviour {
    public GameObject[] PowerUps;
 	public Damageable DamageableComponent;
	public GameObject ChainA;
	public Transform SpawnPosition;
	public float CameraVelocityScale;
	private const float cPlayerDirForceFactor = 0.5f;
	public AudioSource audioOnAppear;

	void Start() {
		if(audioOnAppear == null){
			audioOnAppear = GetComponent<AudioSource>();
		}
		if(audioOnAppear!= null){
			audioOnAppear.PlayDelayed(2f);
		}
	}

	public void ReceiveDamage(float damage)
	{
        // Uses the Damageable's health, not the passed amount: with InitialHealth 100, the chain
        // hides below 50.
        if (DamageableComponent.Health < DamageableComponent.InitialHealth * 0.5f) {
			ChainA.SetActive(false);
		}
	}

	public void DropPowerUp() {
		PlayerVehicleCharacter.OnTruckDestroyed();
		Rigidbody rb = GetComponent<Rigidbody>();
		int index = UnityEngine.Random.Range(0, PowerUps.Length);
		GameObject powerUp = GameObject.Instantiate(PowerUps[index], SpawnPosition.position, Quaternion.identity) as GameObject;
		Collectable collectable = powerUp.GetComponent<Collectable>();
		// The launch force is 50 units up plus the truck's velocity; with no nearest player, Init
		// is skipped.
		Vector3 launchForce = Vector3.up * 50 + rb.velocity;
			PlayerInformation playerNearest = PlayerInformation.GetNearestPlayer(transform.position);
			if(playerNearest) {
				collectable.Init(launchForce, playerNearest.transform);
			}
	}
}
