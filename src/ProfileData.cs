/*
 * Reads and writes a save profile in FlatBuffers binary form, with ProfileData as the root table
 * and PlayerShopData as one of its nested table types. Reading starts at GetRootAsProfileData,
 * which places an accessor on a ByteBuffer. Each getter finds its field through the table's vtable
 * and returns a default when the field is absent, and Mutate methods overwrite existing bytes in
 * place. Writing runs bottom-up through one FlatBufferBuilder: child vectors and PlayerShopData
 * tables are built first, their offsets go into CreateProfileData, and FinishProfileDataBuffer is
 * called last.
 */
using global::System;
using global::FlatBuffers;

/// <summary>
/// Shop state for one entry of ProfileData's ShopData vector: money, six per-slot purchase vectors
/// and six equipped indices. The accessor only holds a buffer and a position, so it stays valid
/// only while that ByteBuffer is unchanged.
/// </summary>
public sealed class PlayerShopData : Table {
  public static PlayerShopData GetRootAsPlayerShopData(ByteBuffer _bb) { return GetRootAsPlayerShopData(_bb, new PlayerShopData()); }
  /// <summary>
  /// The first four bytes at Position hold the offset from Position to the root table. For example,
  /// with Position 0 and a stored int of 12, the table starts at byte 12. Passing an existing obj
  /// reuses it instead of allocating.
  /// </summary>
  public static PlayerShopData GetRootAsPlayerShopData(ByteBuffer _bb, PlayerShopData obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  /// <summary>
  /// Rebinds this accessor to a table at absolute position _i. Every getter adds field offsets to
  /// bb_pos, so a wrong _i makes all reads land in the wrong bytes.
  /// </summary>
  public PlayerShopData __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  /// <summary>
  /// The vtable entry for slot n sits at 4 + 2n, so Money (slot 0) is at 4 and ArmorEquipped (slot
  /// 12) is at 28. __offset returns 0 when the table omits the field, and the getter then gives the
  /// default 0.
  /// </summary>
  public int Money { get { int o = __offset(4); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  /// <summary>
  /// Fails and returns false when the field was never stored. A Money of 0 passed to AddMoney
  /// equals the default, so the builder normally leaves it out. Mutation can then never set it, and
  /// the buffer must be rebuilt instead.
  /// </summary>
  public bool MutateMoney(int Money) { int o = __offset(4); if (o != 0) { bb.PutInt(o + bb_pos, Money); return true; } else { return false; } }
  /// <summary>
  /// __vector resolves the vector start and each element is a 4-byte int cast to UpgradeStars, so
  /// element j is at start + 4j. Callers must keep j below PrimaryWeaponsBoughtLength, because the
  /// index is not range-checked. A missing vector reads as 0.
  /// </summary>
  public UpgradeStars GetPrimaryWeaponsBought(int j) { int o = __offset(6); return o != 0 ? (UpgradeStars)bb.GetInt(__vector(o) + j * 4) : (UpgradeStars)0; }
  /// <summary>
  /// Returns 0 both for an absent vector and for an empty one, so the two cases cannot be told
  /// apart here.
  /// </summary>
  public int PrimaryWeaponsBoughtLength { get { int o = __offset(6); return o != 0 ? __vector_len(o) : 0; } }
  /// <summary>
  /// Returns the vector's raw bytes, 4 little-endian bytes per element, or null when the vector is
  /// absent.
  /// </summary>
  public ArraySegment<byte>? GetPrimaryWeaponsBoughtBytes() { return __vector_as_arraysegment(6); }
  /// <summary>
  /// Overwrites one existing element in place. The vector's length cannot change, and the call
  /// returns false if the vector is absent. The same pattern repeats for the Front, Top, Rear and
  /// Bottom vectors at slots 2 to 5.
  /// </summary>
  public bool MutatePrimaryWeaponsBought(int j, UpgradeStars PrimaryWeaponsBought) { int o = __offset(6); if (o != 0) { bb.PutInt(__vector(o) + j * 4, (int)PrimaryWeaponsBought); return true; } else { return false; } }
  public UpgradeStars GetFrontUpgradesBought(int j) { int o = __offset(8); return o != 0 ? (UpgradeStars)bb.GetInt(__vector(o) + j * 4) : (UpgradeStars)0; }
  public int FrontUpgradesBoughtLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }
  public ArraySegment<byte>? GetFrontUpgradesBoughtBytes() { return __vector_as_arraysegment(8); }
  public bool MutateFrontUpgradesBought(int j, UpgradeStars FrontUpgradesBought) { int o = __offset(8); if (o != 0) { bb.PutInt(__vector(o) + j * 4, (int)FrontUpgradesBought); return true; } else { return false; } }
  public UpgradeStars GetTopUpgradesBought(int j) { int o = __offset(10); return o != 0 ? (UpgradeStars)bb.GetInt(__vector(o) + j * 4) : (UpgradeStars)0; }
  public int TopUpgradesBoughtLength { get { int o = __offset(10); return o != 0 ? __vector_len(o) : 0; } }
  public ArraySegment<byte>? GetTopUpgradesBoughtBytes() { return __vector_as_arraysegment(10); }
  public bool MutateTopUpgradesBought(int j, UpgradeStars TopUpgradesBought) { int o = __offset(10); if (o != 0) { bb.PutInt(__vector(o) + j * 4, (int)TopUpgradesBought); return true; } else { return false; } }
  public UpgradeStars GetRearUpgradesBought(int j) { int o = __offset(12); return o != 0 ? (UpgradeStars)bb.GetInt(__vector(o) + j * 4) : (UpgradeStars)0; }
  public int RearUpgradesBoughtLength { get { int o = __offset(12); return o != 0 ? __vector_len(o) : 0; } }
  public ArraySegment<byte>? GetRearUpgradesBoughtBytes() { return __vector_as_arraysegment(12); }
  public bool MutateRearUpgradesBought(int j, UpgradeStars RearUpgradesBought) { int o = __offset(12); if (o != 0) { bb.PutInt(__vector(o) + j * 4, (int)RearUpgradesBought); return true; } else { return false; } }
  public UpgradeStars GetBottomUpgradesBought(int j) { int o = __offset(14); return o != 0 ? (UpgradeStars)bb.GetInt(__vector(o) + j * 4) : (UpgradeStars)0; }
  public int BottomUpgradesBoughtLength { get { int o = __offset(14); return o != 0 ? __vector_len(o) : 0; } }
  public ArraySegment<byte>? GetBottomUpgradesBoughtBytes() { return __vector_as_arraysegment(14); }
  public bool MutateBottomUpgradesBought(int j, UpgradeStars BottomUpgradesBought) { int o = __offset(14); if (o != 0) { bb.PutInt(__vector(o) + j * 4, (int)BottomUpgradesBought); return true; } else { return false; } }
  /// <summary>
  /// Armor purchases are stored one byte per element, and any nonzero byte reads as true.
  /// </summary>
  public bool GetArmorBought(int j) { int o = __offset(16); return o != 0 ? 0!=bb.Get(__vector(o) + j * 1) : (bool)false; }
  public int ArmorBoughtLength { get { int o = __offset(16); return o != 0 ? __vector_len(o) : 0; } }
  public ArraySegment<byte>? GetArmorBoughtBytes() { return __vector_as_arraysegment(16); }
  /// <summary>
  /// Writes 1 or 0 into the existing byte. As with the int vectors, j must stay below
  /// ArmorBoughtLength.
  /// </summary>
  public bool MutateArmorBought(int j, bool ArmorBought) { int o = __offset(16); if (o != 0) { bb.Put(__vector(o) + j * 1, (byte)(ArmorBought ? 1 : 0)); return true; } else { return false; } }
  /// <summary>
  /// Equipped indices are signed bytes that default to 0 when absent, so a stored 0 and a missing
  /// field read the same.
  /// </summary>
  public sbyte PrimaryWeaponEquipped { get { int o = __offset(18); return o != 0 ? bb.GetSbyte(o + bb_pos) : (sbyte)0; } }
  public bool MutatePrimaryWeaponEquipped(sbyte PrimaryWeaponEquipped) { int o = __offset(18); if (o != 0) { bb.PutSbyte(o + bb_pos, PrimaryWeaponEquipped); return true; } else { return false; } }
  public sbyte FrontSlotEquipped { get { int o = __offset(20); return o != 0 ? bb.GetSbyte(o + bb_pos) : (sbyte)0; } }
  public bool MutateFrontSlotEquipped(sbyte FrontSlotEquipped) { int o = __offset(20); if (o != 0) { bb.PutSbyte(o + bb_pos, FrontSlotEquipped); return true; } else { return false; } }
  public sbyte TopSlotEquipped { get { int o = __offset(22); return o != 0 ? bb.GetSbyte(o + bb_pos) : (sbyte)0; } }
  public bool MutateTopSlotEquipped(sbyte TopSlotEquipped) { int o = __offset(22); if (o != 0) { bb.PutSbyte(o + bb_pos, TopSlotEquipped); return true; } else { return false; } }
  public sbyte RearSlotEquipped { get { int o = __offset(24); return o != 0 ? bb.GetSbyte(o + bb_pos) : (sbyte)0; } }
  public bool MutateRearSlotEquipped(sbyte RearSlotEquipped) { int o = __offset(24); if (o != 0) { bb.PutSbyte(o + bb_pos, RearSlotEquipped); return true; } else { return false; } }
  public sbyte BottomSlotEquipped { get { int o = __offset(26); return o != 0 ? bb.GetSbyte(o + bb_pos) : (sbyte)0; } }
  public bool MutateBottomSlotEquipped(sbyte BottomSlotEquipped) { int o = __offset(26); if (o != 0) { bb.PutSbyte(o + bb_pos, BottomSlotEquipped); return true; } else { return false; } }
  public sbyte ArmorEquipped { get { int o = __offset(28); return o != 0 ? bb.GetSbyte(o + bb_pos) : (sbyte)0; } }
  public bool MutateArmorEquipped(sbyte ArmorEquipped) { int o = __offset(28); if (o != 0) { bb.PutSbyte(o + bb_pos, ArmorEquipped); return true; } else { return false; } }

  /// <summary>
  /// Needs every vector offset to be built beforehand, because the builder cannot start another
  /// object or vector while this table is open. Each VectorOffset left at its default adds an
  /// offset of 0, which matches the default, so that field is omitted.
  /// </summary>
  public static Offset<PlayerShopData> CreatePlayerShopData(FlatBufferBuilder builder,
      int Money = 0,
      VectorOffset PrimaryWeaponsBoughtOffset = default(VectorOffset),
      VectorOffset FrontUpgradesBoughtOffset = default(VectorOffset),
      VectorOffset TopUpgradesBoughtOffset = default(VectorOffset),
      VectorOffset RearUpgradesBoughtOffset = default(VectorOffset),
      VectorOffset BottomUpgradesBoughtOffset = default(VectorOffset),
      VectorOffset ArmorBoughtOffset = default(VectorOffset),
      sbyte PrimaryWeaponEquipped = 0,
      sbyte FrontSlotEquipped = 0,
      sbyte TopSlotEquipped = 0,
      sbyte RearSlotEquipped = 0,
      sbyte BottomSlotEquipped = 0,
      sbyte ArmorEquipped = 0) {
    // Thirteen slots, matching vtable indices 0 to 12 used by the Add methods.
    builder.StartObject(13);
    // Fields are added largest first: offsets and the int before the signed bytes, which keeps
    // alignment padding small. Readers locate each field by its slot index, so the call order does
    // not affect reading.
    PlayerShopData.AddArmorBought(builder, ArmorBoughtOffset);
    PlayerShopData.AddBottomUpgradesBought(builder, BottomUpgradesBoughtOffset);
    PlayerShopData.AddRearUpgradesBought(builder, RearUpgradesBoughtOffset);
    PlayerShopData.AddTopUpgradesBought(builder, TopUpgradesBoughtOffset);
    PlayerShopData.AddFrontUpgradesBought(builder, FrontUpgradesBoughtOffset);
    PlayerShopData.AddPrimaryWeaponsBought(builder, PrimaryWeaponsBoughtOffset);
    PlayerShopData.AddMoney(builder, Money);
    // The single-byte fields come last. Each one equal to 0 is skipped, so its Mutate method later
    // returns false.
    PlayerShopData.AddArmorEquipped(builder, ArmorEquipped);
    PlayerShopData.AddBottomSlotEquipped(builder, BottomSlotEquipped);
    PlayerShopData.AddRearSlotEquipped(builder, RearSlotEquipped);
    PlayerShopData.AddTopSlotEquipped(builder, TopSlotEquipped);
    PlayerShopData.AddFrontSlotEquipped(builder, FrontSlotEquipped);
    PlayerShopData.AddPrimaryWeaponEquipped(builder, PrimaryWeaponEquipped);
    return PlayerShopData.EndPlayerShopData(builder);
  }

  /// <summary>
  /// Starts the table for manual building. All Add calls must follow before EndPlayerShopData, with
  /// no other object or vector started in between.
  /// </summary>
  public static void StartPlayerShopData(FlatBufferBuilder builder) { builder.StartObject(13); }
  /// <summary>
  /// The third argument is the default. A value equal to it is not written, unless the builder is
  /// set to force defaults.
  /// </summary>
  public static void AddMoney(FlatBufferBuilder builder, int Money) { builder.AddInt(0, Money, 0); }
  public static void AddPrimaryWeaponsBought(FlatBufferBuilder builder, VectorOffset PrimaryWeaponsBoughtOffset) { builder.AddOffset(1, PrimaryWeaponsBoughtOffset.Value, 0); }
  /// <summary>
  /// The builder writes back to front, so the elements are pushed from last to first to leave
  /// data[0] at index 0. Each element takes 4 bytes with 4-byte alignment, and an empty array
  /// yields an empty vector rather than an absent one.
  /// </summary>
  public static VectorOffset CreatePrimaryWeaponsBoughtVector(FlatBufferBuilder builder, UpgradeStars[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt((int)data[i]); return builder.EndVector(); }
  /// <summary>
  /// For manual filling: the caller must add exactly numElems ints in reverse order and then call
  /// builder.EndVector to get the VectorOffset.
  /// </summary>
  public static void StartPrimaryWeaponsBoughtVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddFrontUpgradesBought(FlatBufferBuilder builder, VectorOffset FrontUpgradesBoughtOffset) { builder.AddOffset(2, FrontUpgradesBoughtOffset.Value, 0); }
  public static VectorOffset CreateFrontUpgradesBoughtVector(FlatBufferBuilder builder, UpgradeStars[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt((int)data[i]); return builder.EndVector(); }
  public static void StartFrontUpgradesBoughtVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddTopUpgradesBought(FlatBufferBuilder builder, VectorOffset TopUpgradesBoughtOffset) { builder.AddOffset(3, TopUpgradesBoughtOffset.Value, 0); }
  public static VectorOffset CreateTopUpgradesBoughtVector(FlatBufferBuilder builder, UpgradeStars[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt((int)data[i]); return builder.EndVector(); }
  public static void StartTopUpgradesBoughtVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddRearUpgradesBought(FlatBufferBuilder builder, VectorOffset RearUpgradesBoughtOffset) { builder.AddOffset(4, RearUpgradesBoughtOffset.Value, 0); }
  public static VectorOffset CreateRearUpgradesBoughtVector(FlatBufferBuilder builder, UpgradeStars[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt((int)data[i]); return builder.EndVector(); }
  public static void StartRearUpgradesBoughtVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddBottomUpgradesBought(FlatBufferBuilder builder, VectorOffset BottomUpgradesBoughtOffset) { builder.AddOffset(5, BottomUpgradesBoughtOffset.Value, 0); }
  public static VectorOffset CreateBottomUpgradesBoughtVector(FlatBufferBuilder builder, UpgradeStars[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt((int)data[i]); return builder.EndVector(); }
  public static void StartBottomUpgradesBoughtVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddArmorBought(FlatBufferBuilder builder, VectorOffset ArmorBoughtOffset) { builder.AddOffset(6, ArmorBoughtOffset.Value, 0); }
  /// <summary>
  /// Each bool takes one byte with 1-byte alignment, and the elements are pushed in reverse so the
  /// order is kept.
  /// </summary>
  public static VectorOffset CreateArmorBoughtVector(FlatBufferBuilder builder, bool[] data) { builder.StartVector(1, data.Length, 1); for (int i = data.Length - 1; i >= 0; i--) builder.AddBool(data[i]); return builder.EndVector(); }
  public static void StartArmorBoughtVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(1, numElems, 1); }
  /// <summary>
  /// Slots 7 to 12 are the equipped indices, and the read accessors look them up at vtable offsets
  /// 18 to 28.
  /// </summary>
  public static void AddPrimaryWeaponEquipped(FlatBufferBuilder builder, sbyte PrimaryWeaponEquipped) { builder.AddSbyte(7, PrimaryWeaponEquipped, 0); }
  public static void AddFrontSlotEquipped(FlatBufferBuilder builder, sbyte FrontSlotEquipped) { builder.AddSbyte(8, FrontSlotEquipped, 0); }
  public static void AddTopSlotEquipped(FlatBufferBuilder builder, sbyte TopSlotEquipped) { builder.AddSbyte(9, TopSlotEquipped, 0); }
  public static void AddRearSlotEquipped(FlatBufferBuilder builder, sbyte RearSlotEquipped) { builder.AddSbyte(10, RearSlotEquipped, 0); }
  public static void AddBottomSlotEquipped(FlatBufferBuilder builder, sbyte BottomSlotEquipped) { builder.AddSbyte(11, BottomSlotEquipped, 0); }
  public static void AddArmorEquipped(FlatBufferBuilder builder, sbyte ArmorEquipped) { builder.AddSbyte(12, ArmorEquipped, 0); }
  /// <summary>
  /// Closes the open table and writes or shares its vtable. The returned offset is valid only
  /// within this builder and is meant to go into CreateShopDataVector.
  /// </summary>
  public static Offset<PlayerShopData> EndPlayerShopData(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<PlayerShopData>(o);
  }
};

/// <summary>
/// Root table of the profile buffer: it holds scalar settings and vectors of LevelItemData,
/// PlayerShopData and PlayerLevelEquipment tables, each read through a table accessor.
/// </summary>
public sealed class ProfileData : Table {
  public static ProfileData GetRootAsProfileData(ByteBuffer _bb) { return GetRootAsProfileData(_bb, new ProfileData()); }
  /// <summary>
  /// Works only on a buffer finished with FinishProfileDataBuffer, whose leading int points to this
  /// table.
  /// </summary>
  public static ProfileData GetRootAsProfileData(ByteBuffer _bb, ProfileData obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public ProfileData __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public long Time { get { int o = __offset(4); return o != 0 ? bb.GetLong(o + bb_pos) : (long)0; } }
  public bool MutateTime(long Time) { int o = __offset(4); if (o != 0) { bb.PutLong(o + bb_pos, Time); return true; } else { return false; } }
  /// <summary>
  /// Difficulty defaults to 1, not 0, so an absent field reads as 1 and AddDifficulty skips writing
  /// a value of 1.
  /// </summary>
  public byte Difficulty { get { int o = __offset(6); return o != 0 ? bb.Get(o + bb_pos) : (byte)1; } }
  public bool MutateDifficulty(byte Difficulty) { int o = __offset(6); if (o != 0) { bb.Put(o + bb_pos, Difficulty); return true; } else { return false; } }
  public LevelItemData GetLevelProgress(int j) { return GetLevelProgress(new LevelItemData(), j); }
  /// <summary>
  /// Vector elements are offsets to tables, and __indirect follows the offset stored at start + 4j
  /// to reach table j. Returns null when the vector is absent, and j must be below
  /// LevelProgressLength.
  /// </summary>
  public LevelItemData GetLevelProgress(LevelItemData obj, int j) { int o = __offset(8); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int LevelProgressLength { get { int o = __offset(8); return o != 0 ? __vector_len(o) : 0; } }
  /// <summary>
  /// Allocates a new accessor on every call. In loops, the overload taking obj can reuse a single
  /// instance.
  /// </summary>
  public PlayerShopData GetShopData(int j) { return GetShopData(new PlayerShopData(), j); }
  public PlayerShopData GetShopData(PlayerShopData obj, int j) { int o = __offset(10); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int ShopDataLength { get { int o = __offset(10); return o != 0 ? __vector_len(o) : 0; } }
  /// <summary>
  /// Stored as one byte, and any nonzero value reads as true. The bool fields at slots 6 and 8 work
  /// the same way.
  /// </summary>
  public bool CoopMode { get { int o = __offset(12); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }
  public bool MutateCoopMode(bool CoopMode) { int o = __offset(12); if (o != 0) { bb.Put(o + bb_pos, (byte)(CoopMode ? 1 : 0)); return true; } else { return false; } }
  public int TotalScore { get { int o = __offset(14); return o != 0 ? bb.GetInt(o + bb_pos) : (int)0; } }
  public bool MutateTotalScore(int TotalScore) { int o = __offset(14); if (o != 0) { bb.PutInt(o + bb_pos, TotalScore); return true; } else { return false; } }
  public bool PlayerTwoDroppedIn { get { int o = __offset(16); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }
  public bool MutatePlayerTwoDroppedIn(bool PlayerTwoDroppedIn) { int o = __offset(16); if (o != 0) { bb.Put(o + bb_pos, (byte)(PlayerTwoDroppedIn ? 1 : 0)); return true; } else { return false; } }
  public PlayerLevelEquipment GetPlayerEquipInLevel(int j) { return GetPlayerEquipInLevel(new PlayerLevelEquipment(), j); }
  public PlayerLevelEquipment GetPlayerEquipInLevel(PlayerLevelEquipment obj, int j) { int o = __offset(18); return o != 0 ? obj.__init(__indirect(__vector(o) + j * 4), bb) : null; }
  public int PlayerEquipInLevelLength { get { int o = __offset(18); return o != 0 ? __vector_len(o) : 0; } }
  public bool Obfuscated { get { int o = __offset(20); return o != 0 ? 0!=bb.Get(o + bb_pos) : (bool)false; } }
  public bool MutateObfuscated(bool Obfuscated) { int o = __offset(20); if (o != 0) { bb.Put(o + bb_pos, (byte)(Obfuscated ? 1 : 0)); return true; } else { return false; } }

  /// <summary>
  /// Every vector offset must be built, and each nested table ended, before this call, because
  /// StartObject cannot begin while another object is open.
  /// </summary>
  public static Offset<ProfileData> CreateProfileData(FlatBufferBuilder builder,
      long Time = 0,
      byte Difficulty = 1,
      VectorOffset LevelProgressOffset = default(VectorOffset),
      VectorOffset ShopDataOffset = default(VectorOffset),
      bool CoopMode = false,
      int TotalScore = 0,
      bool PlayerTwoDroppedIn = false,
      VectorOffset PlayerEquipInLevelOffset = default(VectorOffset),
      bool Obfuscated = false) {
    // Nine slots, so the read offsets run from 4 (Time) to 20 (slot 8).
    builder.StartObject(9);
    // Fields are added largest first: the 8-byte Time, then the 4-byte offsets and TotalScore,
    // then the single-byte fields, which limits padding. The vtable maps each slot regardless of
    // this order.
    ProfileData.AddTime(builder, Time);
    ProfileData.AddPlayerEquipInLevel(builder, PlayerEquipInLevelOffset);
    ProfileData.AddTotalScore(builder, TotalScore);
    ProfileData.AddShopData(builder, ShopDataOffset);
    ProfileData.AddLevelProgress(builder, LevelProgressOffset);
    ProfileData.AddObfuscated(builder, Obfuscated);
    ProfileData.AddPlayerTwoDroppedIn(builder, PlayerTwoDroppedIn);
    ProfileData.AddCoopMode(builder, CoopMode);
    ProfileData.AddDifficulty(builder, Difficulty);
    return ProfileData.EndProfileData(builder);
  }

  public static void StartProfileData(FlatBufferBuilder builder) { builder.StartObject(9); }
  public static void AddTime(FlatBufferBuilder builder, long Time) { builder.AddLong(0, Time, 0); }
  /// <summary>
  /// The default of 1 matches the getter's fallback. If they differed, an omitted value would read
  /// back as something other than what was passed.
  /// </summary>
  public static void AddDifficulty(FlatBufferBuilder builder, byte Difficulty) { builder.AddByte(1, Difficulty, 1); }
  public static void AddLevelProgress(FlatBufferBuilder builder, VectorOffset LevelProgressOffset) { builder.AddOffset(2, LevelProgressOffset.Value, 0); }
  /// <summary>
  /// Takes offsets of LevelItemData tables that are already finished in this builder. They are
  /// pushed in reverse so data[0] becomes element 0, and AddOffset stores each one relative to its
  /// own position.
  /// </summary>
  public static VectorOffset CreateLevelProgressVector(FlatBufferBuilder builder, Offset<LevelItemData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartLevelProgressVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddShopData(FlatBufferBuilder builder, VectorOffset ShopDataOffset) { builder.AddOffset(3, ShopDataOffset.Value, 0); }
  public static VectorOffset CreateShopDataVector(FlatBufferBuilder builder, Offset<PlayerShopData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartShopDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddCoopMode(FlatBufferBuilder builder, bool CoopMode) { builder.AddBool(4, CoopMode, false); }
  public static void AddTotalScore(FlatBufferBuilder builder, int TotalScore) { builder.AddInt(5, TotalScore, 0); }
  public static void AddPlayerTwoDroppedIn(FlatBufferBuilder builder, bool PlayerTwoDroppedIn) { builder.AddBool(6, PlayerTwoDroppedIn, false); }
  public static void AddPlayerEquipInLevel(FlatBufferBuilder builder, VectorOffset PlayerEquipInLevelOffset) { builder.AddOffset(7, PlayerEquipInLevelOffset.Value, 0); }
  public static VectorOffset CreatePlayerEquipInLevelVector(FlatBufferBuilder builder, Offset<PlayerLevelEquipment>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartPlayerEquipInLevelVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddObfuscated(FlatBufferBuilder builder, bool Obfuscated) { builder.AddBool(8, Obfuscated, false); }
  /// <summary>
  /// Closes the root table. The result is passed on to FinishProfileDataBuffer.
  /// </summary>
  public static Offset<ProfileData> EndProfileData(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<ProfileData>(o);
  }
  /// <summary>
  /// Writes the leading root offset that GetRootAsProfileData reads. The buffer's data is complete
  /// only after this call.
  /// </summary>
  public static void FinishProfileDataBuffer(FlatBufferBuilder builder, Offset<ProfileData> offset) { builder.Finish(offset.Value); }
};
