/*
 * Damages Damageables that touch its trigger. It can hit once on entry, repeatedly every
 * DamageInterval while they stay inside, or both. OnTriggerEnter fills the in-area list and
 * OnTriggerExit empties it; DoDamage, run by InvokeRepeating, hits each listed entry. Rigidbodies
 * with a Destructable are destroyed outright unless their Damageable is invincible. Optional
 * TeslaCharge objects are attached up to MaxCharges per target. Damageables passed to
 * IgnoreDamageable are skipped until the component is next enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageArea : MonoBehaviour {

  public float DamageInterval = 0.3f;
  public float DamageAmount = 2.0f;
  public Rigidbody DamagingRigidbody;
  public bool DamageOnTriggerEnter = false;
  public bool DamageContinuously = true;

  public Vector3 localPushForceOnDamage;

  public bool IgnoreInactiveObjects = true;
  public GameObject TeslaChargePrefab;
  public int MaxCharges = 0;
  public Damageable.DamageType damageSource = Damageable.DamageType.none;

  private List<Damageable> mIgnoreDamageableList = new List<Damageable>();
  private List<Damageable> mDamageablesInArea = new List<Damageable>();

  private bool damageEnemies = false;   // used for test-setup in shredders to prevent enemies from killing themselves.

  // Use this for initialization
  void Start () {
    // DamageInterval is read only here, so changing it later does not change the repeat rate.
    InvokeRepeating( "DoDamage", 0, DamageInterval );

    Shredder shredder = GetComponentInParent<Shredder>();
    // Without a Shredder parent, enemies are always damaged; under a Shredder, its damageEnemies
    // flag decides.
    damageEnemies = shredder == null || shredder.damageEnemies;
  }

  void OnEnable() {
    mIgnoreDamageableList.Clear();
  }

  public void IgnoreDamageable(Damageable toBeIgnored) {
    mIgnoreDamageableList.Add(toBeIgnored);
  }

  void DoDamage() {
    // Iterating backwards lets RemoveAt drop entries without skipping the next one.
    for (int i = mDamageablesInArea.Count - 1; i >=0; --i) {
      // Destroyed Damageables and, when IgnoreInactiveObjects is set, inactive ones are pruned
      // rather than damaged.
      if (mDamageablesInArea[i] == null || (IgnoreInactiveObjects && !mDamageablesInArea[i].gameObject.activeSelf) ) {
        mDamageablesInArea.RemoveAt( i );
      }
      else {
        mDamageablesInArea[ i ].Damage( DamageAmount, damageSource, false, true, false, true );
        
        if (!localPushForceOnDamage.Equals(Vector3.zero)) {
          pushAway(mDamageablesInArea[i]);
        }
      }
    }
  }

  void pushAway(Damageable dmg) {
    Rigidbody rb = dmg.GetComponent<Rigidbody>();
    if (rb != null) {
      // worldspace
      Vector3 worldPushForce = (transform.rotation * localPushForceOnDamage);
      rb.AddForceAtPosition(worldPushForce, rb.transform.position + rb.transform.forward * 3.0f, ForceMode.VelocityChange);
      
    }
  }

  void OnTriggerEnter(Collider other) {

    // if we don't really damage enemies but only with shredders, return
    // this would also teleport damagables to the bad place.
    if (!damageEnemies && other.gameObject.CompareTag("enemy")) { 
      return;
    }

    Damageable dmg = null;
    if ( DamageOnTriggerEnter ) {
      dmg = other.TryToGetComponent<Damageable>();
      
      if (dmg != null && !mIgnoreDamageableList.Contains(dmg)) {
        dmg.Damage( DamageAmount, damageSource, false, true, false, true );

        if (!localPushForceOnDamage.Equals(Vector3.zero)) {
          pushAway(dmg);
        }
      }
    }

    if ( DamageContinuously ) {
      Rigidbody rb = other.TryToGetRigidbody();
      if ( rb != null ) {
        Destructable destructable = rb.gameObject.GetComponent<Destructable>();

        // search in parent-gameobjects for this Damageable
        if (dmg == null) {
          dmg = rb.gameObject.GetComponent<Damageable>();
        }

        // A Destructable takes precedence: it is destroyed instead of being listed, unless its
        // Damageable reports invincibility.
        if ( destructable != null && (dmg == null || !dmg.isInvincible()) ) {
          destructable.Destruct( DamagingRigidbody, destructable.transform.position + Random.onUnitSphere );
        }
        else if (dmg != null && !mIgnoreDamageableList.Contains(dmg) && !mDamageablesInArea.Contains(dmg)) {
          // Each Damageable is added once, even if several of its colliders enter.
          mDamageablesInArea.Add( dmg );
        }
      }
    }

    // Charges already under the entering transform are counted first; with MaxCharges 2 and one
    // present, one more is spawned.
    if ( TeslaChargePrefab != null && MaxCharges > 0) {
      if ( dmg == null ) {
        dmg = other.TryToGetComponent<Damageable>();
      }
      if ( dmg != null ) {
        TeslaCharge[] charges = other.transform.GetComponentsInChildren<TeslaCharge>();
        if ( charges.Length < MaxCharges ) {
          GameObject newCharge = TeslaChargePrefab.Spawn( other.transform.position );
          TeslaCharge charge = newCharge.GetComponent<TeslaCharge>();
          if ( charge != null ) {
            charge.ChargeDamageType = damageSource;
            charge.AttachToDamageable( dmg );
          }
        }
      }
    }


  }

  void OnTriggerExit( Collider other ) {
    // The in-area list is only filled when DamageContinuously is set, so there is nothing to
    // remove otherwise.
    if ( !DamageContinuously ) {
      return;
    }

    Rigidbody rb = other.TryToGetRigidbody();
    if ( rb != null ) {
      Damageable dmg = rb.gameObject.GetComponent< Damageable >();
      if ( dmg != null ) {
        if ( mDamageablesInArea.Contains( dmg ) ) {
          // Each Damageable is listed once, so Remove drops it entirely.
          mDamageablesInArea.Remove( dmg );
        }
      }
    }
  }
}
