// automatically generated, do not modify

using System.Runtime.InteropServices;
using FlatBuffers;

public sealed class PlayerLevelEquipment : FlatBuffers.Table
{
	public static PlayerLevelEquipment GetRootAsPlayerLevelEquipment(ByteBuffer _bb) { return GetRootAsPlayerLevelEquipment(_bb, new PlayerLevelEquipment()); }
	/// <summary>
	/// Resolves the root table from the int offset stored at the buffer's current position.
	/// </summary>
	public static PlayerLevelEquipment GetRootAsPlayerLevelEquipment(ByteBuffer _bb, PlayerLevelEquipment obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
	public PlayerLevelEquipment __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

	public PlayerShopData GetLevelEquipment(int j) { return GetLevelEquipment(new PlayerShopData(), j); }
	/// <summary>
	/// Elements are 4-byte offsets to PlayerShopData tables; j must be below LevelEquipmentLength,
	/// and the result is null when no vector was stored.
	/// </summary>
	public PlayerShopData GetLevelEquipment(PlayerShopData obj, int j) { int o = __offset(4); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
	/// <summary>
	/// Reads 0 when the vector field is absent, so an unwritten equipment list behaves as empty.
	/// </summary>
	public int LevelEquipmentLength { get { int o = __offset(4); return o != 0 ? __vector_len(o) : 0; } }

	public static Offset<PlayerLevelEquipment> CreatePlayerLevelEquipment(FlatBufferBuilder builder,
		[Optional] VectorOffset LevelEquipmentOffset)
	{
		// The vector passed in must already be finished, since no nested data can be built while
		// this object is open.
		builder.StartObject(1);
		PlayerLevelEquipment.AddLevelEquipment(builder, LevelEquipmentOffset);
		return PlayerLevelEquipment.EndPlayerLevelEquipment(builder);
	}

	public static void StartPlayerLevelEquipment(FlatBufferBuilder builder) { builder.StartObject(1); }
	public static void AddLevelEquipment(FlatBufferBuilder builder, VectorOffset LevelEquipmentOffset) { builder.AddOffset(0, LevelEquipmentOffset.Value, 0); }
	/// <summary>
	/// Offsets are added in reverse because the builder grows toward the front, so the stored
	/// vector keeps the array's order.
	/// </summary>
	public static VectorOffset CreateLevelEquipmentVector(FlatBufferBuilder builder, Offset<PlayerShopData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
	public static void StartLevelEquipmentVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
	public static Offset<PlayerLevelEquipment> EndPlayerLevelEquipment(FlatBufferBuilder builder)
	{
		int o = builder.EndObject();
		return new Offset<PlayerLevelEquipment>(o);
	}
}
