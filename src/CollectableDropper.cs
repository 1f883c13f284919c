/*
 * Spawns the collectables an enemy leaves behind: coins, health and pressure pickups. Each item is
 * launched upward and scaled by a per-entry factor. AdjustFactors sets these factors so that the
 * level's per-checkpoint totals are split between living players and across this dropper's items.
 * AdjustCoinCount can add coins once. GetTotalDroppedGoldAmount reports the gold the current setup
 * would give before any AI gold factor.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectableDropper : MonoBehaviour {

    [SerializeField]
    public SpawnProperty[] collectables;
    public Vector3 HitPos = Vector3.zero;
    public float InitVeloFactor = 1f;
    public bool RandomDirections;

    private Rigidbody mRb;
    private bool mCoinCountAdjusted;

    private IEnumerator Start() {
        // The parent Rigidbody is looked up one frame late. Spawning during the first frame gets
        // no inherited velocity.
        yield return null;
        mRb = GetComponentInParent<Rigidbody>();
    }

    public float GetTotalDroppedGoldAmount()
    {
        float ret = 0f;
        foreach (var collectable in collectables)
        {
            // This total leaves out the AI GoldFactor that SpawnCollectables applies when it
            // spawns the items.
            ret += collectable.prefab.GoldValue * collectable.factor * collectable.count;
        }
        return ret;
    }

    public void AdjustCoinCount(int extraCoins)
    {
        // The extra coins are added at most once per instance, and only to the first entry whose
        // prefab has gold value.
        if (!mCoinCountAdjusted)
        {
            mCoinCountAdjusted = true;
            for (int i = 0; i < collectables.Length; i++)
            {
                if (collectables[i].prefab.GoldValue > 0f)
                {
                    // The write works because it goes through the array index. SpawnProperty is a
                    // struct, so a foreach copy would drop the change.
                    collectables[i].count += extraCoins;
                    break;
                }
            }
        }
    }

    public void SpawnCollectables(Vector3 defaultVelocity, Transform collectingPlayer)
    {
        AIBase ai = GetComponent<AIBase>();
        float goldFactor = 1f;
        if (ai != null)
        {
            goldFactor = ai.GoldFactor;
        }

		foreach (var prefabWithCount in collectables)
		{
			for (int i = 0; i < prefabWithCount.count; i++)
			{
                Collectable obj = prefabWithCount.prefab.Spawn(transform.TransformPoint(prefabWithCount.posOffset));
				// Every item goes up at a random 24 to 50 units per second, plus the source's
				// velocity scaled randomly by 0.8 to 1.2.
				Vector3 initialVelocity = Vector3.up * UnityEngine.Random.Range(24f, 50f) + defaultVelocity * UnityEngine.Random.Range(0.8f, 1.2f);
				// A zero HitPos means no hit point. Otherwise items get either a random spread or
				// a push away from the hit point. The push scales with the item's distance from
				// the hit, multiplied by 4 to 6.
				if(HitPos != Vector3.zero)
                {
                    if (RandomDirections)
                    {
                        Vector2 dir2d = UnityEngine.Random.insideUnitCircle * 2f;
                        initialVelocity += new Vector3(dir2d.x, 0.5f, dir2d.y) * InitVeloFactor;
                    } else
                    {
                       initialVelocity += (transform.TransformPoint(prefabWithCount.posOffset) - HitPos) * UnityEngine.Random.Range(4f, 6f) * InitVeloFactor;
                    }
                }
				obj.Init(initialVelocity, collectingPlayer);
                // The values are scaled after Init, on the spawned instance. Gold alone also takes
                // the AI's GoldFactor.
                obj.GoldValue *= prefabWithCount.factor * goldFactor;
                obj.HealthValue *= prefabWithCount.factor;
                obj.PressureValue *= prefabWithCount.factor;
            }
		}
    }

    public void SpawnCollectables(Transform collectingPlayer)
    {
        // If no player is given, player one is preferred, then player two. With neither alive,
        // nothing spawns.
        if(collectingPlayer == null)
        {
            if (PlayerInformation.PlayerOneAlive)
            {
                collectingPlayer = PlayerInformation.playerOne.transform;
            }
            else if (PlayerInformation.PlayerTwoAlive)
            {
                collectingPlayer = PlayerInformation.playerTwo.transform;
            }
            else
            {
                return;
            }
        }

        Vector3 defaultVelocity = Vector3.zero;
        if (mRb != null)
        {
            defaultVelocity += mRb.velocity;
        }
        SpawnCollectables(defaultVelocity, collectingPlayer);
    }

    public void AdjustFactors()
    {
        #region Adjust Factors

        //get amoung of eventual pressure and gold
        float pressure = LevelInfo.Instance.LevelPressureFromCheckpoints.Value / (LevelInfo.Instance.CheckpointCount <= 0 ? 1f : LevelInfo.Instance.CheckpointCount);
        // Each kind is divided by the checkpoint count, with a count of zero or less treated as 1,
        // to give one checkpoint's share.
        float coins = LevelInfo.Instance.TotalCheckpointGold / (LevelInfo.Instance.CheckpointCount <= 0 ? 1f : LevelInfo.Instance.CheckpointCount);
        float health = LevelInfo.Instance.LevelHealthFromCheckpoints.Value / (LevelInfo.Instance.CheckpointCount <= 0 ? 1f : LevelInfo.Instance.CheckpointCount);

        //cacalute how many players are there
        int playerCount = 0;

        if (PlayerInformation.PlayerOneAlive)
        {
            playerCount++;
        }

        if (PlayerInformation.PlayerTwoAlive)
        {
            playerCount++;
        }

        // With no living players the divisor stays 1, so nothing is divided by zero here.
        if(playerCount == 0)
        {
            playerCount = 1;
        }
        //reduce pressure and gold to be shard between players
        pressure /= playerCount;
        coins /= playerCount;
        health /= playerCount;
       
        //calculate the amout of pressure, gold and health will be droppd with this collectable dropper
        float pDrop = pressure / this.PressureCount;
        float cdrop = coins / this.CoinCount;
        float hpDrop = health / this.HealthCount;


        for (int i = 0; i < collectables.Length; i++)
        {
            // The kind is decided by a case-sensitive substring of the prefab's name, checked in
            // the order coin, health, pressure. Entries that match none keep their factor.
            if (collectables[i].prefab.name.Contains("coin"))
            {
                // For example, 400 checkpoint gold over 4 checkpoints and 2 players gives 50. If
                // this dropper has 5 coins, each coin's factor is 10.
                collectables[i].factor = cdrop;
            }
            else if(collectables[i].prefab.name.Contains("health"))
            {
                collectables[i].factor = hpDrop/150;
            }
            else if (collectables[i].prefab.name.Contains("pressure"))
            {
                collectables[i].factor = pDrop;
            }
        }
#endregion
    }

    private int CoinCount
    {
        get
        {
            int ccount = 0;
            
            foreach (SpawnProperty c in this.collectables)
            {
                if (c.prefab.name.Contains("coin"))
                {
                    // This sums item counts, not entries, so two coin entries of 3 each give 6.
                    ccount += c.count;
                }
            }
            return ccount;
        }
    }
    private int PressureCount
    {
        get
        {
            int pCount = 0;

            foreach (SpawnProperty c in this.collectables)
            {
                if (c.prefab.name.Contains("pressure"))
                {
                    pCount += c.count;
                }
            }
            return pCount;
        }
    }

    private int HealthCount
    {
        get
        {
            int hpCount = 0;

            foreach (SpawnProperty c in this.collectables)
            {
                if (c.prefab.name.Contains("health"))
                {
                    hpCount += c.count;
                }
            }
            return hpCount;
        }
    }

    [System.Serializable]
    public struct SpawnProperty {
        public int count;
        public Collectable prefab;
        public Vector3 posOffset;
        public float factor;
    }
}
