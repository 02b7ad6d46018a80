using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: what Unity does for the game. It registers a builder for every scene, loads the
/// first scene of the build list (LoadingScreen), runs frames at a fixed step and takes typed
/// commands, one a line.
/// </summary>
public static class Host
{
    /// <summary>The input device MCInput is given in LoadingScreen (start option --input).</summary>
    public static MCInput.Type InputType = MCInput.Type.Mouse;

    /// <summary>Seconds a command lets the game run before the next one is read.</summary>
    public static float SettleTime = 1f;

    public static void Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--input")
                InputType = (MCInput.Type)Enum.Parse(typeof(MCInput.Type), args[i + 1], true);
        Boot();
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            Console.Out.WriteLine("> " + line);
            if (!Execute(line, Console.Out))
                break;
        }
    }

    /// <summary>Registers the scenes, loads LoadingScreen and runs until the first menu stands.</summary>
    public static void Boot()
    {
        MenuScenes.Register();
        BattleScenes.Register();
        SceneManager.LoadScene("LoadingScreen");
        Settle();
    }

    /// <summary>Runs one command; false for quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        switch (parts[0])
        {
            case "quit":
                return false;
            case "click":
                Click(string.Join(" ", parts.Skip(1)), output);
                break;
            case "field":
                if (parts.Length == 3 && int.TryParse(parts[1], out int x) && int.TryParse(parts[2], out int y))
                    FieldClick(x, y, output);
                else
                    output.WriteLine("usage: field X Y");
                break;
            case "key":
                if (parts.Length == 2 && Enum.TryParse(parts[1], true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key))
                {
                    Input.PressKey(key);
                    Settle();
                }
                else
                    output.WriteLine("unknown key: " + string.Join(" ", parts.Skip(1)));
                break;
            case "wait":
                if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    Run(seconds);
                else
                    output.WriteLine("usage: wait SECONDS");
                break;
            case "screen":
                Screen(output);
                break;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
        return !Engine.QuitRequested;
    }

    /// <summary>Runs frames for that many seconds of game time.</summary>
    public static void Run(float seconds)
    {
        for (float t = 0f; t < seconds; t += Engine.FrameTime)
            Engine.RunFrame();
    }

    /// <summary>
    /// Runs the settle time, then on while a scene is loading (input locked) or a battle is busy
    /// (a pawn moving, moves queued, or the AI's turn), for two minutes at the most.
    /// </summary>
    public static void Settle()
    {
        Run(SettleTime);
        for (int frames = 0; frames < 120 / Engine.FrameTime && Busy(); frames++)
            Engine.RunFrame();
    }

    static bool Busy()
    {
        if (MCInput.IsLocked)
            return true;
        Game game = UnityEngine.Object.FindObjectOfType<Game>();
        return game && (game.PawnIsMoving || game.ActivePlayer != null && game.ActivePlayer.IsAI);
    }

    static void Click(string name, TextWriter output)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        if (button == null)
        {
            output.WriteLine("no active button: " + name);
            return;
        }
        if (!button.interactable || !button.enabled)
        {
            output.WriteLine("button not interactable: " + name);
            return;
        }
        button.onClick.Invoke();
        Settle();
    }

    /// <summary>The pointer moves over the field and the left button goes down for a frame.</summary>
    static void FieldClick(int x, int y, TextWriter output)
    {
        Field field = UnityEngine.Object.FindObjectsOfType<Field>().FirstOrDefault(f => f.Is(x, y));
        if (field == null || Camera.main == null)
        {
            output.WriteLine("no field " + x + " " + y);
            return;
        }
        Input.mousePosition = Camera.main.WorldToScreenPoint(field.transform.position);
        Input.PressMouseButton(0);
        Settle();
    }

    /// <summary>The scene, every active text, the interactable buttons and, on a board, every car.</summary>
    public static void Screen(TextWriter output)
    {
        output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (t.enabled && !string.IsNullOrWhiteSpace(t.text))
                output.WriteLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
        foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            if (!string.IsNullOrWhiteSpace(t.text))
                output.WriteLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
        foreach (TMPro.TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
            if (t.enabled && !string.IsNullOrWhiteSpace(t.text))
                output.WriteLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
        List<string> buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.interactable && b.enabled).Select(b => b.name).ToList();
        output.WriteLine("buttons: " + string.Join(", ", buttons));
        Game game = UnityEngine.Object.FindObjectOfType<Game>();
        if (game && game.board)
        {
            if (game.ActivePlayer != null)
                output.WriteLine("turn " + game.TurnNumber + ", active player " + game.ActivePlayer.ID + (game.CurrentCar ? ", current car " + Describe(game.CurrentCar) : ""));
            output.WriteLine("move marks: " + string.Join(" ", game.board.fields.Where(f => f.Availability.Level >= 0).Select(Position)));
            output.WriteLine("target marks: " + string.Join(" ", game.board.fields.Where(f => f.UnderFire.onOff == 1).Select(Position)));
            foreach (Car car in game.board.Cars.Where(c => c))
                output.WriteLine("car " + Describe(car) + " owner " + car.ownerID + " " + car.carType + " HP " + car.CurrentHealth + "/" + car.MaxHealth
                    + " at " + (int)car.boardPosition.x + " " + (int)car.boardPosition.y + (car.Owner == game.ActivePlayer && car.AlreadyMoved ? " moved" : ""));
            foreach (Rocket rocket in UnityEngine.Object.FindObjectsOfType<Rocket>())
                output.WriteLine("rocket owner " + rocket.ownerID + " at " + (int)rocket.boardPosition.x + " " + (int)rocket.boardPosition.y);
        }
    }

    static string Position(Field field)
    {
        return (int)field.Id.x + "," + (int)field.Id.y;
    }

    static string Describe(Car car)
    {
        return car.name.Replace("(Clone)", "");
    }
}
