// Stand-in for FlatBuffers.ByteBuffer (old class-based FlatBuffers C# runtime): hands on to Google.FlatBuffers.ByteBuffer.
namespace FlatBuffers
{
    public class ByteBuffer
    {
        internal readonly Google.FlatBuffers.ByteBuffer Inner;

        public ByteBuffer(byte[] buffer)
        {
            Inner = new Google.FlatBuffers.ByteBuffer(buffer);
        }

        internal ByteBuffer(Google.FlatBuffers.ByteBuffer inner)
        {
            Inner = inner;
        }

        public int Position
        {
            get { return Inner.Position; }
            set { Inner.Position = value; }
        }

        // Length of the whole backing array, as in the old runtime.
        public int Length { get { return Inner.Length; } }

        // The backing bytes from 0 to Length (a copy: the new runtime does not expose its array).
        public byte[] Data { get { return Inner.ToFullArray(); } }

        public byte Get(int index) { return Inner.Get(index); }
        public void Put(int offset, byte value) { Inner.Put(offset, value); }
        public sbyte GetSbyte(int index) { return Inner.GetSbyte(index); }
        public void PutSbyte(int offset, sbyte value) { Inner.PutSbyte(offset, value); }
        public int GetInt(int index) { return Inner.GetInt(index); }
        public void PutInt(int offset, int value) { Inner.PutInt(offset, value); }
        public long GetLong(int index) { return Inner.GetLong(index); }
        public void PutLong(int offset, long value) { Inner.PutLong(offset, value); }
    }
}
