/*
 * Tutorial event that makes the igniter car drive from igniterFromFieldPos to
 * igniterFinalFieldPos. On turn 5 a move by a car of the igniter's owner opens a popup, and
 * closing it shows the hint and places a marker on the target field. TryMoveSpec rejects any other
 * destination from the start field, and when the igniter lands on the target, OnMoveFinish hides
 * the hint, destroys the marker and expires the event.
 */
using UnityEngine;

public class GameEventBlockSlowDownField : GameEvent
{
	public Car igniter;
	public BoardPosition igniterFinalFieldPos;
	public BoardPosition igniterFromFieldPos;
	GameObject targetFieldMarker;
	public GameObject targetFieldMarkerPrefab;
	
	void Start()
	{
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		
		// A final field missing from the board is only logged; the event keeps running.
		Field igniteField = mcb.GetBoard().GetField(igniterFinalFieldPos);
		if (igniteField == null)
		{
			Debug.LogError("GameEventComics igniteField == null");
		}
	}
	
	public override void OnMoveFinish(PawnMoveData pmd)
	{	
		if (ShouldntBeProceeded)
		{
			return;
		}
		
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		
		if (pmd._pawn == igniter)
		{	
			// An igniter move that ends elsewhere is ignored, leaving the hint and marker in
			// place.
			if (pmd.targetPosition != igniterFinalFieldPos)
			{
				return;
			}
			
			mcb.hudTutorial.Hide(this);
			
			targetFieldMarker.gameObject.SetActive(false);
			Utils.SafeDestroy(targetFieldMarker);
			
			SetExpired();
		}
		else
		{
			Game game = mcb.GetGame();
			if (game.TurnNumber == 5 &&
				pmd._pawn &&
				pmd._pawn.ownerID == igniter.ownerID)
			{
				mcb.hudTutorial.Show(this, string.Empty, string.Empty, false);
				ShowPopup();
			}
		}
	}

	public override void OnTurnBegin()
	{
	}

	public override void OnHidePopup()
	{
		base.OnHidePopup();

		Game game = MadCarnageBase.Game;
		switch (game.TurnNumber)
		{
		case 5:
		{
			string tutorialText = "Speed up to avoid getting hit!";
			MadCarnageBase.TutorialHUD.Show(this, tutorialText, string.Empty, false);
			
			targetFieldMarker = Instantiate<GameObject>(targetFieldMarkerPrefab);
			SetOnField(targetFieldMarker, igniterFinalFieldPos);
		}
			break;
		}
	}

	public override bool TryMoveSpec(Car car, Field field)
	{
		if (car == igniter)
		{
			if (car.boardPosition == igniterFromFieldPos)
			{
				if (field.Id != igniterFinalFieldPos)
				{
					MadCarnageBase mcb = MadCarnageBase.GetInstance();
					mcb.hudTutorial.FlashIndicators();
					MCMusicManager.PlayOneShot(MCMusicManager.SoundID.TutorialWrong);
					return false;
				}
			}
		}
		return true;
	}
}
