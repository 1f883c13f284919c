/*
 * Full-screen gamma image effect. A 256-pixel grey lookup ramp is built from GammaValue and handed
 * to the material as _RampTex, and every rendered frame is blitted through that material.
 * GammaValue starts from the saved setting in Awake and later comes from BrightnessSetting through
 * BrightnessSettingChangeCallback on the static Instance.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Color Adjustments/Color Correction (Value)")]
public class ColorCorrectionValue : ImageEffectBase {

    /// <summary>
    /// The range limits only the inspector slider; values set from code are not clamped.
    /// </summary>
    [Range(0.5f,2.0f)]
    public float GammaValue = 1.0f;

    Texture2D _textureRamp;

    public static ColorCorrectionValue Instance;

    void Awake() {
        Instance = this;
        GammaValue = SettingsData.sCurrentSettings.GammaCorrection;
        
        UpdateRamp();
    }

    public void BrightnessSettingChangeCallback(float value)
    {
        GammaValue = value;
        UpdateRamp();
    }

    void UpdateRamp()
    {
        // A new texture is created on each call; clamp wrapping stops samples at either end from
        // wrapping to the other side.
        _textureRamp = new Texture2D(256, 1, TextureFormat.RGB24, false);
        _textureRamp.wrapMode = TextureWrapMode.Clamp;
        Color[] curve = new Color[256];

        float stepping = 1f / 256f;

        for (int i = 0; i < 256; i++)
        {
            // Entry i holds (i/256)^GammaValue, so with gamma 2 entry 128 gives 0.5^2 = 0.25 and
            // darkens midtones. The last entry is (255/256)^gamma, not 1.
            float encodedVal = Mathf.Pow(i * stepping, GammaValue);
            curve[i] = new Color(encodedVal, encodedVal, encodedVal);
        }

        _textureRamp.SetPixels(curve);
        _textureRamp.Apply();
        material.SetTexture("_RampTex", _textureRamp);
    }

    /// <summary>
    /// Blits source to destination through the gamma material inside the render callback.
    /// </summary>
    void OnRenderImage(RenderTexture source, RenderTexture destination) { 
        Graphics.Blit(source, destination, material);
    }

}
