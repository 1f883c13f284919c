// Stand-in for FlatBuffers.Table (old class-based FlatBuffers C# runtime): base class of generated tables, reading through Google.FlatBuffers.Table.
using System;

namespace FlatBuffers
{
    public abstract class Table
    {
        protected int bb_pos;
        protected ByteBuffer bb;

        public ByteBuffer ByteBuffer { get { return bb; } }

        private Google.FlatBuffers.Table Reader { get { return new Google.FlatBuffers.Table(bb_pos, bb.Inner); } }

        // Offset of a field inside the table from its vtable slot, or 0 when absent.
        protected int __offset(int vtableOffset) { return Reader.__offset(vtableOffset); }

        protected int __indirect(int offset) { return Reader.__indirect(offset); }

        protected int __vector_len(int offset) { return Reader.__vector_len(offset); }

        protected int __vector(int offset) { return Reader.__vector(offset); }

        protected ArraySegment<byte>? __vector_as_arraysegment(int offset) { return Reader.__vector_as_arraysegment(offset); }
    }
}
