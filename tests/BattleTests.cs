/*
 * Plays the game through the test host's Play helper: a level or menu path is driven by typed
 * commands such as "field 1 3" or "click NextTurn", and the resulting screen text is searched for
 * car lines, the turn line and the buttons section. Car lines read as name, owner, class, HP
 * current/max and position, with "moved" after a car that has moved this turn. Some tests start
 * with values passed to Play.Start and then read PlayerPrefs directly, so stored progress and
 * settings are checked as well as the screen.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Battles played as typed: the host's levels are deterministic (the AI has no chance in it), so
/// each sequence gives the same game every time.
/// </summary>
public class BattleTests
{
    [Fact]
    public void ACarMovesToAMarkedField()
    {
        // The first field picks the hero's fighter at 1 3 and the second moves it to 2 4.
        string screen = Play.Level("Level6", "field 1 3", "field 2 4");
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 2 4 moved", screen);
    }

    [Fact]
    public void AFieldOffTheMoveMarksIsNoMove()
    {
        string screen = Play.Level("Level6", "field 1 3", "field 6 6");
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 1 3", screen);
        // Only the text after "buttons:" is searched, so a mention of NextTurn elsewhere on the
        // screen does not count.
        Assert.DoesNotContain("NextTurn", screen.Substring(screen.IndexOf("buttons:")));
    }

    [Fact]
    public void AShotDamagesTheTarget()
    {
        string screen = Play.Level("Level3", "field 1 2", "field 3 4", "field 5 7");
        // The target starts with 4 HP, so one shot is expected to take away 2.
        Assert.Contains("car Nomads2Heavy owner 1 Heavy HP 2/4 at 5 7", screen);
    }

    [Fact]
    public void TheAIMovesAndShootsInItsTurn()
    {
        // The hero's cars use their moves, and NextTurn hands play to the AI, whose turn must end
        // with the hero's fighter destroyed and player 0 active again in turn 2.
        string screen = Play.Level("Level6", "field 1 3", "field 2 4", "field 3 1", "field 4 2", "click NextTurn");
        Assert.Contains("turn 2, active player 0", screen);
        Assert.Contains("car ScavengersFighter owner 1 Fighter HP 2/2 at 5 4", screen);
        Assert.DoesNotContain("car HeroFighter", screen);
    }

    [Fact]
    public void ARocketFliesToItsStartTarget()
    {
        string screen = Play.Level("Level6", "click LaunchRocket");
        Assert.Contains("rocket owner 0 at 5 7", screen);
        // Once launched, the rocket button is no longer offered.
        Assert.DoesNotContain("LaunchRocket", screen.Substring(screen.IndexOf("buttons:")));
    }

    [Fact]
    public void ARocketHitsTheCarAheadThoughItsStartTargetIsOffTheBoard()
    {
        // Two full turns bring the cars into line, so in the second turn the rocket meets the
        // enemy heavy, which loses 1 HP.
        string screen = Play.Level("Level3", "field 1 2", "field 2 3", "field 2 4", "field 3 4", "field 4 1", "field 5 3", "click NextTurn",
            "field 5 3", "field 5 4", "click LaunchRocket");
        Assert.Contains("car Nomads2Heavy owner 1 Heavy HP 1/4 at 5 5", screen);
    }

    [Fact]
    public void ACarWithMovesLeftDoesNotCrash()
    {
        Play.Start();
        // A skirmish in which the hero's fighter still has moves left at the end of several turns
        // must finish with the fighter unharmed at 2 9.
        Play.Run("click Skirmish", "click Player1", "click Play", "click Deploy0Fighter", "field 2 4", "click Deploy1Fighter", "field 8 3",
            "click Deploy0Heavy", "field 1 5", "click Deploy1Heavy", "field 8 6", "field 2 7", "field 1 5", "field 2 5", "click NextTurn",
            "field 7 3", "field 8 6", "field 7 6", "click NextTurn", "field 2 7", "field 2 9", "field 2 5", "field 3 5", "click NextTurn",
            "field 7 3", "field 6 3", "field 7 6", "field 7 7", "click NextTurn");
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 2 9", Play.Screen());
    }

    [Fact]
    public void ABerserkRamsAndCrushesTheCarOnItsTarget()
    {
        string screen = Play.Level("Level3", "field 1 2", "field 3 4", "field 5 7", "field 2 4", "field 3 5", "field 4 1", "field 5 3",
            "click NextTurn", "field 3 5", "field 4 5", "field 4 5", "field 5 3", "field 5 5");
        Assert.Contains("YOU WON!", screen);
        // The win is expected to come from ramming, which shows as one rammed car in player 0's
        // stats.
        Assert.Contains("Stats0CarsRammed: 1", screen);
    }

    [Fact]
    public void AWinRaisesTheCampaignProgress()
    {
        Play.Start("Progress", "6");
        Play.Run("click SinglePlayer", "click Level6", "click Play", "field 1 3", "field 3 5", "field 3 1", "field 4 3", "click NextTurn",
            "field 4 3", "field 4 5", "field 5 6", "click NextTurn", "field 4 5", "field 3 6", "click NextTurn");
        Assert.Contains("YOU WON!", Play.Screen());
        // Progress starts at 6, so winning Level6 must store 7.
        Assert.Equal("7", PlayerPrefs.GetString("Progress"));
        Assert.Contains("scene: Level7", Play.Run("click ResultNext", "screen"));
    }

    [Fact]
    public void SkirmishDeploymentPlacesEachCarThenStartsTheBattle()
    {
        Play.Start();
        Play.Run("click Skirmish", "click Play");
        // A "screen" command at the end makes Run return the current screen text.
        string placed = Play.Run("click Deploy0Fighter", "field 2 4", "screen");
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 2 4", placed);
        Assert.Contains("Deployed 1 / 2 cars.", placed);
        string battle = Play.Run("click Deploy0Heavy", "field 1 5", "screen");
        // The second car completes deployment, so the battle starts at turn 1.
        Assert.Contains("Turn - 1", battle);
        Assert.Contains("car HeroHeavy owner 0 Heavy HP 4/4 at 1 5", battle);
    }

    [Fact]
    public void ExitFromThePauseMenuGoesBackToTheMap()
    {
        Play.Level("Level6");
        Assert.Contains("scene: CampaignMap", Play.Run("click Pause", "click Exit", "click ExitYes", "screen"));
    }

    [Fact]
    public void RestartInTheCampaignReloadsTheLevel()
    {
        string screen = Play.Level("Level6", "field 1 3", "field 2 4", "click Pause", "click Restart");
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 1 3", screen);
    }

    [Fact]
    public void SkirmishRestartKeepingTheConfigurationPlacesTheSameCars()
    {
        Play.Start();
        // The random placement is recorded so that a restart keeping the configuration can be
        // compared with it.
        string before = Cars(Play.Run("click Skirmish", "click Play", "click Deploy0Random", "screen"));
        string after = Play.Run("click Pause", "click Restart", "click KeepConfiguration", "screen");
        Assert.Contains("Turn - 1", after);
        Assert.Equal(before, Cars(after));
    }

    static string Cars(string screen)
    {
        // Keeps only the car lines, in their screen order, so two screens can be compared by their
        // cars alone.
        return string.Join("\n", System.Array.FindAll(screen.Split('\n'), l => l.StartsWith("car ")));
    }

    [Fact]
    public void NextUnitSelectsThePlayersOtherCar()
    {
        string screen = Play.Level("Level3", "click NextUnit");
        Assert.Contains("current car HeroHeavy", screen);
    }

    [Fact]
    public void GarageUpgradesWidenTheCampaignCarsMoves()
    {
        // The level is first played without upgrades, to give a baseline.
        string plain = Play.Level("Level3");
        Play.Start("Progress", "6", "GarageCar0", "1");
        Play.Run("click SinglePlayer", "click Level3", "click Play");
        string upgraded = Play.Screen();
        Assert.True(Marks(upgraded) > Marks(plain));
    }

    static int Marks(string screen)
    {
        string line = System.Array.Find(screen.Split('\n'), l => l.StartsWith("move marks:"));
        // Counts the space-separated entries after "move marks:"; for "move marks: a b c" the
        // split gives 5 words and the result is 3.
        return line.Split(' ').Length - 2;
    }

    [Fact]
    public void TheWheelZoomsTheCameraAndTheZoomIsKept()
    {
        Play.Level("Level3");
        float size = Camera.main.orthographicSize;
        Play.Run("zoom 0.1");
        Assert.True(Camera.main.orthographicSize < size);
        Play.Restart();
        // The zoom must survive a restart, read back from the stored camera size.
        Assert.True(Zalronex.Core.PortablePlayerPrefs.GetLastCameraSize() < 6.5f);
    }
}
