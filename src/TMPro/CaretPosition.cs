/*
 * Three caret position values, none, left or right, as an int-backed enum.
 */
namespace TMPro
{
	public enum CaretPosition
	{
		None = 0,
		Left = 1,
		Right = 2
	}
}
