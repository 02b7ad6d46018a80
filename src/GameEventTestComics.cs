/*
 * Works like the show-tutorial-HUD event. It builds igniteFieldPos from two integers and puts a
 * sprite marker on that field. Once igniter finishes a move there, it plays the comic, removes the
 * marker and re-enables and restores each listed car. It also sets the tutorial HUD: it shows
 * tutorialTextTop and tutorialTextBottom when showTutorialHUD is set, and hides the HUD otherwise.
 * After that one trigger the event expires.
 */
using UnityEngine;

public class GameEventTestComics : GameEvent
{
    public Comics comics;
    public Car igniter;
    public int igniteFieldPosX;
    public int igniteFieldPosY;
    private BoardPosition igniteFieldPos;
    private GameObject igniteFieldMarker;
    public Sprite igniteFieldMarkerSprite;
    public Car[] carsToActivate;

    public bool showTutorialHUD = false;
    /// <summary>
    /// HideInInspector keeps these off the default inspector, but they stay public and serialized.
    /// </summary>
    [HideInInspector] public string tutorialTextTop = string.Empty;
    [HideInInspector] public string tutorialTextBottom = string.Empty;

    void Start( )
    {
        igniteFieldPos = new BoardPosition( igniteFieldPosX, igniteFieldPosY );

        Field igniteField = MadCarnageBase.GetInstance().GetBoard().GetField( igniteFieldPos );
        if( igniteField )
        {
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
        // Only the exact igniteFieldPos triggers. Other moves by igniter leave the event waiting.
        if( pmd.targetPosition != igniteFieldPos )
        {
            return;
        }

        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();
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
            // Null entries are skipped, and each car is activated before RestorePawn returns it to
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

        // With showTutorialHUD false, any HUD text this event owns is hidden rather than left on
        // screen.
        if( showTutorialHUD )
        {
            mcb.hudTutorial.Show( this, this.tutorialTextTop, this.tutorialTextBottom );
        }
        else
        {
            mcb.hudTutorial.Hide( this );
        }
        SetExpired();
    }
}
