/// <summary>
/// Contract exposing a float cooldown value and whether pressure suffices to start.
/// </summary>
public interface ICooldown
{
    float Cooldown();
    bool EnoughPressureToStart();
}
