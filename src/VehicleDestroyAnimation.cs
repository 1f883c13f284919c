/*
 * Breaks a vehicle into physics debris and then removes the vehicle, once for each time the
 * component is enabled. Explode makes the one-shot check, spawns effect prefabs, detaches
 * preserved objects and starts Explode_cr. Explode_cr goes through ExplosionParts in order,
 * waiting each part's Delay, then turns the part into a loose rigidbody piece that takes on the
 * vehicle's motion plus an impulse. Because the waits run in sequence, the delays add up. After
 * the last part, the vehicle is recycled or destroyed unless DontDestroyOnDeath is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VehicleDestroyAnimation : MonoBehaviour
{
	/// <summary>
	/// ExplosionForce and LocalForceOffset are in the vehicle's local space and are rotated to
	/// world space when the part is released. Delay counts from the previous part's release, not
	/// from the explosion.
	/// </summary>
	[System.Serializable]
	public struct DebrisPart
	{
		public Transform DebrisPivot;
		public GameObject DebrisObject;
		public Vector3 ExplosionForce;
		public Vector3 LocalForceOffset;
		public float Delay;
		public bool DontRemoveChildren;
		public bool DontMoveToDebrisLayer;
	}
	
	public bool PooledVehicle = false;
	public bool RotateSpawnedObjects = false;
	public GameObject [] SpawnOnExplosion;
	public Vector3 [] ExplosionPositions;
	/// <summary>
	/// Children in this list survive the child-stripping step in Explode_cr. ExcludeFromDestruction
	/// creates the list on first use, so it stays null until then.
	/// </summary>
	List<GameObject> mExcludeFromDestruction;

	public bool DontDestroyOnDeath = false;
	public DebrisPart[] ExplosionParts;
	public GameObject[] DetachAndPreserveObjects;

	/// <summary>
	/// Makes Explode run only once. OnEnable clears it so a recycled pooled vehicle can explode
	/// again.
	/// </summary>
	bool mTriggered = false;

	void OnEnable()
	{
		mTriggered = false;
	}

	public void ExcludeFromDestruction( GameObject excludedObject )
	{
		if( mExcludeFromDestruction == null )
		{
			mExcludeFromDestruction = new List<GameObject>();
		}

		mExcludeFromDestruction.Add( excludedObject );
	}

	IEnumerator Explode_cr()
	{
		// Children of a part that are themselves debris parts are kept when that part's other
		// children are destroyed.
		List<GameObject> debrisPartList = new List<GameObject>();
		foreach(DebrisPart part in ExplosionParts )
		{
			debrisPartList.Add( part.DebrisObject );
		}

		Rigidbody parentRigidbody = this.GetComponent< Rigidbody >();
		for( int i = 0; i < ExplosionParts.Length; i++ )
		{
			GameObject part = ExplosionParts[ i ].DebrisObject;
			Collider col = null;
			DebrisDecay debrisDecay = null;
			Rigidbody rb = null;

			// The wait comes before the null check, so an empty entry still uses up its delay.
			if( ExplosionParts[ i ].Delay > 0.0f )
			{
				yield return new WaitForSeconds( ExplosionParts[ i ].Delay );
			}

			if( ExplosionParts[ i ].DebrisObject == null )
			{
				continue;
			}

			// For a pooled vehicle, a copy is spawned at the pivot and the original stays in the
			// vehicle. The copy's own components are used as they are, and no rigidbody or decay
			// is added.
			if( PooledVehicle && ExplosionParts[ i ].DebrisPivot != null )
			{
				part = ExplosionParts[ i ].DebrisObject.Spawn( ExplosionParts[ i ].DebrisPivot.position, ExplosionParts[ i ].DebrisPivot.rotation );
				col = part.GetComponent< Collider >();
				debrisDecay = part.GetComponent<DebrisDecay>();
				rb = part.GetComponent< Rigidbody >();
			}
			else
			{
				// Otherwise the object itself is unparented and made into physics debris, gaining
				// a Rigidbody and DebrisDecay if it has none.
				part = ExplosionParts[ i ].DebrisObject;
				part.SetActive( true );
				part.transform.parent = null;
				if( !ExplosionParts[ i ].DontMoveToDebrisLayer )
				{
					part.layer = LayerMask.NameToLayer( "Debris" );
				}
				rb = part.GetComponent< Rigidbody >();

				if( rb == null )
				{
					rb = part.AddComponent< Rigidbody >();
				}

				rb.interpolation = RigidbodyInterpolation.Interpolate;
				rb.isKinematic = false;
				col = part.GetComponent< Collider >();
				if( col == null )
				{
					ColliderCreator collCreator = part.GetComponent< ColliderCreator >();
					if( collCreator != null )
					{
						col = collCreator.CreateAndAddCollider();
					}
				}

				debrisDecay = part.GetComponent<DebrisDecay>();
				if( debrisDecay == null )
				{
					debrisDecay = part.AddComponent<DebrisDecay>();
					debrisDecay.DecayTime = 5.0f;
					debrisDecay.ActivateOnAwake = true;
				}
			}

			if( !PooledVehicle && !ExplosionParts[ i ].DontRemoveChildren )
			{
				// Remove all the child objects that aren't debris parts (e.g. Flash Effect objects).
				for( int j = part.transform.childCount - 1; j >= 0; j-- )
				{
					Transform child = part.transform.GetChild( j );
					if( !debrisPartList.Contains( child.gameObject ) )
					{
						if( mExcludeFromDestruction==null || !mExcludeFromDestruction.Contains( child.gameObject ) )
						{
							Destroy( child.gameObject );
						}
					}
				}
			}

			// Turn on the debris' physics.
			if( col != null ) { col.enabled = true; }
			if( debrisDecay != null ) { debrisDecay.enabled = true; }
			if( rb != null )
			{
				// Apply forces.
				// Apply state from the main body first.
				if( parentRigidbody != null )
				{
					// Debris starts with the vehicle's current motion, so the impulse adds to that
					// motion rather than replacing it.
					rb.velocity = parentRigidbody.velocity;
					rb.angularVelocity = parentRigidbody.angularVelocity;
				}

				// With a vehicle at rest, ExplosionForce (0,10,0) applies an impulse of 10 along
				// the vehicle's up axis. A nonzero LocalForceOffset moves the point of force away
				// from the part's position, which also sets it spinning.
				rb.AddForceAtPosition( transform.TransformDirection( ExplosionParts[ i ].ExplosionForce ),
					part.transform.position + transform.TransformDirection( ExplosionParts[ i ].LocalForceOffset ), ForceMode.Impulse );
			}

			ParticleSystem particleSys = part.GetComponent< ParticleSystem >();
			if( particleSys != null )
			{
				ParticleSystem.EmissionModule em = particleSys.emission;
				em.enabled = true;
			}
		}

		// Destroy the parent.
		if( !DontDestroyOnDeath )
		{
			if( PooledVehicle )
			{
				this.gameObject.Recycle( );
			}
			else
			{
				Destroy( gameObject );
			}
		}

		yield return null;
	}


	public void Explode()
	{
		if( mTriggered )
		{
			return;
		}

		mTriggered = true;

		// On the level whose WorldMapLevelIndex is 21, the vehicle is removed without any effects
		// when its z lies more than 12 beyond the backmost player's. For example, with the player
		// at z 0 and the vehicle at z 15, 0 - 15 = -15 is below -12.
		if( LevelInfo.Instance != null && LevelInfo.Instance.WorldMapLevelIndex == 21 )
		{
			Vector3 playerTransform = PlayerInformation.GetBackmostPlayer(true).transform.position;

			if( (playerTransform.z - this.transform.position.z) < -12.0f )
			{
				if( PooledVehicle )
				{
					this.gameObject.Recycle( );
				}
				else
				{
					Destroy( gameObject );
				}
				return;
			}
		}

		FlashEffect flash = GetComponent<FlashEffect>();
		if( flash!=null )
			flash.StopFlashing();
		
		// When the counts match, each prefab spawns at its own offset, which is added in world
		// space and not rotated. Otherwise every prefab spawns at the vehicle's origin.
		if( this.SpawnOnExplosion.Length == this.ExplosionPositions.Length )
		{
			for( int i = 0; i < this.SpawnOnExplosion.Length; i++ )
			{
				this.SpawnOnExplosion[ i ].Spawn( this.transform.position + this.ExplosionPositions[ i ] );
			}
		}
		else
		{
			foreach( GameObject go in this.SpawnOnExplosion )
			{
				if( this.RotateSpawnedObjects )
				{
					go.Spawn( this.transform.position, this.transform.rotation );
				}
				else
				{
					go.Spawn( this.transform.position );
				}
			}
		}

		// These objects are unparented so they are not destroyed along with the vehicle.
		foreach( GameObject go in this.DetachAndPreserveObjects )
		{
			if( go != null )
			{
				go.transform.parent = null;
			}
		}

		// With no parts, the coroutine is skipped and the vehicle is destroyed at once.
		if( ExplosionParts.Length > 0 )
		{
			StartCoroutine( Explode_cr() );
		}
		else if(!DontDestroyOnDeath)
		{
			GameObject.Destroy( this.gameObject );
		}
	}
}
