/// <summary>
/// Indices of the highscore settings buttons; index 5 is the paging row.
/// </summary>
public enum HighscoreButtonItem
{
    BtnGamemode = 0,
    BtnView = 1,
    BtnCoop = 2,
    BtnDifficulty = 3,
    BtnMap = 4
}
