/*
 * Sets a light's intensity from the player's front-back sector position, fading it in after one
 * key and out before another. Init resolves the sector map, subscribes UpdateLightIntensity to the
 * player position broadcast, and turns each key plus its metre length into a front-back range.
 * Each broadcast picks the fade-out or fade-in factor and writes the result to the Light, and
 * OnDestroy unsubscribes. Gizmos draw both ranges in the scene view.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Light))]
public class LightFader : MonoBehaviour
{
    public SectormapKey FadeInKey;

    public SectormapKey FadeOutKey;

    /// <summary>
    /// Fade lengths in metres; Init divides them by the map's TotalMapLength to get front-back
    /// units.
    /// </summary>
    public float FadeInOverMeters = 5f;

    public float FadeOutOverMeters = 5f;

    public float FadeInIntensity = 1f;

    private Light mLight;

    /// <summary>
    /// Front-back bounds of the two fade ranges, filled by Init; they stay 0 while the map or a key
    /// is missing.
    /// </summary>
    private float fadeInStartFrontBack;

    private float fadeInEndFrontBack;

    private float fadeOutStartFrontBack;

    private float fadeOutEndFrontBack;

    private void Start()
    {
        Init();
    }

    private void OnValidate()
    {
        Init();
    }

    private void Init()
    {
        Sectormap instance = Sectormap.instance;
        // Outside play mode the static instance may be unset, so in the editor the map is looked
        // up in the scene.
        if (Application.isEditor && !Application.isPlaying)
        {
            instance = UnityEngine.Object.FindObjectOfType<Sectormap>();
        }
        CameraTarget.OnPlayerUpdateSectorPosition += UpdateLightIntensity;
        mLight = GetComponent<Light>();
        if (instance != null)
        {
            if (FadeInKey != null)
            {
                FadeInKey.UpdateSectorCoordinates(instance);
                fadeInStartFrontBack = FadeInKey.FrontBackKey;
                // Example: a key at 0.2 with 5 m on a 1000 m map gives 0.2 + 0.005 = 0.205 as the
                // end of the fade-in.
                fadeInEndFrontBack = fadeInStartFrontBack + FadeInOverMeters / instance.TotalMapLength;
            }
            if (FadeOutKey != null)
            {
                FadeOutKey.UpdateSectorCoordinates(instance);
                // The fade-out range ends at the key and starts FadeOutOverMeters before it.
                fadeOutStartFrontBack = FadeOutKey.FrontBackKey - FadeOutOverMeters / instance.TotalMapLength;
                fadeOutEndFrontBack = FadeOutKey.FrontBackKey;
            }
        }
    }

    public void OnDestroy()
    {
        CameraTarget.OnPlayerUpdateSectorPosition -= UpdateLightIntensity;
    }

    private void UpdateLightIntensity(Vector2 playerSectorCoords, Vector3 playerWorldCoords)
    {
        float intensity = 0f;
        // num is exactly 1 only when the helper returns 0 for the fade-out range; then the fade-in
        // factor decides, otherwise the fade-out term scales the intensity.
        float num = 1f - CarrotHelper.faktorAusProzentualenAnteilen(fadeOutStartFrontBack, fadeOutEndFrontBack, playerSectorCoords.y);
        if (num == 1f)
        {
            float num2 = CarrotHelper.faktorAusProzentualenAnteilen(fadeInStartFrontBack, fadeInEndFrontBack, playerSectorCoords.y);
            intensity = FadeInIntensity * num2;
        }
        else
        {
            intensity = FadeInIntensity * num;
        }
        // Unity's overloaded equality reports a destroyed component as null while the static
        // delegate can still call it, so the handler removes itself.
        if (this == null)
        {
            Debug.LogError("this (LightFader) == null in LightFader.cs. Removing this function from OnPlayerUpdateSectorPosition delegate. (This caused an exception before, causing the camera not to follow track.)");
            CameraTarget.OnPlayerUpdateSectorPosition -= UpdateLightIntensity;
            return;
        }
        if (mLight == null)
        {
            Debug.LogWarning("mLight == null in LightFader.cs. Trying to get component again.");
            mLight = GetComponent<Light>();
        }
        if (mLight == null)
        {
            Debug.LogError("mLight == null in LightFader.cs. Cannot set light intensity.");
            return;
        }
        mLight.intensity = intensity;
    }

    public void OnDrawGizmos()
    {
        // Drawing needs the map instance and both keys, and is skipped while either key's
        // FrontBackKey is -1.
        if (Sectormap.instance != null && FadeInKey != null && FadeOutKey != null && !(FadeInKey.FrontBackKey == -1f) && !(FadeOutKey.FrontBackKey == -1f))
        {
            float stepWidthMeters = 0.5f;
            DrawGizmoSectorLine(FadeInKey.LeftRightKey, FadeInKey.FrontBackKey, FadeInKey.FrontBackKey + FadeInOverMeters / (float)Sectormap.instance.TotalMapLength, Color.white, stepWidthMeters, FadeInKey.transform.position.y);
            DrawGizmoSectorLine(FadeOutKey.LeftRightKey, FadeOutKey.FrontBackKey - FadeOutOverMeters / (float)Sectormap.instance.TotalMapLength, FadeOutKey.FrontBackKey, Color.black, stepWidthMeters, FadeOutKey.transform.position.y);
            Vector3 vector = Sectormap.instance.SectormapToWorld(new Vector2(FadeInKey.LeftRightKey, FadeInKey.FrontBackKey + FadeInOverMeters / (float)Sectormap.instance.TotalMapLength));
            vector.y = FadeInKey.transform.position.y;
            Gizmos.DrawIcon(vector, "LightOn");
            Vector3 vector2 = Sectormap.instance.SectormapToWorld(new Vector2(FadeOutKey.LeftRightKey, FadeOutKey.FrontBackKey));
            vector2.y = FadeOutKey.transform.position.y;
            Gizmos.DrawIcon(vector2, "LightOff");
        }
    }

    private void DrawGizmoSectorLine(float onLeftRight, float fromFrontBack, float toFrontBack, Color color, float stepWidthMeters, float yPos)
    {
        // Step length in front-back units: 0.5 m on a 1000 m map is 0.0005, so a 5 m range draws
        // ten segments.
        float num = stepWidthMeters / (float)Sectormap.instance.TotalMapLength;
        int num2 = ((!(fromFrontBack < toFrontBack)) ? (-1) : 1);
        Gizmos.color = color;
        while (true)
        {
            Vector3 vector = Sectormap.instance.SectormapToWorld(new Vector2(onLeftRight, fromFrontBack));
            vector.y = yPos;
            fromFrontBack += (float)num2 * num;
            // Clamping to toFrontBack makes the last segment end exactly on it, so the equality
            // test below ends the loop; equal endpoints give one zero-length line.
            fromFrontBack = ((!((float)num2 == 1f)) ? Mathf.Max(fromFrontBack, toFrontBack) : Mathf.Min(fromFrontBack, toFrontBack));
            Vector3 vector2 = Sectormap.instance.SectormapToWorld(new Vector2(onLeftRight, fromFrontBack));
            vector2.y = yPos;
            Gizmos.DrawLine(vector, vector2);
            if (fromFrontBack == toFrontBack)
            {
                break;
            }
        }
    }
}
