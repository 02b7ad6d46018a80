/*
 * Starts the tutorial with no car selected and the cursor on startCursorPosition. On the first
 * frame it activates the sibling first-moves and disable-change-car events and marks targetCar's
 * field. While it is active, hovering over that field adds a "press to confirm" line with the
 * mouse icon, and any other field restores the plain "select a car" text. Activating targetCar
 * removes the marker, hides the HUD and expires this event. By then the first-moves event,
 * activated here, is already running.
 */
using UnityEngine;

public class GameEventOnBeginDeactivateUnit : GameEvent
{
    public Car targetCar;
    public BoardPosition startCursorPosition;
    public GameEventFirstTreeMoves gameEventFirstTreeMoves;
    public GameEventDisableChangeCar gameEventDisableChangeCar;
    public Sprite IconLeftStick;
    public Sprite IconMouseL;
    private GameObject targetFieldMarker;
    public GameObject targetFieldMarkerPrefab;

    void Start( )
    {
        // Stays inactive, ignoring field hover callbacks, until OnFirstFrame runs.
        active = false;
    }

    override public void OnFirstFrame()
    {
        active = true;

        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();
        game.SetCurrentCar( null );

        // GetComponent replaces any value assigned in the inspector with the component on this
        // same GameObject. If there is none, the field becomes null and nothing is activated.
        gameEventFirstTreeMoves = GetComponent<GameEventFirstTreeMoves>();
        if( gameEventFirstTreeMoves )
        {
            gameEventFirstTreeMoves.Activate();
        }

        gameEventDisableChangeCar = GetComponent<GameEventDisableChangeCar>();
        if( gameEventDisableChangeCar )
        {
            gameEventDisableChangeCar.Activate();
        }

        //////////////////////////////////////////////////////////////////////////
        // Ideally placed before 'game.SetCurrentCar( null );'
        game.ActivePlayer.SetCursorOn( game.board.GetField( startCursorPosition ) );

        SetSelectCarText();

        if( targetCar )
        {
            targetFieldMarker = Instantiate( targetFieldMarkerPrefab );
            // The marker sits on the car's field as it stands at the first frame.
            SetOnField( targetFieldMarker, targetCar.boardPosition );
        }
    }

    override public void FieldActivated( Field field )
    {
        if( active == false )
        {
            return;
        }
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        if( field.Id == targetCar.boardPosition )
        {
            TutorialText.ShowInfo startTextShowInfo = GetStartTextTopShowInfo();
            TutorialText.ShowInfo showInfo = new TutorialText.ShowInfo( "Press            to confirm." );
            showInfo.ShowSwitchButtonImage = true;
            showInfo.IconSprite = IconMouseL;
            showInfo.SwitchButtonImagePosition = new Vector2( -60.0f, 0.0f );
            mcb.hudTutorial.Show( this, startTextShowInfo, showInfo );
        }
        else
        {
            SetSelectCarText();
        }
    }

    override public void FieldDeactivated( Field field )
    {
        if( active == false )
        {
            return;
        }
        SetSelectCarText();
    }

    override public void OnCarActivated( Car car )
    {
        if( ShouldntBeProceeded )
        {
            return;
        }
        if( targetCar == car )
        {
            // Nulled after destruction, so a later activation does not destroy it again.
            if( targetFieldMarker != null )
            {
                Utils.SafeDestroy( targetFieldMarker );
                targetFieldMarker = null;
            }

            MadCarnageBase mcb = MadCarnageBase.GetInstance();
            mcb.hudTutorial.Hide( this );
            SetExpired();
        }
    }

    private void SetSelectCarText()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        TutorialText.ShowInfo startTextShowInfo = GetStartTextTopShowInfo();
        // A null bottom info shows only the top line.
        mcb.hudTutorial.Show( this, startTextShowInfo, null );
    }

    private TutorialText.ShowInfo GetStartTextTopShowInfo()
    {
        string startTextTop = "Select a highlighted car.";
        TutorialText.ShowInfo startTextShowInfo = new TutorialText.ShowInfo( startTextTop );
        return startTextShowInfo;
    }
}
