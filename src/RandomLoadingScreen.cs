/*
 * Loading-screen hint display. Start picks a random image, fills a bag of unseen hint positions
 * and shows the first hint, and each Primary Menu press from any player shows the next. Hints are
 * drawn from the bag without repeats until it is empty, then at random. Each hint's localized text
 * is shown with the sprite named by its entry in the parallel index table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// not really random. Every hint is shown once before any hint repeats; each hint picks its matching loading image.
/// </summary>
public class RandomLoadingScreen : MonoBehaviour
{
    public Sprite[] loadingImages;
    public Image loadingImage;
    public TMP_Text LoadingHint_TMP;
    /// <summary>
    /// Hint ids; position i here pairs with position i of loadingHintSpriteIndexForString.
    /// </summary>
    private StringIdentifier[] loadingHintStringIDs = new[]
    {
        StringIdentifier.LoadingScene_Hint1,
        StringIdentifier.LoadingScene_Hint2,
        StringIdentifier.LoadingScene_Hint3,
        StringIdentifier.LoadingScene_Hint4,
        StringIdentifier.LoadingScene_Hint5,
        StringIdentifier.LoadingScene_Hint6,
        StringIdentifier.LoadingScene_Hint7,
        StringIdentifier.LoadingScene_Hint8,
        StringIdentifier.LoadingScene_Hint9,
        StringIdentifier.LoadingScene_Hint10,
        StringIdentifier.LoadingScene_Hint11,
        StringIdentifier.LoadingScene_Hint12,
        StringIdentifier.LoadingScene_Hint13,
        StringIdentifier.LoadingScene_Hint14,
        StringIdentifier.LoadingScene_Hint15,
        StringIdentifier.LoadingScene_Hint16,
        StringIdentifier.LoadingScene_Hint17,
        StringIdentifier.LoadingScene_Hint18,
        StringIdentifier.LoadingScene_Hint19,
        StringIdentifier.LoadingScene_Hint20,
        StringIdentifier.LoadingScene_Hint21,
        StringIdentifier.LoadingScene_Hint22,
        StringIdentifier.LoadingScene_Hint23,
        StringIdentifier.LoadingScene_Hint24,
        StringIdentifier.LoadingScene_Hint25,
        StringIdentifier.LoadingScene_Hint26,
        StringIdentifier.LoadingScene_Hint27,
        StringIdentifier.LoadingScene_Hint28,
        StringIdentifier.LoadingScene_Hint29,
        StringIdentifier.LoadingScene_Hint30,
        StringIdentifier.LoadingScene_Hint31,
        StringIdentifier.LoadingScene_Hint32,
        StringIdentifier.LoadingScene_Hint33,
        StringIdentifier.LoadingScene_Hint34,
        StringIdentifier.LoadingScene_Hint35,
        StringIdentifier.LoadingScene_Hint36,
        StringIdentifier.LoadingScene_Hint37,
        StringIdentifier.LoadingScene_Hint38,
        StringIdentifier.LoadingScene_Hint39,
        StringIdentifier.LoadingScene_Hint40,
        StringIdentifier.LoadingScene_Hint41,
        StringIdentifier.LoadingScene_Hint42,
    };
    /// <summary>
    /// Index into loadingImages for each hint, by position. Both tables must stay the same length,
    /// or sprites are no longer chosen per hint.
    /// </summary>
    private static readonly int[] loadingHintSpriteIndexForString = new[]
    {
        8,
        9,
        8,
        1,
        5,
        7,
        5,
        1,
        1,
        9,
        1,
        9,
        1,
        9,
        1,
        5,
        8,
        8,
        6,
        10,
        7,
        9,
        9,
        1,
        6,
        7,
        9,
        9,
        6,
        8,
        5,
        4,
        6,
        5,
        3,
        1,
        2,
        9,
        5,
        5,
        8,
        0,
    };
    /// <summary>
    /// Bag of hint positions not yet shown; NextHint removes each one it draws.
    /// </summary>
    private List<int> unseenTipIndices = new List<int>();

    private void Start()
    {
        // A random image is set first, so one still shows when the tables differ in length or a
        // hint's index is out of range. With int arguments, Random.Range excludes the upper bound.
        int spriteIndex = Random.Range(0, loadingImages.Length);
        loadingImage.sprite = loadingImages[spriteIndex];

        // populate list of indices of hints that aren't displayed yet
        for (int i = 0; i < loadingHintStringIDs.Length; ++i)
        {
            unseenTipIndices.Add(i);
        }

        if (loadingHintStringIDs.Length != loadingHintSpriteIndexForString.Length)
        {
            // On a mismatch, hints still show; only the per-hint sprite choice is skipped.
            Debug.LogError("LoadingScreen: The list of hints and list of sprite indices aren't bijective! Using random loading screen.");
        }

        NextHint();
    }

    private void Update()
    {
        // Each press also plays the back sound inside NextHint.
        if (PressureInputManager.AnyPlayer.GetButtonDown("Primary Menu"))
        {
            NextHint();
        }
    }

    public void NextHint()
    {
        if (MenuSoundPlayer.instance != null)
        {
            MenuSoundPlayer.instance.PlayBack();
        }

        // pick hint
        int currentHintIndex;
        if (unseenTipIndices.Count > 0)
        {
            // pick a random hint that wasn't shown yet
            int correspondingItemIndex = Random.Range(0, unseenTipIndices.Count);
            // Because each draw is removed from the bag, the 42 hints each appear once in the
            // first 42 calls.
            currentHintIndex = unseenTipIndices[correspondingItemIndex];
            unseenTipIndices.RemoveAt(correspondingItemIndex);  // remove this index so we won't use it again (since every hint is displayed only once)
        }
        else
        {
            // all hints were shown, pick any
            currentHintIndex = Random.Range(0, loadingHintStringIDs.Length);
        }

        string langString = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(this.loadingHintStringIDs[currentHintIndex]);
        if (LoadingHint_TMP != null)
        {
            LoadingHint_TMP.text = langString;
        }

        if (loadingHintStringIDs.Length == loadingHintSpriteIndexForString.Length)
        {
            int spriteIndex = loadingHintSpriteIndexForString[currentHintIndex];
            // An out-of-range entry is logged and leaves the previous sprite on screen.
            if (spriteIndex < 0 || spriteIndex >= loadingImages.Length)
            {
                Debug.LogError("LoadingScreen: The list of sprite indices contains an entry which is out of range! Index: " + currentHintIndex + ", value: " + spriteIndex);
            }
            else
            {
                loadingImage.sprite = loadingImages[spriteIndex];
            }
        }
    }
}
