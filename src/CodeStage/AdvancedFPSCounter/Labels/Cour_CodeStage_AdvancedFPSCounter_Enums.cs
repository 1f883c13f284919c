/*
 * Byte-backed enums naming label anchor corners and centers, frame-rate severity levels, and
 * counter operation modes.
 */
namespace CodeStage.AdvancedFPSCounter.Labels
{
	public enum LabelAnchor : byte
	{
		UpperLeft = 0,
		UpperRight = 1,
		LowerLeft = 2,
		LowerRight = 3,
		UpperCenter = 4,
		LowerCenter = 5
	}
}

namespace CodeStage.AdvancedFPSCounter
{
	public enum FPSLevel : byte
	{
		Normal = 0,
		Warning = 1,
		Critical = 2
	}

	public enum OperationMode : byte
	{
		Disabled = 0,
		Background = 1,
		Normal = 2
	}
}
