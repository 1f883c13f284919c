/*
 * Spins a repair icon. After Init subscribes to the parent Damageable's death event, this object's
 * CollectableDropper spawns collectables once for each player that exists when that Damageable
 * dies.
 */
using UnityEngine;

public class RepairEffect : MonoBehaviour
{

  public static bool RepairEffectAvailable;

  public Transform RepairIcon;
  public float IconRotationSpeed;

  private Damageable dmg;

  public void Init()
  {
    dmg = GetComponentInParent<Damageable>();
    if (dmg != null)
    {
      // Unsubscribing first keeps repeated Init calls from registering the handler twice.
      dmg.PublicOnDiedEvent -= dropRepair;
      dmg.PublicOnDiedEvent += dropRepair;
    }
  }

  private void OnDestroy()
  {
    if (dmg != null)
    {
      dmg.PublicOnDiedEvent -= dropRepair;
    }
    dmg = null;
  }

  void dropRepair(Damageable who)
  {
    CollectableDropper dropper = gameObject.GetComponent<CollectableDropper>();
    if (dropper != null && PlayerInformation.playerOne != null)
      dropper.SpawnCollectables(PlayerInformation.playerOne.transform);

    if (dropper != null && PlayerInformation.playerTwo != null)
      dropper.SpawnCollectables(PlayerInformation.playerTwo.transform);

  }

  void Update()
  {
    RepairIcon.Rotate(Vector3.up, IconRotationSpeed * Time.deltaTime);
  }
}
