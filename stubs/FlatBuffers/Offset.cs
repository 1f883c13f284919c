// Stand-in for FlatBuffers.Offset<T> (old class-based FlatBuffers C# runtime): a typed table offset.
namespace FlatBuffers
{
    public struct Offset<T> where T : class
    {
        public int Value;

        public Offset(int value)
        {
            Value = value;
        }
    }
}
