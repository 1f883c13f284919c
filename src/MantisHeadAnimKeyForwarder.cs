/*
 * Receives animation events and passes them to MantisHead. The ready, throw, close and calm
 * endings return it to idle, the open ending starts the bomb state, and the threat ending starts
 * the threat wait.
 */
using UnityEngine;

public class MantisHeadAnimKeyForwarder : MonoBehaviour
{
    public MantisHead MantisHeadObject;
    public AudioSource[] AudioSources;

    public void ReadyFinished()
    {
        MantisHeadObject.SetState(MantisHead.State.idle);
    }

    public void ThrowFinished()
    {
        MantisHeadObject.SetState(MantisHead.State.idle);
    }

    public void OpenFinished()
    {
        MantisHeadObject.SetState(MantisHead.State.open);
    }

    public void CloseFinished()
    {
        MantisHeadObject.SetState(MantisHead.State.idle);
    }

    public void ThreatFinished()
    {
        MantisHeadObject.SetState(MantisHead.State.threat);
    }

    public void CalmFinished()
    {
        MantisHeadObject.SetState(MantisHead.State.idle);
    }

    public void SlashHit(int positionIndex)
    {
        MantisHeadObject.SlashHit(positionIndex);
    }

    public void DieAnimationFinished()
    {
    }

    public void PlaySound(int index)
    {
        // Indexes that are out of range and empty entries are ignored.
        if (index < AudioSources.Length && index >= 0 && AudioSources[index] != null)
        {
            AudioSources[index].Play();
        }
    }
}
