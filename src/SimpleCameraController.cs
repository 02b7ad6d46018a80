/*
 * Keeps an orthographic camera inside the world rectangle of a level background sprite and moves
 * or zooms it on request or from player input. Every position or size change ends in
 * CheckCameraCurrentPos, which clamps the camera centre so the visible area stays within the
 * sprite bounds. Every size is clamped between MinCameraSize and a maximum recomputed from the
 * background. Moves are either instant or run as coroutines that interpolate over frames, and a
 * new move stops the running one. myCamera is only assigned in Start, so the public setters need
 * Start to have run first.
 */
using System.Collections;
using UnityEngine;

public class SimpleCameraController : MonoBehaviour
{
    /// <summary>
    /// Remaps the 0..1 progress of MoveCamera to give easing; when null the progress stays linear.
    /// </summary>
    public AnimationCurve MoveCameraTimeCurve = null;

    public bool ScrollEnabled = true;
    public bool MoveEnabled   = false;

    private Camera                myCamera         = null;
    private LevelBackgroundGfx    levelBackgroundGfx = null;
    
  	/// <summary>
  	/// Allowed range of the camera centre, with x as minimum and y as maximum; recomputed on every
  	/// clamp.
  	/// </summary>
  	private Vector2  minMaxPosX  = Vector2.zero;
  	private Vector2  minMaxPosY  = Vector2.zero;
    private float    maxCameraSize;
    public  float    MinCameraSize = 2.5f;

  	private Vector2  myBoundsX = Vector2.zero;
  	private Vector2  myBoundsY = Vector2.zero;
  	/// <summary>
  	/// Half width and half height of the view in world units, for example (8.89, 5) for size 5 at
  	/// aspect 1.78.
  	/// </summary>
  	private Vector2  mySize    = Vector2.zero;
    
    public  AudioSource myAudio = null;
    /// <summary>
    /// World units per second used by SetOnPosition2.
    /// </summary>
    public  float       Move2CameraSpeed = 5f;

    // Move
    private Coroutine setPositionAndZoom = null;
    private Coroutine zoomCamera = null;
	private Coroutine moveCamera = null;
    private bool cameraDragged = false;
    private bool cameraZoomed = false;
    /// <summary>
    /// Drag offsets are measured from the camera and mouse positions at the press, not accumulated
    /// frame by frame.
    /// </summary>
    private Vector3 startDraggedCameraPos = Vector3.zero;
    private Vector2 startDraggedMousePos = Vector3.zero;
    private float zoomTouchDiff;
    private Vector2 zoomTouch0Pos = Vector2.zero;
    private Vector2 zoomTouch1Pos = Vector2.zero;

    // Properties
    public Vector3 MyCameraPosition => myCamera.transform.position;
    public float MyCameraSize => myCamera.orthographicSize;
    public float MaxCameraSize => maxCameraSize;

    private void Awake()
    {
        myAudio = GetComponent<AudioSource>();
    }

    #region Set Camera

    /// <summary>
    /// A zero speed jumps at once, which also avoids dividing by zero when MoveCamera works out its
    /// duration.
    /// </summary>
    public void SetOnPosition(Vector2 newPosition, float cameraSpeed)
    {
        if(Utils.IsEqual(cameraSpeed, 0f) == true)
        {
            StopMove();
            SetOnPosition(newPosition);
        }
        else
        {
            StopMove();
            moveCamera = StartCoroutine(MoveCamera(newPosition, cameraSpeed));
        }
    }

	/// <summary>
	/// Returns the seconds the animated move will take: a distance of 10 at speed 5 gives 2. An
	/// instant move returns 0. The camera z is kept, so only x and y count toward the distance.
	/// </summary>
	public float SetOnPosition2(Vector2 newPosition, bool instant)
    {
        if(instant == true)
        {
            StopMove();
            SetOnPosition(newPosition);
            return 0f;

        }
        else
        {
	        Vector3 oldPos = myCamera.transform.position;
	        Vector3 newPos = new Vector3(newPosition.x, newPosition.y, oldPos.z);
	        Vector3 diff = newPos - oldPos;
	        float cameraMoveDuration = diff.magnitude / Move2CameraSpeed;
	        StopMove();
	        moveCamera = StartCoroutine(MoveCamera(newPosition, Move2CameraSpeed));
            return cameraMoveDuration;
        }
    }
		
    private void SetOnPosition(Vector2 newPosition)
    {
        Vector3 oldPos = myCamera.transform.position;
        myCamera.transform.position = new Vector3(newPosition.x, newPosition.y, oldPos.z);
        CheckCameraCurrentPos();
    }

    /// <summary>
    /// The z component carries the orthographic size, not depth. Position is clamped with the old
    /// size first, then ZoomInOut2 clamps again with the new size.
    /// </summary>
    public void SetPositionAndZoom(Vector3 newPositionAndZoom)
    {
        Vector3 oldPos = myCamera.transform.position;
        myCamera.transform.position = new Vector3(newPositionAndZoom.x, newPositionAndZoom.y, oldPos.z);
        CheckCameraCurrentPos();
        ZoomInOut2(newPositionAndZoom.z);
    }

	public void SetZoom(float newZoom)
    {
        Vector3 oldPos = myCamera.transform.position;
        // Reassigning the same position changes nothing. It only leads into the clamp below.
        myCamera.transform.position = oldPos;
        CheckCameraCurrentPos();
        ZoomInOut2(newZoom);
    }

    /// <summary>
    /// Restarts the timed transition, so a second call replaces the first instead of queuing.
    /// </summary>
    public void SetPositionAndZoom(Vector3 newPositionAndZoom, float moveDuration)
    {
        if(setPositionAndZoom != null)
        {
            StopCoroutine(setPositionAndZoom);
            setPositionAndZoom = null;
        }

        setPositionAndZoom = StartCoroutine(SetPosAndZoom(newPositionAndZoom, moveDuration));
    }

    /// <summary>
    /// Progress is linear. When elapsed time reaches the duration the loop ends, and the final
    /// calls land exactly on the target, because the last ratio inside the loop is below 1. A
    /// duration of zero or less skips the loop and jumps immediately.
    /// </summary>
    private IEnumerator SetPosAndZoom(Vector3 newPositionAndZoom, float moveDuration)
    {
        Vector3 posOld = myCamera.transform.position;
        Vector3 posNew = posOld;
        posNew.x = newPositionAndZoom.x;
        posNew.y = newPositionAndZoom.y;

        float sizeOld = myCamera.orthographicSize;
        float sizeNew = newPositionAndZoom.z;

        float tm = 0f;
        while(tm < moveDuration)
        {
            float ratio = tm / moveDuration;

            Vector3 newCamPos = Vector3.Lerp(posOld, posNew, ratio);
            // The Vector3 converts to Vector2 here, and SetOnPosition keeps the camera's own z.
            SetOnPosition(newCamPos);

            float newCamZoom = Mathf.Lerp(sizeOld, sizeNew, ratio);
            ZoomInOut2(newCamZoom);

            tm += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        SetOnPosition(posNew);
        ZoomInOut2(sizeNew);

        setPositionAndZoom = null;

        yield return null;
    }

    /// <summary>
    /// The maximum is refreshed first because the aspect or the background bounds may have changed
    /// since the last call.
    /// </summary>
    private void ZoomInOut2(float newSize)
    {
        UpdateMaxCameraSize();
        float finalSize = Mathf.Clamp(newSize, MinCameraSize, maxCameraSize);
        UpdateCameraSize(finalSize);
    }

	/// <summary>
	/// Duration is distance divided by speed: 6 units at 3 per second take 2 seconds. Each frame is
	/// clamped to the bounds, so a target outside them ends at the nearest edge.
	/// </summary>
	private IEnumerator MoveCamera(Vector2 newPosition, float cameraSpeed)
    {
        Vector3 oldPos = myCamera.transform.position;
        Vector3 newPos = new Vector3(newPosition.x, newPosition.y, oldPos.z);
        Vector3 diff = newPos - oldPos;
        float moveDuration = diff.magnitude / cameraSpeed;

        float tm = 0f;
        while(tm < moveDuration)
        {
            float ratio = tm / moveDuration;

            if(MoveCameraTimeCurve != null)
            {
                ratio = MoveCameraTimeCurve.Evaluate(ratio);
            }

            Vector3 camPos = Vector3.Lerp(oldPos, newPos, ratio);
            SetOnPosition(camPos);

            tm += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        SetOnPosition(newPosition);

        yield return null;
    }

    /// <summary>
    /// Leaves the camera wherever the interrupted move had reached.
    /// </summary>
    public void StopMove()
    {
        if(moveCamera != null)
        {
            StopCoroutine(moveCamera);
            moveCamera = null;
        }
    }

    public void StopZoom()
    {
        if(zoomCamera != null)
        {
            StopCoroutine(zoomCamera);
            zoomCamera = null;
        }
    }

    #endregion

	// Use this for initialization
	void Start ()
    {
        myCamera = GetComponent<Camera>();
        levelBackgroundGfx = FindObjectOfType<LevelBackgroundGfx>();
        // Compares a Unity object through its implicit bool, which is also false for a destroyed
        // object.
        if(levelBackgroundGfx == false)
        {
            Debug.LogError("SimpleCameraController : na scenie nie ma LevelBackgroundGfx");
        }
        else
        {

            UpdateMaxCameraSize();
        }

        UpdateCameraSize(maxCameraSize);

        FindHID();
    }

    /// <summary>
    /// Walks from the input singleton through the game to the active player. Returns null when any
    /// link is missing, when HidID is negative, or when that device is not registered. Update calls
    /// this every frame.
    /// </summary>
    private MCPlayerHID FindHID()
    {
        MCPlayerHID result = null;

        if(Singleton<MCInput>.CheckInstance(true) == true)
        {
            MadCarnageBase madCarnage = MadCarnageBase.GetInstance();
            if(madCarnage != null)
            {
                Game game = madCarnage.GetGame();
                if(game != null)
                {
                    Player player = game.ActivePlayer;
                    if (player != null)
                    {
                        int hidID = player.HidID;
                        if(hidID >= 0)
                        {
                            if(MCInput.HasHID(hidID) == true)
                            {
                                result = MCInput.GetHID(player.HidID);
                            }
                        }
                    }
                }
            }
        }

        return result;
    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdateMaxCameraSize();

		if(MoveEnabled == true)
        {
            if(cameraDragged == false)
            {
                // Mouse1 is the right mouse button, so dragging uses a right-button hold.
                if(Input.GetKeyDown(KeyCode.Mouse1) == true)
                {
                    cameraDragged = true;
                    startDraggedCameraPos = myCamera.transform.position;
                    startDraggedMousePos = Input.mousePosition;
                }
            }
            else
            {
            	if(Input.GetKeyUp(KeyCode.Mouse1) == true)
                {
	                cameraDragged = false;
                }
                else if(cameraDragged == true && Utils.IsntEqual(startDraggedMousePos, Input.mousePosition) == true)
                {
                    // Subtracting the world-space mouse offset from the start position keeps the
                    // world point under the cursor fixed as it moves. Moving the mouse 2 world
                    // units right shifts the camera 2 units left.
                    Vector3 diff = myCamera.ScreenToWorldPoint(Input.mousePosition) - myCamera.ScreenToWorldPoint(startDraggedMousePos);
                    myCamera.transform.position = startDraggedCameraPos - diff;
                    CheckCameraCurrentPos();
                }
            }
        }

        if(ScrollEnabled == true)
        {
            MCPlayerHID hid = FindHID();
            if(hid != null)
            {
                float mouseWheel = hid.ZoomInOut();
                // Scaling by deltaTime makes the zoom rate independent of frame rate.
                mouseWheel *= Time.deltaTime;

                UpdateMaxCameraSize();
                // Positive input shrinks the size, which zooms in. For example, input 1, deltaTime
                // 0.02 and ratio 50 take 1 unit off the size.
                float finalSize = Mathf.Clamp(myCamera.orthographicSize - mouseWheel * hid.ZoomInOutaRatio, MinCameraSize, maxCameraSize);
                UpdateCameraSize(finalSize);
                // The size is stored only on frames with zoom input.
                if(Utils.IsntEqual(mouseWheel, 0f) == true &&
                   Singleton<MCMusicManager>.CheckInstance(true) == true)
                {
                    Singleton<MCMusicManager>.Instance.LastCameraSize = myCamera.orthographicSize;
                }
            }
        }
    }

    /// <summary>
    /// Starts from half the background height, then limits by width if the resulting view would be
    /// wider. For bounds 20×10: at aspect 2 the maximum stays 5, and at aspect 2.5 the width 12.5
    /// exceeds 10, so the maximum becomes 4.
    /// </summary>
    private void UpdateMaxCameraSize()
    {
        if(levelBackgroundGfx == false)
            return;
        maxCameraSize = levelBackgroundGfx.mySpriteWorldBounds.y * 0.5f;
        float maxWidth = maxCameraSize * myCamera.aspect;
        float worldWidth = levelBackgroundGfx.mySpriteWorldBounds.x * 0.5f;
        if(maxWidth > worldWidth)
        {
            maxCameraSize = worldWidth / myCamera.aspect;
        }
    }

    /// <summary>
    /// mySize must be updated before CheckCameraCurrentPos, because the clamp reads it.
    /// </summary>
    private void UpdateCameraSize(float newSize)
    {
        myCamera.orthographicSize = newSize;
        myBoundsY.x = -newSize;
        myBoundsY.y = newSize;
        myBoundsX.x = -newSize * myCamera.aspect;
        myBoundsX.y = newSize * myCamera.aspect;
        mySize.x = newSize * myCamera.aspect;
        mySize.y = newSize;

        CheckCameraCurrentPos();
    }

    /// <summary>
    /// Shrinks the background rectangle by the view's half extents. A sprite spanning −10..10 in x
    /// with half width 4 lets the centre range over −6..6.
    /// </summary>
    private void CheckCameraCurrentPos()
    {
        if(levelBackgroundGfx == false)
            return;
        Vector2 minSpritePos = levelBackgroundGfx.myMinSpriteWorldBounds;
        Vector2 maxSpritePos = levelBackgroundGfx.myMaxSpriteWorldBounds;

        minMaxPosX.x = minSpritePos.x + mySize.x;
        minMaxPosX.y = maxSpritePos.x - mySize.x;

        minMaxPosY.x = minSpritePos.y + mySize.y;
        minMaxPosY.y = maxSpritePos.y - mySize.y;

        Vector3 camPos = myCamera.transform.position;
        camPos.x = Mathf.Clamp(camPos.x, minMaxPosX.x, minMaxPosX.y);
        camPos.y = Mathf.Clamp(camPos.y, minMaxPosY.x, minMaxPosY.y);
        myCamera.transform.position = camPos;
    }
}
