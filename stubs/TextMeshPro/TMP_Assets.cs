// Stand-in for TMPro's assets (TextMeshPro): blank font and sprite assets.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
    }
}
