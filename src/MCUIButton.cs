using UnityEngine.UI;

/// <summary>
/// HUD button switched on and off by the game: off it stays on screen but cannot be pressed, so it
/// can still swing out while disabled.
/// </summary>
public class MCUIButton : Button
{
    public void OnOff(bool enable)
    {
        if (enable)
        {
            On();
        }
        else
        {
            Off();
        }
    }

    public void On()
    {
        interactable = true;
    }

    public void Off()
    {
        interactable = false;
    }
}
