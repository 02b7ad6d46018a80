/*
 * Cut-scene for the tutorial berserk car. When that car takes its AI waypoint move, the event
 * queues a user break and a camera move, then opens a popup after the 0.5 s pan. Closing the popup
 * shows the ram hint, and one second later AcceptActive turns on, which enables the accept button
 * and blocks other camera changes until accept hides the hint. When carToDestoyByBerserk is
 * removed from the board, the event expires and keeps the camera at its current point with the
 * last stored size.
 */
using System.Collections;
using UnityEngine;

public class GameEventCutSceneBerserkRam : GameEvent
{
	public SimpleCameraController cameraController;
	public Car tutorialBerserk;
	bool AcceptActive = false;
	public Vector3 cameraPosition = new Vector3();
	public Car carToDestoyByBerserk;
	
	public override void OnAIWithWayPointsMove(Car carWithAIWaypoint)
	{
		
		if (carWithAIWaypoint == tutorialBerserk)
		{
			MadCarnageBase mcb = MadCarnageBase.GetInstance();
			Game game = mcb.GetGame();
			
			MoveNetData mnd = new MoveNetData(MoveNetData.Type.WaitForUserBreak);
			game.OnPlayerMove(mnd, true);
			
			
			
			const float cameraMoveDuration = 0.5f;
			
			// The popup coroutine waits the same 0.5 s as the camera move, so the popup appears
			// once the pan is over.
			StartCoroutine(WaitAndShowPopup(cameraMoveDuration));
			
			BoardPosition cameraTargetPos = new BoardPosition(cameraPosition.x, cameraPosition.y);
			// The SetCamera entry packs two values per BoardPosition: cameraPosition.x and .y as
			// the target, then cameraPosition.z and the duration. For example, (3, 4, 6) with 0.5
			// gives (3,4) and (6,0.5).
			BoardPosition cameraSizeAndDuration = new BoardPosition(cameraPosition.z, cameraMoveDuration);
			MoveNetData setCameraMnd = new MoveNetData(MoveNetData.Type.SetCamera, cameraTargetPos, cameraSizeAndDuration);
			game.OnPlayerMove(setCameraMnd, true);
		}
	}
	
	IEnumerator WaitAndShowPopup(float waitDuration)
	{
		yield return new WaitForSeconds(waitDuration);
		MadCarnageBase.TutorialHUD.SetGameEvent(this);
		ShowPopup();
		yield return null;
	}
	
	public override void OnHidePopup()
	{
		base.OnHidePopup();
		
		StartCoroutine(WaitAndShowHudTutorial());
	}
	
	IEnumerator WaitAndShowHudTutorial()
	{
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		string tutorialTextTop = "Berserk - type cars do not have guns.\nTheir strategy is to ram opponents.";
		string tutorialTextBottom = "Drive on top or behind the enemy to ram him.";
		
		mcb.hudTutorial.Show(this, tutorialTextTop, tutorialTextBottom, false);
		
		// During this second AcceptActive is still false, so OnAcceptButtonDown ignores presses
		// and the hint cannot be dismissed the moment it appears.
		yield return new WaitForSeconds(1.0f);
		
		AcceptActive = true;
		mcb.hudTutorial.SetVisibilityContinueIndicator(true);
		
		yield return null;
	}
	
	public override void OnAcceptButtonDown()
	{
		if (AcceptActive)
		{
			// Cleared first so a second press does nothing and the camera block in
			// SetCameraPosAndSizeIsBlockedSpec is released.
			AcceptActive = false;
			MadCarnageBase mcb = MadCarnageBase.GetInstance();
			mcb.hudTutorial.Hide(this);
		}
	}
	
	public override bool SetCameraPosAndSizeIsBlockedSpec()
	{
		if (AcceptActive)
		{
			return true;
		}
		return false;
	}
	
	public override void OnRemoveFromBoard(Car explodedCar)
	{
		if (explodedCar == carToDestoyByBerserk)
		{
			SetExpired();
			MadCarnageBase mcb = MadCarnageBase.GetInstance();
			
			Vector3 curCameraPosition = mcb.cameraController.MyCameraPosition;
			
			Vector3 sizeAndDuration = mcb.cameraController.MyCameraPosition;
			if (Singleton<MCMusicManager>.Instance)
			{
				// Without the music manager singleton, x keeps the camera position's own x and
				// that value is sent as the size.
				sizeAndDuration.x = Singleton<MCMusicManager>.Instance.LastCameraSize;
			}
			sizeAndDuration.y = 0.5f;
			
			BoardPosition cameraTargetPos = new BoardPosition(curCameraPosition.x, curCameraPosition.y);
			BoardPosition cameraSizeAndDuration = new BoardPosition(sizeAndDuration.x, sizeAndDuration.y);
			
			MoveNetData setCameraMnd = new MoveNetData(MoveNetData.Type.SetCamera, cameraTargetPos, cameraSizeAndDuration);
			
			mcb.GetGame().OnPlayerMove(setCameraMnd, false);
		}
	}
	
	public override bool AcceptDownEnabledSpec()
	{
		return AcceptActive;
	}
}
