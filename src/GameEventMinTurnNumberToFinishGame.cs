/*
 * Blocks finishing the game until TurnNumber reaches MinTurnNumber. A negative value turns the
 * block off.
 */
using UnityEngine;

public class GameEventMinTurnNumberToFinishGame : GameEvent
{
    public int MinTurnNumber = -1;
    override public bool FinishGameIsBlockedSpec( Game game )
    {
        if( MinTurnNumber < 0 )
        {
            return false;
        }
        return game.TurnNumber < MinTurnNumber;
    }
}
