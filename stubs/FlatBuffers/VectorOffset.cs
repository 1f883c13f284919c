// Stand-in for FlatBuffers.VectorOffset (old class-based FlatBuffers C# runtime): a vector offset.
namespace FlatBuffers
{
    public struct VectorOffset
    {
        public int Value;

        public VectorOffset(int value)
        {
            Value = value;
        }
    }
}
