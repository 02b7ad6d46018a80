using UnityEngine;
using Xunit;

/// <summary>Scripted level events: the tutorial's vetoes, comics that bring in cars, cutscene cameras.</summary>
public class EventTests
{
    [Fact]
    public void TheTutorialRefusesAMoveOffItsMarkedField()
    {
        string screen = Play.Level("Level2", "click GotIt", "click GotIt", "field 2 3");
        Assert.Contains("Move into position to attack.", screen);
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 1 3\n", screen);
        Assert.Contains("car HeroFighter owner 0 Fighter HP 2/2 at 3 4 moved", Play.Run("field 3 4", "screen"));
    }

    [Fact]
    public void AComicOnTheTriggerFieldBringsInTheHiddenCars()
    {
        string before = Play.Level("Level4", "click ComicsNext", "click ComicsNext", "click ComicsNext");
        Assert.DoesNotContain("HeroBerserk", before);
        string after = Play.Run("field 3 3", "click ComicsNext", "screen");
        Assert.Contains("ComicsText: An ambush! And help is coming.", after);
        Assert.Contains("car HeroBerserk owner 0 Berserk", after);
        Assert.Contains("car Nomads2Fighter owner 1 Fighter HP 2/2 at 6 3", after);
    }

    [Fact]
    public void TheBossCutSceneShowsTheArenaUntilAccepted()
    {
        Assert.Contains("This is a BOSS.", Play.Level("Level5"));
        Transform camera = Camera.main.transform;
        Assert.Equal(4f, Camera.main.orthographicSize, 3);
        Assert.Equal(6.5f, camera.position.x, 3);
        Play.Run("wait 2", "field 1 1", "wait 2");
        Assert.Equal(6f, Camera.main.orthographicSize, 3);
        Assert.Equal(5f, camera.position.x, 3);
    }
}
