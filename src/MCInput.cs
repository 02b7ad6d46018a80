/*
 * Picks one input backend for the whole game and exposes per-player input devices through a static
 * singleton. MCInput keeps a list of MCPlayerHID objects, one per required player (one or two),
 * built from the selected Type and recreated whenever a required device reports lost connection or
 * too few exist. Each frame Update checks connections, rebuilds if needed, then advances every
 * HID. Static helpers route UI focus and navigation to a chosen HID and switch the EventSystem's
 * StandaloneInputModule on only for the mouse backend. Controls start locked and unlock half a
 * second after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MCInput : Singleton<MCInput>
{
    /// <summary>
    /// Starts true, so any input gate that checks IsLocked or ControlsLocked stays closed until
    /// WaitAndUnlockControls finishes after Start.
    /// </summary>
    private bool m_ControlsLocked = true;
    /// <summary>
    /// While true, UnlockControls has no effect; only WaitAndUnlockControls clears it.
    /// </summary>
    public bool justStarted = true;

    /// <summary>
    /// Selects which MCPlayerHID subclass CreatePlayerHID builds; Switch has no class of its own
    /// and reuses MCPlayerHIDPadXBox.
    /// </summary>
    public enum Type
    {
        Mouse = 0,
        Touch = 1,
        TouchEmulation = 2,
        PadXBox = 3,
        Switch = 4,
    }
    public Type type;
    public Type secondControllerOnPC;

    [HideInInspector]
    public bool SpecInit;
    [ShowOnly]
    public Vector2 Hid0;
    [ShowOnly]
    public Vector2 Hid1;
    [ShowOnly]
    public int NumOfHIDs = -1;

    /// <summary>
    /// Stays -1 until SetNumberOfRequiredControls runs, and after that is clamped to 1 or 2. At -1,
    /// IsNumberOfPlayersHIDsOk is true for an empty list, so Update does not rebuild.
    /// </summary>
    private int numberOfRequiredControls = -1;
    /// <summary>
    /// RebuildPlayersHIDs2 replaces this with a new list rather than clearing it, so any reference
    /// taken earlier from GetPlayersHIDs goes stale after a rebuild.
    /// </summary>
    private List<MCPlayerHID> playersHIDs = new List<MCPlayerHID>();

    /// <summary>
    /// Holds controls locked through the first duration seconds. It sets justStarted first so that
    /// an UnlockControls call during the wait is ignored, then clears it and unlocks.
    /// </summary>
    private IEnumerator WaitAndUnlockControls(float duration)
    {

        justStarted = true;

        yield return new WaitForSeconds(duration);
        justStarted = false;

        UnlockControls();
        yield return null;
    }

    /// <summary>
    /// True for every type except Mouse, including both touch types, because it returns
    /// ShouldDisableStandaloneInputModule; false when no instance exists.
    /// </summary>
    public static bool PadsEnabled()
    {
        if (instance == null)
        {
            return false;
        }
        return instance.ShouldDisableStandaloneInputModule();
    }

    /// <summary>
    /// Only the mouse backend keeps Unity's StandaloneInputModule. Touch, touch emulation and pad
    /// types report true, and their navigation goes through MCPlayerHID.UINavigationProceed
    /// instead.
    /// </summary>
    public bool ShouldDisableStandaloneInputModule()
    {
        switch (type)
        {
            case Type.Mouse:
                return false;
            case Type.Touch:
            case Type.TouchEmulation:
            case Type.PadXBox:
            case Type.Switch:
                return true;
            default:
                return false;
        }
    }

    public static bool IsLocked
    {
        // Uses Unity's object-to-bool conversion, so with no live instance this reads as unlocked
        // (false).
        get { return Instance && Instance.m_ControlsLocked;  }
    }

    public bool ControlsLocked
    {
        get { return m_ControlsLocked; }
    }

    public void LockControls()
    {
        m_ControlsLocked = true;
    }

    /// <summary>
    /// Ignored until the startup delay has passed, so a lock placed earlier holds until
    /// WaitAndUnlockControls clears justStarted.
    /// </summary>
    public void UnlockControls()
    {
        if (!justStarted)
        {
            m_ControlsLocked = false;
        }
    }
    
    /// <summary>
    /// For Mouse, enablePlayerNavigation is true: the EventSystem stops sending its own navigation
    /// events, drops its first selection and keeps the StandaloneInputModule enabled. For every
    /// other type the module is disabled and the navigation settings are left unchanged. Returns
    /// false when the instance or the event system is missing.
    /// </summary>
    public static bool OnOffEventSystem(EventSystem eventSystem)
    {
        if (Instance == null || eventSystem == null)
        {
            return false;
        }
        bool enablePlayerNavigation = !Instance.ShouldDisableStandaloneInputModule();
        if (enablePlayerNavigation)
        {
            eventSystem.sendNavigationEvents = !enablePlayerNavigation;
            eventSystem.firstSelectedGameObject = null;
        }
        StandaloneInputModule standaloneInputModule = eventSystem.GetComponent<StandaloneInputModule>();
        if (standaloneInputModule)
            standaloneInputModule.enabled = enablePlayerNavigation;
        return enablePlayerNavigation;
    }

    /// <summary>
    /// Forwards navigation to the HID at playerHIDIndex, but only while controls are unlocked. A
    /// missing instance or an out-of-range index does nothing.
    /// </summary>
    public static void UINavigationProceed(EventSystem eventSystem, ref Selectable currentSelectedItem, int playerHIDIndex = 0)
    {
        if (Instance == null)
            return;
        MCPlayerHID hid = MCInput.GetHID(playerHIDIndex);
        if (hid == null)
        {
            return;
        }
		if(!MCInput.Instance.ControlsLocked) 
			hid.UINavigationProceed(eventSystem, ref currentSelectedItem);
    }

    /// <summary>
    /// Unlike UINavigationProceed, focus changes go through even while controls are locked. Returns
    /// false when there is no instance or no HID at that index.
    /// </summary>
    public static bool SetFocus(EventSystem eventSystem, ref Selectable currentSelectedItem, Selectable on, bool invokeEventTrigger, int playerHIDIndex = 0)
    {
        if (Instance == null)
            return false;
        MCPlayerHID hid = MCInput.GetHID(playerHIDIndex);
        if (hid == null)
        {
            return false;
        }
        return hid.SetFocus(eventSystem, ref currentSelectedItem, on, invokeEventTrigger);
    }

    public static void ResetFocus(EventSystem eventSystem, ref Selectable currentSelectedItem, Selectable on, int playerHIDIndex)
    {
        if (Instance == null)
            return;
        MCPlayerHID hid = MCInput.GetHID(playerHIDIndex);
        if (hid == null)
        {
            return;
        }
        // Always passes true for invokeEventTrigger.
        hid.ResetFocus(eventSystem, ref currentSelectedItem, on, true);
    }

    /// <summary>
    /// Clears selection directly, without going through any HID; eventSystem must not be null.
    /// </summary>
    public static void ResetFocus(EventSystem eventSystem)
    {
        eventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Unit HUD shows for mouse and touch types and hides for pad types. With no instance, or for
    /// an unknown type, it defaults to shown.
    /// </summary>
    public static bool UnitHUDEnabled()
    {
        if (Instance != null)
        {
            switch (MCInput.instance.type)
            {
                case MCInput.Type.Mouse:
                case MCInput.Type.Touch:
                case MCInput.Type.TouchEmulation:
                    return true;
                case MCInput.Type.PadXBox:
                case MCInput.Type.Switch:
                    return false;
                default:
                    return true;
            }
        }

        return true;
    }

    protected override void Awake()
    {
        base.Awake();
        // Runs after the base singleton setup, so the instance is set up before the preferences
        // step.
        Load();
    }

    private void OnDestroy()
    {
        // PlayerPrefs.Save writes pending preference changes to disk when this object is
        // destroyed.
        Save();
    }

    private void Start()
    {
        if (type == MCInput.Type.Switch)
        {
            string str;
            str = "======================================\n";
            str += "MCInput : type == " + type.ToString();
            str += "\n\n======================================\n";
            // Logged at error level so that a Switch configuration stands out in the log.
            Debug.LogError(str);
        }

        // Always forces one required control at startup, which builds the first HID before Update
        // runs.
        SpecInit = true;
        if (SpecInit)
        {
            SetNumberOfRequiredControls(1, true);
        }

        // Start launches the coroutine, so controls unlock no sooner than 0.5 s after Start.
        float duration = 0.5f;
        StartCoroutine(WaitAndUnlockControls(duration));
    }

    void Update()
    {
        UpdateNormalScene();
    }

    /// <summary>
    /// Runs in three steps. First, a lost connection on any HID whose index is below the required
    /// count forces a full rebuild. Next, the list is rebuilt until it holds enough HIDs. Last,
    /// every HID is advanced. Example: with 2 required, if HID 1's CheckConnection returns false,
    /// both HIDs are recreated from scratch. A lost HID at an index at or beyond the required count
    /// is ignored.
    /// </summary>
    private void UpdateNormalScene()
    {
        bool rebuildRequired = false;
        for (int i = 0; i < playersHIDs.Count; ++i)
        {
            if (!playersHIDs[i].CheckConnection())
            {
                if (i < numberOfRequiredControls)
                {
                    rebuildRequired = true;
                }
            }
        }

        if (rebuildRequired)
        {
            Debug.Log(string.Format("UpdateNormalScene rebuildRequired before() {0} {1}", playersHIDs.Count, numberOfRequiredControls));
            RebuildPlayersHIDs(true, numberOfRequiredControls, numberOfRequiredControls);
            Debug.Log(string.Format("UpdateNormalScene rebuildRequired after() {0} {1}", playersHIDs.Count, numberOfRequiredControls));
        }

        // Exits only once RebuildPlayersHIDs produces at least numberOfRequiredControls entries,
        // which depends on CreatePlayerHID adding one HID per call for the current type.
        while (!IsNumberOfPlayersHIDsOk())
        {
            Debug.Log(string.Format("UpdateNormalScene !IsNumberOfPlayersHIDsOk() {0} {1}", playersHIDs.Count, numberOfRequiredControls));
            RebuildPlayersHIDs(true, numberOfRequiredControls, numberOfRequiredControls);
        }

        for (int i = 0; i < playersHIDs.Count; ++i)
        {
            playersHIDs[i].Update();
            // Only the first two HIDs' axes are copied into Hid0 and Hid1.
            if (i == 0)
            {
                Hid0 = playersHIDs[i].Axes();
            }
            else if (i == 1)
            {
                Hid1 = playersHIDs[i].Axes();
            }
        }
    }

    public static void SetNumberOfRequiredControls(int val, bool forceShowControllerSupport = false)
    {
        if (Instance)
        {
            Instance.SetNumberOfRequiredControlsInternal(val, forceShowControllerSupport);
        }
    }

    /// <summary>
    /// Clamps before rebuilding: 0 becomes 1, and 3 becomes 2. Every call rebuilds and discards the
    /// existing HIDs, even if the count is unchanged.
    /// </summary>
    private void SetNumberOfRequiredControlsInternal(int val, bool forceShowControllerSupport)
    {
        numberOfRequiredControls = val;
        numberOfRequiredControls = Mathf.Clamp(numberOfRequiredControls, 1, 2);
        NumOfHIDs = RebuildPlayersHIDs2();
    }

    public bool IsNumberOfPlayersHIDsOk()
    {
        return playersHIDs.Count >= numberOfRequiredControls;
    }

    public int GetNumberOfRequiredControls()
    {
        return numberOfRequiredControls;
    }

    public static bool HasHID(int index)
    {
        if (Instance == null)
            return false;
        return Instance.HasPlayerHID(index);
    }

    public static MCPlayerHID GetHID(int index)
    {
        if (Instance == null)
            return null;
        return Instance.GetPlayerHID(index);
    }

    public bool HasPlayerHID(int index)
    {
        // Compares only against the list size.
        return playersHIDs.Count > index;
    }

    /// <summary>
    /// Bounds-checked at both ends, returning null rather than throwing.
    /// </summary>
    public MCPlayerHID GetPlayerHID(int index)
    {
        if (index < 0 || index >= playersHIDs.Count)
        {
            return null;
        }
        return playersHIDs[index];
    }

    public int GetNumberOfPlayersHIDs()
    {
        return playersHIDs.Count;
    }

    public List<MCPlayerHID> GetPlayersHIDs()
    {
        return playersHIDs;
    }

    private bool IsHandheldConnected()
    {
        return false;
    }

    private void AddHandheldOnly()
    {
    }

    /// <summary>
    /// Delegates to RebuildPlayersHIDs2 on every call; the list size always comes from
    /// numberOfRequiredControls, not from the arguments.
    /// </summary>
    private int RebuildPlayersHIDs(bool force, int minNumOfControls, int maxNumOfControls)
    {
        bool rebuildNow = false;
        rebuildNow = true;

        if (rebuildNow)
        {
            NumOfHIDs = RebuildPlayersHIDs2();
        }

        return playersHIDs.Count;
    }

    /// <summary>
    /// Creates one HID per required control, with owner IDs 0 and 1. Because the required count is
    /// clamped to at most 2, the two branches cover every index the loop reaches. With the count
    /// still at -1, the loop does not run and the result is 0.
    /// </summary>
    private int RebuildPlayersHIDs2()
    {
        playersHIDs = new List<MCPlayerHID>(numberOfRequiredControls);
        for (int i = 0; i < numberOfRequiredControls; ++i)
        {
			if (i == 0)
			{
                CreatePlayerHID(i);
			}
			else if (i == 1)
			{
                CreatePlayerHID(i);
			}
        }
        return playersHIDs.Count;
    }

    /// <summary>
    /// Appends to playersHIDs; an unrecognised type only logs and appends nothing, so the list ends
    /// up shorter than requested.
    /// </summary>
    private void CreatePlayerHID(int ownerID)
    {
        switch (type)
        {
            case MCInput.Type.Mouse:
                playersHIDs.Add(new MCPlayerHIDMouse(ownerID));
                break;
            case MCInput.Type.Touch:
                playersHIDs.Add(new MCPlayerHIDTouch(ownerID));
                break;
            case MCInput.Type.TouchEmulation:
                playersHIDs.Add(new MCPlayerHIDTouchEmulation(ownerID));
                break;
            case MCInput.Type.PadXBox:
            case MCInput.Type.Switch:
                {
                    playersHIDs.Add(new MCPlayerHIDPadXBox(ownerID));
                }
                break;
            default:
                Debug.LogError(string.Format("CreatePlayerHID {0} Type: {1}", ownerID, type));
                break;
        }
        NumOfHIDs = playersHIDs.Count;
    }

    private int GetNumberOfConnectedControls()
    {
        return 4;
    }

    public void Save()
    {
        SaveByPlayerPrefs();
    }

    public void Load()
    {
        LoadByPlayerPrefs();
    }

    private void SaveByPlayerPrefs()
    {
        PlayerPrefs.Save();
    }

    private void LoadByPlayerPrefs()
    {
    }
}


/// <summary>
/// Common per-player input contract: axis and button queries split into Down variants, true on the
/// press frame, and held variants. It also covers cursor-to-board-field picking and optional UI
/// focus handling. The virtual members supply defaults a backend may keep: no-op update, vibration
/// and navigation, always connected, and -1 specs.
/// </summary>
public abstract class MCPlayerHID
{
    /// <summary>
    /// Defaults to 1; MCPlayerHIDMouse sets it to 80.
    /// </summary>
    public float ZoomInOutaRatio = 1.0f;
    protected int ownerId;

    public enum AvatarEnum { Human, AI, Max }

    public MCPlayerHID(int ownerId)
    {
        this.ownerId = ownerId;
    }

    public abstract int AxisLeftRight();
    public abstract bool AxisLeft();
    public abstract bool AxisRight();
    public abstract bool ALeftDown();
    public abstract bool ARightDown();

    public abstract int AxisUpDown();
    public abstract bool AxisUp();
    public abstract bool AxisDown();
    public abstract bool AUpDown();
    public abstract bool ADownDown();

    /// <summary>
    /// The four direction Down methods fall back to the axis-based A* queries unless a subclass
    /// overrides them.
    /// </summary>
    public virtual bool LeftDown()
    {
        return ALeftDown();
    }

    public virtual bool RightDown()
    {
        return ARightDown();
    }

    public virtual bool UpDown()
    {
        return AUpDown();
    }

    public virtual bool DownDown()
    {
        return ADownDown();
    }

    public abstract Vector2 Axes();
    public abstract Vector2 RawAxes();
    public abstract float RawXAxis();
    public abstract float RawYAxis();

    public abstract bool ButtonLeftDown();
    public abstract bool ButtonLeft();
    public abstract bool ButtonRightDown();
    public abstract bool ButtonRight();
    public abstract bool ButtonUpDown();
    public abstract bool ButtonUp();
    public abstract bool ButtonDownDown();
    public abstract bool ButtonDown();

    public abstract bool PlusButtonDown();
    public abstract bool MinusButtonDown();
    public abstract bool PlusButton();
    public abstract bool MinusButton();

    public abstract bool ButtonLDown();
    public abstract bool ButtonL();
    public abstract bool ButtonRDown();
    public abstract bool ButtonR();

    /// <summary>
    /// True only while both shoulder buttons are held at once.
    /// </summary>
    public virtual bool LplusRButton()
    {
        return ButtonL() && ButtonR();
    }

    /// <summary>
    /// Default never reports a disconnect, so backends that keep it never trigger the rebuild in
    /// MCInput's Update.
    /// </summary>
    public virtual bool CheckConnection()
    {
        return true;
    }

    public abstract float ZoomInOut();

    public abstract bool ButtonNextUnitDown();
    public abstract bool ButtonNextUnit();
    public abstract bool ButtonPrevUnitDown();
    public abstract bool ButtonPrevUnit();

    public abstract bool ButtonUndoMoveDown();
    public abstract bool ButtonUndoMove();

    public abstract bool ButtonLaunchRocketDown();
    public abstract bool ButtonLaunchRocket();

    public abstract bool ButtonNextTurnDown();
    public abstract bool ButtonNextTurn();

    public abstract bool ButtonAcceptDown();
    public abstract bool ButtonAccept();

    public abstract bool ButtonPressedDown();
    public abstract bool ButtonPressed();

    public abstract bool ButtonRejectDown();
    public abstract bool ButtonReject();

    public abstract bool MouseButtonRejectDown();
    public abstract bool MouseButtonReject();

    /// <summary>
    /// Either menu button pressed this frame counts as a menu press.
    /// </summary>
    public virtual bool ButtonMenuDown()
    {
        return PlusButtonDown() || MinusButtonDown();
    }

    public virtual void Update()
    {
    }

    public virtual void SetVibration(float amplitudeLow, float frequencyLow, float amplitudeHigh, float frequencyHigh)
    {
    }

    public virtual void StopVibration()
    {
    }

    public virtual void UINavigationProceed(EventSystem eventSystem, ref Selectable currentSelectedItem)
    {
    }

    /// <summary>
    /// Default reports that no focus change was made.
    /// </summary>
    public virtual bool SetFocus(EventSystem eventSystem, ref Selectable currentSelectedItem, Selectable on, bool invokeEventTrigger = true)
    {
        return false;
    }

    public virtual void ResetFocus(EventSystem eventSystem, ref Selectable currentSelectedItem, Selectable on, bool invokeEventTrigger = true)
    {
    }

    public abstract Field GetCursorPos(Field lastCursorField);

    public abstract void OnCursorOverNewField(Field newCursorField);

    public abstract Field GetCursorPos(Field lastCursorField, List<BoardPosition> onlyFrom);

    public int OwnerId
    {
        get { return ownerId; }
        set { ownerId = value; }
    }

    public virtual int GetTypeSpec()
    {
        return -1;
    }

    public virtual int GetStyleSpec()
    {
        return -1;
    }
}

/// <summary>
/// Mouse backend. Direction, axis, shoulder, menu and unit-cycling queries are all inactive,
/// returning false or zero. Input comes from the scroll wheel for zoom, the three mouse buttons for
/// accept and reject, and a 2D raycast under the pointer for board picking.
/// </summary>
public class MCPlayerHIDMouse : MCPlayerHID
{
	public MCPlayerHIDMouse(int ownerId) : base(ownerId)
    {
        this.ZoomInOutaRatio = 80.0f;
    }

    public override int AxisLeftRight()
    {
        return 0;
    }
    public override bool AxisLeft()
	{
		return false;
	}
    public override bool AxisRight()
	{
		return false;
	}
    public override int AxisUpDown()
    {
        return 0;
    }
    public override bool AxisUp()
    {
        return false;
    }
    public override bool AxisDown()
    {
        return false;
    }
    public override Vector2 Axes()
    {
        return Vector2.zero;
    }
    public override Vector2 RawAxes()
    {
        return Vector2.zero;
    }
    public override float RawXAxis()
	{
		return 0.0f;
	}
    public override float RawYAxis()
	{
		return 0.0f;
	}

    public override bool ALeftDown()
    {
        return false;
    }
    public override bool ARightDown()
    {
        return false;
    }
    public override bool AUpDown()
    {
        return false;
    }
    public override bool ADownDown()
    {
        return false;
    }
    public override bool ButtonLeftDown()
    {
        return false;
    }

    public override bool ButtonLeft()
    {
		return false;
    }
    
    public override bool ButtonRightDown()
    {
        return false;
    }

    public override bool ButtonRight()
    {
		return false;
    }

    public override bool ButtonUpDown()
    {
        return false;
    }

    public override bool ButtonUp()
    {
		return false;
    }

    public override bool ButtonDownDown()
    {
        return false;
    }

    public override bool ButtonDown()
    {
		return false;
    }

    public override float ZoomInOut()
    {
		// Scroll wheel delta for this frame; 0 when the wheel is still.
		return Input.GetAxis("Mouse ScrollWheel");
    }

    public override bool ButtonNextUnitDown()
    {
        return false;
    }
    public override bool ButtonNextUnit()
    {
        return false;
    }
    public override bool ButtonPrevUnitDown()
    {
        return false;
    }
    public override bool ButtonPrevUnit()
    {
        return false;
    }
    public override bool ButtonUndoMoveDown()
    {
        return false;
    }
    public override bool ButtonUndoMove()
    {
        return false;
    }
    public override bool ButtonLaunchRocketDown()
    {
        return false;
    }
    public override bool ButtonLaunchRocket()
    {
        return false;
    }
    /// <summary>
    /// Returns null while the pointer is over a UI element, so clicks on HUD widgets don't also
    /// pick a board field. lastCursorField is not used.
    /// </summary>
    public override Field GetCursorPos(Field lastCursorField)
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return null;
        }

        return this.GetFieldFromMousePosition();
    }

    public override void OnCursorOverNewField(Field newCursorField)
    {
    }

    /// <summary>
    /// Same picking as the single-argument overload; onlyFrom does not restrict the result.
    /// </summary>
    public override Field GetCursorPos(Field lastCursorField, List<BoardPosition> onlyFrom)
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return null;
        }

        return this.GetFieldFromMousePosition();
    }

    /// <summary>
    /// Converts the pointer position to world space. It needs a camera tagged as main.
    /// </summary>
    private Field GetFieldFromMousePosition()
    {
		Vector3 v = Input.mousePosition;
        // Gives ScreenToWorldPoint a depth of 10 units in front of the camera.
        v.z = 10;
        v = Camera.main.ScreenToWorldPoint(v);
        // A zero direction makes the 2D raycast a point query: it hits a collider only if that
        // collider contains the point.
        RaycastHit2D hit = Physics2D.Raycast(v, Vector2.zero);
        if (hit)
            return hit.collider.GetComponent<Field>();
        else
            return null;
    }

#region Menu
    public override bool PlusButtonDown()
    {
        return false;
    }

    public override bool MinusButtonDown()
    {
        return false;
    }

    public override bool PlusButton()
    {
        return false;
    }

    public override bool MinusButton()
    {
        return false;
    }
    #endregion

#region EMenu
    public override bool ButtonLDown()
    {
        return false;
    }

    public override bool ButtonL()
    {
        return false;
    }

    public override bool ButtonRDown()
    {
        return false;
    }

    public override bool ButtonR()
    {
        return false;
    }
    #endregion

    public override bool ButtonAcceptDown()
    {
        // Left button (0), true only on the frame it goes down.
        return Input.GetMouseButtonDown(0);
    }

    public override bool ButtonAccept()
    {
            return Input.GetMouseButton(0);
    }
    
    public override bool ButtonPressedDown()
    {
        return false;
    }

    public override bool ButtonPressed()
    {
        return false;
    }

    public override bool ButtonRejectDown()
    {
            // Middle button (2) is the general reject. The right button (1) is reported separately
            // through MouseButtonReject.
            return Input.GetMouseButtonDown(2);
    }
    
    public override bool ButtonReject()
    {
            return Input.GetMouseButton(2);
    }

    public override bool MouseButtonRejectDown()
    {
        return Input.GetMouseButtonDown(1);
    }

    public override bool MouseButtonReject()
    {
        return Input.GetMouseButton(1);
    }

    public override bool ButtonNextTurnDown()
    {
        return false;
    }

    public override bool ButtonNextTurn()
    {
        return false;
    }
}
