using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic; 

/// <summary>
/// Overlay for the active player's turn: rotates the next-turn and pause buttons in and out, and
/// forwards updates to either this HUD or the minimal GameHUDSwitch variant.
/// </summary>
public class GameHud : MonoBehaviour {

	/// <summary>
    /// Provides a link to the attached UnitHUD GameObject.
    /// </summary>
    public UnitHUD unitHUD;

    /// <summary>
    /// Provides a link to the attached PauseButton.
    /// </summary>
    public MCUIButton PauseButton;

    /// <summary>
    /// Provides a link to the attached NextTurnButton.
    /// </summary>
    public MCUIButton NextTurnButton;

    /// <summary>
    /// Provides a link to the turn description text (e.g. player turn).
    /// </summary>
    public Text TurnInfoText;

    public TurnInfoTextBackground turnInfoTextBackground;

    /// <summary>
    /// Provides a link to the UI element responsible for displaying info about available drop points.
    /// </summary>
    public DropZoneHUD dropZoneHUD;
	
	/// <summary>
    /// Provides a link to the version of the HUD minimalized for kiosk sake.
    /// </summary>
    public GameHUDSwitch gameHudSwitch;
	
	/// <summary>
    /// Animattion curve for non-linear transitions.
    /// </summary>
    public AnimationCurve ac;
	
	/// <summary>
	/// The amount of time of showing and hiding animation.
	/// </summary>
    public float showHideDuration = 0.5f;

    /// <summary>
    /// This is called when next turn button is clicked.
    /// </summary>  
    public void OnUserPressedNextTurn()
    {
        // The flash feedback exists only on the switch variant, so with no switch the press has
        // nothing to show here.
        if (gameHudSwitch == null) { return; }

        gameHudSwitch.nextTurnButtonInfo.JustFlash();
    }

    /// <summary>
    /// This is callend when pause button is clicked.
    /// </summary> 
    public void OnUserPressedPause()
    {
        if (gameHudSwitch == null) { return; }

        gameHudSwitch.pauseButtonInfo.JustFlash();
    }

    /// <summary>
    /// This is called when player turn begins.
    /// </summary> 
    public void OnPlayerTurnBegin()
    {
        // -1 means no delay: ShowAnim waits only when the value is above zero.
        StartCoroutine( ShowAnim( -1f ) );
    }

    /// <summary>
    /// This is called when player turn ends.
    /// </summary> 
    public void OnPlayerTurnFinish()
    {
        StartCoroutine( HideAnim() );
    }

    /// <summary>
    /// This is a game start up code.
    /// </summary>
    /// <param name="waitDuration">Wait duration in seconds before animating hud</param>
    public void OnStart( float waitDuration = -1f )
    {
        if( gameHudSwitch )
        {
            gameHudSwitch.OnStart( waitDuration );
        }
        else
        {
            // Both buttons start rotated a quarter turn off-screen in opposite directions, so
            // ShowAnim can swing them back to zero.
            NextTurnButton.transform.localEulerAngles = new Vector3( 0f, 0f, -90f );
            PauseButton.transform.localEulerAngles = new Vector3( 0f, 0f, 90f );
            
            StartCoroutine( ShowAnim( waitDuration ) );
            // Unit input stays blocked until the buttons have finished animating in; ShowAnim
            // waits only for a positive wait, so the default -1 counts as none.
            unitHUD.WaitAndUnblocked( Mathf.Max( waitDuration, 0f ) + showHideDuration );
        }
    }

    /// <summary>
    /// Swings both buttons from their off-screen angle to upright over showHideDuration, shaped by
    /// the curve. At ratio 0.5 with a linear curve the next-turn button sits at -45 and pause at 45
    /// degrees.
    /// </summary>
    private IEnumerator ShowAnim( float waitDuration )
    {
        if ( waitDuration > 0f ) { yield return new WaitForSeconds( waitDuration ); }
        
        Vector3 nextTurnAngles = NextTurnButton.transform.localEulerAngles;
        Vector3 pauseAngles = PauseButton.transform.localEulerAngles;
        
        float tm = 0f;
        // A zero or negative duration skips the loop and the buttons snap straight to their final
        // angles.
        while( tm < showHideDuration )
        {
            float ratio = tm / showHideDuration;
            
            nextTurnAngles.z = -90f + ac.Evaluate( ratio ) * 90f;
            NextTurnButton.transform.localEulerAngles = nextTurnAngles;

            pauseAngles.z = 90f - ac.Evaluate( ratio ) * 90f;
            PauseButton.transform.localEulerAngles = pauseAngles;
            
            tm += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        // The loop stops short of ratio 1, so the final angle is written explicitly to land
        // exactly upright.
        nextTurnAngles.z = 0f;
        NextTurnButton.transform.localEulerAngles = nextTurnAngles;

        pauseAngles.z = 0f;
        PauseButton.transform.localEulerAngles = pauseAngles;

        // Only the pause button is switched on here; the next-turn button's state comes from
        // UpdateNextTurnButton.
        PauseButton.On();// on pause button

        yield return null;
    }
    
    /// <summary>
    /// Same swing-in as ShowAnim, but for the next-turn button only, used when the pause button
    /// stays as it is.
    /// </summary>
    private IEnumerator ShowAnimNextTurnButton()
    {
        Vector3 nextTurnAngles = NextTurnButton.transform.localEulerAngles;
        
        float tm = 0f;
        while( tm < showHideDuration )
        {
            float ratio = tm / showHideDuration;
            
            nextTurnAngles.z = -90f + ac.Evaluate( ratio ) * 90f;
            NextTurnButton.transform.localEulerAngles = nextTurnAngles;
            
            tm += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        nextTurnAngles.z = 0f;
        NextTurnButton.transform.localEulerAngles = nextTurnAngles;

        yield return null;
    }

    /// <summary>
    /// Buttons are disabled before the swing-out so they cannot be pressed while leaving.
    /// </summary>
    private IEnumerator HideAnim()
    {
        NextTurnButton.Off();// off next turn

        PauseButton.Off();// off pause button

        Vector3 nextTurnAngles = NextTurnButton.transform.localEulerAngles;
        Vector3 pauseAngles = PauseButton.transform.localEulerAngles;

        float tm = 0f;
        while( tm < showHideDuration )
        {
            float ratio = tm / showHideDuration;
            
            // Mirror of ShowAnim: angles grow from 0 toward -90 and 90, which is where OnStart and
            // ShowAnim expect them to start.
            nextTurnAngles.z = ac.Evaluate( ratio ) * -90f;
            NextTurnButton.transform.localEulerAngles = nextTurnAngles;

            pauseAngles.z = ac.Evaluate( ratio ) * 90f;
            PauseButton.transform.localEulerAngles = pauseAngles;

            tm += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        nextTurnAngles.z = -90f;
        NextTurnButton.transform.localEulerAngles = nextTurnAngles;

        pauseAngles.z = 90f;
        PauseButton.transform.localEulerAngles = pauseAngles;

        yield return null;
    }

    /// <summary>
    /// Swing-out for the pause button alone, used on AI turns when the next-turn button is snapped
    /// away instead.
    /// </summary>
    private IEnumerator HideAnimPauseButton()
    {
        PauseButton.Off();// off pause button

        Vector3 pauseAngles = PauseButton.transform.localEulerAngles;
        
        float tm = 0f;
        while( tm < showHideDuration )
        {
            float ratio = tm / showHideDuration;

            pauseAngles.z = ac.Evaluate( ratio ) * 90f;
            PauseButton.transform.localEulerAngles = pauseAngles;
            
            tm += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        pauseAngles.z = 90f;
        PauseButton.transform.localEulerAngles = pauseAngles;
        
        yield return null;
    }
	
	/// <summary>
	/// Switch between two versions, on demand.
	/// </summary>
	/// <param name="game">Game.</param>
	public void Set(Game game)
	{
		// The turn text background is initialised whichever HUD ends up in use.
		turnInfoTextBackground.gameObject.SetActive( true );
		turnInfoTextBackground.MCInit();
		
		// With the unit HUD enabled this full HUD stays and the switch variant is hidden; a null
		// gameHudSwitch is what every other method checks to pick the target.
		if( MCInput.UnitHUDEnabled() )
		{
			game.mcb.gameHudSwitch.gameObject.SetActive( false );
			gameHudSwitch = null;
		}
		else
		{
			gameHudSwitch = game.mcb.gameHudSwitch;
			
			// The switch variant replaces this HUD entirely, so this GameObject is deactivated and
			// its coroutines will not run.
			gameObject.SetActive( false );//off this hud
			gameHudSwitch.gameObject.SetActive( true );//on that hud
		}
	}

    /// <summary>
    /// Update all subHUDs.
    /// </summary>
    public void UpdateAll()
    {
        if (Application.isPlaying)
        {
            // Disabled first so the button stays unusable until UpdateNextTurnButton decides
            // otherwise.
            NextTurnButton.interactable = false;

            UpdateTurnInfoText();
            UpdateNextTurnButton();
            
            if( gameHudSwitch == null )
            {
                unitHUD.UpdateAll();
            }
            else
            {
                gameHudSwitch.gameHUDSwitchUnitHUD.UpdateAll();
            }

            dropZoneHUD.InitAll();
        }
    }

    /// <summary>
    /// Update all subHUDs after phase zero.
    /// </summary>
    public void UpdateAllAfterPhaseZero( Game game )
    {
        // On an AI turn the turn text and button state are left untouched and the next-turn button
        // is snapped off-screen with no animation.
        if (Application.isPlaying)
        {
            NextTurnButton.interactable = false;

            if( game.ActivePlayer.IsAI )
            {
                Vector3 lea = NextTurnButton.transform.localEulerAngles;
                lea.z = -90f;
                NextTurnButton.transform.localEulerAngles = lea;
                
                StartCoroutine( HideAnimPauseButton() );
            }
            else
            {
                UpdateTurnInfoText();
                UpdateNextTurnButton();
                
                Vector3 lea = NextTurnButton.transform.localEulerAngles;
                lea.z = -90f;
                NextTurnButton.transform.localEulerAngles = lea;
                
                // StartCoroutine fails on an inactive GameObject, which is the case once Set has
                // handed over to the switch variant.
                if( gameObject.activeSelf == true )
                {
                    StartCoroutine( ShowAnimNextTurnButton() );
                }
            }
            
            if( gameHudSwitch == null )
            {
                unitHUD.UpdateAll();
            }
            else
            {
                gameHudSwitch.gameHUDSwitchUnitHUD.UpdateAll();
            }

            dropZoneHUD.InitAll();
        }
    }

    /// <summary>
    /// Called when the current car changed.
    /// </summary>
    /// <param name="car">Car.</param>
    public void OnCurrentCarChanged(Car car)
    {	
    }

    /// <summary>
    /// Update Unit Selected Text info.
    /// </summary>
    private void UpdateTurnInfoText()
    {
        Game game = MadCarnageBase.GetInstance().GetGame();
        
		// The tribe name and colour are read below, so this branch needs an active player with a
		// tribe.
		if( game != null && game.ActivePlayer != null && game.ActivePlayer.tribe != null )
        {
			string turnText = string.Empty;
			
			if( game.IsSkirmish )
			{
				// Skirmish shows only the turn number; campaign also shows the active tribe's
				// short name.
				turnText = string.Format( "Turn - {0}", game.TurnNumber );
			}
			else
			{
				turnText = string.Format( "Turn - {0} / Player - {1}", game.TurnNumber, game.ActivePlayer.tribe.ShortName );
			}
			
			Color cl = game.ActivePlayer.tribe.Color;
				
			turnInfoTextBackground.Set( TurnInfoText, turnText, cl );
        }
        else if( game != null )
        {
			TurnInfoText.text = string.Format( "Turn: {0} Player: {1}", 
				game.TurnNumber, "---" );
        }
    }

    /// <summary>
    /// Updates the next turn button.
    /// </summary>
    private void UpdateNextTurnButton()
    {
        // The button is interactable only when next turn is allowed, the game is initialised,
        // there is an active player, and every one of that player's cars has already moved.
        bool isInteractable = true;
        Game game = MadCarnageBase.GetInstance().GetGame();
        
        // While the skirmish drop-zone phase is active the button is hidden outright and its
        // interactable state is left alone.
        if (game != null && game.IsSkirmish 
            && game.dropZoneGamePhaseZero.IsActive
            && game.dropZoneGamePhaseZero.IsActive)
        {
            NextTurnButton.gameObject.SetActive(false);
            return;
        }
        else
        {
            NextTurnButton.gameObject.SetActive(true);
        }

        if (game == null || game.board == null)
        {
            isInteractable = false;
        }
        else
        {
            isInteractable = 
                game.NextTurnEnabled() ;

            if (!game.IsInitialized() || game.ActivePlayer == null)
            {
                isInteractable = false;
            }
            else
            {
                // Skips the car loop when the player or the car list is missing; the button then
                // stays disabled.
                bool hasCarList = true;
                if (game.ActivePlayer == null || game.board.GetMyCars(game.ActivePlayer) == null)
                {
                    hasCarList = false;
                    isInteractable = false;
                }

                if (hasCarList)
                {
                    foreach (Car car in game.board.GetMyCars(game.ActivePlayer))
                    {
                        // One car that has not moved is enough to block ending the turn.
                        if (!car.AlreadyMoved)
                        {
                            isInteractable = false;
                            break;
                        }
                    }
                }
            }
        }

        // The result goes to whichever next-turn button is on screen, as chosen in Set.
        if( gameHudSwitch == null )
        {
            NextTurnButton.OnOff( isInteractable );
        }
        else
        {
            gameHudSwitch.nextTurnButtonInfo.OnOff( isInteractable );
        }
    }

}
