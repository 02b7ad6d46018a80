/*
 * Drives the game headlessly from standard input. Main reads an optional start option, then Boot
 * registers the scene builders, loads LoadingScreen and lets it settle. After that, each console
 * line is echoed and handed to Execute, which turns it into simulated clicks, keys, pad, touch or
 * axis input, or a printout of the screen. Nearly every input command ends with Settle, so the
 * next line is read only once loads, moves and AI turns have played out. The loop stops on quit,
 * end of input or a quit the game requests, and then Engine.Reset tears everything down.
 */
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
        // The bound is i + 1 so a trailing "--input" with no value is ignored; Enum.Parse ignores
        // case but throws on a name MCInput.Type lacks.
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--input")
                InputType = (MCInput.Type)Enum.Parse(typeof(MCInput.Type), args[i + 1], true);
        Boot();
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            // Echoing before executing makes the transcript pair each command with the output it
            // produces.
            Console.Out.WriteLine("> " + line);
            if (!Execute(line, Console.Out))
                break;
        }
        // As the engine does when the player quits: every object is destroyed (and saves what it keeps).
        Engine.Reset();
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
        // Empty entries are dropped, so repeated spaces do not create empty arguments and a blank
        // line does nothing.
        string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        switch (parts[0])
        {
            case "quit":
                return false;
            case "click":
                // The button name is rejoined from the remaining words, so names with spaces work,
                // though runs of spaces collapse to one.
                Click(string.Join(" ", parts.Skip(1)), output);
                break;
            case "field":
                if (parts.Length == 3 && int.TryParse(parts[1], out int x) && int.TryParse(parts[2], out int y))
                    FieldClick(x, y, output);
                else
                    output.WriteLine("usage: field X Y");
                break;
            case "key":
                // Enum.TryParse also accepts a numeric string such as "999" that names no KeyCode;
                // IsDefined rejects it.
                if (parts.Length == 2 && Enum.TryParse(parts[1], true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key))
                {
                    Input.PressKey(key);
                    Settle();
                }
                else
                    output.WriteLine("unknown key: " + string.Join(" ", parts.Skip(1)));
                break;
            case "pad":
                if (parts.Length == 2 && PadButtons.TryGetValue(parts[1], out KeyCode button))
                {
                    Input.PressKey(button);
                    Settle();
                }
                else
                    output.WriteLine("usage: pad " + string.Join("|", PadButtons.Keys));
                break;
            case "stick":
            case "dpad":
                // Diagonals are not normalised: "upright" sets both axes to 1.
                if (parts.Length == 2 && Directions.TryGetValue(parts[1], out Vector2 direction))
                {
                    // The dpad uses the "DPad Horizontal" and "DPad Vertical" axes; the stick uses
                    // the plain ones.
                    string prefix = parts[0] == "dpad" ? "DPad " : "";
                    Input.SetAxis(prefix + "Horizontal", direction.x);
                    Input.SetAxis(prefix + "Vertical", direction.y);
                    Settle();
                }
                else
                    output.WriteLine("usage: " + parts[0] + " " + string.Join("|", Directions.Keys));
                break;
            case "zoom":
                // The invariant culture makes "0.5" parse the same on any system locale.
                if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float zoom))
                {
                    // The value goes to both the scroll wheel and the right stick, so it reaches
                    // whichever input the game reads for zoom.
                    Input.SetAxis("Mouse ScrollWheel", zoom);
                    Input.SetAxis("Right Stick Vertical", zoom);
                    Settle();
                }
                else
                    output.WriteLine("usage: zoom VALUE");
                break;
            case "touch":
                if (parts.Length == 3 && int.TryParse(parts[1], out int tx) && int.TryParse(parts[2], out int ty))
                    Touch(tx, ty, output);
                else
                    output.WriteLine("usage: touch X Y");
                break;
            case "pinch":
                if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float spread))
                    Pinch(spread);
                else
                    output.WriteLine("usage: pinch PIXELS");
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
        // A command that makes the game ask to quit also ends the loop in Main.
        return !Engine.QuitRequested;
    }

    /// <summary>The pad's buttons by where they sit, as MCPlayerHIDPadXBox reads them.</summary>
    static readonly Dictionary<string, KeyCode> PadButtons = new Dictionary<string, KeyCode>
    {
        { "down", KeyCode.JoystickButton0 }, { "right", KeyCode.JoystickButton1 }, { "left", KeyCode.JoystickButton2 },
        { "up", KeyCode.JoystickButton3 }, { "l", KeyCode.JoystickButton4 }, { "r", KeyCode.JoystickButton5 },
        { "minus", KeyCode.JoystickButton6 }, { "plus", KeyCode.JoystickButton7 }, { "nextturn", KeyCode.JoystickButton9 }
    };

    /// <summary>
    /// Direction names map to axis values for the stick and dpad commands.
    /// </summary>
    static readonly Dictionary<string, Vector2> Directions = new Dictionary<string, Vector2>
    {
        { "left", new Vector2(-1f, 0f) }, { "right", new Vector2(1f, 0f) }, { "up", new Vector2(0f, 1f) }, { "down", new Vector2(0f, -1f) },
        { "upleft", new Vector2(-1f, 1f) }, { "upright", new Vector2(1f, 1f) }, { "downleft", new Vector2(-1f, -1f) }, { "downright", new Vector2(1f, -1f) }
    };

    /// <summary>Runs frames for that many seconds of game time.</summary>
    public static void Run(float seconds)
    {
        // Time accumulates by Engine.FrameTime, so with FrameTime 0.25, Run(1) runs four frames (t
        // = 0, 0.25, 0.5, 0.75); zero or negative seconds run none.
        for (float t = 0f; t < seconds; t += Engine.FrameTime)
            Engine.RunFrame();
    }

    /// <summary>
    /// Runs the settle time, then on while a scene is loading (input locked) or a battle is busy
    /// (a pawn moving, moves queued, or the AI's turn), for two minutes at the most.
    /// </summary>
    public static void Settle()
    {
        // The fixed settle time always runs first, so even a command with no visible effect
        // advances the game by SettleTime.
        Run(SettleTime);
        // The cap is two minutes counted in frames: with FrameTime 1/60 that is 7200 extra frames
        // at most, after which the next command is read even if still busy.
        for (int frames = 0; frames < 120 / Engine.FrameTime && Busy(); frames++)
            Engine.RunFrame();
    }

    static bool Busy()
    {
        if (MCInput.IsLocked)
            return true;
        // The Unity bool test on game is false when there is no Game or it has been destroyed.
        Game game = UnityEngine.Object.FindObjectOfType<Game>();
        return game && (game.PawnIsMoving || game.ActivePlayer != null && game.ActivePlayer.IsAI);
    }

    static void Click(string name, TextWriter output)
    {
        // Only the first button found with that exact name is used; the lookup finds active
        // objects, so a hidden button counts as missing.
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
        // The listeners are invoked directly; no pointer event or position is simulated.
        button.onClick.Invoke();
        Settle();
    }

    /// <summary>The active field (X, Y) under a camera, or null, said to the output.</summary>
    static Field FindField(int x, int y, TextWriter output)
    {
        Field field = UnityEngine.Object.FindObjectsOfType<Field>().FirstOrDefault(f => f.Is(x, y));
        // A missing main camera is reported as a missing field because callers need it to convert
        // the field to screen space.
        if (field == null || Camera.main == null)
        {
            output.WriteLine("no field " + x + " " + y);
            return null;
        }
        return field;
    }

    /// <summary>The pointer moves over the field and the left button goes down for a frame.</summary>
    static void FieldClick(int x, int y, TextWriter output)
    {
        Field field = FindField(x, y, output);
        if (field == null)
        {
            return;
        }
        // The pointer is placed at the field's transform position projected to the screen, then
        // the left button is pressed.
        Input.mousePosition = Camera.main.WorldToScreenPoint(field.transform.position);
        Input.PressMouseButton(0);
        Settle();
    }

    /// <summary>A finger taps board field (X, Y): down in one frame, up in the next.</summary>
    static void Touch(int x, int y, TextWriter output)
    {
        Field field = FindField(x, y, output);
        if (field == null)
        {
            return;
        }
        Vector2 position = Camera.main.WorldToScreenPoint(field.transform.position);
        // Began and Ended land in consecutive frames, so the game sees a tap lasting one frame.
        Input.SetTouches(new Touch { position = position, phase = TouchPhase.Began });
        Engine.RunFrame();
        Input.SetTouches(new Touch { position = position, phase = TouchPhase.Ended });
        Settle();
    }

    /// <summary>Two fingers around the screen's centre move apart by that many pixels (together when negative).</summary>
    static void Pinch(float spread)
    {
        Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        float start = 200f;
        TouchPhase[] phases = { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended };
        for (int i = 0; i < phases.Length; i++)
        {
            // With start 200 and spread 100, Began puts the fingers 100 px either side of the
            // centre (200 apart); Moved and Ended put them 150 px either side (300 apart).
            float half = (i == 0 ? start : start + spread) / 2f;
            Input.SetTouches(new Touch { fingerId = 0, position = centre - new Vector2(half, 0f), phase = phases[i] },
                new Touch { fingerId = 1, position = centre + new Vector2(half, 0f), phase = phases[i] });
            // No frame follows Ended here; Settle runs the frames that deliver it.
            if (i < phases.Length - 1)
                Engine.RunFrame();
        }
        Settle();
    }

    /// <summary>The scene, every active text, the interactable buttons and, on a board, every car.</summary>
    public static void Screen(TextWriter output)
    {
        output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        // Newlines in texts become " | " so each text stays on one output line.
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (t.enabled && !string.IsNullOrWhiteSpace(t.text))
                output.WriteLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
        // TextMesh has no enabled flag, so only empty text is skipped.
        foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            if (!string.IsNullOrWhiteSpace(t.text))
                output.WriteLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
        foreach (TMPro.TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
            if (t.enabled && !string.IsNullOrWhiteSpace(t.text))
                output.WriteLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
        // The list holds the names a click command would accept: buttons that are both
        // interactable and enabled.
        List<string> buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.interactable && b.enabled).Select(b => b.name).ToList();
        output.WriteLine("buttons: " + string.Join(", ", buttons));
        if (EventSystem.current && EventSystem.current.currentSelectedGameObject)
            output.WriteLine("selected: " + EventSystem.current.currentSelectedGameObject.name);
        Game game = UnityEngine.Object.FindObjectOfType<Game>();
        if (game && game.board)
        {
            if (game.ActivePlayer != null)
                output.WriteLine("turn " + game.TurnNumber + ", active player " + game.ActivePlayer.ID + (game.CurrentCar ? ", current car " + Describe(game.CurrentCar) : "")
                    + (game.ActivePlayer.cursorField ? ", cursor " + Position(game.ActivePlayer.cursorField) : ""));
            // A field counts as a move mark when its availability level is 0 or more, and as a
            // target mark when its under-fire flag equals 1.
            output.WriteLine("move marks: " + string.Join(" ", game.board.fields.Where(f => f.Availability.Level >= 0).Select(Position)));
            output.WriteLine("target marks: " + string.Join(" ", game.board.fields.Where(f => f.UnderFire.onOff == 1).Select(Position)));
            // The Unity bool test skips destroyed cars still in the list.
            foreach (Car car in game.board.Cars.Where(c => c))
                output.WriteLine("car " + Describe(car) + " owner " + car.ownerID + " " + car.carType + " HP " + car.CurrentHealth + "/" + car.MaxHealth
                    + " at " + (int)car.boardPosition.x + " " + (int)car.boardPosition.y + (car.Owner == game.ActivePlayer && car.AlreadyMoved ? " moved" : ""));
            foreach (Rocket rocket in UnityEngine.Object.FindObjectsOfType<Rocket>())
                output.WriteLine("rocket owner " + rocket.ownerID + " at " + (int)rocket.boardPosition.x + " " + (int)rocket.boardPosition.y);
        }
    }

    static string Position(Field field)
    {
        // Field ids are cast to int and printed as "x,y" to match the coordinates the field and
        // touch commands take.
        return (int)field.Id.x + "," + (int)field.Id.y;
    }

    static string Describe(Car car)
    {
        // Instantiated copies carry a "(Clone)" suffix; stripping it prints the plain car name.
        return car.name.Replace("(Clone)", "");
    }
}
