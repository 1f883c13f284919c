/// <summary>
/// The profile difficulty as stored in saves (a byte), numbered as LevelInfo.DifficultySetting.
/// </summary>
public enum Difficulty : byte
{
    Easy = 0,
    Normal = 1,
    Hard = 2
}
