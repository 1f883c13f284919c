/*
 * Arms a suicide enemy EnableExplosionStatusTime seconds after it is enabled: its health drops to
 * 1 and its animation and sound start. Once armed, a hostile one blows itself up when it touches a
 * player or a player shield. If the AI is not immune to love and a living player holds a LoveRay
 * power-up, it does not explode. After SetFriendly it explodes on enemies instead, and is retagged
 * and recolored as the player's.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DynaMite : MonoBehaviour
{
    public Animator ChassisAnim;
    public GameObject FriendlyExplosion;
    public float EnableExplosionStatusTime;

    public AudioSource dynaMiteAudioSource;

    AIBase _aIBase;
    Damageable _dmg;
    bool _active;
    bool _friendly;

    void OnEnable() {
        if (_dmg == null) {
            _dmg = GetComponent<Damageable>();
        }

        if (_aIBase == null) {
            _aIBase = GetComponent<AIBase>();
        }

        // Arming is scheduled anew on each enable. Until it fires, _active stays false and no
        // contact sets it off.
        Invoke("InitAnimation", EnableExplosionStatusTime);
    }

    void InitAnimation()
    {
        ChassisAnim.SetTrigger("init");

        if (_dmg == null) {
            _dmg = GetComponent<Damageable>();
        }
        // At health 1 any damage kills it once it is armed.
        _dmg.Health = 1f;
        _active = true;

        dynaMiteAudioSource.Play();
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!_friendly && collider.CompareTag("playerShield") && _active)
        {
            if (_aIBase.ImmuneToLove || !HasPlayerActiveLoveRay()) {
                _dmg.Die(Damageable.DamageType.unknown, true, false);
            }
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if(_friendly) {
            if (col.gameObject.CompareTag("enemy") && _active)
            {
                _dmg.Die(Damageable.DamageType.unknown, true, false);
            }
        } else {
            if (col.gameObject.CompareTag("player") && _active)
            {
                if (_aIBase.ImmuneToLove || !HasPlayerActiveLoveRay()) {
                    _dmg.Die(Damageable.DamageType.unknown, true, false);
                }
            }
        }
        
    }

    bool HasPlayerActiveLoveRay() {
        // check if player 1
        PowerUp powerUp = null;
        if(PlayerInformation.PlayerOneAlive) {
            powerUp = PlayerInformation.playerOne.gameObject.GetComponent<PowerUp>();
            // Player one is checked first. If their power-up is not a LoveRay, player two's
            // power-up, when alive, decides the result.
            if ((bool)powerUp && powerUp.Params.PUType == PowerUp.PowerUpType.LoveRay) return true;
        }
        if(PlayerInformation.PlayerTwoAlive) {
            powerUp = PlayerInformation.playerTwo.gameObject.GetComponent<PowerUp>();
        }
        return ((bool)powerUp && powerUp.Params.PUType == PowerUp.PowerUpType.LoveRay);
    }



    public void SetFriendly()
    {
        _friendly = true;
        Debug.Log("set friendly " + gameObject);
        StartCoroutine(ChangeColorInvokeable());

        var sd = GetComponent<VehicleDestroyAnimation>();
        if (sd != null)
        {
            // Only the first explosion entry is replaced with the friendly explosion.
            sd.SpawnOnExplosion[0] = FriendlyExplosion;
        }

        var ts = gameObject.GetComponentsInChildren<Transform>();
        // The root and every child tagged "enemy" are retagged "player", so enemy-facing checks
        // treat it as the player's.
        gameObject.tag = "player";
        foreach (var t in ts)
        {
            if (t.gameObject.CompareTag("enemy"))
            {
                t.gameObject.tag = "player";
            }
        }
    }

    IEnumerator ChangeColorInvokeable()
    {
        // The recolor waits two frames before finding the flash effect.
        yield return null;
        yield return null;
        var flash = gameObject.GetComponentInChildren<FlashEffect>();
        if (flash != null)
        {
            flash.DefaultColor = PowerUp.friendlyColor;
            flash.BaseColor = PowerUp.friendlyColor;
        }
    }
}
