using UnityEngine;

/// <summary>
/// Touch controls played with a mouse, to try them without a touch screen: the left button is one
/// finger at the pointer, so a click is a tap. The wheel stands for the pinch, and dragging with
/// the right button moves the camera as it does for the mouse (SimpleCameraController reads that
/// itself).
/// </summary>
public class MCPlayerHIDTouchEmulation : MCPlayerHIDTouch
{
    private bool buttonWasHeld;
    private int mouseTouchCount;
    private Touch mouseTouch;

    public MCPlayerHIDTouchEmulation(int ownerId) : base(ownerId)
    {
        // As for the mouse: the scroll wheel delta is small per notch.
        this.ZoomInOutaRatio = 80.0f;
    }

    public override void Update()
    {
        // The finger is down while the button is held and is lifted in the frame after.
        bool held = Input.GetMouseButton(0);
        Vector2 position = Input.mousePosition;
        Vector2 delta = position - mouseTouch.position;
        TouchPhase phase;
        if (!held)
        {
            phase = TouchPhase.Ended;
        }
        else if (!buttonWasHeld)
        {
            phase = TouchPhase.Began;
        }
        else
        {
            phase = delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
        }

        mouseTouchCount = (held || buttonWasHeld) ? 1 : 0;
        mouseTouch = new Touch { fingerId = 0, position = position, deltaPosition = delta, phase = phase, tapCount = 1 };
        buttonWasHeld = held;
        base.Update();
    }

    protected override int TouchCount()
    {
        return mouseTouchCount;
    }

    protected override Touch GetTouch(int index)
    {
        return mouseTouch;
    }

    public override float ZoomInOut()
    {
        return Input.GetAxis("Mouse ScrollWheel");
    }
}
