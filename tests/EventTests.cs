/*
 * Each test plays a campaign level through Play.Level and checks its scripted events in the screen
 * text, or for cutscenes in the main camera's orthographic size and position. The commands run in
 * order, so every later step depends on the state the earlier ones leave.
 */
using UnityEngine;
using Xunit;

/// <summary>Scripted level events: the tutorial's vetoes, comics that bring in cars, cutscene cameras.</summary>
public class EventTests
{
    [Fact]
    public void TheTutorialRefusesAMoveOffItsMarkedField()
    {
        // The two GotIt clicks dismiss the tutorial popups. Field 2 3 is not the marked field, so
        // the move is refused.
        string screen = Play.Level("Level2", "click GotIt", "click GotIt", "field 2 3");
        Assert.Contains("Move into position to attack.", screen);
        // The trailing newline proves nothing follows "at 1 3", so the car was not marked moved.
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 1 3\n", screen);
        // The marked field 3 4 is accepted, and the tutorial goes on to its next text.
        string moved = Play.Run("field 3 4", "screen");
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 3 4 moved", moved);
        Assert.Contains("Great! | Now attack!", moved);
    }

    [Fact]
    public void TheDrivingTutorialPlaysThroughWithTheJoinedCarPickedAgain()
    {
        // Level1 is played from its first move to the winning turn. The stats line then counts
        // exactly one lost car.
        string screen = Play.Level("Level1", "field 1 2", "field 3 2", "click NextTurn", "field 5 3", "click NextTurn", "field 6 4",
            "click NextUnit", "click NextUnit", "field 3 9", "click NextTurn", "field 8 4", "field 5 9", "click NextTurn",
            "field 9 4", "click GotIt", "click GotIt", "field 8 9", "click NextTurn", "field 9 3", "click GotIt", "field 10 9", "click NextTurn");
        Assert.Contains("YOU WON!", screen);
        Assert.Contains("Stats1CarsLost: 1", screen);
    }

    [Fact]
    public void AComicOnTheTriggerFieldBringsInTheHiddenCars()
    {
        // Three ComicsNext clicks get through the opening comic, and HeroBerserk is not on the
        // board yet.
        string before = Play.Level("Level4", "click ComicsNext", "click ComicsNext", "click ComicsNext");
        Assert.DoesNotContain("HeroBerserk", before);
        // Driving onto 3 3 triggers the comic. After one ComicsNext its ambush text shows, and
        // both hidden cars, one per owner, are now on the board.
        string after = Play.Run("field 3 3", "click ComicsNext", "screen");
        Assert.Contains("ComicsText: An ambush! And help is coming.", after);
        Assert.Contains("car HeroBerserk owner 0 Berserk", after);
        Assert.Contains("car Nomads2Fighter owner 1 Fighter HP 2/2 at 6 3", after);
    }

    [Fact]
    public void AnExpiredCutSceneNoLongerHoldsTheCamera()
    {
        // The waits let the cutscene play out, and the tap on 1 1 comes after it has expired.
        string screen = Play.Level("Level4", "click ComicsNext", "click ComicsNext", "click ComicsNext", "wait 3", "field 1 2", "field 2 3",
            "field 2 5", "field 4 5", "click NextTurn", "click GotIt", "wait 2", "field 1 1", "wait 3");
        Assert.DoesNotContain("HeroHeavy", screen);
        // A zoom of 0.1 must shrink the orthographic size. A cutscene still holding the camera
        // would keep the size unchanged.
        float size = Camera.main.orthographicSize;
        Play.Run("zoom 0.1");
        Assert.True(Camera.main.orthographicSize < size);
    }

    [Fact]
    public void TheBossCutSceneShowsTheArenaUntilAccepted()
    {
        // Level5 opens on the boss text, with the camera framing the arena at size 4 and x 6.5,
        // compared to three decimals.
        Assert.Contains("This is a BOSS.", Play.Level("Level5"));
        Transform camera = Camera.main.transform;
        Assert.Equal(4f, Camera.main.orthographicSize, 3);
        Assert.Equal(6.5f, camera.position.x, 3);
        // After the wait and the tap on 1 1 accept the cutscene, the camera comes back at size 6
        // and x 5.
        Play.Run("wait 2", "field 1 1", "wait 2");
        Assert.Equal(6f, Camera.main.orthographicSize, 3);
        Assert.Equal(5f, camera.position.x, 3);
    }
}
