/*
 * Contract for UI elements that can play, stop, report playback and register or deregister.
 */
using UnityEngine;

public interface IAnimatableUI
{
    void Play();

    void Stop();

    bool IsPlaying();

    void Register();

    void Deregister();
}
