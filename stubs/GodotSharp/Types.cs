// Stand-in for Godot 3's value types and small classes that src/ uses: Vector2, Color, NodePath,
// [Export], the input events, KeyList, AudioStream and AudioStreamPlayer.
using System;
using System.Collections.Generic;

namespace Godot
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 Zero => new Vector2(0, 0);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

		public Vector2 LinearInterpolate(Vector2 b, float weight) => new Vector2(x + (b.x - x) * weight, y + (b.y - y) * weight);

		public override bool Equals(object obj) => obj is Vector2 other && this == other;
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => $"({x}, {y})";
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static bool operator ==(Color c, Color d) => c.r == d.r && c.g == d.g && c.b == d.b && c.a == d.a;
		public static bool operator !=(Color c, Color d) => !(c == d);

		public Color LinearInterpolate(Color c, float weight) =>
			new Color(r + (c.r - r) * weight, g + (c.g - g) * weight, b + (c.b - b) * weight, a + (c.a - a) * weight);

		public override bool Equals(object obj) => obj is Color other && this == other;
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public override string ToString() => $"({r}, {g}, {b}, {a})";
	}

	public sealed class NodePath
	{
		private readonly string path;

		public NodePath(string path)
		{
			this.path = path;
		}

		public static implicit operator NodePath(string from) => new NodePath(from);

		public override string ToString() => path;
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ExportAttribute : Attribute { }

	public class InputEvent : Object { }

	public class InputEventMouse : InputEvent
	{
		public Vector2 GlobalPosition { get; set; }
	}

	public class InputEventMouseButton : InputEventMouse
	{
		public bool Pressed { get; set; }
	}

	public class InputEventMouseMotion : InputEventMouse { }

	public class InputEventKey : InputEvent
	{
		public bool Pressed { get; set; }
		public uint Scancode { get; set; }
		public bool Echo { get; set; }
	}

	public enum KeyList
	{
		Space = 32,
	}

	/// <summary>
	/// Carries no sound data.
	/// </summary>
	public class AudioStream : Object { }

	public class AudioStreamPlayer : Node
	{
		public AudioStream Stream { get; set; }
		public float VolumeDb { get; set; }

		/// <summary>
		/// Stand-in: nothing is heard, so each sound played is kept here with its volume in dB.
		/// </summary>
		public List<float> PlayedAtDb { get; } = new List<float>();

		/// <summary>
		/// As in Godot, a player with no stream plays nothing.
		/// </summary>
		public void Play(float fromPosition = 0)
		{
			// This stub ignores fromPosition and records the volume at the moment of the call.
			// Godot's Play starts the stream at fromPosition seconds.
			if (Stream != null)
				PlayedAtDb.Add(VolumeDb);
		}
	}
}
