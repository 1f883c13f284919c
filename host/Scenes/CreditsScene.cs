// "cutscene_credits", after the last boss: a black overlay fades out, the credits roll, and the preloaded
// main menu opens when they end or on Submit / Cancel.
using UnityEngine;
using UnityEngine.UI;

public static class CreditsScene
{
    public static void Build()
    {
        GameObject camera = UiKit.Root("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        GameObject canvas = UiKit.Root("CreditsCanvas", typeof(RectTransform), typeof(Canvas));
        GameObject credits = UiKit.Rect("Credits", canvas.transform);
        credits.SetActive(false);
        SubMenu sub = credits.AddComponent<SubMenu>();
        MainMenuScene.MakeCreditRoll(credits.transform);

        Image overlay = UiKit.Rect("FadeIn", canvas.transform).AddComponent<Image>();
        overlay.color = Color.black;
        CreditsFadeIn fade = overlay.gameObject.AddComponent<CreditsFadeIn>();
        fade.Credits = credits;
        // The roll's end closes the credits, which leaves for the main menu.
        sub.OnCancel.AddListener(fade.Leave);

        camera.SetActive(true);
        canvas.SetActive(true);
    }
}
