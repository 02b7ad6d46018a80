using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A game pad with the buttons of an XBox pad (Unity's joystick button numbers), used for the
/// Switch too. The face buttons are named by their place: Right (B) accepts, Down (A) rejects and
/// goes back, Left (X) undoes a move and Up (Y) launches a rocket. L and R (the shoulder buttons)
/// pick the previous and next unit, plus (Start) and minus (Back) open the menu, and pressing the
/// right stick ends the turn. The left stick or the d-pad gives the direction, which moves the UI
/// focus and the cursor over the board; the right stick zooms. Buttons are read from any pad, so
/// two pad players share them.
/// </summary>
public class MCPlayerHIDPadXBox : MCPlayerHID
{
    private const KeyCode PadButtonDown = KeyCode.JoystickButton0;
    private const KeyCode PadButtonRight = KeyCode.JoystickButton1;
    private const KeyCode PadButtonLeft = KeyCode.JoystickButton2;
    private const KeyCode PadButtonUp = KeyCode.JoystickButton3;
    private const KeyCode PadButtonL = KeyCode.JoystickButton4;
    private const KeyCode PadButtonR = KeyCode.JoystickButton5;
    private const KeyCode PadButtonMinus = KeyCode.JoystickButton6;
    private const KeyCode PadButtonPlus = KeyCode.JoystickButton7;
    private const KeyCode PadButtonRightStick = KeyCode.JoystickButton9;

    // The left stick is Unity's default "Horizontal" and "Vertical" axes (up is positive).
    private const string StickXAxis = "Horizontal";
    private const string StickYAxis = "Vertical";
    private const string DPadXAxis = "DPad Horizontal";
    private const string DPadYAxis = "DPad Vertical";
    private const string ZoomAxis = "Right Stick Vertical";

    // Stick values below the dead zone are noise; past the threshold the stick points that way.
    private const float DeadZone = 0.2f;
    private const float DirectionThreshold = 0.5f;

    // The direction (each coordinate -1, 0 or 1) read by the last two Updates. The "Down" queries
    // report a change between them, so each press is seen once, in any script order.
    private Vector2 direction = Vector2.zero;
    private Vector2 lastDirection = Vector2.zero;
    // Set by Update on a press, taken by GetCursorPos, so the cursor moves one cell per press.
    private bool cursorStepPending;
    private Field cursorField;

    public MCPlayerHIDPadXBox(int ownerId) : base(ownerId)
    {
        // The zoom stick gives at most 1, as a rate per second: up to 5 units of camera size.
        this.ZoomInOutaRatio = 5.0f;
    }

    public override void Update()
    {
        lastDirection = direction;
        direction = ReadDirection();
        cursorStepPending = DirectionPressed();
    }

    private Vector2 ReadDirection()
    {
        Vector2 v = RawAxes();
        if (Mathf.Abs(v.x) < DirectionThreshold && Mathf.Abs(v.y) < DirectionThreshold)
        {
            v = new Vector2(Input.GetAxis(DPadXAxis), Input.GetAxis(DPadYAxis));
        }
        return new Vector2(Step(v.x), Step(v.y));
    }

    private static float Step(float value)
    {
        if (value >= DirectionThreshold)
        {
            return 1.0f;
        }
        if (value <= -DirectionThreshold)
        {
            return -1.0f;
        }
        return 0.0f;
    }

    private bool DirectionPressed()
    {
        return direction != Vector2.zero && direction != lastDirection;
    }

    public override int AxisLeftRight()
    {
        return (int)ReadDirection().x;
    }
    public override bool AxisLeft()
    {
        return AxisLeftRight() < 0;
    }
    public override bool AxisRight()
    {
        return AxisLeftRight() > 0;
    }
    public override int AxisUpDown()
    {
        return (int)ReadDirection().y;
    }
    public override bool AxisUp()
    {
        return AxisUpDown() > 0;
    }
    public override bool AxisDown()
    {
        return AxisUpDown() < 0;
    }
    public override Vector2 Axes()
    {
        // The stick past its dead zone, or else the d-pad; zero when both rest.
        Vector2 v = RawAxes();
        if (v.magnitude < DeadZone)
        {
            v = new Vector2(Input.GetAxis(DPadXAxis), Input.GetAxis(DPadYAxis));
        }
        return v;
    }
    public override Vector2 RawAxes()
    {
        return new Vector2(RawXAxis(), RawYAxis());
    }
    public override float RawXAxis()
    {
        return Input.GetAxis(StickXAxis);
    }
    public override float RawYAxis()
    {
        return Input.GetAxis(StickYAxis);
    }

    public override bool ALeftDown()
    {
        return direction.x < 0 && lastDirection.x >= 0;
    }
    public override bool ARightDown()
    {
        return direction.x > 0 && lastDirection.x <= 0;
    }
    public override bool AUpDown()
    {
        return direction.y > 0 && lastDirection.y <= 0;
    }
    public override bool ADownDown()
    {
        return direction.y < 0 && lastDirection.y >= 0;
    }
    public override bool ButtonLeftDown()
    {
        return Input.GetKeyDown(PadButtonLeft);
    }

    public override bool ButtonLeft()
    {
        return Input.GetKey(PadButtonLeft);
    }

    public override bool ButtonRightDown()
    {
        return Input.GetKeyDown(PadButtonRight);
    }

    public override bool ButtonRight()
    {
        return Input.GetKey(PadButtonRight);
    }

    public override bool ButtonUpDown()
    {
        return Input.GetKeyDown(PadButtonUp);
    }

    public override bool ButtonUp()
    {
        return Input.GetKey(PadButtonUp);
    }

    public override bool ButtonDownDown()
    {
        return Input.GetKeyDown(PadButtonDown);
    }

    public override bool ButtonDown()
    {
        return Input.GetKey(PadButtonDown);
    }

    public override float ZoomInOut()
    {
        // Pushing the right stick up zooms in.
        float v = Input.GetAxis(ZoomAxis);
        return Mathf.Abs(v) < DeadZone ? 0.0f : v;
    }

    public override bool ButtonNextUnitDown()
    {
        return ButtonRDown();
    }
    public override bool ButtonNextUnit()
    {
        return ButtonR();
    }
    public override bool ButtonPrevUnitDown()
    {
        return ButtonLDown();
    }
    public override bool ButtonPrevUnit()
    {
        return ButtonL();
    }
    public override bool ButtonUndoMoveDown()
    {
        return ButtonLeftDown();
    }
    public override bool ButtonUndoMove()
    {
        return ButtonLeft();
    }
    public override bool ButtonLaunchRocketDown()
    {
        return ButtonUpDown();
    }
    public override bool ButtonLaunchRocket()
    {
        return ButtonUp();
    }

    /// <summary>
    /// The cursor moves one cell per direction press. The board is drawn through
    /// MadCarnageBase.isoMat (tilted, turned by -45 degrees), so on screen the grid's +x runs
    /// right-down and +y right-up. The eight directions move the cursor where they point on
    /// screen: right is (+1, +1), up (-1, +1), up-right (0, +1), down-right (+1, 0) and so on. At
    /// the board's edge the cursor stays; with no cursor yet it starts at the board's centre.
    /// </summary>
    public override Field GetCursorPos(Field lastCursorField)
    {
        if (lastCursorField == null)
        {
            return cursorField != null ? cursorField : CentreField();
        }
        if (!TakeCursorStep())
        {
            return lastCursorField;
        }

        int x = (int)lastCursorField.Id.x + (int)Mathf.Clamp(direction.x - direction.y, -1.0f, 1.0f);
        int y = (int)lastCursorField.Id.y + (int)Mathf.Clamp(direction.x + direction.y, -1.0f, 1.0f);
        Board board = lastCursorField.GetBoard();
        if (board == null || !board.FieldExist(x, y))
        {
            return lastCursorField;
        }
        return board.GetField(x, y);
    }

    public override void OnCursorOverNewField(Field newCursorField)
    {
        cursorField = newCursorField;
    }

    /// <summary>
    /// The cursor jumps to the given position that lies nearest in the pressed direction, as seen
    /// on screen; with none that way it stays. With no cursor yet it starts at the first one.
    /// </summary>
    public override Field GetCursorPos(Field lastCursorField, List<BoardPosition> onlyFrom)
    {
        if (onlyFrom == null)
        {
            return GetCursorPos(lastCursorField);
        }
        Board board = lastCursorField != null ? lastCursorField.GetBoard() : Board.GetInstance();
        if (board == null || onlyFrom.Count == 0)
        {
            return lastCursorField;
        }
        if (lastCursorField == null)
        {
            return board.GetField(onlyFrom[0]);
        }
        if (!TakeCursorStep())
        {
            return lastCursorField;
        }

        BoardPosition best = lastCursorField.Id;
        float bestScore = 0.0f;
        foreach (BoardPosition position in onlyFrom)
        {
            // The grid step as drawn on screen: +x at -30 degrees, +y at +30 degrees.
            BoardPosition d = position - lastCursorField.Id;
            float score = DirectionScore(direction, new Vector2(d.x + d.y, (d.y - d.x) * 0.57735f));
            if (score > bestScore)
            {
                bestScore = score;
                best = position;
            }
        }
        if (bestScore <= 0.0f || !board.FieldExist(best))
        {
            return lastCursorField;
        }
        return board.GetField(best);
    }

    private bool TakeCursorStep()
    {
        bool step = cursorStepPending;
        cursorStepPending = false;
        return step;
    }

    private static Field CentreField()
    {
        Board board = Board.GetInstance();
        if (board == null)
        {
            return null;
        }
        int centre = board.sizeXY / 2;
        return board.FieldExist(centre, centre) ? board.GetField(centre, centre) : null;
    }

    /// <summary>
    /// How well an offset answers a direction press: 0 when the offset is not ahead, and higher
    /// the nearer and the straighter ahead it is. The angle's cosine counts twice, so an item twice
    /// as far straight ahead beats one 60 degrees off to the side.
    /// </summary>
    private static float DirectionScore(Vector2 pressed, Vector2 offset)
    {
        float distance = offset.magnitude;
        float dot = Vector2.Dot(pressed.normalized, offset);
        if (dot <= 0.0f || distance <= 0.0f)
        {
            return 0.0f;
        }
        float cosine = dot / distance;
        return cosine * cosine / distance;
    }

#region Menu
    public override bool PlusButtonDown()
    {
        return Input.GetKeyDown(PadButtonPlus);
    }

    public override bool MinusButtonDown()
    {
        return Input.GetKeyDown(PadButtonMinus);
    }

    public override bool PlusButton()
    {
        return Input.GetKey(PadButtonPlus);
    }

    public override bool MinusButton()
    {
        return Input.GetKey(PadButtonMinus);
    }
    #endregion

#region EMenu
    public override bool ButtonLDown()
    {
        return Input.GetKeyDown(PadButtonL);
    }

    public override bool ButtonL()
    {
        return Input.GetKey(PadButtonL);
    }

    public override bool ButtonRDown()
    {
        return Input.GetKeyDown(PadButtonR);
    }

    public override bool ButtonR()
    {
        return Input.GetKey(PadButtonR);
    }
    #endregion

    public override bool ButtonAcceptDown()
    {
        return ButtonRightDown();
    }

    public override bool ButtonAccept()
    {
        return ButtonRight();
    }

    // "Pressed" is a finger on a touch screen; a pad has none, as the mouse has none.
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
        return ButtonDownDown();
    }

    public override bool ButtonReject()
    {
        return ButtonDown();
    }

    public override bool MouseButtonRejectDown()
    {
        return false;
    }

    public override bool MouseButtonReject()
    {
        return false;
    }

    public override bool ButtonNextTurnDown()
    {
        return Input.GetKeyDown(PadButtonRightStick);
    }

    public override bool ButtonNextTurn()
    {
        return Input.GetKey(PadButtonRightStick);
    }

#region UI
    /// <summary>
    /// A direction press moves the focus to the usable Selectable nearest that way on screen,
    /// looking first among the focused item's nearest relatives (its parent's children, then its
    /// grandparent's...), so a move stays inside its panel while the panel has an item that way.
    /// With nothing focused, a press focuses the top-left item. Accept clicks the focused Button.
    /// A selection made elsewhere (a click, a script) is taken over first.
    /// </summary>
    public override void UINavigationProceed(EventSystem eventSystem, ref Selectable currentSelectedItem)
    {
        if (eventSystem == null)
        {
            return;
        }
        GameObject selected = eventSystem.currentSelectedGameObject;
        if (selected != null && IsUsable(selected.GetComponent<Selectable>()))
        {
            currentSelectedItem = selected.GetComponent<Selectable>();
        }

        if (DirectionPressed())
        {
            Selectable next = IsUsable(currentSelectedItem) ? FindSelectable(currentSelectedItem, direction) : TopLeftSelectable();
            if (next != null)
            {
                Select(eventSystem, ref currentSelectedItem, next, true);
            }
        }

        if (ButtonAcceptDown() && IsUsable(currentSelectedItem))
        {
            Button button = currentSelectedItem as Button;
            if (button != null)
            {
                button.onClick.Invoke();
            }
        }
    }

    public override bool SetFocus(EventSystem eventSystem, ref Selectable currentSelectedItem, Selectable on, bool invokeEventTrigger = true)
    {
        if (eventSystem == null || on == null)
        {
            return false;
        }
        Select(eventSystem, ref currentSelectedItem, on, invokeEventTrigger);
        return true;
    }

    /// <summary>
    /// Clears the focus, then puts it on `on` (left empty when `on` is null).
    /// </summary>
    public override void ResetFocus(EventSystem eventSystem, ref Selectable currentSelectedItem, Selectable on, bool invokeEventTrigger = true)
    {
        if (eventSystem == null)
        {
            return;
        }
        eventSystem.SetSelectedGameObject(null);
        currentSelectedItem = null;
        SetFocus(eventSystem, ref currentSelectedItem, on, invokeEventTrigger);
    }

    /// <summary>
    /// The event trigger of a scene's button plays its hover sound (ButtonSounds) on select; it is
    /// played only when invokeEventTrigger is set.
    /// </summary>
    private static void Select(EventSystem eventSystem, ref Selectable currentSelectedItem, Selectable on, bool invokeEventTrigger)
    {
        currentSelectedItem = on;
        eventSystem.SetSelectedGameObject(on.gameObject);
        if (invokeEventTrigger)
        {
            ButtonSounds sounds = on.GetComponent<ButtonSounds>();
            if (sounds != null)
            {
                sounds.PlayOnPointerEnter();
            }
        }
    }

    private static bool IsUsable(Selectable selectable)
    {
        return selectable != null && selectable.interactable && selectable.isActiveAndEnabled;
    }

    private static Selectable FindSelectable(Selectable from, Vector2 pressed)
    {
        for (Transform scope = from.transform.parent; scope != null; scope = scope.parent)
        {
            Selectable found = NearestSelectable(from, pressed, scope.GetComponentsInChildren<Selectable>());
            if (found != null)
            {
                return found;
            }
        }
        return NearestSelectable(from, pressed, Object.FindObjectsOfType<Selectable>());
    }

    private static Selectable NearestSelectable(Selectable from, Vector2 pressed, Selectable[] candidates)
    {
        Selectable best = null;
        float bestScore = 0.0f;
        foreach (Selectable candidate in candidates)
        {
            if (candidate == from || !IsUsable(candidate))
            {
                continue;
            }
            float score = DirectionScore(pressed, candidate.transform.position - from.transform.position);
            if (score > bestScore)
            {
                bestScore = score;
                best = candidate;
            }
        }
        return best;
    }

    private static Selectable TopLeftSelectable()
    {
        Selectable best = null;
        foreach (Selectable candidate in Object.FindObjectsOfType<Selectable>())
        {
            if (!IsUsable(candidate))
            {
                continue;
            }
            Vector3 p = candidate.transform.position;
            if (best == null || p.y > best.transform.position.y
                || (p.y == best.transform.position.y && p.x < best.transform.position.x))
            {
                best = candidate;
            }
        }
        return best;
    }
    #endregion
}
