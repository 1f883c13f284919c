/*
 * Saves screenshots to the persistent data folder and can stamp the bottom pixel row of the PNG
 * with encoded metadata: a fixed header string, scene name, camera pose, a caller's x/y point, a
 * message and the assembly version. Captures run as a coroutine that hides the game console for
 * the captured frame. After a wait for the file to be written, it can reopen the PNG, overwrite
 * row 0 and save it again. When the game starts with --debug-mode, two input buttons trigger plain
 * or supersized captures without metadata.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Takes a screenshot of the game and embeds meta data into it. Not to be confused with crash report meta data.
/// </summary>
public class ScreenGrabber : MonoBehaviour
{
	public static ScreenGrabber instance;
	
    // a factor of 2 quadruples the pixel count, so the graphics look much better
    public int SuperSizeFactor = 4;
    private bool _debugMode = false;

    void Awake()
    {
        instance = this;

        // check if the game was started with the debug mode command line arg
        _debugMode = false;
        // Only the exact argument --debug-mode enables the capture buttons in Update.
        var args = System.Environment.GetCommandLineArgs();
        foreach (string arg in args)
        {
            if (arg == "--debug-mode")
            {
                _debugMode = true;
                break;
            }
        }
    }

    void Update()
    {
        // GrabScreen is checked first, so if both buttons go down in the same frame only the
        // normal-size capture runs.
        if (_debugMode && PressureInputManager.AnyPlayer != null)
        {
            if (PressureInputManager.AnyPlayer.GetButtonDown("GrabScreen"))
            {
                CaptureScreenWithoutAnnotation();
            }
            else if (PressureInputManager.AnyPlayer.GetButtonDown("GrabScreenSupersize"))
            {
                CaptureScreenWithoutAnnotation(SuperSizeFactor);
            }
        }
    }

    static string NextScreenshotPath()
    {
        // The millisecond timestamp gives distinct names to captures taken in different
        // milliseconds.
        return Application.persistentDataPath + "/screenshot_" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".png";
    }

    /// <summary>
    /// x and y default to -1 and are stored in the metadata exactly as given.
    /// </summary>
    public void CaptureScreen(string annotation = "", int x = -1, int y = -1)
    {
        string path = NextScreenshotPath();
        
        StartCoroutine(CaptureWithHiddenConsole(path, true, 1, annotation, x, y));

        Debug.Log("ScreenGrabber: saving screenshot to: " + path);
    }

    public void CaptureScreenWithoutAnnotation(int superSize = 1)
    {
        string path = NextScreenshotPath();
        
        StartCoroutine(CaptureWithHiddenConsole(path, false, superSize));

        Debug.Log("ScreenGrabber: saving screenshot to: " + path);
    }

    /// <summary>
    /// Hides the console and waits one frame so the rendered frame no longer shows the panel, then
    /// captures. It waits a fixed second before restoring the console and annotating, because
    /// annotation reads the saved file back from disk.
    /// </summary>
    IEnumerator CaptureWithHiddenConsole(string path, bool annotate = true, int superSize = 1, string annotation = "", int x = -1, int y = -1)
    {
        if (GameConsole.instance != null)
            GameConsole.instance.ConsolePanel.SetActive(false);

        yield return null;

        Application.CaptureScreenshot(path, superSize);

        // generous waiting time to account for super-sized screenshots
        yield return new WaitForSeconds(1.0f);

        if (GameConsole.instance != null)
            GameConsole.instance.ConsolePanel.SetActive(true);

        if (annotate)
        {
            AddAnnotationToScreenshot(path, annotation, x, y);
        }
    }

    /// <summary>
    /// Adds annotation meta data to screenshot
    /// </summary>
    public static void AddAnnotationToScreenshot(string path, string annotation = "", int x = -1, int y = -1)
    {
        // A missing file is logged, not thrown, for example when writing the capture takes longer
        // than the wait.
        if (File.Exists(path))
        {
            byte[] PNG_HEADER = new byte[]
            {
                137, 80, 78, 71, 13, 10, 26, 10
            };

            var br = new BinaryReader(File.OpenRead(path));
            // After these 16 bytes the reader sits on the two big-endian values the code uses as
            // width and height. The PNG_HEADER comparison checks only the start of the buffer.
            byte[] header = br.ReadBytes(16);

            if (CarrotHelper.StartsWith(header, PNG_HEADER))
            {
                int width = CarrotHelper.ReadBigEndianInt32(br);
                int height = CarrotHelper.ReadBigEndianInt32(br);

                // reset reader
                br.BaseStream.Seek(0, SeekOrigin.Begin);

                var image = new Texture2D(width, height);
                // The whole file is decoded again from the beginning. Width and height serve only
                // to create the texture and to size the metadata row.
                image.LoadImage(CarrotHelper.ReadAllBytes(br));
                br.Close();

                var annotationPixels = GenerateScreenShotInfo(x, y, annotation);
                var pixels = new List<Color32>(annotationPixels);
                // Pads the metadata to exactly one row of width pixels, so the metadata must be no
                // longer than the image width.
                pixels.AddRange(new Color32[width - annotationPixels.Length]); // fill rest with black
                
                // Row 0 of a Unity texture is the bottom row, so the metadata replaces the bottom
                // line of the screenshot.
                image.SetPixels32(0, 0, width, 1, pixels.ToArray());
                image.Apply();

                var pngData = image.EncodeToPNG();

                var bw = new BinaryWriter(File.OpenWrite(path));
                bw.Write(pngData);
                bw.Close();
            }
            else
            {
                br.Close();
                Debug.LogError("ScreenGrabber: file doesn't start with PNG header: " + path);
            }
        }
        else
        {
            Debug.LogError("ScreenGrabber: cannot find file: " + path);
        }
    }

    /// <summary>
    /// Does the same stamping for PNG data held in memory, passed through a fixed temporary file in
    /// persistentDataPath, with x and y recorded as 0. Input that does not start with PNG_HEADER is
    /// returned unchanged.
    /// </summary>
    public static byte[] AddAnnotationToScreenshotBytes(byte[] screenshotData, string annotation = "")
    {
        // write data to file
        var path = Application.persistentDataPath + "/screenshot_tmp";
        var bw = new BinaryWriter(File.OpenWrite(path));
        bw.Write(screenshotData);
        bw.Close();

        byte[] PNG_HEADER = new byte[]
        {
            137, 80, 78, 71, 13, 10, 26, 10
        };

        var br = new BinaryReader(File.OpenRead(path));
        byte[] header = br.ReadBytes(16);

        if (CarrotHelper.StartsWith(header, PNG_HEADER))
        {
            int width = CarrotHelper.ReadBigEndianInt32(br);
            int height = CarrotHelper.ReadBigEndianInt32(br);

            // reset reader
            br.BaseStream.Seek(0, SeekOrigin.Begin);

            var image = new Texture2D(width, height);
            image.LoadImage(CarrotHelper.ReadAllBytes(br));
            br.Close();

            var annotationPixels = GenerateScreenShotInfo(0, 0, annotation);
            var pixels = new List<Color32>(annotationPixels);
            pixels.AddRange(new Color32[width - annotationPixels.Length]); // fill rest with black

            image.SetPixels32(0, 0, width, 1, pixels.ToArray());
            image.Apply();

            var pngData = image.EncodeToPNG();

            bw = new BinaryWriter(File.OpenWrite(path));
            bw.Write(pngData);
            bw.Close();

            return pngData;
        }
        br.Close();
        return screenshotData;
    }

    /// <summary>
    /// Fields are written in this order: header, scene-name byte length, scene name, camera
    /// position, camera rotation, x, y, message byte length, message, version byte length, version.
    /// A reader must take them in the same order and use the length pixels to find where each
    /// string ends. ASCII encoding turns non-ASCII characters into '?'.
    /// </summary>
    static Color32[] GenerateScreenShotInfo(int x = -1, int y = -1, string message = "(no annotation)")
    {
        // Camera pose comes from Camera.main, or else from FollowTargetCamera.GameCamera, or else
        // zero vectors are written.
        Transform cameraTransform = null;
        if (Camera.main != null)
        {
            cameraTransform = Camera.main.transform;
        }
        else if (FollowTargetCamera.GameCamera != null)
        {
            cameraTransform = FollowTargetCamera.GameCamera.transform;
        }

        List<Color32> meta = new List<Color32>();
        byte[] header = System.Text.Encoding.ASCII.GetBytes("Pressure!");
        byte[] sceneName = System.Text.Encoding.ASCII.GetBytes(SceneManager.GetActiveScene().name);
        byte[] messageData = System.Text.Encoding.ASCII.GetBytes(message);
        Color32[] headerPixels = header.ToColor32Array();
        Color32[] sceneNamePixels = sceneName.ToColor32Array();
        Color32[] cameraPositionPixels = Vector3.zero.ToColor32Array();
        Color32[] cameraRotationPixels = Vector3.zero.ToColor32Array();
        if (cameraTransform != null)
        {
            cameraPositionPixels = cameraTransform.position.ToColor32Array();
            cameraRotationPixels = cameraTransform.rotation.ToColor32Array();
        }
        Color32[] messagePixels = messageData.ToColor32Array();

        // The version string is the executing assembly's version number.
        string versionString = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        byte[] versionData = System.Text.Encoding.ASCII.GetBytes(versionString);
        Color32[] versionPixels = versionData.ToColor32Array();
        meta.AddRange(headerPixels);
        meta.Add(sceneName.Length.ToColor32());
        Debug.Log("level name pixel length: " + sceneNamePixels.Length);
        meta.AddRange(sceneNamePixels);
        meta.AddRange(cameraPositionPixels);
        meta.AddRange(cameraRotationPixels);
        meta.Add(x.ToColor32());
        meta.Add(y.ToColor32());
        meta.Add(messageData.Length.ToColor32()); // string length of message
        meta.AddRange(messagePixels);
        meta.Add(versionData.Length.ToColor32()); // game version length
        meta.AddRange(versionPixels);

        return meta.ToArray();
    }
}
