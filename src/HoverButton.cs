/*
 * Tints the Image child red while hovered and white on exit, except while the button is pressed,
 * so a pressed toggle keeps its highlight.
 */
using Godot;

public class HoverButton : TextureButton
{
	public Color defaultColor = new Color(1,1,1,1);
	public Color hoverColor = new Color(250/255f, 75/255f, 89/255f, 1);

	public Control image => GetNode<Control>("Image");


	public override void _Ready()
	{
		Connect("mouse_entered", this, "SetHover");
		Connect("mouse_exited", this, "SetDefault");
	}

	void SetHover() => image.SelfModulate = hoverColor;

	void SetDefault()
	{
		if(!Pressed)
			image.SelfModulate = defaultColor;
	}
	
}
