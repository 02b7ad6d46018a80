/*
 * Forces igniter to be the selected car on the first frame and teaches a rocket launch. Activating
 * igniter while it still has rockets shows the explanation and turns on the rocket button
 * indicator. Activating it with no rockets left, or activating any other car, hides both. Ending
 * the turn is refused while igniter has rockets: a warning shows, the indicators flash, and after
 * two seconds igniter is selected again. A rocket launch by igniter clears the hints and expires
 * the event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameEventTutorialLaunchRocket : GameEvent
{
    public Car igniter;
    public GameObject RocketButtonIndicator;

    /// <summary>
    /// Handle to the pending reselect coroutine. It is replaced on each refused end-turn and
    /// cleared when the coroutine finishes.
    /// </summary>
    private Coroutine waitAndSelectIgniterCar;

    public override void OnFirstFrame()
    {
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        Game game = mcb.GetGame();
        if( game.CurrentCar != igniter )
        {
            game.SetCurrentCar( igniter );
        }
    }

    override public void OnCarActivated( Car car )
    {
        if( igniter == car )
        {
            if( igniter.CurrentNumberOfRockets > 0 )
            {
                MadCarnageBase mcb = MadCarnageBase.GetInstance();
                string TopText = "Two enemy Fighter - type cars,\npositioned right in front of your unit.";
                string BottomText = "Shoot a rocket\nto destroy a far away enemy.";
                mcb.hudTutorial.Show( this, TopText, BottomText );
                if( RocketButtonIndicator )
                {
                    RocketButtonIndicator.SetActive( true );
                }
            }
            else
            {
                MadCarnageBase mcb = MadCarnageBase.GetInstance();
                mcb.hudTutorial.Hide( this );
                if( RocketButtonIndicator )
                {
                    RocketButtonIndicator.SetActive( false );
                }
            }
        }
        else
        {
            MadCarnageBase mcb = MadCarnageBase.GetInstance();
            mcb.hudTutorial.Hide( this );
            if( RocketButtonIndicator )
            {
                RocketButtonIndicator.SetActive( false );
            }
        }
    }

    override public void OnCarDeactivated( Car car )
    {
        if( car == igniter )
        {
            MadCarnageBase mcb = MadCarnageBase.GetInstance();
            mcb.hudTutorial.Hide( this );
        }
    }

    override public void OnMoveBegin( PawnMoveData pmd )
    {
        // Only a rocket launch by igniter completes the step. Other moves or other cars' rockets
        // are ignored.
        if( pmd.type != MoveNetData.Type.LaunchRocket )
        {
            return;
        }
        if( pmd._pawn != igniter )
        {
            return;
        }
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.hudTutorial.Hide( this );
        if( RocketButtonIndicator )
        {
            RocketButtonIndicator.SetActive( false );
        }
        SetExpired();
    }

    override public bool TryTurnFinishSpec()
    {
        // Any nonzero rocket count blocks the turn from ending.
        if( igniter.CurrentNumberOfRockets == 0 )
        {
            return true;
        }

        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.hudTutorial.Show( this, "You must shoot a rocket to procceed." );

        // Restarts the timer on repeated attempts. Two end-turn clicks one second apart leave a
        // single reselect, two seconds after the second click.
        if( waitAndSelectIgniterCar != null )
        {
            StopCoroutine( waitAndSelectIgniterCar );
            waitAndSelectIgniterCar = null;
        }
        waitAndSelectIgniterCar = StartCoroutine( WaitAndSelectIgniterCar( 2.0f ) );
        mcb.hudTutorial.FlashIndicators();
        return false;
    }

    /// <summary>
    /// Nulling the handle after the reselect lets the next refusal start fresh without stopping a
    /// finished coroutine.
    /// </summary>
    private IEnumerator WaitAndSelectIgniterCar( float waitDuration )
    {
        yield return new WaitForSeconds( waitDuration );
        MadCarnageBase mcb = MadCarnageBase.GetInstance();
        mcb.GetGame().SetCurrentCar( igniter );
        waitAndSelectIgniterCar = null;
        yield return null;
    }
}
