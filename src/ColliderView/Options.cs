/*
 * Bit-flag options enum; values combine bitwise, with None as zero.
 */
namespace ColliderView
{
	[System.Flags]
	public enum Options
	{
		None = 0,
		NoDepthTest = 1
	}
}
