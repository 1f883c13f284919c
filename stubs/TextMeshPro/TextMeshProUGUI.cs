// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): a TMP text on a canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
