/*
 * Starts six endless fade loops on the first six bulb images, each starting 0.2 seconds after the
 * one before. The bulbs pulse in a chase along the BulbAnim curve. BulbsOn needs at least six
 * entries.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineBulbs : MonoBehaviour {

    public List<Image> BulbsOn;

    public AnimationCurve BulbAnim;

    // Use this for initialization
    void Start () {
		BulbsOn[0].DOFade(1, 2).SetLoops(-1).SetEase(BulbAnim);
        BulbsOn[1].DOFade(1, 2).SetLoops(-1).SetEase(BulbAnim).SetDelay(0.2f);
        BulbsOn[2].DOFade(1, 2).SetLoops(-1).SetEase(BulbAnim).SetDelay(0.4f);
        BulbsOn[3].DOFade(1, 2).SetLoops(-1).SetEase(BulbAnim).SetDelay(0.6f);
		BulbsOn[4].DOFade(1, 2).SetLoops(-1).SetEase(BulbAnim).SetDelay(0.8f);
		BulbsOn[5].DOFade(1, 2).SetLoops(-1).SetEase(BulbAnim).SetDelay(1);
    }
}
