/*
 * Explodes once on its first trigger contact with anything whose root object is tagged neither
 * player nor shield, spawning an Explosion that carries BombOwner, then destroys itself.
 */
using UnityEngine;

public class Gliderbomb : MonoBehaviour {
    public GameObject ExplosionPrefab;
    public Damageable.DamageType BombOwner;

    private bool mExploded;

	void OnTriggerEnter(Collider other)
    {
        if (mExploded == false 
            && other.transform.root.gameObject.CompareTag("player") == false 
            && other.transform.root.gameObject.CompareTag("shield") == false)
        {
            mExploded = true;

            GameObject explosion = Instantiate(ExplosionPrefab, transform.position, Quaternion.identity);
            explosion.GetComponent<Explosion>().ExplosionOwner = BombOwner;
            Destroy(gameObject);
        }
    }
}
