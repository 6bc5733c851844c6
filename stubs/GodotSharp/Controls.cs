// Stand-in for Godot 3's Control and the controls that src/ uses: rectangles, visibility and
// tints, buttons, text fields, ranges and labels. Nothing is rendered.
using System;

namespace Godot
{
	public class Control : Node
	{
		private Vector2? drawnSize;

		public bool Visible { get; set; } = true;
		public Color Modulate { get; set; } = new Color(1, 1, 1);
		public Color SelfModulate { get; set; } = new Color(1, 1, 1);
		public Vector2 RectPosition { get; set; }
		public Vector2 RectSize { get; set; }
		public Vector2 RectScale { get; set; } = new Vector2(1, 1);

		public Vector2 RectGlobalPosition => (GetParentControl()?.RectGlobalPosition ?? Vector2.Zero) + RectPosition;

		public Control GetParentControl()
		{
			for (Node node = GetParent(); node != null; node = node.GetParent())
				if (node is Control control)
					return control;
			return null;
		}

		public Vector2 GetGlobalMousePosition() => GetTree().Root.GetMousePosition();

		public virtual void _GuiInput(InputEvent @event) { }

		internal virtual void InternalGuiInput(InputEvent @event) { }

		/// <summary>
		/// A control draws on its first frame and again whenever its size changes.
		/// </summary>
		internal void DrawIfChanged()
		{
			if (drawnSize == RectSize)
				return;
			drawnSize = RectSize;
			EmitSignal("draw");
		}
	}

	public class Panel : Control { }

	public class VBoxContainer : Control { }

	public class Label : Control
	{
		public string Text { get; set; } = "";
	}

	public class LineEdit : Control
	{
		public string Text { get; set; } = "";

		/// <summary>
		/// No selection is drawn here, so there is none to keep.
		/// </summary>
		public void Select(int from = 0, int to = -1) { }
	}

	public class BaseButton : Control
	{
		private bool pressed;

		public bool ToggleMode { get; set; }

		/// <summary>
		/// As in Godot 3, only a toggle button keeps a pressed state.
		/// </summary>
		public bool Pressed
		{
			get => pressed;
			set
			{
				if (ToggleMode)
					pressed = value;
			}
		}

		/// <summary>
		/// A click acts on the mouse's release: a toggle button flips, then "pressed" is emitted.
		/// </summary>
		internal override void InternalGuiInput(InputEvent @event)
		{
			if (!(@event is InputEventMouseButton button) || button.Pressed)
				return;
			Pressed = !Pressed;
			EmitSignal("pressed");
		}
	}

	public class Button : BaseButton { }

	public class TextureButton : BaseButton { }

	public class CheckButton : Button
	{
		public CheckButton()
		{
			ToggleMode = true;
		}
	}

	public class Range : Control
	{
		private double value;

		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 100;

		/// <summary>
		/// Kept within MinValue..MaxValue; a change emits "value_changed" with the new value.
		/// </summary>
		public double Value
		{
			get => value;
			set
			{
				double clamped = Math.Min(Math.Max(value, MinValue), MaxValue);
				if (clamped == this.value)
					return;
				this.value = clamped;
				EmitSignal("value_changed", clamped);
			}
		}
	}

	public class HSlider : Range { }

	public class TextureProgress : Range { }
}
