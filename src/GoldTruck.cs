/*
 * Drops gold coins from a truck as it takes damage, and a final burst when it is destroyed.
 * ReceiveDamage adds up damage and spawns one single-value coin per DamagePerDrop, up to a cap of
 * initial health divided by DamagePerDrop. DropManyCoins spawns whatever is left of that cap plus
 * GoldCoinCount final coins. DropCoin multiplies every coin's value by GoldFactor, which is set
 * from outside the inspector.
 */
using UnityEngine;

public class GoldTruck : MonoBehaviour {
	private const float cPlayerDirForceFactor = 0.5f; 
	public GameObject CoinPrefab;
	public float DamagePerDrop;
	public float GoldValuePerSingleDrop;
	public float GoldValueFinalDrop;
	public int GoldCoinCount;
	public Damageable DamageableComponent;
	public GameObject ChainA;
	public Transform SpawnPosition;
	public float CameraVelocityScale;

	[HideInInspector]
	public float GoldFactor;

	private float mDamageReceived;

	private int maximumSingleDropCoins;
	private int singleCoinsDropped;
    public AudioSource audioOnAppear;
    private Rigidbody ownRB;

	void Start () {
		// Example: 100 initial health and 20 DamagePerDrop give a cap of 5 single coins; the cast
		// truncates, so 110 health also gives 5.
		maximumSingleDropCoins = (int)(GetComponent<Damageable> ().InitialHealth / DamagePerDrop);

        ownRB = GetComponent<Rigidbody>();
        
        if (audioOnAppear == null) {
            audioOnAppear = GetComponent<AudioSource>();
        }
        
        if (audioOnAppear != null) {
            audioOnAppear.PlayDelayed(2);
        }
    }
	public void ReceiveDamage(float damage){
		if (singleCoinsDropped < maximumSingleDropCoins) {
			mDamageReceived += damage;
			if (mDamageReceived >= DamagePerDrop) {
				int coinsToSpawn = (int)((float)mDamageReceived / DamagePerDrop);
				for (int i = 0; i < coinsToSpawn && singleCoinsDropped < maximumSingleDropCoins; ++i) {
					singleCoinsDropped++;
					DropCoin (GoldValuePerSingleDrop, SpawnPosition.position);
				}
				mDamageReceived -= DamagePerDrop;
			}
		}

		// This check runs on every hit, even after the coin cap is reached, and hides the chain
		// once health is below half.
		if (DamageableComponent.Health < DamageableComponent.InitialHealth * 0.5f) {
			ChainA.SetActive (false);
		}
	}

	public void DropManyCoins(){
		PlayerVehicleCharacter.OnTruckDestroyed ();
		if(singleCoinsDropped < maximumSingleDropCoins){
			for (int i = 0; i < (maximumSingleDropCoins - singleCoinsDropped); ++i) {
				DropCoin (GoldValuePerSingleDrop, SpawnPosition.position);
			}
		}
		// Marks the cap as reached so later ReceiveDamage calls drop no more single coins.
		singleCoinsDropped = maximumSingleDropCoins;
		for(int i=0;i<GoldCoinCount;++i){
			DropCoin (GoldValueFinalDrop, Random.insideUnitSphere*cPlayerDirForceFactor + SpawnPosition.position);
		}
    }
    private void DropCoin(float value, Vector3 position) {
        GameObject coin = CoinPrefab.Spawn(position);
		Collectable collectable = coin.GetComponent<Collectable>();
		collectable.GoldValue = value*GoldFactor;
        Rigidbody coinRb = coin.GetComponent<Rigidbody>();
        if (coinRb != null) {
            // take on the velocity of the gold truck because the coin may be inside the
            // collider and the normal contact impulse will be quite unpredictable
            coinRb.velocity = ownRB.velocity;
            // A random push, up to 6 sideways and 10 to 15 upward, is applied independent of mass
            // so the coins scatter.
            Vector3 extraForce = new Vector3(Random.Range(-6f,6f), Random.Range(10f,15f), Random.Range(-6f,6f));
            coinRb.AddForce(extraForce, ForceMode.VelocityChange);
        }
    }

	public float GetMaximumGoldDropAmount(){
		// Repeats the cap formula from Start, so the total excludes the GoldFactor multiplier.
		return GoldValueFinalDrop * GoldCoinCount + (int)(GetComponent<Damageable> ().InitialHealth / DamagePerDrop) * GoldValuePerSingleDrop;
	}
}
