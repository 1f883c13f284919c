/*
 * Two event states for a distance transform compute: processing or completed.
 */
namespace TMPro
{
	public enum Compute_DistanceTransform_EventTypes
	{
		Processing = 0,
		Completed = 1
	}
}
