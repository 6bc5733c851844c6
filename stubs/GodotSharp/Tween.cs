// Stand-in for Godot 3's Tween node: properties move from one value to another over the frames,
// on a straight line (the easing curves are not copied), and end on their final values.
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
	public class Tween : Node
	{
		public enum TransitionType { Linear, Quint }

		public enum EaseType { InOut }

		private class Interpolation
		{
			public Object target;
			public string property;
			public object from, to;
			public float duration, elapsed;
		}

		private readonly List<Interpolation> interpolations = new List<Interpolation>();
		private bool active;

		public bool InterpolateProperty(Object @object, NodePath property, object initialVal, object finalVal, float duration,
			TransitionType transType = TransitionType.Linear, EaseType easeType = EaseType.InOut)
		{
			interpolations.Add(new Interpolation { target = @object, property = property.ToString(), from = initialVal, to = finalVal, duration = duration });
			return true;
		}

		public bool Start() => active = true;

		/// <summary>
		/// Ends every interpolation where it stands.
		/// </summary>
		public bool StopAll()
		{
			active = false;
			interpolations.Clear();
			return true;
		}

		internal override void InternalProcess(float delta)
		{
			if (!active || interpolations.Count == 0)
				return;

			foreach (Interpolation i in interpolations.ToArray())
			{
				i.elapsed += delta;
				i.target.Set(i.property, i.elapsed >= i.duration ? i.to : Lerp(i.from, i.to, i.elapsed / i.duration));
			}

			if (interpolations.Any(i => i.elapsed < i.duration))
				return;
			StopAll();
			EmitSignal("tween_all_completed");
		}

		private static object Lerp(object from, object to, float weight) => from is Color color
			? color.LinearInterpolate((Color)to, weight)
			: (object)((Vector2)from).LinearInterpolate((Vector2)to, weight);
	}
}
