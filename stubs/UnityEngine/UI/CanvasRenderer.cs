// Stand-in for UnityEngine.CanvasRenderer (Unity UI): the colour and alpha a UI element is drawn with.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color mColor = Color.white;

        public void SetColor(Color color) { mColor = color; }
        public Color GetColor() { return mColor; }
        public void SetAlpha(float alpha) { mColor.a = alpha; }
    }
}
