/*
 * In Start, builds igniteFieldPos from two inspector integers and hangs a new sprite object on
 * that board field as a marker. When igniter finishes a move onto that position, it plays the
 * comic, removes the marker and turns the listed cars back on. It restores each of those cars to
 * the board, then expires, so the sequence fires once.
 */
using UnityEngine;

public class GameEventShowTutorialHUD : GameEvent
{
    public Comics comics;
    public Car igniter;
    public int igniteFieldPosX;
    public int igniteFieldPosY;
    private BoardPosition igniteFieldPos;
    private GameObject igniteFieldMarker;
    public Sprite igniteFieldMarkerSprite;
    public Car[] carsToActivate;

    void Start( )
    {
        igniteFieldPos = new BoardPosition( igniteFieldPosX, igniteFieldPosY );

        Field igniteField = MadCarnageBase.GetInstance().GetBoard().GetField( igniteFieldPos );
        if( igniteField )
        {
            // Zeroing localPosition after parenting centres the sprite on the field's origin.
            igniteFieldMarker = new GameObject( "igniteFieldMarker" );
            SpriteRenderer igniteFieldMarkerSpriteRenderer = igniteFieldMarker.AddComponent<SpriteRenderer>();
            igniteFieldMarkerSpriteRenderer.sprite = igniteFieldMarkerSprite;
            igniteFieldMarker.transform.SetParent( igniteField.transform );
            igniteFieldMarker.transform.localPosition = Vector3.zero;
        }
        else
        {
            Debug.LogError( "GameEventTestComics igniteField == null" );
        }
    }

    override public void OnMoveFinish( PawnMoveData pmd )
    {
        if( ShouldntBeProceeded )
        {
            return;
        }
        if( pmd._pawn != igniter )
        {
            return;
        }
        // A move by igniter to any other field is ignored, and the event keeps waiting.
        if( pmd.targetPosition != igniteFieldPos )
        {
            return;
        }

        Game game = MadCarnageBase.GetInstance().GetGame();
        if( comics )
        {
            game.Play( comics );
        }
        if( igniteFieldMarker )
        {
            Utils.SafeDestroy( igniteFieldMarker );
        }
        if( carsToActivate != null )
        {
            // Null entries are skipped. Each car is enabled before RestorePawn hands it back to
            // the board.
            foreach( Car car in carsToActivate )
            {
                if( car )
                {
                    car.gameObject.SetActive( true );
                    game.board.RestorePawn( car );
                }
            }
        }
        SetExpired();
        return;
    }
}
