/*
 * Names four update segments: Unity's Update, FixedUpdate and LateUpdate, plus SlowUpdate.
 */
namespace MovementEffects
{
	public enum Segment
	{
		Update = 0,
		FixedUpdate = 1,
		LateUpdate = 2,
		SlowUpdate = 3
	}
}
