/*
 * Turns collision impacts into damage on the sibling Damageable. Each collision first goes to a
 * parent VehicleControler for ram handling. An impact counts only when the other collider has a
 * rigidbody and the relative speed reaches a threshold, which an active RamDamage on the other
 * collider overrides. Ram hits also push this body away. Other hits are attributed to a player, a
 * hostile AI or unknown.
 */
using UnityEngine;

// this can only be there, if a Damageable is there!
[RequireComponent(typeof(Damageable))]
public class DamageOnImpact : MonoBehaviour {

  public float ImpactVelocityThreshold;
  public float DamageFactor;

  private VehicleControler vc;

  /// <summary>
  /// 999 marks the layer as unresolved; the first Awake looks it up and all instances share the
  /// result.
  /// </summary>
  private static int shredderLayer = 999;

  private Rigidbody ownRb;

  private Damageable mDamageable = null;

  private bool weHaveEnemyTag = false;

  private float ramForceFactor = 1.0f;
  
  void Awake() {
    if (shredderLayer == 999) {
      shredderLayer = LayerMask.NameToLayer("Shredders");
    }

    mDamageable = GetComponent<Damageable>();

    vc = GetComponentInParent<VehicleControler>();

    ownRb = GetComponentInParent<Rigidbody>();
    if (ownRb != null && ownRb.gameObject.CompareTag("enemy")) {
      weHaveEnemyTag = true;
    }

    if ( ownRb != null && ownRb.mass < 250.0f ) {
      // Bodies lighter than 250 get a weaker ram push, e.g. mass 125 gives 0.5 * 125 / 250 = 0.25;
      // heavier bodies keep 1.
      ramForceFactor = 0.5f * ownRb.mass / 250.0f;
    }
  }

  void OnCollisionEnter(Collision collision) {

    // prevents cases where the object (i.e. enemy) just completly crashes into the shredder damage plane.
    if (weHaveEnemyTag && collision.gameObject.layer == shredderLayer) {
      return;
    }

    if (vc != null) {
      vc.CollisionFromRam(collision);
    }

    Rigidbody otherRb = collision.collider.TryToGetRigidbody();
    RamDamage otherRamDamage = collision.collider.GetComponent<RamDamage>();

    float impactVelocityThreshold = ImpactVelocityThreshold;
    float dmgFactor = DamageFactor;
    if (otherRamDamage != null && otherRamDamage.RamDamageActive ) {
      impactVelocityThreshold = otherRamDamage.VelocityThreshold;
      dmgFactor = otherRamDamage.ImpactDamageMultiplier;
    }

    float mag = collision.relativeVelocity.magnitude;

    // Damage is speed times factor, e.g. a relative speed of 20 with factor 0.5 deals 10.
    if (otherRb != null && mag >= impactVelocityThreshold) {


      // blocked ram damage between players.
      if (otherRb.CompareTag("player") && ownRb != null && ownRb.CompareTag("player") ) {
        return;
      }

      Vector3 hitPoint = collision.transform.position;
      if ( collision.contacts.Length > 0 )
      {
        hitPoint = collision.contacts [ 0 ].point;
      }

      if (otherRb != null) {
        mDamageable.SetLastBlow(otherRb, hitPoint);
      }

      bool isRam = false;
      float damage = mag * dmgFactor;
      Damageable.DamageType damageType;


      if (otherRamDamage != null && otherRamDamage.RamDamageActive ){
        isRam = true;
        damageType = otherRamDamage.RamOwner;

        // If we are ramming something, we want to add some force to our vehicle
        if (ownRb != null) {
          // Pushes this body away from the rammer with an impulse, then adds a small
          // mass-independent velocity change.
          ownRb.AddForceAtPosition(
            ramForceFactor * mag * 300.0f * (transform.position - otherRb.transform.position).normalized,
            hitPoint, ForceMode.Impulse);

          ownRb.AddForceAtPosition(
            0.001f * mag * 300.0f * (transform.position - otherRb.transform.position).normalized,
            hitPoint, ForceMode.VelocityChange);
        }

      } else {
        // Hit by Player
        PlayerInformation info = collision.collider.GetComponentInParent<PlayerInformation>();
        if (info != null)
        {
          // Player number 0 maps to playerOne; every other number maps to playerTwo.
          damageType = (info.playerNumber == 0 ? Damageable.DamageType.playerOne : Damageable.DamageType.playerTwo);
        }
        else {
          // Hit by Enemy
          AIBase ai = collision.collider.GetComponentInParent<AIBase>();
          // A friendly AI or no AI at all leaves the damage source as unknown.
          damageType = (ai != null) && (!ai.mFriendly) ? Damageable.DamageType.enemy : Damageable.DamageType.unknown;
        }
      }
      mDamageable.Damage(damage, damageType, isRam);
    }
  }
}
