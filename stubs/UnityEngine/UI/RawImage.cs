// Stand-in for UnityEngine.UI.RawImage (Unity UI): the UV rect kept as state.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }
}
