/*
 * Tints the button red while the mouse is over it and white when the mouse leaves, whatever its
 * pressed state.
 */
using Godot;

public class PlayToggle : TextureButton
{
	public Color defaultColor = new Color(1, 1, 1, 1);
	public Color hoverColor = new Color(250/255f, 75/255f, 89/255f, 1);

	public override void _Ready()
	{
		Connect("mouse_entered", this, "SetHover");
		Connect("mouse_exited", this, "SetDefault");
	}

	void SetHover() => SelfModulate = hoverColor;

	void SetDefault() => SelfModulate = defaultColor;

}
