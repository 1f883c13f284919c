/*
 * Drives the scene's three ambient colours from the player's front/back sector position. On each
 * sector-position event from CameraTarget, it finds the nearest registered AmbientLightKey below
 * and above the player and writes their colours into RenderSettings, blending them when both
 * exist. The found pair is cached together with a State, and it is searched again only when the
 * player leaves its span. Adding, removing, clearing or recalculating keys resets the state to
 * Invalid, which forces a new search. PauseUpdates freezes the output at the last colours written.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AmbientLightManager : GenericSingletonBehaviour<AmbientLightManager>
{
    /// <summary>
    /// Nearest keys strictly below and strictly above the player's position at the last search.
    /// Either may be null, depending on currentState.
    /// </summary>
    private AmbientLightKey currentLowerKey;
    private AmbientLightKey currentUpperKey;

    /// <summary>
    /// Says which cached keys are valid: InfrontOfFirst has only an upper key, AfterLast only a
    /// lower key, and SomewhereInbetween both. Invalid forces a search on the next update.
    /// </summary>
    public enum State
    {
        Invalid,
        InfrontOfFirst,
        SomewhereInbetween,
        AfterLast
    };
    [ReadOnly]
    public State currentState;

    /// <summary>
    /// Mirrors the last ambient sky colour written, for inspection.
    /// </summary>
    [ReadOnly]
    public Color currentColor;
    private List<AmbientLightKey> ambientKeys = new List<AmbientLightKey>();

    private bool paused = false;

    public override string GetName()
    {
        return "AmbientLightManager";
    }

    void Start()
    {
        currentState = State.Invalid;
        // Updates are event-driven, so the colours change only when the player's sector position
        // is reported.
        CameraTarget.OnPlayerUpdateSectorPosition += UpdateAmbientLight;
    }

	public void OnDestroy()
	{
		CameraTarget.OnPlayerUpdateSectorPosition -= UpdateAmbientLight;
		SetInstanceRefToNull ();
	}

	public void PauseUpdates()
    {
        paused = true;
    }

    public void ContinueUpdates()
    {
        paused = false;
    }

    public void ClearAllAmbientKeys()
    {
        ambientKeys.Clear();
        currentState = State.Invalid;
    }

    // recalculates the keys because the sectormap was recalculated
    public void RecalculateAllKeys()
    {
        for (int i = 0; i < ambientKeys.Count; i++)
        {
            ambientKeys[i].RecalculateKeys();
        }
        currentState = State.Invalid;
    }

    /// <summary>
    /// Keys already listed are ignored, so a key registered from both OnEnable and Start is held
    /// only once.
    /// </summary>
    public void AddAmbientKey(AmbientLightKey key)
    {
        if (!ambientKeys.Contains(key))
        {
            ambientKeys.Add(key);
            currentState = State.Invalid;
        }
    }

    public void RemoveAmbientKey(AmbientLightKey key)
    {
        ambientKeys.Remove(key);
        currentState = State.Invalid;
    }

    /// <summary>
    /// With no keys registered, RenderSettings keep whatever colours were last written.
    /// </summary>
    private void UpdateAmbientLight(Vector2 playerSectorPos, Vector3 playerWorldPos)
    {
        // daytime cycle controle can be done by the programmer
        if (paused) return;

        if (ambientKeys.Count > 0)
        {
            // A new search runs only when the player crosses out of the cached span. For example,
            // between keys at 0.2 and 0.5, moving from 0.3 to 0.45 keeps the pair, while moving to
            // 0.6 triggers a search.
            switch (currentState)
            {
                case State.Invalid:
                    SearchForNewLowerUpper(playerSectorPos.y);
                    break;
                case State.InfrontOfFirst:
                    if (playerSectorPos.y > currentUpperKey.FrontBackKey)
                    {
                        SearchForNewLowerUpper(playerSectorPos.y);
                    }
                    break;
                case State.SomewhereInbetween:
                    if (playerSectorPos.y < currentLowerKey.FrontBackKey || playerSectorPos.y > currentUpperKey.FrontBackKey)
                    {
                        SearchForNewLowerUpper(playerSectorPos.y);
                    }
                    break;
                case State.AfterLast:
                    if (playerSectorPos.y < currentLowerKey.FrontBackKey)
                    {
                        SearchForNewLowerUpper(playerSectorPos.y);
                    }
                    break;
            }

            Color resultingSkyColor = Color.black;
            Color resultingEquatorColor = Color.black;
            Color resultingGroundColor = Color.black;

            switch (currentState)
            {
                // Still Invalid after a search means no key lies strictly above or below the
                // player, that is, every key sits exactly at the player's position. This is shown
                // as magenta, and the search repeats on each event while it holds.
                case State.Invalid:
                    Color magenta = Color.magenta;
                    resultingGroundColor = magenta;
                    resultingEquatorColor = magenta;
                    resultingSkyColor = magenta;
                    break;
                case State.InfrontOfFirst:
                    resultingSkyColor = currentUpperKey.SkyColor;
                    resultingEquatorColor = currentUpperKey.EquatorColor;
                    resultingGroundColor = currentUpperKey.GroundColor;
                    break;
                case State.SomewhereInbetween:
                    // The helper's result is the blend factor from the lower key's colours towards
                    // the upper key's colours for the player's position between them.
                    float frontBackKey = CarrotHelper.faktorAusProzentualenAnteilen(currentLowerKey.FrontBackKey, currentUpperKey.FrontBackKey, playerSectorPos.y);
                    resultingSkyColor = Color.Lerp(currentLowerKey.SkyColor, currentUpperKey.SkyColor, frontBackKey);
                    resultingEquatorColor = Color.Lerp(currentLowerKey.EquatorColor, currentUpperKey.EquatorColor, frontBackKey);
                    resultingGroundColor = Color.Lerp(currentLowerKey.GroundColor, currentUpperKey.GroundColor, frontBackKey);
                    break;
                case State.AfterLast:
                    resultingSkyColor = currentLowerKey.SkyColor;
                    resultingEquatorColor = currentLowerKey.EquatorColor;
                    resultingGroundColor = currentLowerKey.GroundColor;
                    break;
            }

            RenderSettings.ambientSkyColor = resultingSkyColor;
            RenderSettings.ambientEquatorColor = resultingEquatorColor;
            RenderSettings.ambientGroundColor = resultingGroundColor;
            currentColor = resultingSkyColor;
        }
    }

    /// <summary>
    /// Linear scan with strict comparisons, so a key exactly at frontBack is neither lower nor
    /// upper. For example, keys at 0.2, 0.5 and 0.8 with frontBack 0.5 give lower 0.2 and upper
    /// 0.8.
    /// </summary>
    private void SearchForNewLowerUpper(float frontBack)
    {
        currentLowerKey = null;
        currentUpperKey = null;
        for (int i = 0; i < ambientKeys.Count; i++)
        {
            if (ambientKeys[i].FrontBackKey < frontBack)
            {
                if (currentLowerKey == null || ambientKeys[i].FrontBackKey > currentLowerKey.FrontBackKey)
                {
                    currentLowerKey = ambientKeys[i];
                }
            }
            if (ambientKeys[i].FrontBackKey > frontBack)
            {
                if (currentUpperKey == null || ambientKeys[i].FrontBackKey < currentUpperKey.FrontBackKey)
                {
                    currentUpperKey = ambientKeys[i];
                }
            }
        }

        // set state
        if (currentLowerKey == null && currentUpperKey == null)
        {
            currentState = State.Invalid;
        }
        else if (currentLowerKey == null && currentUpperKey != null)
        {
            currentState = State.InfrontOfFirst;
        }
        else if (currentLowerKey != null && currentUpperKey != null)
        {
            currentState = State.SomewhereInbetween;
        }
        else if (currentLowerKey != null && currentUpperKey == null)
        {
            currentState = State.AfterLast;
        }
    }
}
