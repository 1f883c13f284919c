// Stand-in for UnityStandardAssets.ImageEffects (Unity Standard Assets): the image effects as settings-only components.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        Material mMaterial;

        // The effect's own material, made from its shader on first use.
        protected Material material
        {
            get
            {
                if (mMaterial == null)
                {
                    mMaterial = new Material(shader);
                    mMaterial.hideFlags = HideFlags.HideAndDontSave;
                }
                return mMaterial;
            }
        }

        protected virtual void OnDisable()
        {
            if (mMaterial) DestroyImmediate(mMaterial);
        }
    }

    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class BlurOptimized : PostEffectsBase
    {
    }

    public class BloomOptimized : PostEffectsBase
    {
    }

    public class GlobalFog : PostEffectsBase
    {
        public float startDistance = 0f;
    }

    public class DepthOfField : PostEffectsBase
    {
        public Transform focalTransform;
        public float focalSize = 0.05f;
        public float aperture = 0.5f;
    }
}
