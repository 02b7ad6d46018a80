/*
 * Each test boots the game through Play with a pad, touch or touch-emulation input type and a
 * fresh preferences file, then drives it with typed commands and checks the text that "screen"
 * prints. Pad tests move focus or the board cursor with "stick" commands and act with "pad"
 * buttons, while the touch tests tap board fields directly.
 */
using Xunit;

/// <summary>The pad, touch and touch-emulation devices, driven as typed.</summary>
public class DeviceTests
{
    [Fact]
    public void PadStickMovesTheMenuFocusAndRightPressesIt()
    {
        // No preferences are given, so the game starts from defaults. One "stick down" moves the
        // focus to Skirmish, and "pad right" presses it, which opens the skirmish screen listing
        // Player0.
        Play.Start(MCInput.Type.PadXBox);
        Assert.Contains("selected: Skirmish", Play.Run("stick down", "screen"));
        Assert.Contains("Player0", Play.Run("pad right", "screen"));
    }

    [Fact]
    public void PadCursorStepsOverTheBoardAcceptMovesAndLeftUndoes()
    {
        // Progress 6 lets the pad reach a level. Three presses, with a wait after the first, get
        // to the board, as the car asserts that follow show.
        Play.Start(MCInput.Type.PadXBox, "Progress", "6");
        Play.Run("pad right", "wait 1", "pad right", "pad right");
        // The car starts at 1 3. Stick up and stick right steer the cursor, and "pad right"
        // accepts, so the car ends at 1 5 and is marked moved.
        string screen = Play.Run("stick up", "stick right", "pad right", "screen");
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 1 5 moved", screen);
        // "pad left" undoes the move, putting the car back at 1 3.
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 1 3", Play.Run("pad left", "screen"));
    }

    [Fact]
    public void PadAnswersTheExitQuestion()
    {
        Play.Start(MCInput.Type.PadXBox, "Progress", "6");
        // "pad plus" opens the pause menu and three "stick down" reach its exit entry. Pressing it
        // asks the question with the focus already on ExitNo.
        Play.Run("pad right", "wait 1", "pad right", "pad right", "pad plus", "stick down", "stick down", "stick down", "pad right");
        Assert.Contains("selected: ExitNo", Play.Screen());
        // Answering ExitNo closes the question, so ExitYes is no longer listed.
        Assert.DoesNotContain("ExitYes", Play.Run("pad right", "screen"));
        // The same path reopens the question, then "stick up" moves the focus to ExitYes, which
        // leaves the level for the campaign map.
        Play.Run("stick up", "stick down", "stick down", "stick down", "pad right", "stick up");
        Assert.Contains("scene: CampaignMap", Play.Run("pad right", "screen"));
    }

    [Fact]
    public void PadMenuButtonClosesThePauseMenuWithItsControlsPopup()
    {
        Play.Start(MCInput.Type.PadXBox, "Progress", "6");
        Play.Run("pad right", "wait 1", "pad right", "pad right", "pad plus");
        // Seven steps down from the top of the pause menu reach the entry that opens the controls
        // popup.
        for (int i = 0; i < 7; i++)
            Play.Run("stick down");
        Assert.Contains("ControlsHelpText", Play.Run("pad right", "screen"));
        // One "pad plus" closes the popup and the pause menu together, so neither the help text
        // nor its HideControls button remains.
        string closed = Play.Run("pad plus", "screen");
        Assert.DoesNotContain("ControlsHelpText", closed);
        Assert.DoesNotContain("HideControls", closed);
    }

    [Fact]
    public void PadTurnsTheTutorialRulesPagesAndClosesThem()
    {
        // Progress 2 reaches the tutorial level. The extra wait covers the level load, and the
        // last press turns the rules to the Weapons page.
        Play.Start(MCInput.Type.PadXBox, "Progress", "2");
        Assert.Contains("RulesTitle: Weapons", Play.Run("pad right", "wait 1", "pad right", "pad right", "wait 1", "pad right", "screen"));
        // One more press closes the rules and leaves the tutorial's hint on screen.
        string closed = Play.Run("pad right", "screen");
        Assert.DoesNotContain("RulesTitle", closed);
        Assert.Contains("Move into position to attack.", closed);
    }

    [Fact]
    public void TouchTapsSelectAndMove()
    {
        // Menus are still clicked by name. The first "touch" taps the car at 1 3 and the second
        // moves it to 2 4.
        Play.Start(MCInput.Type.Touch, "Progress", "6");
        Play.Run("click SinglePlayer", "click Level6", "click Play");
        Assert.Contains("at 2 4 moved", Play.Run("touch 1 3", "touch 2 4", "screen"));
    }

    [Fact]
    public void TouchEmulationTakesTheMouseAsAFinger()
    {
        // Here "field", the mouse command, stands in for a finger and gives the same move as
        // touch.
        Play.Start(MCInput.Type.TouchEmulation, "Progress", "6");
        Play.Run("click SinglePlayer", "click Level6", "click Play");
        Assert.Contains("at 2 4 moved", Play.Run("field 1 3", "field 2 4", "screen"));
    }
}
