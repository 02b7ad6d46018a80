using UnityEngine;

/* This even focuses the camera and the highlight point on the specfik car after the target car makes a move. */
public class GameEventFocusAfterMove : GameEvent
{
    public Car igniter;
    public Car focusOn;

    override public void OnMoveFinish( PawnMoveData pmd )
    {
        // Only a finished move of igniter triggers the camera focus; focusOn left null turns this
        // into a no-op.
        if( pmd._pawn == igniter )
        {
            MadCarnageBase mcb = MadCarnageBase.GetInstance();
            Game game = mcb.GetGame();
            if( focusOn != null )
            {
                game.SetCurrentCar( focusOn );
            }
        }
    }
}
