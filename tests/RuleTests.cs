/*
 * Board positions are checked as plain values with no game running. Preferences are checked
 * through a fresh PlayerPrefs file, and road queries through a Board found in the loaded Level6
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zalronex.Core;

/// <summary>The rules that board positions, saved preferences and the board's road queries carry.</summary>
public class RuleTests
{
    [Fact]
    public void BoardPositionsCompareByValueAndMeasureFromTheReference()
    {
        // List.Contains compares with Equals, so a separately built position with the same
        // coordinates is found.
        List<BoardPosition> zone = new List<BoardPosition> { new BoardPosition(1, 3) };
        Assert.Contains(new BoardPosition(1, 3), zone);
        Assert.True(new BoardPosition(2, 2) != BoardPosition.mOnes);
        // 3-4-5 triangle: sqrt(9 + 16) = 5.
        Assert.Equal(5f, new BoardPosition(3, 4).LengthCartesian, 4);
        // Angles are measured from the reference (1, 0) and lie in 0 to 360, so (0, -1) gives 270
        // rather than -90.
        Assert.Equal(90f, new BoardPosition(0, 1).GetEuler(new BoardPosition(1, 0)), 3);
        Assert.Equal(270f, new BoardPosition(0, -1).GetEuler(new BoardPosition(1, 0)), 3);
        BoardPosition snapped = new BoardPosition(2.3f, 1.9f);
        // RoundToHalf changes the position in place: 2.3 becomes 2.5 and 1.9 becomes 2.
        snapped.RoundToHalf();
        Assert.Equal(new BoardPosition(2.5f, 2f), snapped);
    }

    [Fact]
    public void PreferencesStartAtTheirDefaultsAndSurviveARestart()
    {
        Play.Start();
        // Fresh defaults: progress 1, three garage cars at 0, and a camera size of 6.5.
        Assert.Equal(1, PortablePlayerPrefs.GetProgress());
        Assert.Equal(new[] { 0, 0, 0 }, PortablePlayerPrefs.GetGarageCarsSettings());
        Assert.Equal(6.5f, PortablePlayerPrefs.GetLastCameraSize());
        // Only the first three SaveGarage values come back as the cars' settings.
        PortablePlayerPrefs.SaveGarage(1, 2, 0, 4);
        PortablePlayerPrefs.SaveOptions(false, true, true);
        // Reload reads the file again, so the values must have been written to disk.
        PlayerPrefs.Reload();
        Assert.Equal(new[] { 1, 2, 0 }, PortablePlayerPrefs.GetGarageCarsSettings());
        Assert.False(PortablePlayerPrefs.GetSoundOptions());
        Assert.True(PortablePlayerPrefs.GetFastAnimationOptions());
    }

    [Fact]
    public void RoadsAreBlockedByObstaclesAndShotsOnlyByThoseThatBlockShots()
    {
        Play.Start("Progress", "6");
        Play.Run("click SinglePlayer", "click Level6", "click Play");
        Board board = Object.FindObjectOfType<Board>();
        // Level6: a barrier (blocks moves only) at (5, 5), a rock at (2, 7).
        Assert.False(board.IsRoadClear(-1, 4, 5, 6, 5, false, 0.35f));
        Assert.True(board.IsRoadClear(-1, 4, 5, 6, 5, true, 0.35f));
        Assert.Null(board.FindObstacleOnRoad(new BoardPosition(4, 5), new BoardPosition(6, 5), true));
        // A shot along row 7 through the rock finds an obstacle.
        Assert.NotNull(board.FindObstacleOnRoad(new BoardPosition(1, 7), new BoardPosition(3, 7), true));
        // Off-board queries give false and null instead of throwing.
        Assert.False(board.FieldExist(-1, 2));
        Assert.Null(board.GetField(new BoardPosition(10, 0)));
    }
}
