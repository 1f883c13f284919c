/*
 * A keypad-driven test harness for DialogueSystem. Keys 1 to 3 queue three-second lines with
 * different portraits. Key 4 toggles a long-running line: the first press queues it and stores its
 * ID, and the next press finishes it by that ID.
 */
using UnityEngine;

public class DialogueTester : MonoBehaviour
{
    /// <summary>
    /// -1 means no long-running line is queued; QueueDialogue IDs start at 0, so they never equal
    /// it.
    /// </summary>
    private int dauerDialogID = -1;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            DialogueSystem.Instance.QueueDialogue(StringIdentifier.Tutorial_Message_1, "ED2", 3f);
        }

        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            DialogueSystem.Instance.QueueDialogue(StringIdentifier.Tutorial_Message_7, "ED1", 3f);
        }

        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            DialogueSystem.Instance.QueueDialogue(StringIdentifier.LoadingScene_Hint11, "ED1", 3f);
        }

        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            if (dauerDialogID == -1)
            {
                dauerDialogID = DialogueSystem.Instance.QueueDialogue(StringIdentifier.Tutorial_Message_8, "ED3", 99999f);
            }
            else
            {
                DialogueSystem.Instance.FinishDialogue(dauerDialogID);
                dauerDialogID = -1;
            }
        }
    }
}
