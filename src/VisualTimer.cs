/*
 * Keeps a large and a compact TimerSet showing the same state and cross-fades between them. Each
 * setter writes both sets. A play press in either set is mirrored to the other, and Pressed is
 * true if either button is down. Skip and restart from either set are passed on through the skip
 * and restartTimer actions, which Main subscribes to.
 */
using Godot;
using System;

public class VisualTimer : Control
{
	[Export] private NodePath _largeTimer = "";
	public TimerSet largeTimer => GetNode<TimerSet>(_largeTimer);

	[Export] private NodePath _smallTimer = "";
	public TimerSet smallTimer => GetNode<TimerSet>(_smallTimer);

	private Tween tween => GetNode<Tween>("Tween");
	

	//switch
	private float animSpeed = 0.1f;

	public Action playPressed;
	public Action restartTimer;
	public Action skip;

	public override void _Ready()
	{
		largeTimer.Setup(this);
		smallTimer.Setup(this);

		largeTimer.setButtons += SetPlayButtons;
		smallTimer.setButtons += SetPlayButtons;

		largeTimer.Modulate = new Color(1, 1, 1, 1);
		// The compact set starts transparent and hidden; Main's Resized drives later switches.
		smallTimer.Modulate = new Color(1, 1, 1, 0);
		smallTimer.Visible = false;

		tween.Connect("tween_all_completed", this, "SetVisible");
	}

	/// <summary>
	/// After a fade, hides whichever set ended fully transparent.
	/// </summary>
	void SetVisible()
	{
		if (smallTimer.Modulate.a == 0)
		{
			smallTimer.Visible = false;
			return;
		}

		largeTimer.Visible = false;
	}

	public void ResetTimer() => restartTimer?.Invoke();

	public void Skip() => skip?.Invoke();

	public void SetPlayButtons(bool value)
	{
		smallTimer.playButton.Pressed = value;
		largeTimer.playButton.Pressed = value;
	}

	public bool Pressed
	{
		get
		{
			if (smallTimer.playButton.Pressed || largeTimer.playButton.Pressed)
				return true;
			return false;
		}
		set
		{
			largeTimer.playButton.Pressed = value;
			smallTimer.playButton.Pressed = value;
		}
	}

	/// <summary>
	/// Returns the large set's path while it is visible. During a fade both sets are visible, so
	/// this returns the large one.
	/// </summary>
	public NodePath currentPath
	{
		get
		{
			if (largeTimer.Visible)
				return _largeTimer;
			return _smallTimer;
		}
	}

	/// <summary>
	/// true fades to the large set and false to the compact one, over animSpeed seconds. Both sets
	/// are shown first so the fade can be seen, and SetVisible later hides the faded one.
	/// </summary>
	public bool switchState
	{
		set
		{
			// Stops any fade in progress so the new one starts from the current alpha.
			tween.StopAll();

			largeTimer.Visible = true;
			smallTimer.Visible = true;

			tween.InterpolateProperty(largeTimer, "modulate", largeTimer.Modulate, 
				value ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0), animSpeed);
			tween.InterpolateProperty(smallTimer, "modulate", smallTimer.Modulate, 
				!value ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0), animSpeed);
			tween.Start();
		}
		
	}

	public string Rounds
	{
		set
		{
			largeTimer.rounds.Text = value;
			smallTimer.rounds.Text = value;
		}
	}

	public string currentActivity
	{
		set
		{
			largeTimer.activity.Text = value;
			smallTimer.activity.Text = value;
		}
	}

	public string timeLabel
	{
		get => largeTimer.timer.Text;
		set
		{
			largeTimer.timer.Text = value;
			smallTimer.timer.Text = value;
		}
	}

	public Color progressColor
	{
		set
		{
			largeTimer.progressBar.SelfModulate = value;
			smallTimer.progressBar.SelfModulate = value;
		}
	}

	public double progressMax
	{
		set
		{
			largeTimer.progressBar.MaxValue = value;
			smallTimer.progressBar.MaxValue = value;
		}
	}

	public double progress
	{
		set
		{
			largeTimer.progressBar.Value = value;
			smallTimer.progressBar.Value = value;
		}
	}
}
