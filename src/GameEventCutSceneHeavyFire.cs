/*
 * Heavy car introduction cut-scene with the same opening as the boss scene: camera at
 * beginPosition, a one-second pan to finishPosition after the comics, a user break, then the hint
 * with a marker on TargetHeavyCar's field and accept enabled a second later. Accept hides the hint
 * and removes the marker without expiring the event, so camera changes stay blocked. Expiry comes
 * from OnRemoveFromBoard once every car in carsToDestoyByHeavy is gone, and the camera then gets
 * the last stored size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEventCutSceneHeavyFire : GameEvent
{
	public SimpleCameraController cameraController;
	GameObject targetFieldMarker;
	public GameObject targetFieldMarkerPrefab;
	public Car TargetHeavyCar;
	bool AcceptActive = false;
	
	public Vector3 beginPosition = new Vector3();
	public Vector3 finishPosition = new Vector3();
	public Vector3 lastPosition = new Vector3();
	/// <summary>
	/// Cars that must all leave the board before the event expires; each entry is removed as its
	/// car is removed.
	/// </summary>
	public List<Car> carsToDestoyByHeavy = new List<Car>();
	
	public override void OnGameBegin()
	{
		cameraController.SetPositionAndZoom(beginPosition);
	}
	
	public override void OnBeginComicsFinished()
	{
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		Game game = mcb.GetGame();
		
		const float cameraMoveDuration = 1.0f;
		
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
		string tutorialTextTop = "Heavy - type cars have weapons on both sides,\nand can use each of them once per turn.";

		mcb.hudTutorial.Show(this, tutorialTextTop, string.Empty, false);
		
		targetFieldMarker = Instantiate<GameObject>(targetFieldMarkerPrefab);
		SetOnField(targetFieldMarker, TargetHeavyCar.boardPosition);
		
		yield return new WaitForSeconds(1.0f);
		
		AcceptActive = true;
		mcb.hudTutorial.SetVisibilityContinueIndicator(true);
		
		yield return null;
	}
	
	IEnumerator WaitAndHideHudTutorial(float waitDuration)
	{
		yield return new WaitForSeconds(waitDuration);
		
		MadCarnageBase mcb = MadCarnageBase.GetInstance();
		mcb.hudTutorial.Hide(this);
		
		yield return null;
	}
	
	public override void OnAcceptButtonDown()
	{
		if (AcceptActive)
		{
			MadCarnageBase mcb = MadCarnageBase.GetInstance();
			mcb.hudTutorial.Hide(this);
			if (targetFieldMarker)
			{
				targetFieldMarker.gameObject.SetActive(false);
				Utils.SafeDestroy(targetFieldMarker);
				targetFieldMarker = null;
			}
		}
	}
	
	public override bool SetCameraPosAndSizeIsBlockedSpec()
	{
		if (IsExpired)
		{
			return false;
		}
		
		return true;
	}
	
	public override void OnRemoveFromBoard(Car explodedCar)
	{
		// Remove ignores cars not in the list, yet the count is still rechecked. Example: with two
		// listed cars, the first removal leaves 1 and nothing happens, and the second leaves 0 and
		// triggers the camera reset and expiry. A list that starts empty expires on the first
		// removal of any car.
		carsToDestoyByHeavy.Remove(explodedCar);
		
		if (carsToDestoyByHeavy.Count == 0)
		{
			if (Singleton<MCMusicManager>.Instance)
			{
				MadCarnageBase mcb = MadCarnageBase.GetInstance();
				
				Vector3 curCameraPosition = mcb.cameraController.MyCameraPosition;
				
				Vector3 sizeAndDuration = mcb.cameraController.MyCameraPosition;
				sizeAndDuration.x = Singleton<MCMusicManager>.Instance.LastCameraSize;
				sizeAndDuration.y = 0.5f;
				
				BoardPosition cameraTargetPos = new BoardPosition(curCameraPosition.x, curCameraPosition.y);
				BoardPosition cameraSizeAndDuration = new BoardPosition(sizeAndDuration.x, sizeAndDuration.y);
				
				MoveNetData setCameraMnd = new MoveNetData(MoveNetData.Type.SetCamera, cameraTargetPos, cameraSizeAndDuration);
				
				mcb.GetGame().OnPlayerMove(setCameraMnd, false);
			}
			SetExpired();
		}
	}
	
	public override bool AcceptDownEnabledSpec()
	{
		return AcceptActive;
	}
}
