/// <summary>
/// Pad HUD pause button: the next-turn button's twin (controls hint that slides in and out, icon,
/// flash), used the same way by GameHUDSwitch and GameHud.
/// </summary>
public class PauseButtonInfo : NextTurnButtonInfo
{
}
