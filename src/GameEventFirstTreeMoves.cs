/*
 * Walks the player through moving one chosen car onto three board positions, one per turn.
 * TryActivateSpec refuses selection of any car but targetCar. The first activation of targetCar
 * places a marker on the first position. Hovering over fields switches the hint between choosing a
 * square and pressing to move. OnMoveFinish hides the marker after the first or second position
 * and prompts for the next turn, and OnTurnFinish moves it on to the next position. Reaching the
 * third position destroys the marker and expires the event. CurrentTargetIndex, the single marker
 * object and ocaaCall are the state these callbacks share.
 */
using UnityEngine;

/** This game event can work alone, without other blocking events.
 *  The target car has to be selected by the player.
 *  OcaaCall(on car activated callback) is used to synchronize behavior. */
public class GameEventFirstTreeMoves : GameEvent
{
    public Sprite IconLeftStick;
    public Sprite IconMouseL;
    /// <summary>
    /// Becomes true the first time targetCar is activated, so the marker is instantiated only once.
    /// Nothing in this class resets it, so later reactivations of targetCar do nothing here.
    /// </summary>
    private bool ocaaCall = false;

    public Car targetCar;
    /// <summary>
    /// Index into targetFieldPos3 of the position the player must reach now. -1 means a target was
    /// just reached and there is none until OnTurnFinish sets 1 or 2.
    /// </summary>
    public int CurrentTargetIndex;
    private GameObject targetFieldMarker;
    public GameObject targetFieldMarkerPrefab;
    /// <summary>
    /// Positions in the order they are visited: index 0 after the car is first selected, 1 after
    /// turn 1 ends, 2 after turn 2 ends.
    /// </summary>
    public BoardPosition[] targetFieldPos3 = new BoardPosition[3];

    void Start( )
    {
        // A wrong array size or a missing car is only logged. The early return skips the
        // deactivation below.
        if( targetFieldPos3.Length != 3 )
        {
            Debug.LogError( "targetFieldPos3.Length != 3" );
            return;
        }
        if( targetCar == null )
        {
            Debug.LogError( "targetCar == null" );
            return;
        }
        active = false;
    }

    override public bool TryActivateSpec( Car car )
    {
        // When ShouldntBeProceeded holds, this event never blocks a selection.
        if( ShouldntBeProceeded )
        {
            return true;
        }
        //////////////////////////////////////////////////////////////////////////
        // Block the game unless the player selected the target car (the one we want to move).
        if( car != targetCar )
        {
            // Returning false rejects the selection, so no other car can be chosen while this
            // event is consulted.
            return false;
        }
        return true;
    }

    override public void OnCarActivated( Car car )
    {
        if( ShouldntBeProceeded )
        {
            return;
        }
        if( ocaaCall == false )
        {
            //////////////////////////////////////////////////////////////////////////
            // The game could be blocked before, but after the car is selected - the game could be progressed.
            // If this 'OnCarActivated' is called - that means the above-mentioned condition was met.
            if( targetCar == car )
            {
                SetStartText();

                // This one marker object is reused. OnTurnFinish moves it, and OnMoveFinish hides
                // or destroys it.
                targetFieldMarker = Instantiate( targetFieldMarkerPrefab );
                SetOnField( targetFieldMarker, targetFieldPos3[0] );
                ocaaCall = true;
            }
        }
    }

    override public void FieldActivated( Field field )
    {
        if( active == false )
        {
            return;
        }
        MadCarnageBase mcb = MadCarnageBase.GetInstance();

        bool targetFieldActivated = false;
        // Only the slot equal to CurrentTargetIndex can match, so this compares the field with the
        // current target alone. With CurrentTargetIndex 1, only targetFieldPos3[1] sets the flag.
        // With -1, nothing matches.
        for( int i = 0; i < 3; ++i )
        {
            if( CurrentTargetIndex == i && field.Id == targetFieldPos3[i] )
            {
                targetFieldActivated = true;
                break;
            }
        }
        if( targetFieldActivated )
        {
            TutorialText.ShowInfo startTextShowInfo = GetStartTextTopShowInfo();
            TutorialText.ShowInfo showInfo = new TutorialText.ShowInfo( "Press            to move." );
            showInfo.ShowSwitchButtonImage = true;
            showInfo.IconSprite = IconMouseL;
            showInfo.SwitchButtonImagePosition = new Vector2( -32.0f, 0.0f );
            mcb.hudTutorial.Show( this, startTextShowInfo, showInfo );
        }
        else
        {
            // At -1, after a target was reached, the hover text is left alone, so the next-turn
            // prompt stays visible.
            if( CurrentTargetIndex >= 0 )
            {
                SetStartText();
            }
        }
    }

    override public void FieldDeactivated( Field field )
    {
        if( active == false )
        {
            return;
        }
        // Unlike FieldActivated, this requires an index above 0, so while the first position is
        // the target, leaving a field does not reset the text.
        if( CurrentTargetIndex > 0 )
        {
            SetStartText();
        }
    }

    private void SetStartText()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        TutorialText.ShowInfo showInfoTop = GetStartTextTopShowInfo();

        TutorialText.ShowInfo showInfoBottom = new TutorialText.ShowInfo();
        showInfoBottom.ShowSwitchButtonImage = false;

        mcb.hudTutorial.Show( this, showInfoTop, showInfoBottom );
    }

    private TutorialText.ShowInfo GetStartTextTopShowInfo()
    {
        string startTextTop = "Select a highlighted square";
        TutorialText.ShowInfo startTextShowInfo = new TutorialText.ShowInfo( startTextTop );
        return startTextShowInfo;
    }

    override public void OnGameBegin()
    {
        active = false;
    }

    override public void OnMoveBegin( PawnMoveData pmd )
    {
        // Clears both HUD lines as soon as any move starts, not only one by targetCar.
        MadCarnageBase.TutorialHUD.Show( this, string.Empty, string.Empty );
    }

    override public void OnMoveFinish( PawnMoveData pmd )
    {
        if( pmd._pawn != targetCar )
        {
            return;
        }
        // The first and second positions are handled the same way: the marker is hidden but kept
        // for OnTurnFinish to reposition, and the index is set to -1 to stop the hover hints.
        if( pmd.targetPosition == targetFieldPos3[0] )
        {
            SetNextTurnTextInfo();
            ShowNextTurnButtonIndicator();
            targetFieldMarker.gameObject.SetActive( false );
            CurrentTargetIndex = -1;
        }
        else if( pmd.targetPosition == targetFieldPos3[1] )
        {
            SetNextTurnTextInfo();
            ShowNextTurnButtonIndicator();
            targetFieldMarker.gameObject.SetActive( false );
            CurrentTargetIndex = -1;
        }
        else if( pmd.targetPosition == targetFieldPos3[2] )
        {
            // The third position is final: the marker is destroyed and the event expires.
            targetFieldMarker.gameObject.SetActive( false );
            Utils.SafeDestroy( targetFieldMarker );
            CurrentTargetIndex = -1;
            SetExpired();
        }
        return;
    }

    override public void OnTurnFinish()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();

        // Turn 1 finishing sends the marker to position 1 and turn 2 to position 2. Any other turn
        // number changes nothing.
        switch( game.TurnNumber )
        {
            case 1:
                HideNextTurnButtonIndicator();
                mcb.hudTutorial.Hide( this );
                SetOnField( targetFieldMarker, targetFieldPos3[1] );
                CurrentTargetIndex = 1;
                break;
            case 2:
                HideNextTurnButtonIndicator();
                mcb.hudTutorial.Hide( this );
                SetOnField( targetFieldMarker, targetFieldPos3[2] );
                CurrentTargetIndex = 2;
                break;
        }
    }

}
