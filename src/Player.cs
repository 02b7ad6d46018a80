using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side of a match: its tribe, who drives it (a human on an input device, or the AI), its
/// drop-zone fields, its board cursor and its statistics. Set per level in the Game's players list.
/// </summary>
[Serializable]
public class Player
{
    [ShowOnly] public int ID;
    public Tribe tribe;
    public MCPlayerHID.AvatarEnum avatar;
    /// <summary>
    /// Index for MCInput.GetHID; negative for none (an AI player).
    /// </summary>
    [ShowOnly] public int HidID = -1;
    public GameStat gameStat = new GameStat();
    public List<BoardPosition> dropZoneFieldIDs = new List<BoardPosition>();

    [NonSerialized] public Field cursorField;

    public bool IsHuman
    {
        get { return avatar == MCPlayerHID.AvatarEnum.Human; }
    }

    public bool IsAI
    {
        get { return avatar == MCPlayerHID.AvatarEnum.AI; }
    }

    public void AddDropZoneField(BoardPosition id)
    {
        if (!dropZoneFieldIDs.Contains(id))
        {
            dropZoneFieldIDs.Add(id);
        }
    }

    public void RemoveDropZoneField(BoardPosition id)
    {
        dropZoneFieldIDs.Remove(id);
    }

    public List<BoardPosition> GetFreeDropZoneFields()
    {
        Board board = MadCarnageBase.GetInstance().GetBoard();
        return dropZoneFieldIDs.FindAll(id => board.IsCarOnField(id) == null);
    }

    /// <summary>
    /// Moves this player's cursor highlight to the field.
    /// </summary>
    public void SetCursorOn(Field field)
    {
        HideCursor();
        cursorField = field;
        if (cursorField)
        {
            cursorField.CursorOver.On();
        }
    }

    /// <summary>
    /// Hides the highlight; the cursor keeps its field.
    /// </summary>
    public void HideCursor()
    {
        if (cursorField)
        {
            cursorField.CursorOver.Off();
        }
    }

    /// <summary>
    /// What the end-of-match statistics show for this player.
    /// </summary>
    [Serializable]
    public class GameStat
    {
        public string PlayerName;
        public Color PlayerColor;
        public int CarsAmount;
        public int CarsDestroyed;
        public int CarsLost;
        public int CarsRammed;
        public int RocketsAmount;
        public int RocketsFired;
        public int RocketsHits;
        public int Rounds;
        public float DrivenGrids;
        public float AverageSpeed;
    }
}
