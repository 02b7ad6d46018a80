/*
 * Puts the camera at beginPosition when the game begins and moves it to finishPosition once the
 * opening comic finishes, then expires, so the second step runs once.
 */
using UnityEngine;

public class GameEventSetCameraPos : GameEvent
{
    public SimpleCameraController cameraController;

    public Vector3 beginPosition = new Vector3( );
    public Vector3 finishPosition = new Vector3( );

    override public void OnGameBegin()
    {
        cameraController.SetPositionAndZoom( beginPosition );
    }

    override public void OnBeginComicsFinished()
    {
        cameraController.SetPositionAndZoom( finishPosition, 1.0f );
        SetExpired();
    }
}
