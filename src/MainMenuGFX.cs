/*
 * On each enable, sets the small logo to transparent at half scale and then runs StartGame.
 * StartGame plays the sounds, fires the "open" animator trigger and, after a 1.2 s delay, scales
 * the logo to 0.8 with an elastic ease while fading it in over 0.2 s. It also sets the static
 * AnimationTriggeredOnce flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuGFX : MonoBehaviour {
	public static bool AnimationTriggeredOnce = false;

    public GameObject panelAnim, panelFull, panelRipped, panelBuggy;
    public Animator myAnim;

    AudioSource animSound;

    public GameObject LogoSmall;

    public float testTime = 1;
	public int testVib = 10;
	public int testRand = 90;
	public Vector3 testDir = new Vector3(20,10,0);

    void OnEnable()
    {
        animSound = GetComponent<AudioSource>();
        LogoSmall.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        LogoSmall.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        StartGame();
    }

    public void StartGame()
    {
        if (MenuSoundPlayer.instance != null)
            MenuSoundPlayer.instance.PlayDing();
        // The clip on this object's AudioSource starts 0.1 s after the ding.
        animSound.PlayDelayed(0.1f);

        myAnim.SetTrigger("open");
		LogoSmall.transform.DOScale( new Vector3( 0.8f, 0.8f, 1f) , 1f).SetEase(Ease.OutElastic).SetDelay(1.20f);
		LogoSmall.GetComponent<Image>().DOFade(1,0.2f).SetDelay(1.20f);

        AnimationTriggeredOnce = true;
    }

    private void ShowElement(GameObject _element, bool _show)
    {
        _element.SetActive(_show);
    }
}
