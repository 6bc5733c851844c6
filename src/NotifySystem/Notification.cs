/*
 * A panel that starts hidden, registers itself as a static instance, and hides itself on any mouse
 * press, zeroing its timer. An extension method returns a control's rectangle as four global
 * corners, clockwise from top-left, which Main uses as the mouse passthrough area.
 */
using Godot;

namespace NotifySystem
{
    public class Notification : Panel
    {
        [Export] public float timeOut = 2f;
        public static Notification notifier;

        private float timer;

        public override void _Ready()
        {
            notifier = this;
            Visible = false;
        }

        public override void _GuiInput(InputEvent @event)
        {
            if (@event is InputEventMouseButton b)
            {
                if (b.Pressed)
                {
                    CloseWindow();
                }
            }
        }

        void CloseWindow()
        {
            Visible = false;
            timer = 0;
        }
    }
}

namespace Godot
{
    internal static class ControlExtensions
    {
        public static Vector2[] SizeToArea(this Control control, Control parent)
        {
            // The size is scaled by parent's RectScale, not the control's own. For example,
            // 400×300 at (0,0) with scale 1 gives (0,0), (400,0), (400,300), (0,300).
            Vector2 size = control.RectSize * parent.RectScale;

            return new Vector2[]
            {
                control.RectGlobalPosition,
                new Vector2(control.RectGlobalPosition.x + size.x, control.RectGlobalPosition.y),
                control.RectGlobalPosition + size,
                new Vector2(control.RectGlobalPosition.x, control.RectGlobalPosition.y + size.y),
            };
        }
    }
}
