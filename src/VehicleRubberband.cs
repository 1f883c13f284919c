/*
 * Pulls the two players together in shared-camera play. Each one's rigidbody is pushed along the
 * track when their front-back screen distance passes a falloff. When their track directions point
 * too far apart, player two is teleported onto player one. Every instance runs the same check but
 * only forces its own rigidbody. All instances share a static force factor: it starts at zero,
 * EaseInRubberbandForces ramps it to one on player one's instance, and destroying any instance
 * resets it to zero.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(PlayerInformation))]
public class VehicleRubberband : MonoBehaviour
{
	public float PushBackFactor = 5f;

	public float PushForwardFactor = 1f;

	/// <summary>
	/// Distance at which the force factor from CarrotHelper is computed, together with
	/// DistanceFalloff. No force is applied at distances up to DistanceFalloff.
	/// </summary>
	public float MaximalDistance = 0.95f;

	public float DistanceFalloff = 0.7f;

	private PlayerInformation mPlayerInformation;

	private Rigidbody mRigidbody;

	/// <summary>
	/// Shared by all instances and multiplied into every force, so forces are zero until the
	/// ease-in runs.
	/// </summary>
	private static float RubberbandForceFactor;

	private static VehicleRubberband PlayerOneRubberband;

	/// <summary>
	/// Needs player one's Start to have run first, since the coroutine is started on that stored
	/// instance.
	/// </summary>
	public static void EaseInRubberbandForces()
	{
		PlayerOneRubberband.StartCoroutine(PlayerOneRubberband.EaseInForces_CR());
	}

	/// <summary>
	/// Adds half of deltaTime each frame, so it reaches 1 after about two seconds, then clamps to
	/// exactly 1.
	/// </summary>
	public IEnumerator EaseInForces_CR()
	{
		while (RubberbandForceFactor < 1f)
		{
			RubberbandForceFactor += Time.deltaTime * 0.5f;
			yield return null;
		}
		RubberbandForceFactor = 1f;
		yield break;
	}

	private void Start()
	{
		this.mPlayerInformation = base.GetComponent<PlayerInformation>();
		if (this.mPlayerInformation == PlayerInformation.playerOne)
		{
			VehicleRubberband.PlayerOneRubberband = this;
		}
		this.mRigidbody = base.GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Any instance being destroyed resets the shared factor, so forces stay off until the next
	/// ease-in.
	/// </summary>
	private void OnDestroy()
	{
		VehicleRubberband.RubberbandForceFactor = 0f;
	}

	private void Update()
	{
		// Only runs while the camera follows both players.
		if (CameraTarget.followPlayer(PlayerInformation.playerOne) && CameraTarget.followPlayer(PlayerInformation.playerTwo))
		{
			Vector2 playerOneCoords = PlayerInformation.PlayerSectorCoords[0];
			Vector2 playerTwoCoords = PlayerInformation.PlayerSectorCoords[1];
			Vector3 playerOneTrackDirection = Sectormap.instance.TrackDirectionAtPosition(playerOneCoords);
			Vector3 playerTwoTrackDirection = Sectormap.instance.TrackDirectionAtPosition(playerTwoCoords);
			float directionAgreement = Vector3.Dot(playerOneTrackDirection, playerTwoTrackDirection);
			// A dot product below -0.3 means the track directions differ by more than about 107°.
			// Player two then takes player one's position, rotation and velocity.
			if (directionAgreement < -0.3f)
			{
				Debug.LogWarning("VehicleRubberband teleported player2 to player1 because their track directions differ too much!");
				PlayerInformation.playerTwo.transform.position = PlayerInformation.playerOne.transform.position;
				PlayerInformation.playerTwo.transform.rotation = PlayerInformation.playerOne.transform.rotation;
				PlayerInformation.playerTwo.GetComponent<Rigidbody>().velocity = PlayerInformation.playerOne.GetComponent<Rigidbody>().velocity;
			}
			else
			{
				// Only the y sector coordinate is turned into a front-back screen value. The
				// larger y counts as ahead in the branches below.
				float playerOneFrontBack = Sectormap.instance.GetScreenRelativeFrontBack(playerOneCoords.y);
				float playerTwoFrontBack = Sectormap.instance.GetScreenRelativeFrontBack(playerTwoCoords.y);
				float frontBackDistance = Mathf.Abs(playerOneFrontBack - playerTwoFrontBack);
				if (frontBackDistance > this.DistanceFalloff)
				{
					// With the defaults 0.7 and 0.95, forces only start once the screen distance
					// passes 0.7.
					float factorOfInterpolation = CarrotHelper.faktorAusProzentualenAnteilen(this.DistanceFalloff, this.MaximalDistance, frontBackDistance);
					if (PlayerInformation.playerOne == this.mPlayerInformation)
					{
						// Forward speed comes from the x/z velocity and player one's track
						// direction, for both players, times the shared factor. The player ahead
						// is pushed back in proportion to this speed, clamped at zero or more.
						// With PushBackFactor 5, interpolation 0.5 and speed 20, the acceleration
						// is 50.
						float forwardSpeed = CarrotHelper.dot2DWithoutNormalization(this.mRigidbody.velocity.x, this.mRigidbody.velocity.z, playerOneTrackDirection.x, playerOneTrackDirection.z) * VehicleRubberband.RubberbandForceFactor;
						if (playerOneCoords.y > playerTwoCoords.y)
						{
							this.mRigidbody.AddForce(-playerOneTrackDirection * this.PushBackFactor * factorOfInterpolation * Mathf.Clamp(forwardSpeed, 0f, float.MaxValue), ForceMode.Acceleration);
						}
						else if (playerOneCoords.y < playerTwoCoords.y)
						{
							// The player behind gets a forward push only when its forward speed is
							// negative, i.e. when it moves against the track. Equal y values apply
							// no force.
							this.mRigidbody.AddForce(playerOneTrackDirection * this.PushForwardFactor * factorOfInterpolation * Mathf.Clamp(-forwardSpeed, 0f, float.MaxValue), ForceMode.Acceleration);
						}
					}
					else if (PlayerInformation.playerTwo == this.mPlayerInformation)
					{
						float forwardSpeed = CarrotHelper.dot2DWithoutNormalization(this.mRigidbody.velocity.x, this.mRigidbody.velocity.z, playerOneTrackDirection.x, playerOneTrackDirection.z) * VehicleRubberband.RubberbandForceFactor;
						if (playerOneCoords.y > playerTwoCoords.y)
						{
							this.mRigidbody.AddForce(playerTwoTrackDirection * this.PushForwardFactor * factorOfInterpolation * Mathf.Clamp(-forwardSpeed, 0f, float.MaxValue), ForceMode.Acceleration);
						}
						else if (playerOneCoords.y < playerTwoCoords.y)
						{
							this.mRigidbody.AddForce(-playerTwoTrackDirection * this.PushBackFactor * factorOfInterpolation * Mathf.Clamp(forwardSpeed, 0f, float.MaxValue), ForceMode.Acceleration);
						}
					}
				}
			}
		}
	}
}
