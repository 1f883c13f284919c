/*
 * Scrolls a credits panel upward with a linear DOTween tween whenever it is enabled. With Repeat
 * it restarts the scroll on a fixed period; otherwise it scrolls once and then restores the music
 * and cancels the parent SubMenu. Disabling kills the tween, resets the position and cancels both
 * pending invokes. On enable it also sets the volume of an optional audio sequence from the mixer
 * levels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System.Collections;

using DG.Tweening;

public class CreditRoll : MonoBehaviour {

	public float ScrollDuration;
    public bool Repeat;
    public AudioSource Sequence;
    public AudioMixerGroup MusicMixer;
    public AudioMixerGroup FXMixer;

    private RectTransform mRt;

    private void OnEnable()
    {
        mRt = GetComponent<RectTransform>();

        if (Repeat)
        {
            // The period adds half a second, so each pass (a 0.1 s start wait plus ScrollDuration)
            // can finish first; ScrollDuration 20 restarts every 20.5 s.
            InvokeRepeating("StartScrolling", 0f, ScrollDuration + 0.5f);
        }
        else
        {
            StartScrolling();

            Invoke("ScrollingFinished", ScrollDuration + 0.5f);
        }

        CheckAndEnableSequence();
    }

    private void ScrollingFinished()
    {
        if (MusicManager.instance != null)
        {
            MusicManager.instance.SwitchBetweenAlternativeMusic(false);
        }
      
        // Requires a SubMenu component on the parent object.
        transform.parent.gameObject.GetComponent<SubMenu>().CancelMenu();
    }

    private void OnDisable()
    {
        mRt.DOKill();
        mRt.anchoredPosition = new Vector2(0, 0);
        
        CancelInvoke("StartScrolling");
        CancelInvoke("ScrollingFinished");
    }

    private void StartScrolling()
    {
        mRt.anchoredPosition = new Vector2(0, 0);
        mRt.DOKill(true);
        // Waits 0.1 s before tweening, after the position has been reset to the start.
        StartCoroutine(waitForScroll(0.1f));
    }
    
    private IEnumerator waitForScroll(float time)
    {
        yield return new WaitForSeconds(time);

        mRt.DOAnchorPosY(getScrollDistance(), ScrollDuration).SetEase(Ease.Linear);
    }

    float getScrollDistance()
    {
        // Target Y is the panel height plus 1080; a panel 3000 high scrolls to 4080.
        return mRt.sizeDelta.y + 1080;
    }

    void CheckAndEnableSequence()
    {
        // FXMixer is tested through Unity's implicit object-to-bool check.
        if(Sequence != null && MusicMixer != null && FXMixer)
        {
            float mLvl;
            MusicMixer.audioMixer.GetFloat("MusicVolume", out mLvl);

            float fxLvl;
            FXMixer.audioMixer.GetFloat("FXVolume", out fxLvl);
            
            // The sequence is audible, at 0.07, only when both mixer levels are below -79, for
            // example both at -80; otherwise it is silenced.
            if(mLvl < -79f && fxLvl < -79f)
            {
                Sequence.volume = 0.07f;
            }
            else
            {
                Sequence.volume = 0f;
            }
        }
    }
}
