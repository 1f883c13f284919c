/*
 * Holds the FlatBuffers file identifier length, four bytes, as a constant.
 */
namespace FlatBuffers
{
	public static class FlatBufferConstants
	{
		public const int FileIdentifierLength = 4;
	}
}
