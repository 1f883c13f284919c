// "vidcarrot": the intro video. VideoPlayerInitializer plays it (a blank placeholder), then loads the start
// screen through the loading screen.
using UnityEngine;

public static class VidcarrotScene
{
    public static void Build()
    {
        GameObject camera = UiKit.Root("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";

        GameObject video = UiKit.Root("VideoPlayer");
        VideoPlayerInitializer player = video.AddComponent<VideoPlayerInitializer>();
        player.VideoPath = "intro.mp4";
        player.MasterMixer = UiKit.Mixer;
        player.VideoAudio = UiKit.BlankClip("intro_audio", 2f);
        player.LoadSceneAfterVideo = "startScreen";
        // What the video renders on; hidden once playback stops.
        UiKit.Rect("VideoScreen", video.transform, typeof(UnityEngine.UI.RawImage));

        camera.SetActive(true);
        video.SetActive(true);
    }
}
