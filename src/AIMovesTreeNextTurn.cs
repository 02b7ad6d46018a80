using UnityEngine;

/// <summary>
/// Debug view of an AI look-ahead node that ends the turn, with the scores at that point.
/// </summary>
public class AIMovesTreeNextTurn : MonoBehaviour
{
    public int ActivePlayerID;
    public int TurnNumber;
    /// <summary>
    /// Score of player 0 and player 1.
    /// </summary>
    public float[] PlayersCondition;

    public void CopyValueFrom(GameState gs)
    {
        ActivePlayerID = gs.ActivePlayerID;
        TurnNumber = gs.TurnNumber;
        PlayersCondition = new float[] { gs.PlayersCondition[0], gs.PlayersCondition[1] };
    }
}
