/*
 * Shows queued dialogue lines one at a time in a speech bubble with a portrait. QueueDialogue
 * appends an element with an increasing ID, and only the front element is displayed. Update counts
 * down the front element's time and, when it runs out, removes it and shows the next one, or hides
 * everything once the queue is empty. FinishDialogue removes an element by ID early and redraws
 * only if it was the front. Each display waits one frame so the bubble can be sized to the
 * rendered text.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using DG.Tweening;

public class DialogueSystem : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; a later instance replaces it after logging a warning.
    /// </summary>
    public static DialogueSystem Instance;

    [System.Serializable]
    public struct DialogueImageType
    {
        public string Name;
        public Sprite Image;
    }

    public TextMeshProUGUI DialogueTextField;
    public Image DialogueImage;

    public RectTransform SpeechBubble;

    /// <summary>
    /// Searched by Name in FindImage, where the first matching entry wins.
    /// </summary>
    public DialogueImageType[] DialogueImageTypes;

    private class DialogueElement
    {
        public StringIdentifier DialogueStringID;
        public string ImageType;
        
        /// <summary>
        /// Counted down by Update only while this element is at the front.
        /// </summary>
        public float RemainingDisplayTime;

        public int ID;
    }

    /// <summary>
    /// Next ID to hand out; ClearDialogueQueue resets it to 0, so IDs can repeat after a clear.
    /// </summary>
    private int currentQueueID = 0;
    private List<DialogueElement> dialogueQueue = new List<DialogueElement>();

    void Awake()
    {
        if (Instance != null)
        {
            Debug.LogWarning("Warning, there are is another DialogueSystem already instantiated!");
        }
        Instance = this;
    }

    void Start()
    {
        // Starts the portrait below view at -300 and the bubble at zero scale; ShowResizedBubble
        // animates both in.
        DialogueImage.rectTransform.anchoredPosition = new Vector2(220f, -300f);
        SpeechBubble.transform.localScale = Vector3.zero;
    }

    //returns ID to finish dialogue
    public int QueueDialogue(StringIdentifier stringID, string imageType, float displayTime = 99999)
    {
        // IDs run 0, 1, 2 and so on; the default 99999 s keeps a line up until FinishDialogue
        // removes it.
        DialogueElement element = new DialogueElement()
        {
            ID = currentQueueID,
            DialogueStringID = stringID,
            ImageType = imageType,
            RemainingDisplayTime = displayTime
        };
        currentQueueID++;

        dialogueQueue.Add(element);

        // A line is shown immediately only when the queue was empty; otherwise it waits until the
        // lines ahead of it are removed.
        if (dialogueQueue.Count == 1)
        {
            DisplayQueueFront();
        }

        return element.ID;
    }

    public void ClearDialogueQueue()
    {
        // Resets only the queue and the ID counter; the bubble and portrait keep their current
        // state.
        currentQueueID = 0;
        dialogueQueue.Clear();
    }

    public void FinishDialogue(int dialogueID)
    {
        // An unknown ID finds no match and changes nothing; removing a non-front element leaves
        // the display untouched.
        for (int i = 0; i < dialogueQueue.Count; i++)
        {
            if (dialogueQueue[i].ID == dialogueID)
            {
                dialogueQueue.RemoveAt(i);
                if (i == 0)
                {
                    // hide bubble and show next bubble
                    if (dialogueQueue.Count > 0)
                    {
                        DisplayQueueFront();
                    }
                    else
                    {
                        HideDialogueCompletely();
                    }
                }
                break;
            }
        }
    }

    private void DisplayQueueFront()
    {
        if (dialogueQueue.Count > 0)
        {
            DialogueElement element = dialogueQueue[0];

            // The text comes from LocalizationManager with a null key category.
            DialogueTextField.text = GenericSingletonBehaviour<LocalizationManager>.Instance.GetLocalizedString(element.DialogueStringID, default(KeyTipManager.KeyCategory?));

            Sprite sprite = FindImage(element.ImageType);
            // When no sprite is found, an error is logged and the previous portrait stays.
            if (sprite == null)
            {
                Debug.LogError("Couldn't get sprite for dialogue panel. " + element.ImageType);
            }
            else
            {
                DialogueImage.sprite = sprite;
            }

            StartCoroutine(ShowResizedBubble());
        }
    }

    private IEnumerator ShowResizedBubble()
    {
        // Waits one frame so TextMeshPro has laid out the new text before GetRenderedValues
        // measures it.
        yield return 0;

        Vector2 renderedSize = DialogueTextField.GetRenderedValues();
        float textReqHeight = renderedSize.y;
        // The width stays 890; a text 60 high gives a height of 110, and one 200 high gives 240.
        if (textReqHeight < 80f)
        {
            SpeechBubble.sizeDelta = new Vector2(890f, 110f);
        }
        else
        {
            SpeechBubble.sizeDelta = new Vector2(890f, textReqHeight + 40f);
        }

        SpeechBubble.DOKill();
        SpeechBubble.DOScale(Vector3.one, 0.3f).SetDelay(0.1f).SetEase(Ease.OutBack);

        DialogueImage.rectTransform.DOKill();
        // If the portrait already rests at -10, consecutive lines leave it in place; otherwise it
        // snaps to -300 and springs up.
        if (DialogueImage.rectTransform.anchoredPosition.y != -10f)
        {
            DialogueImage.rectTransform.DOKill();
            DialogueImage.rectTransform.anchoredPosition = new Vector2(220f, -300f);
            DialogueImage.rectTransform.DOAnchorPosY(-10f, 0.3f)
                .SetEase(Ease.OutBack, 0.8f);
        }
    }

    public void HideDialogueCompletely()
    {
        DialogueImage.rectTransform.DOKill();
        // The portrait drops after a 0.5 s delay, while the bubble shrinks over the same 0.5 s.
        DialogueImage.rectTransform.DOAnchorPosY(-300f, 0.1f)
            .SetDelay(0.5f).SetEase(Ease.InBack, 0.8f);

        SpeechBubble.DOKill();
        SpeechBubble.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
    }

    Sprite FindImage(string name)
    {
        for (int i = 0; i < DialogueImageTypes.Length; i++)
        {
            if (DialogueImageTypes[i].Name == name)
            {
                return DialogueImageTypes[i].Image;
            }
        }
        // A null result makes DisplayQueueFront log an error.
        return null;
    }

    void Update()
    {
        if (dialogueQueue.Count > 0)
        {
            // Uses scaled time, so the countdown pauses when Time.timeScale is 0.
            dialogueQueue[0].RemainingDisplayTime -= Time.deltaTime;
            if (dialogueQueue[0].RemainingDisplayTime < 0)
            {
                dialogueQueue.RemoveAt(0);
                // hide bubble and show next bubble
                if (dialogueQueue.Count > 0)
                {
                    DisplayQueueFront();
                }
                else
                {
                    HideDialogueCompletely();
                }
            }
        }
    }
}
