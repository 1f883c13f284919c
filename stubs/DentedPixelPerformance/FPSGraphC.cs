// Stand-in for DentedPixelPerformance.FPSGraphC (DentedPixel performance graph add-on): settings kept, nothing drawn.
using UnityEngine;

namespace DentedPixelPerformance
{
    public class FPSGraphC : MonoBehaviour
    {
        public enum GraphPositioning
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        public GraphPositioning graphPositioning = GraphPositioning.TopLeft;
        public int graphMultiply = 2;
        public int frameHistoryLength = 120;
    }
}
