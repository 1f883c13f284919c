/*
 * Lets a collider deal ram damage and records which side owns it, taken in Start from a parent
 * PlayerInformation (player one or two) or an AIBase (enemy). When PutOnCollider names a transform
 * under the root, this component stays inactive. Instead, it configures every RamDamage under that
 * transform: moves them to the Rammen layer, copies its threshold, multiplier and owner, and
 * activates them. OnDestroy moves those objects to CollideWithNothing.
 */
using UnityEngine;

public class RamDamage : MonoBehaviour
{
	public const float ramForceFactor = 300f;
	
	public Damageable.DamageType RamOwner;
	
	public string	PutOnCollider;
	public float 	VelocityThreshold = 15.0f;
	public float	ImpactDamageMultiplier = 1.0f;
	
	public bool RamDamageActive { get; private set; }

	void Start()
	{
		PlayerInformation playerInformation = GetComponentInParent<PlayerInformation>();
		if ( playerInformation != null ) {
			// RamOwner keeps its inspector value if no case matches; AIBase is searched only when
			// no PlayerInformation is found.
			if ( playerInformation.playerNumber == PlayerInformation.PlayerNumber.one ) {
				RamOwner = Damageable.DamageType.playerOne;
			}
			if ( playerInformation.playerNumber == PlayerInformation.PlayerNumber.two ) {
				RamOwner = Damageable.DamageType.playerTwo;
			}
		} else {
			AIBase aiBase = GetComponentInParent<AIBase>();
			if ( aiBase != null ) {
				RamOwner = Damageable.DamageType.enemy;
			}
		}
		
		
		if ( !string.IsNullOrEmpty( PutOnCollider ) ) {
			RamDamageActive = false;
			Transform trans = transform.root.FindRecursively( PutOnCollider );
			
			if( trans != null ) {
				RamDamage[] ramCollider = trans.GetComponentsInChildren<RamDamage>();

				for (int i = 0; i < ramCollider.Length; ++i) {
					ramCollider[i].gameObject.layer = LayerMask.NameToLayer( "Rammen" );
					ramCollider[i].VelocityThreshold = VelocityThreshold;
					ramCollider[i].ImpactDamageMultiplier = ImpactDamageMultiplier;
					ramCollider[i].RamOwner = RamOwner;
					ramCollider[i].RamDamageActive = true;
				}
			}
			else {
				Debug.LogError( "RamDamage: searching for " + PutOnCollider + " on vehicle, but found nothing!" );
			}
		}
		else {
			RamDamageActive = true;
		}
	}
	
	void OnDestroy()
	{
		if ( !string.IsNullOrEmpty( PutOnCollider ) ) {
			Transform trans = transform.root.FindRecursively( PutOnCollider );
			if ( trans != null ) {
				RamDamage[] ramCollider = trans.GetComponentsInChildren<RamDamage>();
				for ( int i = 0; i < ramCollider.Length; ++i ) {
					ramCollider[i].gameObject.layer = LayerMask.NameToLayer( "CollideWithNothing" );
				}
			}
		}
	}
}
