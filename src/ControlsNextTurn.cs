/// <summary>
/// A ControlsButton that adds nothing to the base slide behaviour.
/// </summary>
public class ControlsNextTurn : ControlsButton {
	public ControlsNextTurn() {}
}
