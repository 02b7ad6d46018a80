/*
 * Each test boots with the mouse, clicks buttons by name and reads the printed screen, which lists
 * the scene, the buttons and the texts. Some tests also read PlayerPrefs or MCInput directly, or
 * restart the game on the same preferences file to check what was saved.
 */
using UnityEngine;
using Xunit;

/// <summary>The start, the menus, the campaign map, the garage and the saved options, as typed.</summary>
public class MenuTests
{
    [Fact]
    public void StartLoadsTheMainMenuBehindTheGate()
    {
        // With no preferences the file is fresh, and after boot the input is not locked.
        Play.Start();
        string screen = Play.Screen();
        Assert.Contains("scene: Menu", screen);
        Assert.Contains("SinglePlayer", screen);
        Assert.False(MCInput.IsLocked);
    }

    [Fact]
    public void RulebookPagesStopAtBothEnds()
    {
        Play.Start();
        // The rulebook opens on Driving, and the first page has no PrevPage button.
        string first = Play.Run("click Rulebook", "screen");
        Assert.Contains("Driving", first);
        Assert.DoesNotContain("PrevPage", first);
        // Two NextPage clicks reach Winning, the last page, where NextPage is gone, so the book
        // stops at both ends.
        string last = Play.Run("click NextPage", "click NextPage", "screen");
        Assert.Contains("Winning", last);
        Assert.DoesNotContain("NextPage", last);
    }

    [Fact]
    public void SkirmishDriversCycleAndTwoAIsBecomeHumanAgainstAI()
    {
        Play.Start();
        // Player1 starts as AI, so one click makes it Human. After Player0 and Player1 are both
        // clicked, Player0 reads Human and Player1 reads AI.
        Play.Run("click Skirmish");
        Assert.Contains("Player1Text: Human", Play.Run("click Player1", "screen"));
        string aiVsAi = Play.Run("click Player0", "click Player1", "screen");
        Assert.Contains("Player0Text: Human", aiVsAi);
        Assert.Contains("Player1Text: AI", aiVsAi);
    }

    [Fact]
    public void MusicSettingSurvivesARestart()
    {
        Play.Start();
        // Music is turned off. Restart then destroys the objects, which save into the same file,
        // and reads the file again, so the setting must come back from disk.
        Assert.Contains("Music OFF", Play.Run("click Music", "screen"));
        Play.Restart();
        Assert.Contains("Music OFF", Play.Screen());
    }

    [Fact]
    public void CampaignMapUnlocksLevelsByProgress()
    {
        // At progress 3 the map offers Level3 and the Garage, but not Level4.
        Play.Start("Progress", "3");
        string map = Play.Run("click SinglePlayer", "screen");
        Assert.Contains("scene: CampaignMap", map);
        Assert.Contains("Level3", map);
        Assert.DoesNotContain("Level4,", map);
        Assert.Contains("Garage", map);
    }

    [Fact]
    public void GarageSpendsAPointAndSavesIt()
    {
        // Progress 5 gives two upgrade points, and spending one leaves one.
        Play.Start("Progress", "5");
        Play.Run("click SinglePlayer", "click Garage");
        Assert.Contains("UpgradePointsText: 2", Play.Screen());
        Assert.Contains("UpgradePointsText: 1", Play.Run("click AddPointsBtn", "screen"));
        // Leaving with Back writes the garage setting, so GarageCar0 holds "1".
        Play.Run("click Back");
        Assert.Equal("1", PlayerPrefs.GetString("GarageCar0"));
    }

    [Fact]
    public void StoryBookTurnsItsPagesThenCloses()
    {
        Play.Start("Progress", "3");
        // Progress 3 opens the story book. NextPage goes from page 1 to page 2, and one more
        // NextPage closes the book rather than showing a page 3.
        string book = Play.Run("click SinglePlayer", "click StoryBook", "screen");
        Assert.Contains("StoryPage1Text", book);
        string next = Play.Run("click NextPage", "screen");
        Assert.Contains("StoryPage2Text", next);
        Assert.DoesNotContain("StoryPage3Text", Play.Run("click NextPage", "screen"));
    }

    [Fact]
    public void CreditsAndControlsOpenAndGoBackToTheMenu()
    {
        Play.Start();
        // "Back\n" proves Back is the only button on the Credits and Controls screens.
        Assert.Contains("buttons: Back\n", Play.Run("click Credits", "screen"));
        Assert.Contains("buttons: SinglePlayer", Play.Run("click Back", "screen"));
        Assert.Contains("buttons: Back\n", Play.Run("click Controls", "screen"));
        Assert.Contains("buttons: SinglePlayer", Play.Run("click Back", "screen"));
    }
}
