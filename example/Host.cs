// The engine's part of a run, which the Godot 3 stand-in in stubs/ leaves to its host: builds the
// node tree that the main scene would hold, runs the frames, hands the user's actions to the nodes
// and tells what the window shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Godot;
using NotifySystem;

/// <summary>
/// Host keeps one SceneTree and the Main scene built by hand, and only acts through Do and reports
/// through Show. Tree is declared before Main, and field initializers run in that order, so the
/// SceneTree constructor resets the OS window state and becomes current before BuildScene runs.
/// </summary>
public class Host
{
	/// <summary>
	/// One frame; a power of two, so the seconds add up exactly.
	/// </summary>
	public const float FrameStep = 1 / 64f;

	public readonly SceneTree Tree = new SceneTree();
	/// <summary>
	/// Built while off the tree, so no node's _Ready runs until the constructor adds Main to the
	/// root.
	/// </summary>
	public readonly Main Main = BuildScene();
	/// <summary>
	/// How many entries of PlayedAtDb Show has already printed, so that each sound is reported
	/// once.
	/// </summary>
	private int soundsShown;

	public Host()
	{
		// The window takes the scene's 300×600. This runs before Main joins the root, so the OS
		// setter, which resizes the root's controls, finds none yet.
		OS.WindowSize = Main.RectSize;
		// Adding Main enters its whole subtree. Each node is readied after its children, so a
		// script's _Ready finds every node below it already built.
		Tree.Root.AddChild(Main);
		// A zero-length first frame runs _Process and lets each control emit "draw" once before
		// any action comes in.
		Frame(0);
	}

	/// <summary>
	/// Names and nesting matter here. Find and the test actions address nodes by these paths, such
	/// as WorkControl/Container/LineEdit, and the rectangles set here are what Click aims at and
	/// what Show reports.
	/// </summary>
	private static Main BuildScene()
	{
		var main = new Main { Name = "Main", RectSize = new Vector2(300, 600), notifiyAudio = new AudioStream() };
		Control cont = Add(main, new Control(), "Cont");
		Control titleBar = Add(cont, new Control { RectSize = new Vector2(300, 40) }, "TitleBar");
		AddButton(titleBar, new HoverButton(), "Close");
		AddButton(titleBar, new HoverButton(), "Minimize");

		Control window = Add(cont, new Control { RectPosition = new Vector2(0, 40), RectSize = new Vector2(300, 520) }, "TimerWindow");
		VisualTimer timers = Add(window, new VisualTimer { RectSize = window.RectSize }, "Timers");
		Add(timers, new Tween(), "Tween");
		foreach (string set in new[] { "Large", "Small" })
		{
			AddTimerSet(timers, set);
			// For "Large" this sets _largeTimer to "Large", a path relative to Timers. Object.Set
			// converts the string when the field is a NodePath, and it ignores a name with no
			// matching field or writable property.
			timers.Set("_" + set.ToLower() + "Timer", set);
		}

		Settings settings = Add(window, new Settings { RectSize = window.RectSize }, "Settings");
		Add(settings, new Button(), "ResetDefault");
		// Each row becomes Name/Container/InputType, so the field here is
		// WorkControl/Container/LineEdit.
		AddRow(settings, new Timer(), "WorkControl", new LineEdit());
		AddRow(settings, new Timer(), "ShortBreak", new LineEdit());
		AddRow(settings, new Timer(), "LongBreak", new LineEdit());
		AddRow(settings, new Rounds(), "Rounds", new LineEdit());
		AddRow(settings, new Control(), "Advance", new CheckButton());
		AddRow(settings, new Control(), "Volume", new HSlider());

		Control bottom = Add(cont, new Control { RectPosition = new Vector2(0, 560), RectSize = new Vector2(300, 30) }, "Bottom");
		AddButton(bottom, new HoverButton(), "Config");
		AddButton(bottom, new HoverButton { ToggleMode = true }, "Pin");
		// Added without a position. Each Frame moves it to the window's bottom edge.
		Add(main, new GrabHandle { RectSize = new Vector2(300, 10) }, "GrabHandle");
		Add(main, new Notification(), "Notification");
		Add(main, new AudioStreamPlayer(), "Audio");
		Add(main, new Tween(), "Tween");
		return main;
	}

	private static T Add<T>(Node parent, T child, string name) where T : Node
	{
		child.Name = name;
		parent.AddChild(child);
		return child;
	}

	/// <summary>
	/// Each button gets a child control named Image. The hover test reads the tint of these
	/// children (Close/Image, Pin/Image).
	/// </summary>
	private static void AddButton(Node parent, HoverButton button, string name) =>
		Add(Add(parent, button, name), new Control(), "Image");

	/// <summary>
	/// The input is named by its type. Only one CheckButton and one HSlider exist, so "click
	/// CheckButton" and "set HSlider" resolve through Find's suffix match.
	/// </summary>
	private static void AddRow(Node settings, Node row, string name, Control input) =>
		Add(Add(Add(settings, row, name), new Control(), "Container"), input, input.GetType().Name);

	private static void AddTimerSet(Node timers, string name)
	{
		TimerSet set = Add(timers, new TimerSet(), name);
		// Each field gets its node's name as a path relative to the set, so _playButton = "Play"
		// reaches Large/Play or Small/Play.
		var parts = new (string field, string name, Node node)[]
		{
			("_playButton", "Play", new PlayToggle { ToggleMode = true }),
			("_progressBar", "Progress", new TextureProgress()),
			("_timer", "Time", new Label()),
			("_activity", "Activity", new Label()),
			("_rounds", "Rounds", new Label()),
			("_skipButton", "Skip", new TextureButton()),
			("_restartTimer", "Restart", new TextureButton()),
		};
		foreach (var part in parts)
		{
			Add(set, part.node, part.name);
			set.Set(part.field, part.name);
		}
	}

	/// <summary>
	/// One frame, after which the grab handle keeps to the window's bottom edge, as anchored in
	/// the scene.
	/// </summary>
	private void Frame(float delta)
	{
		// The step runs first, so the handle follows any size change made during this frame.
		Tree.Step(delta);
		Control grab = Main.GetNode<Control>("GrabHandle");
		// A height of 600 puts the 10-pixel handle at y 590. After a resize to 350 it sits at 340.
		grab.RectPosition = new Vector2(0, Main.RectSize.y - grab.RectSize.y);
	}

	/// <summary>
	/// Carries out one action (see the README), then ends the frame that it came in, in which no
	/// time passes: only "wait" lets time pass.
	/// </summary>
	public void Do(string line)
	{
		// The line is split into at most three parts: action, target and rest. The rest keeps its
		// inner spaces, so "drag GrabHandle 150 595 150 345" leaves "150 595 150 345" as text. An
		// empty line would fail at words[0], which is why Program skips blank lines.
		string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		// Two-word actions such as "click Pin" or "wait 10" get an empty text.
		string text = words.Length > 2 ? words[2] : "";
		switch (words[0])
		{
			case "click":
				Click(Find<Control>(words[1]));
				break;
			case "hover":
				Find<Control>(words[1]).EmitSignal("mouse_entered");
				break;
			case "leave":
				Find<Control>(words[1]).EmitSignal("mouse_exited");
				break;
			case "type":
			case "enter":
				LineEdit field = Find<LineEdit>(words[1]);
				field.Text = text;
				// "type" only changes Text, and the change is committed later by "unfocus".
				// "enter" also emits text_entered with the same text.
				if (words[0] == "enter")
					field.EmitSignal("text_entered", text);
				break;
			case "unfocus":
				Find<LineEdit>(words[1]).EmitSignal("focus_exited");
				break;
			case "set":
				// Range.Value clamps to its bounds and emits value_changed only when the clamped
				// value differs.
				Find<Godot.Range>(words[1]).Value = Number(text);
				break;
			case "space":
				// A key press goes to every node's _Input in tree order, not to one control.
				Tree.Root.Input(new InputEventKey { Pressed = true, Scancode = (uint)KeyList.Space });
				break;
			case "drag":
				// Four numbers are needed: from x, from y, to x, to y. Fewer throw an
				// IndexOutOfRangeException.
				float[] at = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
				Drag(Find<Control>(words[1]), new Vector2(at[0], at[1]), new Vector2(at[2], at[3]));
				break;
			case "wait":
				// The bound is seconds × 64, so "wait 10" runs 640 frames. A fraction rounds up:
				// "wait 0.01" gives 0.64, so one frame runs.
				for (int frame = 0; frame < Number(words[1]) / FrameStep; frame++)
					Frame(FrameStep);
				// Returns instead of breaking, so the closing Frame(0) is skipped because the last
				// step already ended a frame.
				return;
			case "focus":
				// Any word other than "in" counts as focus out.
				Tree.Root.PropagateNotification(words[1] == "in" ? MainLoop.NotificationWmFocusIn : MainLoop.NotificationWmFocusOut);
				break;
			case "restore":
				// The desktop brings a minimized window back, and it takes the focus.
				OS.WindowMinimized = false;
				Tree.Root.PropagateNotification(MainLoop.NotificationWmFocusIn);
				break;
			case "close":
				// Every node's _Notification sees the request. Program stops only if something
				// calls Quit, which it checks through QuitCalled.
				Tree.Root.PropagateNotification(MainLoop.NotificationWmQuitRequest);
				break;
			default:
				// Program prints the message and skips Show for that line.
				throw new ArgumentException("unknown action: " + words[0]);
		}
		// With zero delta, _Process runs and controls draw, but countdowns and tweens do not
		// advance.
		Frame(0);
	}

	/// <summary>
	/// The invariant culture reads "0.5" the same under any locale. Text that is not a number
	/// throws FormatException.
	/// </summary>
	private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

	private void Click(Control control)
	{
		// RectGlobalPosition adds up the positions of the Control ancestors. A control of size
		// (300, 40) at global (0, 0) is clicked at (150, 20).
		Vector2 centre = control.RectGlobalPosition + new Vector2(control.RectSize.x / 2, control.RectSize.y / 2);
		// The event goes straight to the named control, with no hit test. BaseButton acts on the
		// release, not the press.
		Tree.Root.GuiInput(control, new InputEventMouseButton { GlobalPosition = centre, Pressed = true });
		Tree.Root.GuiInput(control, new InputEventMouseButton { GlobalPosition = centre, Pressed = false });
	}

	private void Drag(Control control, Vector2 from, Vector2 to)
	{
		// There are no intermediate motions: one press, one motion to the end point, one release.
		// The start need not lie on the control.
		Tree.Root.GuiInput(control, new InputEventMouseButton { GlobalPosition = from, Pressed = true });
		Tree.Root.GuiInput(control, new InputEventMouseMotion { GlobalPosition = to });
		Tree.Root.GuiInput(control, new InputEventMouseButton { GlobalPosition = to, Pressed = false });
	}

	/// <summary>
	/// The node at a path below Main, or the one node whose path ends so ("Large/Play");
	/// "Main" is Main itself.
	/// </summary>
	public T Find<T>(string path) where T : Node
	{
		// This is special-cased because Paths lists only Main's descendants.
		if (path == "Main")
			return Main as T;
		// "Play" matches both Large/Play and Small/Play and throws, while "Large/Play" matches
		// one. A match needs the whole path or a suffix after "/", so "lay" matches nothing.
		var found = Paths(Main, "").Where(p => p.path == path || p.path.EndsWith("/" + path)).ToList();
		if (found.Count != 1)
			throw new ArgumentException(found.Count == 0 ? "no node at " + path : path + " names more than one node");
		// A node of the wrong type yields null from the as cast, which becomes the error.
		return found[0].node as T ?? throw new ArgumentException(path + " is not a " + typeof(T).Name);
	}

	/// <summary>
	/// Depth-first, parent before children, with paths relative to the node and no leading slash,
	/// such as "Cont/TitleBar/Close".
	/// </summary>
	private static IEnumerable<(string path, Node node)> Paths(Node node, string prefix)
	{
		foreach (Node child in node.GetChildren())
		{
			yield return (prefix + child.Name, child);
			foreach (var below in Paths(child, prefix + child.Name + "/"))
				yield return below;
		}
	}

	/// <summary>
	/// What the window shows now, and each sound played since the last time.
	/// </summary>
	public string Show()
	{
		VisualTimer timers = Main.visualTimer;
		TimerSet large = timers.largeTimer, small = timers.smallTimer;
		TextureProgress bar = large.progressBar;
		// Read through the class rather than from Main's tree.
		Settings settings = Settings.settings;
		Control panel = Main.settingsHolder;
		Vector2[] passthrough = OS.WindowMousePassthrough ?? new Vector2[0];
		// The panel reads "open" at x 0, "closed" at x equal to its width (300) and "sliding" in
		// between. Layout lists the sets that are visible and not fully transparent, adding their
		// alpha while they fade, as in "Small (0.5)".
		var lines = new List<string>
		{
			$"{large.activity.Text} {large.timer.Text} round {large.rounds.Text} | play {OnOff(large.playButton.Pressed)}/{OnOff(small.playButton.Pressed)}"
				+ $" | bar {bar.Value:0.##}/{bar.MaxValue} {ColourName(bar.SelfModulate)}",
			$"layout {string.Join(" + ", new[] { large, small }.Where(s => s.Visible && s.Modulate.a > 0).Select(s => s.Name + (s.Modulate.a < 1 ? $" ({s.Modulate.a:0.##})" : "")))}"
				+ $" | settings {(panel.RectPosition.x == 0 ? "open" : panel.RectPosition.x == panel.RectSize.x ? "closed" : "sliding")} at {panel.RectPosition}, timer at {timers.RectPosition}",
			$"fields: work {settings.workTimer.currentTime.Text}, short {settings.shortBreakTimer.currentTime.Text}, long {settings.longBreakTimer.currentTime.Text},"
				+ $" rounds {settings.rounds.roundsField.Text}, auto-advance {OnOff(settings.autoAdvance.Pressed)}, volume {settings.volumeSlider.Value} ({Main.audioPlayer.VolumeDb} dB)",
			$"window: at {OS.WindowPosition}, size {OS.WindowSize}, {(OS.WindowMinimized ? "minimized" : "shown")}, on top {OnOff(OS.IsWindowAlwaysOnTop())},"
				+ $" {(OS.WindowBorderless ? "borderless" : "bordered")}, transparent {OnOff(Tree.Root.TransparentBg)}, alpha {Main.Modulate.a},"
				+ $" passthrough {string.Join(" ", passthrough)}, attention asked {OS.AttentionRequests}x",
			$"tinted: {string.Join(", ", Paths(Main, "").Where(p => IsTinted(p.node)).Select(p => p.path).DefaultIfEmpty("none"))}"
				+ $" | notification {(Main.GetNode<Control>("Notification").Visible ? "shown" : "hidden")}",
		};
		List<float> sounds = Main.audioPlayer.PlayedAtDb;
		// Only sounds played since the previous Show are printed, then the count is advanced.
		lines.AddRange(sounds.Skip(soundsShown).Select(db => $"sound played at {db} dB"));
		soundsShown = sounds.Count;
		return string.Join(Environment.NewLine, lines);
	}

	private static string OnOff(bool on) => on ? "on" : "off";

	/// <summary>
	/// Colours match exactly, so a colour caught mid-tween prints as its raw values.
	/// </summary>
	private string ColourName(Color colour) =>
		colour == Main.workColor ? "work colour" : colour == Main.shortColor ? "short colour" : colour == Main.longColor ? "long colour" : colour.ToString();

	/// <summary>
	/// A control other than the bar whose colour is not white: a hover tint.
	/// </summary>
	private static bool IsTinted(Node node) => node is Control control && !(node is TextureProgress)
		&& (IsColoured(control.Modulate) || IsColoured(control.SelfModulate));

	/// <summary>
	/// Only r, g and b count. A white control faded through alpha, like the grab handle at (1, 1,
	/// 1, 0.2), is not tinted.
	/// </summary>
	private static bool IsColoured(Color colour) => colour.r != 1 || colour.g != 1 || colour.b != 1;
}
