/*
 * Flies an enemy blimp at a fixed height toward a point that follows a side-to-side curve over
 * time, held at a set front/back place on the sector map. Its speed depends on how far it is from
 * the nearest player along the map's front/back axis. A second curve over time opens and closes an
 * animated hatch and drops mines. Each frame, Update runs these steps in order: move, turn, then
 * check the shoot curve.
 */
using UnityEngine;

public class Blimp : MonoBehaviour
{
    
    public float FlightHeight;
    public float TargetRelativeFrontBack;
    public AnimationCurve LeftRightOverTime;
    public AnimationCurve ShootOverTime;

    public AnimationCurve SpeedModifier;
    public float Speed = 1f;

    public GameObject MinePrefab;
    public Transform MineDropPosition;

    public Animator RosettaAnimator;
    
    Vector2 mMapPos;
    float mTimeSinceSpawn;
    float mShootValue;
    Vector3 mVelocity;

	// Use this for initialization
	void Start () {
        // The map position is also refreshed in CalculateTargetPosition each frame, so this first
        // value matters only until the first Update.
        mMapPos = Sectormap.instance.WorldToSectormap(transform.position, false);
        mTimeSinceSpawn = 0f;
	}
	
	// Update is called once per frame
	void Update ()
    {
        mTimeSinceSpawn += Time.deltaTime;

        Vector3 target = CalculateTargetPosition();
        Vector3 dir = (target - transform.position).normalized;

        mVelocity = dir * CalculateSpeed();
        transform.position += mVelocity * Time.deltaTime;

        Quaternion targetRot = Quaternion.LookRotation(dir, Vector3.up);
        // Each frame the rotation turns a fixed 3% of the way toward the heading, so the blimp
        // turns smoothly rather than snapping.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, 0.03f);

        // shoot
        float shootInput = ShootOverTime.Evaluate(mTimeSinceSpawn);
        // Crossings are found by comparing this frame's curve value with last frame's. Rising
        // through 0.25 opens the hatch and falling through it closes the hatch. Rising through
        // 0.75 drops exactly one mine, and another drops only after the value falls below 0.75 and
        // rises again.
        if(shootInput > 0.25f && mShootValue < 0.25f)
        {
            SetRosettaState(true);
        }
        else if(shootInput < 0.25f && mShootValue > 0.25f)
        {
            SetRosettaState(false);
        }

        if(shootInput > 0.75f && mShootValue < 0.75f)
        {
            DropMine();
        }

        mShootValue = shootInput;
	}

    Vector3 CalculateTargetPosition()
    {
        // CalculateSpeed reads mMapPos, so it relies on this refresh running first in Update.
        mMapPos = Sectormap.instance.WorldToSectormap(transform.position, false);
        float target = LeftRightOverTime.Evaluate(mTimeSinceSpawn);
        float frontback = Sectormap.instance.GetAbsoluteFrontBack(TargetRelativeFrontBack);
        Vector3 pos = Sectormap.instance.SectormapToWorld(new Vector2(target, frontback));
        return new Vector3(pos.x, FlightHeight, pos.z);
    }

    float CalculateSpeed()
    {
        PlayerInformation player = PlayerInformation.GetNearestPlayer(transform.position, true);
        if (player != null)
        {
            float playerFrontBack = Sectormap.instance.GetScreenRelativeFrontBack(player.MapCoord.y);
            float ourFrontBack = Sectormap.instance.GetScreenRelativeFrontBack(mMapPos.y);

            // For example, if the blimp is 0.2 ahead of the player in screen-relative terms, the
            // curve is sampled at 0.2 and the result is scaled by Speed. With no player found, the
            // speed is 0 and the blimp stays still.
            return SpeedModifier.Evaluate(ourFrontBack - playerFrontBack) * Speed;
        }
        return 0f;
    }

    void DropMine()
    {
        GameObject obj = MinePrefab.Spawn(MineDropPosition.position);
        Rigidbody rb = obj.GetComponent<Rigidbody>();
        if(rb != null)
        {
            // The mine starts with 90% of the blimp's current velocity, so it trails just behind
            // the drop point.
            rb.velocity = mVelocity * 0.9f;
        }
    }

    void SetRosettaState(bool open)
    {
        RosettaAnimator.SetTrigger(open ? "open" : "close");
    }
}
