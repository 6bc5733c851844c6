// Stand-in for Godot 3's OS, ProjectSettings, GD, Mathf and String extensions. The window is
// only state kept in memory, for the host to show; there is no real window.
using System;
using System.IO;
using System.Linq;

namespace Godot
{
	public static class OS
	{
		private static Vector2 windowSize;
		private static bool alwaysOnTop;

		public static bool WindowBorderless { get; set; }
		public static bool WindowMinimized { get; set; }
		public static Vector2 WindowPosition { get; set; }

		/// <summary>
		/// The main scene's root controls fill the window, so they take its new size.
		/// </summary>
		public static Vector2 WindowSize
		{
			get => windowSize;
			set
			{
				windowSize = value;
				foreach (Control control in SceneTree.current.Root.GetChildren().OfType<Control>())
					control.RectSize = value;
			}
		}

		/// <summary>
		/// Stand-in: the polygon last given to SetWindowMousePassthrough.
		/// </summary>
		public static Vector2[] WindowMousePassthrough { get; private set; }

		/// <summary>
		/// Stand-in: how often the window has asked for attention.
		/// </summary>
		public static int AttentionRequests { get; private set; }

		public static void SetWindowAlwaysOnTop(bool enabled) => alwaysOnTop = enabled;

		public static bool IsWindowAlwaysOnTop() => alwaysOnTop;

		public static void SetWindowMousePassthrough(Vector2[] region) => WindowMousePassthrough = region;

		public static void RequestAttention() => AttentionRequests++;

		/// <summary>
		/// The project runs unexported, as from the editor, so it has no "standalone" feature.
		/// </summary>
		public static bool HasFeature(string tagName) => tagName == "pc";

		public static string GetExecutablePath() => Environment.ProcessPath;

		internal static void NewWindow()
		{
			windowSize = WindowPosition = Vector2.Zero;
			WindowBorderless = WindowMinimized = alwaysOnTop = false;
			WindowMousePassthrough = null;
			AttentionRequests = 0;
		}
	}

	public static class ProjectSettings
	{
		/// <summary>
		/// "res://" is the project's folder: the folder the program was started from.
		/// </summary>
		public static string GlobalizePath(string path) =>
			path.StartsWith("res://") ? Path.Combine(Directory.GetCurrentDirectory(), path.Substring("res://".Length)) : path;
	}

	public static class GD
	{
		public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
	}

	public static class Mathf
	{
		public static float Lerp(float from, float to, float weight) => from + (to - from) * weight;

		public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
	}

	public static class StringExtensions
	{
		public static string GetBaseDir(this string instance) => Path.GetDirectoryName(instance);
	}
}
