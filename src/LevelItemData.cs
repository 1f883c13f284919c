// automatically generated, do not modify

using FlatBuffers;

/// <summary>
/// Best results and completion rank for one level. Every field reads as 0 when absent.
/// </summary>
public sealed class LevelItemData : FlatBuffers.Table
{
	public static LevelItemData GetRootAsLevelItemData(ByteBuffer _bb) { return GetRootAsLevelItemData(_bb, new LevelItemData()); }
	public static LevelItemData GetRootAsLevelItemData(ByteBuffer _bb, LevelItemData obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
	public LevelItemData __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }


	/// <summary>
	/// An absent field reads as the enum value 0, which may not be the locked default used by
	/// CreateLevelItemData.
	/// </summary>
	public LevelCompleteRank CompleteRank { get { int o = __offset(4); return (LevelCompleteRank)(o != 0 ? bb.GetInt(o + bb_pos) : 0); } }
	/// <summary>
	/// Like the other Mutate methods, this fails and returns false when the field was left out at
	/// its default when written.
	/// </summary>
	public bool MutateCompleteRank(LevelCompleteRank CompleteRank) { int o = __offset(4); if (o != 0) { bb.PutInt(o + bb_pos, (int)CompleteRank); return true; } else { return false; } }
	public int BestGold { get { int o = __offset(6); return o != 0 ? bb.GetInt(o + bb_pos) : 0; } }
	public bool MutateBestGold(int BestGold) { int o = __offset(6); if (o != 0) { bb.PutInt(o + bb_pos, BestGold); return true; } else { return false; } }
	public int BestTime { get { int o = __offset(8); return o != 0 ? bb.GetInt(o + bb_pos) : 0; } }
	public bool MutateBestTime(int BestTime) { int o = __offset(8); if (o != 0) { bb.PutInt(o + bb_pos, BestTime); return true; } else { return false; } }
	public int BestEnemiesKilled { get { int o = __offset(10); return o != 0 ? bb.GetInt(o + bb_pos) : 0; } }
	public bool MutateBestEnemiesKilled(int BestEnemiesKilled) { int o = __offset(10); if (o != 0) { bb.PutInt(o + bb_pos, BestEnemiesKilled); return true; } else { return false; } }
	public int BestScore { get { int o = __offset(12); return o != 0 ? bb.GetInt(o + bb_pos) : 0; } }
	public bool MutateBestScore(int BestScore) { int o = __offset(12); if (o != 0) { bb.PutInt(o + bb_pos, BestScore); return true; } else { return false; } }

	public static Offset<LevelItemData> CreateLevelItemData(FlatBufferBuilder builder,
		LevelCompleteRank CompleteRank = LevelCompleteRank.locked,
		int BestGold = 0,
		int BestTime = 0,
		int BestEnemiesKilled = 0,
		int BestScore = 0)
	{
		// Five slots. Each field index passed to AddInt must stay below this count and match the
		// vtable offset (4 + 2 × index) used by the readers.
		builder.StartObject(5);
		LevelItemData.AddBestScore(builder, BestScore);
		LevelItemData.AddBestEnemiesKilled(builder, BestEnemiesKilled);
		LevelItemData.AddBestTime(builder, BestTime);
		LevelItemData.AddBestGold(builder, BestGold);
		LevelItemData.AddCompleteRank(builder, CompleteRank);
		return LevelItemData.EndLevelItemData(builder);
	}

	public static void StartLevelItemData(FlatBufferBuilder builder) { builder.StartObject(5); }
	/// <summary>
	/// A value equal to the default 0 is not written, so it cannot be mutated in place later.
	/// </summary>
	public static void AddCompleteRank(FlatBufferBuilder builder, LevelCompleteRank CompleteRank) { builder.AddInt(0, (int)CompleteRank, 0); }
	public static void AddBestGold(FlatBufferBuilder builder, int BestGold) { builder.AddInt(1, BestGold, 0); }
	public static void AddBestTime(FlatBufferBuilder builder, int BestTime) { builder.AddInt(2, BestTime, 0); }
	public static void AddBestEnemiesKilled(FlatBufferBuilder builder, int BestEnemiesKilled) { builder.AddInt(3, BestEnemiesKilled, 0); }
	public static void AddBestScore(FlatBufferBuilder builder, int BestScore) { builder.AddInt(4, BestScore, 0); }
	public static Offset<LevelItemData> EndLevelItemData(FlatBufferBuilder builder)
	{
		int o = builder.EndObject();
		return new Offset<LevelItemData>(o);
	}
}
