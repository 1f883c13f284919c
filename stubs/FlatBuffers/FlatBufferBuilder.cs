// Stand-in for FlatBuffers.FlatBufferBuilder (old class-based FlatBuffers C# runtime): hands on to Google.FlatBuffers.FlatBufferBuilder for the byte layout.
namespace FlatBuffers
{
    public class FlatBufferBuilder
    {
        private readonly Google.FlatBuffers.FlatBufferBuilder mInner;

        public FlatBufferBuilder(int initialSize)
        {
            mInner = new Google.FlatBuffers.FlatBufferBuilder(initialSize);
        }

        public bool ForceDefaults
        {
            get { return mInner.ForceDefaults; }
            set { mInner.ForceDefaults = value; }
        }

        // The finished data runs from DataBuffer.Position to the end of its array.
        public ByteBuffer DataBuffer { get { return new ByteBuffer(mInner.DataBuffer); } }

        public void StartObject(int numFields) { mInner.StartTable(numFields); }
        public int EndObject() { return mInner.EndTable(); }

        public void StartVector(int elemSize, int count, int alignment) { mInner.StartVector(elemSize, count, alignment); }
        public VectorOffset EndVector() { return new VectorOffset(mInner.EndVector().Value); }

        public void AddBool(bool x) { mInner.AddBool(x); }
        public void AddInt(int x) { mInner.AddInt(x); }
        public void AddOffset(int off) { mInner.AddOffset(off); }

        public void AddBool(int o, bool x, bool d) { mInner.AddBool(o, x, d); }
        public void AddByte(int o, byte x, int d) { mInner.AddByte(o, x, (byte)d); }
        public void AddSbyte(int o, sbyte x, int d) { mInner.AddSbyte(o, x, (sbyte)d); }
        public void AddInt(int o, int x, int d) { mInner.AddInt(o, x, d); }
        public void AddLong(int o, long x, long d) { mInner.AddLong(o, x, d); }
        public void AddOffset(int o, int x, int d) { mInner.AddOffset(o, x, d); }

        public void Finish(int rootTable) { mInner.Finish(rootTable); }
    }
}
