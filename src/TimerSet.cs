/*
 * Groups one layout of the timer display: play, skip and restart buttons, a progress bar and
 * labels, each found through an exported node path. The owning VisualTimer calls Setup, which
 * sends restart and skip straight to it. Play presses are reported through setButtons, so the
 * other layout's play button can follow.
 */
using Godot;
using System;

public class TimerSet : Control
{
	[Export] private NodePath _playButton = "";
	public TextureButton playButton => GetNode<TextureButton>(_playButton);

	[Export] private NodePath _progressBar = "";
	public TextureProgress progressBar => GetNode<TextureProgress>(_progressBar);
	
	[Export] private NodePath _timer = "";
	public Label timer => GetNode<Label>(_timer);

	[Export] private NodePath _activity = "";
	public Label activity => GetNode<Label>(_activity);

	[Export] private NodePath _rounds = "";
	public Label rounds => GetNode<Label>(_rounds);

	[Export] private NodePath _skipButton = "";
	public TextureButton skipButton => GetNode<TextureButton>(_skipButton);

	[Export] private NodePath _restartTimer = "";
	public TextureButton restartTimer => GetNode<TextureButton>(_restartTimer);

	private VisualTimer parent;

	/// <summary>
	/// Receives the play button's new pressed state; VisualTimer subscribes in order to mirror it.
	/// </summary>
	public Action<bool> setButtons;

	public void Setup(VisualTimer timer)
	{
		parent = timer;

		playButton.Connect("pressed", this, "SetPlayButtons");
		restartTimer.Connect("pressed", timer, "ResetTimer");
		skipButton.Connect("pressed", timer, "Skip");
	}

	void SetPlayButtons()
	{
		setButtons?.Invoke(playButton.Pressed);
	}

}
