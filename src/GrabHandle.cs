/*
 * Resizes the window's height by dragging this handle and tints it while the mouse is over it. A
 * press stores the mouse offset from the handle's bottom-right corner. Each later motion sets the
 * height from the mouse y minus that offset, clamped to 240–600.
 */
using Godot;

public class GrabHandle : Control
{
	public Color defaultColor = new Color(1, 1, 1, 0.2f);
	public Color hoverColor = new Color(250/255f, 75/255f, 89/255f, 0.2f);

	private Vector2 dragPoint;

	public override void _Ready()
	{
		Connect("mouse_entered", this, "SetHover");
		Connect("mouse_exited", this, "SetDefault");
	}

	private void SetHover() => Modulate = hoverColor;

	private void SetDefault() => Modulate = defaultColor;

	public override void _GuiInput(InputEvent @event)
	{
		if (@event is InputEventMouseButton b)
		{
			if(b.Pressed)
			{
				dragPoint = GetGlobalMousePosition() - (RectGlobalPosition + RectSize);
			}
			else
			{
				dragPoint = Vector2.Zero;
			}
		}

		if (@event is InputEventMouseMotion m)
		{
			// Vector2.Zero stands for no drag in progress.
			if(dragPoint != Vector2.Zero)
				OS.WindowSize = new Vector2(OS.WindowSize.x, Mathf.Clamp(GetGlobalMousePosition().y - dragPoint.y, 240, 600));
		}
	}


}
