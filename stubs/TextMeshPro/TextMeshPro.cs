// Stand-in for TMPro.TextMeshPro (TextMeshPro): a TMP text in the world.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
