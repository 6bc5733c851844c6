/*
 * Runs a timed cycle of work periods and short and long breaks, and acts as the borderless
 * window's title bar and frame. _Ready assigns the static main before Settings loads, so the
 * settings parses that call Reset already find it. _Process counts time only while a play button
 * is down. When a period ends, _Process plays the sound and calls NextTimer, which chooses the
 * next activity. SetActivity then reads its duration through GetTimer and pushes the labels and
 * progress to VisualTimer.
 */
using System;
using System.Linq;
using Godot;
using NotifySystem;

public class Main : Panel
{
	/// <summary>
	/// Set in _Ready; Rounds and Timer reach Reset through it.
	/// </summary>
	public static Main main;

	[Export] public AudioStream notifiyAudio;

	public enum CurrentActivity
	{
		Work,
		ShortBreak,
		LongBreak,
	}

	public CurrentActivity activity;
	/// <summary>
	/// Counts work periods from 1 up to the rounds setting.
	/// </summary>
	private int currentRound = 1;

	[Export] private NodePath _visualTimer = "Cont/TimerWindow/Timers";
	public VisualTimer visualTimer => GetNode<VisualTimer>(_visualTimer);

	[Export] private NodePath _settingsHolder = "Cont/TimerWindow/Settings";
	public Control settingsHolder => GetNode<Control>(_settingsHolder);

	public HoverButton closeButton => GetNode<HoverButton>("Cont/TitleBar/Close");
	public HoverButton minimizeButton => GetNode<HoverButton>("Cont/TitleBar/Minimize");
	public HoverButton configButton => GetNode<HoverButton>("Cont/Bottom/Config");
	public HoverButton pinButton => GetNode<HoverButton>("Cont/Bottom/Pin");

	public AudioStreamPlayer audioPlayer => GetNode<AudioStreamPlayer>("Audio");

	//settings
	public int timer = 20;
	/// <summary>
	/// Seconds elapsed in the current period; SetActivity and RestartTimer set it back to zero.
	/// </summary>
	private float currentTime = 0;
	/// <summary>
	/// Latches so the end-of-period branch in _Process fires once; counting clears it again.
	/// </summary>
	private bool timerDone = false;

	[Export] public Color workColor = new Color(250/255f, 75/255f, 89/255f, 1);
	[Export] public Color shortColor = new Color(0.6f, 1, 0.3f, 1);
	[Export] public Color longColor = new Color(0.3f, 0.7f, 1, 1);


	public Tween tween => GetNode<Tween>("Tween");

	private bool configOpen;

	#region Drag

	private Vector2 dragPoint;

	private Vector2 savedWindowPos;
	private Vector2 savedWindowSize;

	private bool isMinimized;

	#endregion

	/// <summary>
	/// Last span drawn; the display refreshes only when its whole-second part changes.
	/// </summary>
	private TimeSpan lastSpan;

	/// <summary>
	/// Panel height at startup, which Resized compares against to choose a layout.
	/// </summary>
	private float sizeY;
	
	public override void _Ready()
	{
		main = this;

		OS.WindowBorderless = true;
		GetTree().Root.TransparentBg = true;

		sizeY = RectSize.y;

		// Moves settings right by their own width, out of view, so ToggleSettings can slide them
		// in.
		settingsHolder.RectPosition = new Vector2(settingsHolder.RectSize.x, 0);
		// Limits mouse input to the panel's rectangle, so clicks on the transparent area outside
		// reach whatever lies beneath.
		OS.SetWindowMousePassthrough(this.SizeToArea(this));

		Load();

		closeButton.Connect("pressed", this, "Close");
		minimizeButton.Connect("pressed", this, "Minimize");
		configButton.Connect("pressed", this, "ToggleSettings");
		pinButton.Connect("pressed", this, "PinWindow");

		visualTimer.skip += NextTimer;
		visualTimer.restartTimer += RestartTimer;

		Settings.settings.volumeSlider.Connect("value_changed", this, "SetVolume");
		Settings.settings.resetDefaultButton.Connect("pressed", this, "ResetSettings");

		// Resized runs on every redraw, not only on size changes.
		Connect("draw", this, "Resized");
		SetActivity(CurrentActivity.Work);
	}

	void Resized()
	{
		if(!OS.WindowMinimized)
			OS.SetWindowMousePassthrough(this.SizeToArea(this));

		// Below two thirds of the startup height the compact timer is shown. For example, a
		// startup height of 300 gives a threshold of 200.
		visualTimer.switchState = !(RectSize.y < sizeY / 1.5f);
	}

	public void Load()
	{
		Settings.settings.Load(false);
		// The slider maps linearly onto -40..0 dB; a value of 80 gives -8 dB.
		audioPlayer.VolumeDb = Mathf.Lerp(-40, 0, (float)Settings.settings.volumeSlider.Value / 100f);
	}

	public void ResetSettings()
	{
		Settings.settings.Load(true);
		audioPlayer.VolumeDb = Mathf.Lerp(-40, 0, (float)Settings.settings.volumeSlider.Value / 100f);
	}

	/// <summary>
	/// Write-only. While the pin button is down the window stays on top whatever is assigned;
	/// otherwise the assigned value applies.
	/// </summary>
	private bool WindowPinned
	{
		set
		{
			if (pinButton.Pressed)
			{
				OS.SetWindowAlwaysOnTop(true);
				return;
			}

			OS.SetWindowAlwaysOnTop(value);
		}
	}

	/// <summary>
	/// Plays the notification sound at the new level so the user hears the change.
	/// </summary>
	void SetVolume(float value)
	{
		audioPlayer.VolumeDb = Mathf.Lerp(-40, 0, value / 100f);
		audioPlayer.Stream = notifiyAudio;
		audioPlayer.Play();
	}

	void RestartTimer()
	{
		currentTime = 0;
		// Progress sits one second under the remaining time, matching the per-tick update in
		// _Process.
		visualTimer.progress = TimeSpan.FromSeconds(GetTimer - currentTime).TotalSeconds - 1;
		visualTimer.timeLabel = TimeSpan.FromSeconds(GetTimer - currentTime).ToShortForm();
	}

	void NextTimer()
	{
		if (activity == CurrentActivity.Work)
		{
			// Rounds count the work periods 1..N; the long break follows the Nth, e.g. N=4 gives
			// short, short, short, long.
			if (currentRound == Settings.settings.rounds.value)
			{
				SetActivity(CurrentActivity.LongBreak);
			}
			else
			{
				SetActivity(CurrentActivity.ShortBreak);
			}
		}
		else
		{
			// The next work period is the next round, wrapping to 1 after N.
			currentRound++;
			if (currentRound > Settings.settings.rounds.value)
				currentRound = 1;

			SetActivity(CurrentActivity.Work);
		}

		// The new period starts counting only when auto-advance is on; otherwise it waits paused.
		visualTimer.Pressed = Settings.settings.autoAdvance.Pressed;
	}

	void PinWindow()
	{
		WindowPinned = pinButton.Pressed;
	}

	void Minimize()
	{
		WindowPinned = false;
		OS.WindowMinimized = true;
	}

	void Close()
	{
		Settings.settings.Save();
		GetTree().Quit();
	}

	void ToggleSettings()
	{
		// Slides settings and timer together by the width of the timer's parent. StopAll lets a
		// second toggle start from the current positions in the middle of an animation.
		Control parent = visualTimer.GetParentControl();

		tween.StopAll();
		float duration = 0.35f;
		Tween.TransitionType type = Tween.TransitionType.Quint;
		Tween.EaseType ease = Tween.EaseType.InOut;

		configOpen = !configOpen;
		// Opening or closing settings always pauses the countdown.
		visualTimer.SetPlayButtons(false);

		if(configOpen)
		{
			tween.InterpolateProperty(settingsHolder, "rect_position", settingsHolder.RectPosition, Vector2.Zero, duration, type, ease);
			tween.InterpolateProperty(visualTimer, "rect_position", visualTimer.RectPosition, new Vector2(-parent.RectSize.x, 0), duration, type, ease);
		}
		else
		{
			tween.InterpolateProperty(settingsHolder, "rect_position", settingsHolder.RectPosition, new Vector2(parent.RectSize.x, 0), duration, type, ease);
			tween.InterpolateProperty(visualTimer, "rect_position", visualTimer.RectPosition, Vector2.Zero, duration, type, ease);

		}

		tween.Start();

	} 

	void SetActivity(CurrentActivity set)
	{
		activity = set;
		currentTime = 0;

		// Puts a space before each capital and trims the leading one, so ShortBreak becomes "Short
		// Break".
		visualTimer.currentActivity = String.Concat(activity.ToString().Select(x => char.IsUpper(x) ? " " + x : x.ToString())).TrimStart(' ');

		// timer caches the duration for the comparisons in _Process.
		timer = GetTimer;
		visualTimer.progressMax = GetTimer;
		visualTimer.progress = TimeSpan.FromSeconds(GetTimer - currentTime).TotalSeconds;
		visualTimer.timeLabel = TimeSpan.FromSeconds(GetTimer - currentTime).ToShortForm();
		visualTimer.Rounds = currentRound + "/" + Settings.settings.rounds.value;
	}

	public void Reset()
	{
		SetActivity(activity);
		visualTimer.Pressed = false;
	}

	/// <summary>
	/// Returns the current activity's duration in seconds and also colours the progress bars to
	/// match; any other value is treated as Work.
	/// </summary>
	private int GetTimer
	{
		get
		{
			switch (activity)
			{
				case CurrentActivity.ShortBreak:
					visualTimer.progressColor = shortColor;
					return Settings.settings.shortBreakTimer.getSeconds;
				case CurrentActivity.LongBreak:
					visualTimer.progressColor = longColor;
					return Settings.settings.longBreakTimer.getSeconds;
				case CurrentActivity.Work:
				default:
					visualTimer.progressColor = workColor;
					return Settings.settings.workTimer.getSeconds;
			}
		}
	}

	public override void _Notification(int what)
	{
		// The window is fully opaque while focused and at 20% opacity otherwise. Focus drops
		// always-on-top unless the pin button holds it.
		if(what == MainLoop.NotificationWmFocusIn)
		{
			WindowPinned = false;
			Modulate = new Color(1, 1, 1, 1);
		}
		
		if(what == MainLoop.NotificationWmFocusOut)
			Modulate = new Color(1, 1, 1, 0.2f);

		// Saves settings before quitting, as the Close button does.
		if (what == MainLoop.NotificationWmQuitRequest)
		{
			Settings.settings.Save();
			GetTree().Quit();
		}
	}

	public override void _Process(float delta)
	{
		// Counting stops at timer - 1 seconds; a 300 s period ends once currentTime reaches 299.
		if (visualTimer.Pressed && currentTime < timer - 1)
		{
			timerDone = false;
			currentTime += delta;
			TimeSpan d = TimeSpan.FromSeconds(GetTimer - currentTime);

			if (lastSpan.Seconds != d.Seconds)
			{
				lastSpan = d;
				visualTimer.progress = d.TotalSeconds - 1;
				visualTimer.timeLabel = d.ToShortForm();
			}
		}

		// Without auto-advance the window is restored, kept on top and flagged for attention. The
		// sound plays in both cases.
		if (currentTime >= timer - 1 && !timerDone)
		{
			if (!Settings.settings.autoAdvance.Pressed)
			{
				OS.RequestAttention();
				WindowPinned = true;
				OS.WindowMinimized = false;
			}
			
			audioPlayer.Stream = notifiyAudio;
			audioPlayer.Play();

			timerDone = true;
			NextTimer();
		}
	}

	public override void _GuiInput(InputEvent @event)
	{
		if (@event is InputEventMouseButton b)
		{
			if(b.Pressed)
			{
				// The mouse position is relative to the window, so moving the window by the offset
				// keeps the grabbed point under the cursor.
				dragPoint = GetGlobalMousePosition();
			}
			else
			{
				dragPoint = Vector2.Zero;
			}
		}

		if (@event is InputEventMouseMotion m)
		{
			if(dragPoint != Vector2.Zero)
			OS.WindowPosition += GetGlobalMousePosition() - dragPoint;
		}
	}

	public override void _Input(InputEvent @event)
	{
		if (@event is InputEventKey k)
		{
			// Space toggles play anywhere in the window, whichever control has focus; a held key's
			// repeats are not presses.
			if (k.Pressed && !k.Echo && k.Scancode == (uint) KeyList.Space)
				visualTimer.Pressed = !visualTimer.Pressed;
		}

	}
}
