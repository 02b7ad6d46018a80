/// <summary>
/// A ControlsButton that adds nothing to the base slide behaviour.
/// </summary>
public class ControlsPause : ControlsButton {
	public ControlsPause() {}
}
