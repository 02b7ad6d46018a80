/*
 * Boss introduction cut-scene. OnGameBegin places the camera at beginPosition; after the opening
 * comics the camera pans for one second to finishPosition, whose z is sent as the size, and a user
 * break is queued. When the pan ends, the hint appears with a marker on TargetBossCar's field, and
 * one second later accept becomes available. Accept hides the hint, removes the marker, expires
 * the event and, if the music manager exists, moves the camera to the current car with the last
 * stored size.
 */
using System.Collections;
using UnityEngine;

public class GameEventCutSceneBoss : GameEvent
{
	public SimpleCameraController cameraController;
	GameObject targetFieldMarker;
	public GameObject targetFieldMarkerPrefab;
	public Car TargetBossCar;
	bool AcceptActive = false;
	
	public Vector3 beginPosition = new Vector3();
	public Vector3 finishPosition = new Vector3();
	public Vector3 lastPosition = new Vector3();
	
	public override void OnGameBegin()
	{
		cameraController.SetPositionAndZoom(beginPosition);
	}
	
	public override void OnBeginComicsFinished()
	{
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		Game game = mcb.GetGame();
		
		const float cameraMoveDuration = 1.0f;
		
		// Started before the camera entry is queued; its wait equals cameraMoveDuration, so the
		// hint and marker appear as the pan ends.
		StartCoroutine(WaitAndShowHudTutorial(cameraMoveDuration));
		
		BoardPosition cameraTargetPos = new BoardPosition(finishPosition.x, finishPosition.y);
		BoardPosition cameraSizeAndDuration = new BoardPosition(finishPosition.z, cameraMoveDuration);
		MoveNetData setCameraMnd = new MoveNetData(MoveNetData.Type.SetCamera, cameraTargetPos, cameraSizeAndDuration);
		game.OnPlayerMove(setCameraMnd, false);

		MoveNetData userBreakMnd = new MoveNetData(MoveNetData.Type.WaitForUserBreak);
		game.OnPlayerMove(userBreakMnd, false);
	}
	
	IEnumerator WaitAndShowHudTutorial(float waitDuration)
	{
		yield return new WaitForSeconds(waitDuration);
		
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		string tutorialTextTop = "This is a BOSS.\nIt's like a Berserk, however.. ";
		string tutorialTextBottom = "It has a machine gun on its back.\nBe careful!";
		
		mcb.hudTutorial.Show(this, tutorialTextTop, tutorialTextBottom, false);
		
		targetFieldMarker = Instantiate<GameObject>(targetFieldMarkerPrefab);
		SetOnField(targetFieldMarker, TargetBossCar.boardPosition);
		
		yield return new WaitForSeconds(1.0f);
		
		AcceptActive = true;
		mcb.hudTutorial.SetVisibilityContinueIndicator(true);
		
		yield return null;
	}
	
	public override void OnAcceptButtonDown()
	{
		if (AcceptActive)
		{
			MadCarnageBase mcb = MadCarnageBase.GetInstance();
			Game game = mcb.GetGame();
			mcb.hudTutorial.Hide(this);

			// Set to null after the destroy, so the marker is removed at most once.
			if (targetFieldMarker)
			{
				targetFieldMarker.gameObject.SetActive(false);
				Utils.SafeDestroy(targetFieldMarker);
				targetFieldMarker = null;
			}
			SetExpired();
			
			if (Singleton<MCMusicManager>.Instance)
			{
				Vector3 character_pos = game.CurrentCar.transform.position;
				
				Vector3 sizeAndDuration = mcb.cameraController.MyCameraPosition;
				sizeAndDuration.x = Singleton<MCMusicManager>.Instance.LastCameraSize;
				// The return pan lasts 1 s, and its size comes from the music manager's last
				// camera size.
				sizeAndDuration.y = 1.0f;
				
				// The target point is the current car's world position; its x and y go into the
				// target slot.
				BoardPosition cameraTargetPos = new BoardPosition(character_pos.x, character_pos.y);
				BoardPosition cameraSizeAndDuration = new BoardPosition(sizeAndDuration.x, sizeAndDuration.y);
				
				MoveNetData setCameraMnd = new MoveNetData(MoveNetData.Type.SetCamera, cameraTargetPos, cameraSizeAndDuration);
				
				mcb.GetGame().OnPlayerMove(setCameraMnd, false);
			}
		}
	}
	
	/// <summary>
	/// Blocks outside camera changes for the whole life of the event, not only while accept is
	/// active; once the event has expired, they pass.
	/// </summary>
	public override bool SetCameraPosAndSizeIsBlockedSpec()
	{
		if (IsExpired)
		{
			return false;
		}
		
		return true;
	}
	
	public override bool AcceptDownEnabledSpec()
	{
		return AcceptActive;
	}
}
