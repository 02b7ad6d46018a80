using UnityEngine;

public class GateDoor : MonoBehaviour 
{
    public GameObject onCloseParticlesPrefab;
    public ParticleSystem onCloseParticles;

    public AudioClip onCloseAudioClip;

    //------------------------------------

    //The door is fully closed so play the closing sound
    public void OnCloseFinished()
    {
        // Plays once, each time the door reports that it has fully closed.
        MCMusicManager.PlayOneShot(onCloseAudioClip);
    }
}
