/*
 * Drives a vehicle's trail and particle effects from VehicleControler state. OnEnable caches
 * emission modules, switches off the alternate ground sets so dust is the active set, and starts a
 * half-second loop that reads SurfaceMod components to toggle water and sand splashes. Update
 * lengthens or ramps down the boost trails when boosting starts or stops, scales the smoke puff
 * rate with speed, and turns on the active ground set only while grounded and out of water.
 * changeBasicGroundType swaps the active ground set. The mPrevious fields let Update act on
 * changes instead of every frame.
 */
using UnityEngine;
using System.Collections;


public class VehicleParticles : MonoBehaviour
{
	private struct ParticleSystemWithEmission
	{
		public ParticleSystem PS;
		public ParticleSystem.EmissionModule EM;
	}

	public VehicleControler VehicleObject;

	public TrailRenderer[] BoostTrails;
	public ParticleSystem[] SmokePuffs;
	/// <summary>
	/// Cached emission handles; writing through a handle changes its particle system.
	/// </summary>
	private ParticleSystem.EmissionModule[] SmokePuffsEM;

	public ParticleSystem[] DustTrails;
	private ParticleSystem.EmissionModule[] DustTrailsEM;
	public ParticleSystem[] WaterSplashes;
	private ParticleSystem.EmissionModule[] WaterSplashesEM;
	public ParticleSystem[] SandSplashes;
	private ParticleSystem.EmissionModule[] SandSplashesEM;

	public ParticleSystem[] CastleTrails;
	private ParticleSystem.EmissionModule[] CastleTrailsEM;
	public ParticleSystem[] UndergroundTrails;
	private ParticleSystem.EmissionModule[] UndergroundTrailsEM;
	public ParticleSystem[] MetalTrails;
	private ParticleSystem.EmissionModule[] MetalTrailsEM;

	/// <summary>
	/// Refers to one of the cached arrays rather than a copy, so changeBasicGroundType can detect a
	/// real switch by comparing references.
	/// </summary>
	private ParticleSystem.EmissionModule[] basicGroundParticles;

	private bool sandMod;
	private bool waterMod;

	private bool mPreviousBoostState = false;
	/// <summary>
	/// Starting at -1 makes the first Update set the rate for any speed at or above zero.
	/// </summary>
	private float mPreviousSmokePuffRate = -1.0f;
	/// <summary>
	/// Starting at true means a vehicle that is airborne at its first Update switches its ground
	/// particles off.
	/// </summary>
	private bool mPreviousDustTrailState = true;

    public enum GroundType
    {
        Dirt = 0,
        Tiles = 1,
        Rock = 2,
        Metal = 3
    }

    void OnEnable()
	{
		// SurfaceModUpdate first runs after 0.5 s, by which time the arrays below exist. The loop
		// is started again on each enable.
		StartCoroutine( SurfaceModUpdateCoroutine() );

		SmokePuffsEM = new ParticleSystem.EmissionModule[ SmokePuffs.Length ];
		for( int i = 0; i < SmokePuffs.Length; i++ )
		{
			SmokePuffsEM[ i ] = SmokePuffs[ i ].emission;
		}

		DustTrailsEM = new ParticleSystem.EmissionModule[ DustTrails.Length ];
		for( int i = 0; i < DustTrails.Length; i++ )
		{
			DustTrailsEM[ i ] = DustTrails[ i ].emission;
		}

		WaterSplashesEM = new ParticleSystem.EmissionModule[ WaterSplashes.Length ];
		for( int i = 0; i < WaterSplashes.Length; i++ )
		{
			WaterSplashesEM[ i ] = WaterSplashes[ i ].emission;
		}

		SandSplashesEM = new ParticleSystem.EmissionModule[ SandSplashes.Length ];
		for( int i = 0; i < SandSplashes.Length; i++ )
		{
			SandSplashesEM[ i ] = SandSplashes[ i ].emission;
		}
        
        CastleTrailsEM = new ParticleSystem.EmissionModule[CastleTrails.Length];
        for (int i = 0; i < CastleTrails.Length; i++)
        {
    		CastleTrailsEM[ i ] = CastleTrails[i].emission;
        }
        
        UndergroundTrailsEM = new ParticleSystem.EmissionModule[UndergroundTrails.Length];
        for (int i = 0; i < UndergroundTrails.Length; i++)
        {
			UndergroundTrailsEM[ i ] = UndergroundTrails[i].emission;
        }

        MetalTrailsEM = new ParticleSystem.EmissionModule[MetalTrails.Length];
        for (int i = 0; i < MetalTrails.Length; i++)
        {
			MetalTrailsEM[i] = MetalTrails[i].emission;
        }

		// Dust is the default ground set, and the other sets are turned off below.
		basicGroundParticles = DustTrailsEM;

		for (int i=0; i<CastleTrailsEM.Length; i++)
        {
        	SetEmission(false, CastleTrailsEM[i]);
        }
        for (int i=0; i<UndergroundTrailsEM.Length; i++)
        {
        	SetEmission(false, UndergroundTrailsEM[i]);
        }
        for (int i=0; i<MetalTrailsEM.Length; i++)
        {
        	SetEmission(false, MetalTrailsEM[i]);
        }
	}

	IEnumerator SurfaceModUpdateCoroutine()
	{
		while( true )
		{
			yield return new WaitForSeconds( 0.5f );
			SurfaceModUpdate();
		}
	}

	void Update()
	{
		if( VehicleObject.IsBoosting )
		{
			if( !mPreviousBoostState )
			{
				for( int i = 0; i < BoostTrails.Length; i++ )
				{
					// Trails get a 0.2 s lifetime when boosting starts, and RampDownTrails shrinks
					// it after boosting stops.
					this.BoostTrails[ i ].time = 0.2f;
				}
			}
		}
		else if( mPreviousBoostState )
		{
			this.StartCoroutine( this.RampDownTrails() );
		}

		mPreviousBoostState = VehicleObject.IsBoosting;

		// For example, a speed of 100 gives 100 × 0.005 + 0.3 = 0.8. The rate is written only when
		// it moves by more than 0.1, and each puff keeps its enabled state.
		float smokeRate = VehicleObject.CurrentSpeed * 0.005f + 0.3f;
		if( Mathf.Abs( smokeRate - mPreviousSmokePuffRate ) > 0.1f )
		{
			for( int i = 0; i < SmokePuffsEM.Length; i++ )
			{
				SetEmission( SmokePuffsEM[i].enabled, SmokePuffsEM[i], smokeRate );
			}

			mPreviousSmokePuffRate = smokeRate;
		}

		// Handle dust trails / water splashes.
		if( basicGroundParticles != null )
		{
			// The ground state is recomputed every frame, but emission is written only when it
			// flips.
			if( ( VehicleObject.isGrounded && !waterMod ) != mPreviousDustTrailState )
			{
				mPreviousDustTrailState = ( VehicleObject.isGrounded && !waterMod );

				for( int i = 0; i < basicGroundParticles.Length; i++ )
				{
					SetEmission( mPreviousDustTrailState, basicGroundParticles[ i ] );
				}
			}
		}
	}
    
    public void changeBasicGroundType(GroundType groundType)
    {
		// The old set is kept so it can be turned off after the switch. An unknown value leaves
		// the set unchanged.
		ParticleSystem.EmissionModule[] particles = basicGroundParticles;

        switch (groundType)
        {
            case GroundType.Dirt:
                basicGroundParticles = DustTrailsEM;
                break;
            case GroundType.Tiles:
                basicGroundParticles = CastleTrailsEM;
                break;
            case GroundType.Rock:
                basicGroundParticles = UndergroundTrailsEM;
                break;
            case GroundType.Metal:
                basicGroundParticles = MetalTrailsEM;
                break;
        }
        
        if (particles != basicGroundParticles)
        {
            if (basicGroundParticles == null)
            {
                // The field stays null, which also stops Update from handling ground particles.
                Debug.LogWarning("Particles of type " + groundType + " aren't set. Cannot change particle system.");
                return;
            }
            
            // Turn off current ground particles.
            for (int i = 0; i < particles.Length; i++)
            {
				SetEmission(false, particles[i]);
            }
            
            // Turn on desired ground particles.
            for (int i = 0; i < basicGroundParticles.Length; i++)
            {
				// The new set takes on the current grounded state. Metal also bursts 30 particles
				// at speed 15 from each MetalTrails entry, indexed the same as MetalTrailsEM.
				SetEmission(mPreviousDustTrailState, basicGroundParticles[i]);

				if ( groundType == GroundType.Metal ){
					MetalTrails[i].startSpeed = 15f;
			        MetalTrails[i].Emit(30);
				}
	        }
        }
    }

	void SurfaceModUpdate()
	{
		// The flags are reset on each pass, so leaving a surface clears them within 0.5 s.
		// waterMod also suppresses ground particles in Update.
		sandMod = false;
		waterMod = false;

		SurfaceMod[] mods = VehicleObject.gameObject.GetComponents<SurfaceMod>();
		for( int i = 0; i < mods.Length; i++ )
		{
			if( mods[ i ].Type == SurfaceMod.SurfaceType.sand )
			{
				sandMod = true;
			}
			
			if( mods[ i ].Type == SurfaceMod.SurfaceType.water )
			{
				waterMod = true;
			}			
		}

		for( int i = 0; i < WaterSplashesEM.Length; i++ )
		{
			SetEmission( waterMod, WaterSplashesEM[ i ] );
		}

		for( int i = 0; i < SandSplashes.Length; i++ )
		{
			SetEmission( sandMod, SandSplashesEM[ i ] );
		}
	}

	/// <summary>
	/// A negative emissionRate leaves the rate unchanged and only toggles enabled.
	/// </summary>
	void SetEmission(bool enabled, ParticleSystem.EmissionModule em, float emissionRate=-1.0f)
	{
		em.enabled = enabled;
		if (emissionRate >= 0.0f) {
			em.rate = emissionRate;
		}
	}
	
	private IEnumerator RampDownTrails()
	{
		if( BoostTrails.Length > 0 )
		{
			// The lifetime drops by 1 per second, so it goes from 0.2 to 0 in about 0.2 s. Only
			// trail 0 is checked to end the loop.
			while( this.BoostTrails[ 0 ].time > 0.0f )
			{
				if( VehicleObject.IsBoosting )
				{
					// Dashing again. Stop ramping down.
					for( int trIndex = 0; trIndex < BoostTrails.Length; trIndex++ )
					{
						BoostTrails[ trIndex ].time = 0.2f;
					}
					break;
				}
				
				for( int trIndex = 0; trIndex < BoostTrails.Length; trIndex++ )
				{
					this.BoostTrails[ trIndex ].time -= ( 1.0f * Time.deltaTime );
				}
				
				yield return null;
			}
		}
	}
}
