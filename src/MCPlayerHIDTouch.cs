using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch screen controls. One finger put down and lifted without moving is a tap, which accepts;
/// the cursor is the field under the last touch. Two fingers pinch to zoom. Like the mouse it has
/// no axis, directional, shoulder or menu input, and unlike it no reject: UI buttons take their
/// taps themselves.
/// </summary>
public class MCPlayerHIDTouch : MCPlayerHIDMouse
{
    // A finger that moves farther than this, in pixels, from where it came down is not tapping.
    private const float TapMaxMove = 20.0f;

    // The state seen by the last Update, so every query of a frame gives the same answer.
    private bool fingerDown;
    private bool fingerWentDown;
    private bool tapped;
    // A one-finger gesture is going on; it stops being a tap once it moves or a second finger
    // joins.
    private bool tracking;
    private bool spoiled;
    private Vector2 gestureStart;
    private bool hasCursorPosition;
    private Vector2 cursorPosition;
    // The distance between two fingers at the last Update, -1 when not pinching.
    private float pinchDistance = -1.0f;
    private float pinchChange;

    public MCPlayerHIDTouch(int ownerId) : base(ownerId)
    {
        // The pinch is measured in screen heights: spreading two fingers by the whole height of
        // the screen shrinks the camera size by 10.
        this.ZoomInOutaRatio = 10.0f;
    }

    protected virtual int TouchCount()
    {
        return Input.touchCount;
    }

    protected virtual Touch GetTouch(int index)
    {
        return Input.GetTouch(index);
    }

    public override void Update()
    {
        int count = TouchCount();
        fingerWentDown = false;
        tapped = false;
        pinchChange = 0.0f;

        if (count >= 2)
        {
            float distance = Vector2.Distance(GetTouch(0).position, GetTouch(1).position);
            if (pinchDistance >= 0.0f)
            {
                pinchChange = (distance - pinchDistance) / Screen.height;
            }
            pinchDistance = distance;
            fingerDown = false;
            tracking = true;
            spoiled = true;
            return;
        }
        pinchDistance = -1.0f;

        if (count == 0)
        {
            fingerDown = false;
            tracking = false;
            return;
        }

        Touch touch = GetTouch(0);
        if (!tracking)
        {
            // A new gesture; one that begins and ends within a frame is a tap too.
            tracking = true;
            spoiled = false;
            gestureStart = touch.position;
            fingerWentDown = touch.phase == TouchPhase.Began;
        }
        if (Vector2.Distance(touch.position, gestureStart) > TapMaxMove)
        {
            spoiled = true;
        }
        hasCursorPosition = true;
        cursorPosition = touch.position;

        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            tapped = touch.phase == TouchPhase.Ended && !spoiled;
            fingerDown = false;
            tracking = false;
        }
        else
        {
            fingerDown = true;
        }
    }

    public override float ZoomInOut()
    {
        // The camera scales this by the frame time, so the change of this frame is given per
        // second. Spreading the fingers is positive, which zooms in.
        if (Time.deltaTime <= 0.0f)
        {
            return 0.0f;
        }
        return pinchChange / Time.deltaTime;
    }

    public override Field GetCursorPos(Field lastCursorField)
    {
        // As for the mouse: no field while the touch is over UI, and onlyFrom is not used.
        if (!hasCursorPosition || (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()))
        {
            return null;
        }

        return this.GetFieldFromScreenPosition(cursorPosition);
    }

    public override void OnCursorOverNewField(Field newCursorField)
    {
    }

    public override Field GetCursorPos(Field lastCursorField, List<BoardPosition> onlyFrom)
    {
        return GetCursorPos(lastCursorField);
    }

    private Field GetFieldFromScreenPosition(Vector2 screenPosition)
    {
        Vector3 v = screenPosition;
        // As for the mouse: a point 10 units in front of the camera, and the 2D collider under it.
        v.z = 10;
        v = Camera.main.ScreenToWorldPoint(v);
        RaycastHit2D hit = Physics2D.Raycast(v, Vector2.zero);
        if (hit)
            return hit.collider.GetComponent<Field>();
        else
            return null;
    }

    public override bool ButtonAcceptDown()
    {
        return tapped;
    }

    public override bool ButtonAccept()
    {
        return fingerDown;
    }

    public override bool ButtonPressedDown()
    {
        return fingerWentDown;
    }

    public override bool ButtonPressed()
    {
        return fingerDown;
    }

    public override bool ButtonRejectDown()
    {
        return false;
    }

    public override bool ButtonReject()
    {
        return false;
    }

    public override bool MouseButtonRejectDown()
    {
        return false;
    }

    public override bool MouseButtonReject()
    {
        return false;
    }

}
