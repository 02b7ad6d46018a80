/*
 * Tutorial step that makes the player move igniter from igniterStartPos to igniterShotPos and then
 * shoot shotTargetCar. The first frame selects igniter, turns the blocker on, registers with the
 * tutorial HUD and shows a popup. Closing the popup shows the hint and marks the shot position.
 * TryMoveSpec refuses any other destination from the start field. TryActivateSpec refuses other
 * cars until the shot at the target begins. Ending the turn is refused until shotTargetCar is
 * dead. After the shot, selecting another car while the blocker is on hides the hints and expires
 * the event.
 */
using UnityEngine;
using System.Collections;

/* This game event is checking whether the player (1) selected a specific car (2) tried 
 * to make a specific move and (3) tried to shoot specified target Car. */
public class GameEventTutorialMoveAndShot : GameEvent
{
    public Car igniter;
    public BoardPosition igniterStartPos;
    public BoardPosition igniterShotPos;
    public Car shotTargetCar;

    public Sprite IconControlsLR;

    private GameObject targetFieldMarker;
    public GameObject targetFieldMarkerPrefab;
    /// <summary>
    /// True from the first frame. It is turned off while the start-to-shot move is under way and
    /// back on when that move finishes, so during the move other cars are neither refused nor
    /// expire the event.
    /// </summary>
    private bool _activBlocker = false;
    /// <summary>
    /// Set when igniter starts a shot at shotTargetCar. Nothing in this class resets it, so from
    /// then on other cars can be selected.
    /// </summary>
    private bool canSelectNextCar = false;

    private Coroutine waitAndSelectIgniterCar;

    public override void OnFirstFrame()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();
        if( game.CurrentCar != igniter )
        {
            game.SetCurrentCar( igniter );
        }
        _activBlocker = true;

        //////////////////////////////////////////////////////////////////////////
        // Find in scene 'GameEventTutorialMoveAndShot.' to see where is the popup connected
        MadCarnageBase.TutorialHUD.SetGameEvent( this );
        ShowPopup();
    }

    override public void OnHidePopup()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        string TopText = "You can attack when an opponent's\nunit is in your attack range.";
        string BottomText = "Move into position to attack.";
        mcb.hudTutorial.Show( this, TopText, BottomText );

        targetFieldMarker = Instantiate( targetFieldMarkerPrefab );
        SetOnField( targetFieldMarker, igniterShotPos );
    }

    override public void OnCarActivated( Car car )
    {
        if( igniter == car )
        {
            if( igniter.boardPosition == igniterStartPos )
            {
            }
            else if( igniter.boardPosition == igniterShotPos )
            {
                // After the shot, reselecting igniter on the shot field repeats the "select
                // another car" prompt instead of the attack hint.
                if( canSelectNextCar )
                {
                    ShowNextPrevCarText();
                }
                else
                {
                    MadCarnageBase mcb = MadCarnageBase.GetInstance();
                    TutorialText.ShowInfo topShowInfo = new TutorialText.ShowInfo( "Great!\nNow attack!" );
                    TutorialText.ShowInfo bottomShowInfo = new TutorialText.ShowInfo( "Click the enemy in range" );
                    mcb.hudTutorial.Show( this, topShowInfo, bottomShowInfo );
                    DestroyMoveTargetMarker();
                    // The marker moves from the shot position to the field where shotTargetCar
                    // stands at this moment.
                    targetFieldMarker = Instantiate( targetFieldMarkerPrefab );
                    SetOnField( targetFieldMarker, shotTargetCar.boardPosition );
                }
            }
            else
            {
                // If igniter stands anywhere other than the two known fields, the marker and hints
                // are removed.
                DestroyMoveTargetMarker();
                MadCarnageBase mcb = MadCarnageBase.GetInstance();
                mcb.hudTutorial.Hide( this );
            }
        }
        else if( car != null && _activBlocker )
        {
            // TryActivateSpec refuses other cars while canSelectNextCar is false. Where that check
            // applies, this branch runs only after the shot, and it ends the event.
            DestroyMoveTargetMarker();
            MadCarnageBase mcb = MadCarnageBase.GetInstance();
            mcb.hudTutorial.Hide( this );

            SetExpired();
        }
    }

    override public void OnCarDeactivated( Car car )
    {
        if( car == igniter )
        {
            DestroyMoveTargetMarker();
            MadCarnageBase mcb = MadCarnageBase.GetInstance();
            mcb.hudTutorial.Hide( this );
        }
    }

    /** Propagated event from a parent */
    override public bool TryActivateSpec( Car car )
    {
        // Example: before the shot, with igniter idle and the blocker on, clicking another car
        // plays the wrong sound and fails. After the shot, every car passes.
        if( _activBlocker && canSelectNextCar == false && car != igniter )
        {
            MCMusicManager.PlayOneShot( MCMusicManager.SoundID.TutorialWrong );
            return false;
        }
        return true;
    }

    /** Propagated event from a parent */
    override public bool TryMoveSpec( Car car, Field field )
    {
        // Only a move by igniter from the start field is constrained. From anywhere else, any
        // field is accepted.
        if( car == igniter && car.boardPosition == igniterStartPos )
        {
            if( field.Id != igniterShotPos )
            {
                MadCarnageBase mcb = MadCarnageBase.GetInstance();
                mcb.hudTutorial.FlashIndicators();
                MCMusicManager.PlayOneShot( MCMusicManager.SoundID.TutorialWrong );
                return false;
            }
        }
        return true;
    }

    private void DestroyMoveTargetMarker()
    {
        if( targetFieldMarker )
        {
            targetFieldMarker.gameObject.SetActive( false );
            Utils.SafeDestroy( targetFieldMarker );
            targetFieldMarker = null;
        }
    }

    override public void OnMoveFinish( PawnMoveData pmd )
    {
        // Matches the move by its start and end positions and type, not by pawn.
        if( pmd.type == MoveNetData.Type.Move && pmd.pawnPosition == igniterStartPos && pmd.targetPosition == igniterShotPos )
        {
            _activBlocker = true;
            return;
        }
    }

    override public void OnMoveBegin( PawnMoveData pmd )
    {
        // The same start-to-shot move turns the blocker off for its duration. OnMoveFinish turns
        // it back on.
        if( pmd.type == MoveNetData.Type.Move && pmd.pawnPosition == igniterStartPos && pmd.targetPosition == igniterShotPos )
        {
            _activBlocker = false;
            return;
        }
        if( pmd.type != MoveNetData.Type.Shot )
        {
            return;
        }
        if( pmd._pawn != igniter )
        {
            return;
        }
        // The shot must aim at shotTargetCar's current field. A shot at any other field does not
        // count.
        if( pmd.targetPosition != shotTargetCar.boardPosition )
        {
            return;
        }
        ShowNextPrevCarText();
        canSelectNextCar = true;
    }

    private void ShowNextPrevCarText()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.hudTutorial.Show( this, "Now select another car." );
    }

    override public bool TryTurnFinishSpec()
    {
        // The turn can end only once shotTargetCar is dead.
        if( shotTargetCar.IsDead() )
        {
            return true;
        }

        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        string TopText = "You must attack enemy's Figher car\nbefore ending your turn.";
        string BottomText = "Do it now!";
        mcb.hudTutorial.Show( this, TopText, BottomText );

        // The pending reselect is stopped and restarted, so repeated refusals leave one coroutine
        // timed from the latest attempt.
        if( waitAndSelectIgniterCar != null )
        {
            StopCoroutine( waitAndSelectIgniterCar );
            waitAndSelectIgniterCar = null;
        }
        waitAndSelectIgniterCar = StartCoroutine( WaitAndSelectIgniterCar( 2.0f ) );
        mcb.hudTutorial.FlashIndicators();
        return false;
    }

    private IEnumerator WaitAndSelectIgniterCar( float waitDuration )
    {
        yield return new WaitForSeconds( waitDuration );
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.GetGame().SetCurrentCar( igniter );
        // Clearing the handle lets the next refusal start a new coroutine without stopping a
        // finished one.
        waitAndSelectIgniterCar = null;
        yield return null;
    }
}
