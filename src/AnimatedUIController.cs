using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the SCRIPTED AnimatedUIComponents by their unique names, so scripts can play and
/// stop them by name.
/// </summary>
public class AnimatedUIController : MonoBehaviour
{
    static AnimatedUIController instance;

    Dictionary<string, AnimatedUIComponent> components = new Dictionary<string, AnimatedUIComponent>();

    /// <summary>
    /// Names played and not stopped since. Play and Stop may be called every frame (GarageButton
    /// does), so only a change is passed on: restarting the component each frame would freeze it
    /// at its first pose.
    /// </summary>
    HashSet<string> playing = new HashSet<string>();

    /// <summary>
    /// The scene's controller; one is created when the scene has none.
    /// </summary>
    public static AnimatedUIController GetInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType<AnimatedUIController>();
            if (!instance)
            {
                instance = new GameObject("AnimatedUIController").AddComponent<AnimatedUIController>();
            }
        }
        return instance;
    }

    /// <summary>
    /// Throws when the name is already taken.
    /// </summary>
    public void Register(AnimatedUIComponent c, string uniqueName)
    {
        components.Add(uniqueName, c);
    }

    public void Deregister(string uniqueName)
    {
        components.Remove(uniqueName);
        playing.Remove(uniqueName);
    }

    /// <summary>
    /// Starts the named animation unless it is already playing; an unknown name does nothing.
    /// </summary>
    public void Play(string uniqueName)
    {
        AnimatedUIComponent c;
        if (components.TryGetValue(uniqueName, out c) && playing.Add(uniqueName))
        {
            c.Play();
        }
    }

    /// <summary>
    /// Sends the named animation back to its start pose if it was played; an unknown name does
    /// nothing.
    /// </summary>
    public void Stop(string uniqueName)
    {
        AnimatedUIComponent c;
        if (components.TryGetValue(uniqueName, out c) && playing.Remove(uniqueName))
        {
            c.Stop();
        }
    }
}
