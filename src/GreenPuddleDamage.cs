/*
 * Heats a vehicle up while any listed puddle is still live and cools it down otherwise, tinting
 * its FlashEffect by the heat level. Update prunes the list, moves DamageHeat within 0 to 1, and
 * starts the InflictDamage coroutine once heat nears full. The coroutine deals damage until heat
 * drops, then clears its handle so Update can start it again. When heat falls to 0.02 or below,
 * the component restores the default colour and removes itself.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Attach this to vehicles who are hit by a Green Puddle
/// </summary>
public class GreenPuddleDamage : MonoBehaviour {

    /// <summary>
    /// An entry counts only while it is non-null, active and has an enabled Collider; CleanUpList
    /// drops the rest every frame.
    /// </summary>
    public List<GreenPuddle> Puddles = new List<GreenPuddle>();

    public float HeatUpFactor = 1.0f;
    public float CooldownFactor = 0.75f;
    public float InflictedDamage = 4.0f;
    public float DamageInterval = 1.0f;
    public Damageable.DamageType PuddleOwner = Damageable.DamageType.enemy;

    public float DamageHeat;
    public Color HeatColor;

    private Coroutine mDamageCR;
    private Damageable mVehicleDamageable;
    private FlashEffect mFlashEffect;

    private void Start()
    {
        // Starting above the 0.02 removal threshold keeps the component alive on its first frame;
        // at HeatUpFactor 1, heat climbs from 0.1 to 0.98 in about 0.88 s.
        DamageHeat = 0.1f;
        mVehicleDamageable = GetComponent<Damageable>();
        mFlashEffect = GetComponent<FlashEffect>();
    }

    void Update()
    {
        // Cleanup
        CleanUpList();
        if(Puddles.Count == 0)
        {
            DamageHeat -= Time.deltaTime * CooldownFactor;
        }
        else
        {
            DamageHeat += Time.deltaTime * HeatUpFactor;
        }
        DamageHeat = Mathf.Clamp01(DamageHeat);
        // Heat 0 shows DefaultColor, heat 1 shows the scaled HeatColor, and heat 0.5 shows halfway
        // between them.
        mFlashEffect.BaseColor = Color.Lerp(mFlashEffect.DefaultColor, HeatColor * mFlashEffect.HeatDamageColorFactor, DamageHeat);
        if(DamageHeat <= 0.02f)
        {
            mFlashEffect.BaseColor = mFlashEffect.DefaultColor;
            StopAllCoroutines();
            Destroy(this);
        }
        else if(DamageHeat >= 0.98f && mDamageCR == null)
        {
            mDamageCR = StartCoroutine(InflictDamage());
        }
    }

    private void CleanUpList()
    {
        // Walking backwards lets RemoveAt drop entries without skipping the one that slides into
        // the freed index.
        for (int i = Puddles.Count - 1; i >= 0; i--)
        {
            if (Puddles[i] == null || !Puddles[i].gameObject.activeSelf)
            {
                Puddles.RemoveAt(i);
            }
            else
            {
                Collider c = Puddles[i].GetComponent<Collider>();
                if (!c.enabled)
                {
                    Puddles.RemoveAt(i);
                }
            }
        }
    }

    private IEnumerator InflictDamage()
    {
        // Heat is rechecked after each DamageInterval wait, so damage stops at the first check
        // after heat drops below 0.98.
        while(DamageHeat >= 0.98f)
        {
            mVehicleDamageable.Damage(InflictedDamage, PuddleOwner, false, true, false, true);
            yield return new WaitForSeconds(DamageInterval);
        }
        mDamageCR = null;
    }
}
