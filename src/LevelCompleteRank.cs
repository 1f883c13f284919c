/// <summary>
/// Level ranks ordered locked, current, bronze, silver, gold, with locked as zero.
/// </summary>
public enum LevelCompleteRank
{
	locked,
	current,
	bronze,
	silver,
	gold
}
