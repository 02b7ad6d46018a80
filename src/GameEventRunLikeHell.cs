/*
 * Runs the part of the tutorial around turns 3 and 4. When AlexaCar finishes a move on
 * AlexaCarToNextTurnShowPos, the player is told to end the turn. Finishing turn 3, or clicking
 * next turn during it, hides that prompt again. At the start of turn 4 the goal text appears and
 * runTargetFieldPos is marked. When cameraIgniter reaches cameraIgniterFieldPos, a camera move
 * toward the run target is sent through the game's move handling.
 */
using UnityEngine;

public class GameEventRunLikeHell : GameEvent
{
    public Car igniter;
    public BoardPosition igniteFieldPos;
    public Car cameraIgniter;
    public BoardPosition cameraIgniterFieldPos;

    private GameObject targetFieldMarker;
    public GameObject targetFieldMarkerPrefab;
    public BoardPosition runTargetFieldPos;

    public Car AlexaCar;
    public BoardPosition AlexaCarToNextTurnShowPos = new BoardPosition();

    void Start( )
    {
        Field igniteField = MadCarnageBase.GetInstance().GetBoard().GetField( igniteFieldPos );
        if( igniteField == null )
        {
            Debug.LogError( "GameEventComics igniteField == null" );
        }
    }

    override public void OnMoveFinish( PawnMoveData pmd )
    {
        if( ShouldntBeProceeded )
        {
            return;
        }
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();

        if( pmd._pawn == igniter )
        {
            // Any finished move by igniter hides the HUD, then the checks below still run for the
            // same pawn.
            mcb.hudTutorial.Hide( this );
        }
        if( pmd._pawn == AlexaCar )
        {
            if( pmd.targetPosition != AlexaCarToNextTurnShowPos )
            {
                return;
            }

            SetNextTurnTextInfo();
            ShowNextTurnButtonIndicator();
        }
        else if( pmd._pawn == cameraIgniter )
        {
            if( pmd.targetPosition != cameraIgniterFieldPos )
            {
                return;
            }

            // Builds the camera move from the world position of the run target field's transform.
            // It is passed to OnPlayerMove like a player move.
            MoveNetData mnd = new MoveNetData(
                MoveNetData.Type.MoveCamera,
                new BoardPosition( game.board.GetField( runTargetFieldPos ).transform.position ),
                null, null
                );
            game.OnPlayerMove( mnd );
        }
    }

    override public void OnTurnBegin()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();
        if( game.TurnNumber == 4 )
        {
            string startText = "Drive to a designated point!";
            mcb.hudTutorial.Show( this, startText );

            // A marker is instantiated each time a turn begins with TurnNumber 4.
            targetFieldMarker = Instantiate( targetFieldMarkerPrefab );
            SetOnField( targetFieldMarker, runTargetFieldPos );
        }
    }

    override public void OnTurnFinish()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();

        // Both this and NextTurnClicked clear the next-turn prompt on turn 3, whichever happens
        // first.
        if( game.TurnNumber == 3 )
        {
            HideNextTurnButtonIndicator();
            mcb.hudTutorial.Hide( this );
        }
    }

    override public void NextTurnClicked()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();

        if( game.TurnNumber == 3 )
        {
            HideNextTurnButtonIndicator();
            mcb.hudTutorial.Hide( this );
        }
    }
}
