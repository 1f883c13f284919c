/*
 * Runs a pooled puddle hazard: on enable it resets its projector and splat, plays its spawn
 * trigger and particles and, with an Animator, schedules Decay after Lifetime. Targets entering
 * the trigger are matched by tag according to PuddleOwner. A match gets a GreenPuddleDamage
 * configured by the first puddle and listing every puddle it stands in, and/or a SurfaceMod owned
 * by this puddle; leaving the trigger or Decay removes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GreenPuddle : MonoBehaviour
{
    public bool DealsDamage;
    public bool ModifiesSurface;
    public SurfaceMod.SurfaceType SurfaceType;
    public float Lifetime;
    public Color DamageHeatColor;
    public float HeatupFactor;
    public float CooldownFactor;
    public Animator PuddleAnimator;
    public ParticleSystem ImpactParticles;
    public Transform SplatQuad;
    public float InflictedDamage = 4;
    public float DamageInterval = 1;
    public Damageable.DamageType PuddleOwner = Damageable.DamageType.enemy;

    public string[] TargetTags = new string[] { "player" };
    public string[] TargetTagsFriendly = new string[] { "enemy" };

    /// <summary>
    /// SurfaceMods this puddle added, so only its own are removed on exit and decay.
    /// </summary>
    private List<Component> mAttachedComponents = new List<Component>();

    #region MonoBehaviour

	private void OnEnable()
	{
        Projector projectior = GetComponentInChildren<Projector>();

		if(projectior != null)
		{
            projectior.orthographicSize = 0.1f;
		}

        if (SplatQuad != null)
        {
            SplatQuad.localScale = Vector3.one;
            // The ±0.05 jitter around 0.4 puts overlapping splats at slightly different heights.
            SplatQuad.localPosition = Vector3.up * (0.4f + Random.Range(-0.05f, 0.05f));
        }

        if (PuddleAnimator != null)
		{
            PuddleAnimator.SetTrigger("spawn");
            // Decay is only scheduled with an animator, since Decay plays its decay trigger.
            Invoke("Decay", Lifetime);
        }

        if (ImpactParticles != null)
		{
            ImpactParticles.Play();
        }
    }

    #endregion

    #region Methods

    private void Decay()
    {
        PuddleAnimator.SetTrigger("decay");

        foreach (Component com in mAttachedComponents)
        {
            Destroy(com);
        }
        // Recycling 0.2 seconds later gives the decay trigger time to show.
        StartCoroutine(RecycleAfterTime(0.2f));
    }

    private IEnumerator RecycleAfterTime(float time)
    {
        yield return new WaitForSeconds(time);

        gameObject.Recycle();
    }

    private void OnTriggerEnter(Collider other)
    {
        bool foundATarget = false;

        // TargetTags apply to enemy and neutral puddles and to any puddle with no friendly tags;
        // player-owned puddles check TargetTagsFriendly.
        if(TargetTagsFriendly.Length == 0 || PuddleOwner == Damageable.DamageType.enemy || PuddleOwner == Damageable.DamageType.neutral)
        {
            foreach (string tag in TargetTags)
            {
                if (other.CompareTag(tag))
                {
                    foundATarget = true;
                }
            }
        }

        if(PuddleOwner == Damageable.DamageType.playerOne || PuddleOwner == Damageable.DamageType.playerTwo)
        {
            foreach (string tag in TargetTagsFriendly)
            {
                if (other.CompareTag(tag))
                {
                    foundATarget = true;
                }
            }
        }

        if (foundATarget)
        {
            // Effects go on the object of the rigidbody found for the collider; without one
            // nothing is attached.
            var rigidbody = other.TryToGetRigidbody();

            if (rigidbody != null)
            {
                GreenPuddleDamage dmgComponent = rigidbody.gameObject.GetComponent<GreenPuddleDamage>();

                if (DealsDamage)
                {
                    // Only the first puddle a target enters creates and configures the damage
                    // component; later ones just add themselves to Puddles.
                    if (dmgComponent == null)
                    {
                        dmgComponent = rigidbody.gameObject.AddComponent<GreenPuddleDamage>();

                        dmgComponent.HeatColor = DamageHeatColor;
                        dmgComponent.HeatUpFactor = HeatupFactor;
                        dmgComponent.CooldownFactor = CooldownFactor;
                        dmgComponent.InflictedDamage = InflictedDamage;
                        dmgComponent.DamageInterval = DamageInterval;
                        dmgComponent.PuddleOwner = PuddleOwner;
                    }

                    dmgComponent.Puddles.Add(this);
                }

                if (ModifiesSurface)
                {
                    // Each entry adds another SurfaceMod, recorded so this puddle can remove it
                    // later.
                    SurfaceMod surface = rigidbody.gameObject.AddComponent<SurfaceMod>();
                    surface.Type = SurfaceType;

                    mAttachedComponents.Add(surface);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        bool foundATarget = false;

        // Exit checks both tag lists whatever the owner, so any target that could have entered
        // gets cleaned up.
        foreach (string tag in TargetTags)
        {
            if (other.CompareTag(tag))
            {
                foundATarget = true;
            }
        }

        foreach (string tag in TargetTagsFriendly)
        {
            if (other.CompareTag(tag))
            {
                foundATarget = true;
            }
        }

        if (!foundATarget)
        {
            return;
        }

        var rigidbody = other.TryToGetRigidbody();

        if (rigidbody != null)
        {
            GreenPuddleDamage dmgComponent = rigidbody.gameObject.GetComponent<GreenPuddleDamage>();

            if (dmgComponent != null && dmgComponent.Puddles.Contains(this))
            {
                dmgComponent.Puddles.Remove(this);
            }

            if (ModifiesSurface)
            {
                // SurfaceMods from other puddles on the same target stay.
                var puddles = rigidbody.gameObject.GetComponents<SurfaceMod>();

                foreach (SurfaceMod mod in puddles)
                {
                    if (mAttachedComponents.Contains(mod))
                    {
                        Destroy(mod);
                    }
                }
            }
        }
    }
    #endregion
}//END CLASS
