using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as host/ does, on a fresh engine with its own PlayerPrefs file, and runs typed
/// commands; what a command prints and the screen come back as text.
/// </summary>
static class Play
{
    /// <summary>A new start with a new PlayerPrefs file holding the given key, value pairs.</summary>
    public static void Start(params string[] prefs)
    {
        Start(MCInput.Type.Mouse, prefs);
    }

    public static void Start(MCInput.Type input, params string[] prefs)
    {
        // The last start's objects go first: destroyed, they save into the last file.
        Engine.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "carcombat-tests", Path.GetRandomFileName(), "PlayerPrefs.txt");
        PlayerPrefs.Reload();
        for (int i = 0; i + 1 < prefs.Length; i += 2)
            PlayerPrefs.SetString(prefs[i], prefs[i + 1]);
        PlayerPrefs.Save();
        Boot(input);
    }

    /// <summary>A restart: the objects are destroyed (saving as they go) and the file is read again.</summary>
    public static void Restart()
    {
        Engine.Reset();
        Boot(MCInput.Type.Mouse);
    }

    static void Boot(MCInput.Type input)
    {
        PlayerPrefs.Reload();
        Host.InputType = input;
        Host.Boot();
    }

    /// <summary>A start at progress 6, then the campaign level played with the commands; what they print and the screen.</summary>
    public static string Level(string name, params string[] commands)
    {
        Start("Progress", "6");
        Run("click SinglePlayer", "click " + name, "click Play");
        return Run(commands) + Screen();
    }

    public static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
            Host.Execute(command, output);
        return output.ToString();
    }

    public static string Screen()
    {
        return Run("screen");
    }
}
