// The LostControllerCanvas: the overlay dialogs (lost controller, sign-in, connection failed, age rating
// failed, completed), each inactive until LostControllerCanvas shows it. It keeps itself across scene loads.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class LostControllerDialogs
{
    public static GameObject Build()
    {
        GameObject root = UiKit.Root("LostControllerCanvas", typeof(RectTransform), typeof(Canvas));
        Transform t = root.transform;
        LostControllerCanvas canvas = root.AddComponent<LostControllerCanvas>();

        // Each dialog's widgets are parented to its backdrop, so showing or hiding the backdrop
        // shows or hides all of them.
        canvas.LostControllerDialogue = Dialogue("LostControllerDialogue", t);
        canvas.ConnectControllerText = UiKit.Rect("ConnectControllerText", canvas.LostControllerDialogue).AddComponent<TextMeshProUGUI>();

        canvas.SignInDialogue = Dialogue("SignInDialogue", t);
        canvas.SignInText = UiKit.Rect("SignInText", canvas.SignInDialogue).AddComponent<TextMeshProUGUI>();
        canvas.SignInButton = UiKit.Button("SignInButton", canvas.SignInDialogue);
        canvas.ContinueButton = UiKit.Button("ContinueButton", canvas.SignInDialogue);
        // The continue button's label starts empty.
        UiKit.Label("Label", canvas.ContinueButton.transform, "");

        canvas.ConnectionFailedDialogue = Dialogue("ConnectionFailedDialogue", t);
        // Several dialogs have a child named "BackButton", so a lookup by that name has to start
        // from the owning dialog.
        canvas.ConnectionFailedBackButton = UiKit.Button("BackButton", canvas.ConnectionFailedDialogue);
        canvas.AgeRatingFailedDialogue = Dialogue("AgeRatingFailedDialogue", t);
        canvas.AgeRatingBackButton = UiKit.Button("BackButton", canvas.AgeRatingFailedDialogue);

        canvas.CompletedDialogue = Dialogue("CompletedDialogue", t);
        canvas.CompletedText = UiKit.Rect("CompletedText", canvas.CompletedDialogue).AddComponent<TextMeshProUGUI>();
        canvas.CompletedBackButton = UiKit.Button("BackButton", canvas.CompletedDialogue);
        return root;
    }

    // A dialog's backdrop, hidden until shown.
    private static RectTransform Dialogue(string name, Transform parent)
    {
        Image backdrop = UiKit.Picture(name, parent);
        // The backdrop is the dialog's root, and every dialog starts hidden.
        backdrop.gameObject.SetActive(false);
        return backdrop.rectTransform;
    }
}
