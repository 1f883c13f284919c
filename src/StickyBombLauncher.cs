/*
 * Fires a fan of sticky bombs when the launcher is off cooldown and pressure can be paid, and
 * reports cooldown progress through ICooldown. Use spaces bombs evenly across SpreadPosX and their
 * launch directions across SpreadAngle, adds the player's velocity and tags each bomb with its
 * player's damage type. The cooldown is stretched by half again while the player is slowed.
 */
using UnityEngine;

public class StickyBombLauncher : MonoBehaviour, ICooldown {

    public StickyBomb StickyBombPrefab;
    public float ConsumedPressure = 5f;
    public float CooldownTime = 1f;
    public int BombCount = 1;
    //how much space there is between the bombs shot
    //lets say the bomb is for example 1 wide, and there are three bombs and SpreadPosX is 2. Then there will be 1 space between the bombs -> the total shot spread is 3
    public float SpreadAngle;
    public float SpreadPosX;
    /// <summary>
    /// Local launch velocity; x and z are rotated for the spread, while y stays as set.
    /// </summary>
    public Vector3 LaunchVelocity = new Vector3(0f, 20f, 40f);

    private float mCooldownDoneTime;
    private PlayerInformation mInfo;
    private AudioSource mAudioSource;

    void Start() {
        mAudioSource = gameObject.GetComponentInChildrenWithInactive<AudioSource>();
        mInfo = GetComponentInParent<PlayerInformation>();
    }

    void OnDisable() {
        // Disabling clears any remaining cooldown.
        mCooldownDoneTime = Time.time;
    }

    public void Use() {
        // The cooldown check runs first, so pressure is only spent when a shot can fire.
        if (mCooldownDoneTime < Time.time && mInfo.TryToConsumePressure(ConsumedPressure)) {
            if (mAudioSource != null) {
                mAudioSource.Play();
            }



            Vector3 locationOffset = Vector3.zero;
            Vector3 locationOffsetChange = Vector3.zero;
            Vector2 launchVelocityXZ = new Vector2(LaunchVelocity.x, LaunchVelocity.z);
            float angleChangePerBomb = 0;

            // A single bomb keeps zero offset and rotation, which also avoids dividing by
            // BombCount - 1 = 0.
            if (BombCount > 1) {
                locationOffset = new Vector3(-SpreadPosX / 2f, 0f, 0f);
                // For example, 3 bombs with SpreadPosX 2 and SpreadAngle 30 give x offsets -1, 0
                // and 1 and rotations of -15, 0 and 15.
                locationOffsetChange = new Vector3(SpreadPosX / (BombCount - 1), 0f, 0f);
                //rotate to have the first bomb at the left
                launchVelocityXZ = launchVelocityXZ.GetRotated(-SpreadAngle / 2f);
                angleChangePerBomb = SpreadAngle / (BombCount - 1);
            }

            for (int i = 0; i < BombCount; i++) {
                StickyBomb shotBomb = (Instantiate(StickyBombPrefab, transform.position + locationOffset, StickyBombPrefab.transform.rotation)) as StickyBomb;
                locationOffset += locationOffsetChange;
                //set owner
                shotBomb.StickyBombOwner = (mInfo.playerNumber == PlayerInformation.PlayerNumber.one) ? Damageable.DamageType.playerOne : Damageable.DamageType.playerTwo;
                Rigidbody body = shotBomb.GetComponent<Rigidbody>();
                Vector2 rotatedXZLaunchVelocity = launchVelocityXZ.GetRotated(angleChangePerBomb * i);
                Vector3 adjusted = new Vector3(rotatedXZLaunchVelocity.x, LaunchVelocity.y, rotatedXZLaunchVelocity.y);
                // TransformDirection turns the local launch vector into world space before the
                // player's velocity is added.
                body.velocity = mInfo.PlayerRigidBody.velocity + transform.TransformDirection(adjusted);
                body.angularVelocity = Random.insideUnitSphere * 10f;

            }
            if (!mInfo.IsSlowedDown) {
                mCooldownDoneTime = Time.time + CooldownTime;
            }
            else {
                mCooldownDoneTime = Time.time + CooldownTime * 1.5f;
            }

        }

    }

    public float Cooldown() {
        if (mCooldownDoneTime < Time.time) {
            return 0f;
        }

        // Fraction of the cooldown left, which can exceed 1: right after a slowed shot with
        // CooldownTime 1 it returns 1.5.
        return (mCooldownDoneTime - Time.time) / CooldownTime;
    }

    public bool EnoughPressureToStart() {
        // False while the PlayerInformation is missing.
        return mInfo && mInfo.HasEnoughPressure(ConsumedPressure);
    }
}
