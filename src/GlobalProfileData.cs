// automatically generated, do not modify

using System.Runtime.InteropServices;
using FlatBuffers;

/// <summary>
/// The root table of a profile save. It holds the last slot used and a progress record for each
/// level.
/// </summary>
public sealed class GlobalProfileData : FlatBuffers.Table
{
	public static GlobalProfileData GetRootAsGlobalProfileData(ByteBuffer _bb) { return GetRootAsGlobalProfileData(_bb, new GlobalProfileData()); }
	public static GlobalProfileData GetRootAsGlobalProfileData(ByteBuffer _bb, GlobalProfileData obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
	public GlobalProfileData __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }


	/// <summary>
	/// Reads -1 when the field is absent, which is the same as the default.
	/// </summary>
	public int LastSlotUsed { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : -1; } }
	/// <summary>
	/// Returns false when the field was not written to the buffer, for example because it held the
	/// default value. Changing such a field requires rebuilding the buffer.
	/// </summary>
	public bool MutateLastSlotUsed(int LastSlotUsed) { int o = __offset(4); if (o != 0) { bb.PutInt(o + bb_pos, LastSlotUsed); return true; } else { return false; } }
	public LevelItemData GetLevelProgress(int j) { return GetLevelProgress(new LevelItemData(), j); }
	public LevelItemData GetLevelProgress(LevelItemData obj, int j) { int o = __offset(6); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
	public int LevelProgressLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }

	public static Offset<GlobalProfileData> CreateGlobalProfileData(FlatBufferBuilder builder,
		[Optional, DefaultParameterValue(-1)] int LastSlotUsed,
		[Optional] VectorOffset LevelProgressOffset)
	{
		// Adding a table before a scalar follows the FlatBuffers rule of adding larger fields
		// first for alignment.
		builder.StartObject(2);
		GlobalProfileData.AddLevelProgress(builder, LevelProgressOffset);
		GlobalProfileData.AddLastSlotUsed(builder, LastSlotUsed);
		return GlobalProfileData.EndGlobalProfileData(builder);
	}

	public static void StartGlobalProfileData(FlatBufferBuilder builder) { builder.StartObject(2); }
	public static void AddLastSlotUsed(FlatBufferBuilder builder, int LastSlotUsed) { builder.AddInt(0, LastSlotUsed, -1); }
	public static void AddLevelProgress(FlatBufferBuilder builder, VectorOffset LevelProgressOffset) { builder.AddOffset(1, LevelProgressOffset.Value, 0); }
	/// <summary>
	/// Added in reverse, as with every FlatBuffers vector, so the elements read back in their
	/// original order.
	/// </summary>
	public static VectorOffset CreateLevelProgressVector(FlatBufferBuilder builder, Offset<LevelItemData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
	public static void StartLevelProgressVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
	public static Offset<GlobalProfileData> EndGlobalProfileData(FlatBufferBuilder builder)
	{
		int o = builder.EndObject();
		return new Offset<GlobalProfileData>(o);
	}
	/// <summary>
	/// Must be called last. It writes the root offset that GetRootAsGlobalProfileData reads.
	/// </summary>
	public static void FinishGlobalProfileDataBuffer(FlatBufferBuilder builder, Offset<GlobalProfileData> offset) { builder.Finish(offset.Value); }
}
