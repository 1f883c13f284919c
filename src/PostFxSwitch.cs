/*
 * Applies the saved graphics settings to post-processing components on this object whenever it is
 * enabled. Lens aberrations and bloom are switched together, and anti-aliasing is on for any
 * nonzero setting.
 */
using UnityEngine;
using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.ImageEffects;

public class PostFxSwitch : MonoBehaviour
{
  private void OnEnable()
  {
    SetPostFxActive(SettingsData.sCurrentSettings.PostFX);
    SetAnitAliasingActive(SettingsData.sCurrentSettings.AntiAliasing > 0);
    SetAnitAliasingMethod(SettingsData.sCurrentSettings.AntiAliasing);
  }

  public void SetPostFxActive(bool active)
  {
    LensAberrations lens = gameObject.GetComponent<LensAberrations>();
    BloomOptimized bloom = gameObject.GetComponent<BloomOptimized>();

    if (lens != null)
      lens.enabled = active;
    if (bloom != null)
      bloom.enabled = active;
  }

  public void SetAnitAliasingActive(bool active)
  {
    AntiAliasing aa = gameObject.GetComponent<AntiAliasing>();
    if (aa != null)
      aa.enabled = active;
  }

  public void SetAnitAliasingMethod(int aaMode)
  {
    AntiAliasing aa = gameObject.GetComponent<AntiAliasing>();
    // The setting is one higher than the method index: setting 2 selects method 1, and setting 0
    // leaves the component disabled.
    if (aa != null)
      aa.method = aaMode - 1;
  }
}
