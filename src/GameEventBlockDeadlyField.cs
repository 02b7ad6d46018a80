/*
 * Tutorial event that keeps the igniter car off fields marked dangerous and explains why.
 * TryMoveSpec returns false for such a field, flashing the HUD indicators and playing the error
 * sound; other cars and safe fields pass. FieldActivated shows the warning when the igniter is the
 * current car, and tutorialIsShowed lets FieldDeactivated hide only a warning this event opened.
 */
using UnityEngine;

public class GameEventBlockDeadlyField : GameEvent
{
	public Car igniter;
	bool tutorialIsShowed = false;

	public override bool TryMoveSpec(Car car, Field field)
	{
		if (car == igniter)
		{
			if (field.Dangerous.IsSet())
			{
				MadCarnageBase mcb = MadCarnageBase.GetInstance();
				mcb.hudTutorial.FlashIndicators();
				MCMusicManager.PlayOneShot(MCMusicManager.SoundID.TutorialWrong);
				return false;
			}
		}
		return true;
	}
	
	public override void FieldActivated(Field field)
	{
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		Game game = mcb.GetGame();
		if (game.CurrentCar == igniter)
		{
			if (field.Dangerous.IsSet())
			{
				string tutorialTextTop = "Slow down!";
				string tutorialTextBottom = "You will crash in the next turn!";
				
				mcb.hudTutorial.Show(this, tutorialTextTop, tutorialTextBottom, false);
				tutorialIsShowed = true;
			}
		}
	}
	
	public override void FieldDeactivated(Field field)
	{
		if (tutorialIsShowed)
		{
			MadCarnageBase mcb = MadCarnageBase.GetInstance();
			Game game = mcb.GetGame();
			if (game.CurrentCar == igniter)
			{
				if (field.Dangerous.IsSet())
				{
					mcb.hudTutorial.Hide(this);
					tutorialIsShowed = false;
				}
			}
		}
	}

	public override void OnMoveFinish(PawnMoveData pmd)
	{
		Game game = MadCarnageBase.GetInstance().GetGame();
		// Fires only on turn 6 and only for another car of the igniter's owner, never the igniter
		// itself; a move with no pawn fails the check before ownerID is read.
		if (game.TurnNumber == 6 &&
			pmd._pawn &&
			pmd._pawn.ownerID == igniter.ownerID &&
			pmd._pawn != igniter)
		{
			MadCarnageBase.TutorialHUD.Show(this, string.Empty, string.Empty, false);
			ShowPopup();
		}
	}
}
