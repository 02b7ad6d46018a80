using UnityEngine;

/// <summary>
/// Debug view of one AI look-ahead move: the fields it drives between and the scores after it.
/// </summary>
public class AIMovesTreeMove : MonoBehaviour
{
    public Field from;
    public Field to;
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
