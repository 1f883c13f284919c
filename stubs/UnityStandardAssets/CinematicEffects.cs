// Stand-in for UnityStandardAssets.CinematicEffects (Unity Cinematic Image Effects): settings-only components.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    public class LensAberrations : MonoBehaviour
    {
    }

    public class AntiAliasing : MonoBehaviour
    {
        // Which method runs: 0 SMAA, 1 FXAA.
        public int method { get; set; }
    }
}
