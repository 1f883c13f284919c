/// <summary>
/// Enumerates leaderboard retrieval scopes and defines ranked entries plus a batch carrying total
/// and returned entry counts.
/// </summary>
public enum HighscoreRetrievalMode
{
    Global,
    AroundUser,
    FriendsOnly
}

public struct HighscoreEntry
{
    public int Rank;
    public string Name;
    public string Score;
    public string Username;
}

public struct HighscoreRetrievalData
{
    public int TotalNumberOfEntries;
    public int NumberOfEntriesInBatch;
    public HighscoreEntry[] Entries;
}
