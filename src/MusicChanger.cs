/*
 * On start, crossfades to the comics and level-choose track unless it is already requested.
 */
using UnityEngine;

public class MusicChanger : MonoBehaviour
{
    void Start()
    {
        MCMusicManager.PlayIfIsntPlaying(MCMusicManager.MusicID.ComicsAndLevelChoose, false);
    }
}
