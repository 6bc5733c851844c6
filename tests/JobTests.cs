// One test for each thing a user does with the timer, through the tree and the actions of the host example.
using System.Collections.Generic;
using System.Linq;
using Godot;
using NotifySystem;
using Xunit;

/// <summary>
/// xUnit runs the tests of one class one at a time by default. This matters here because the OS
/// window state and static fields such as Settings.settings are shared. Each new Host resets the
/// window through its SceneTree.
/// </summary>
public class JobTests
{
	[Fact]
	public void StartShowsTheDefaultsInABorderlessTransparentWindow()
	{
		Host host = Run.Start();
		TimerSet large = host.Large();

		// The defaults are a 30-minute work period and round one of four.
		Assert.Equal(new[] { "Work", "30:00", "1/4" }, new[] { large.activity.Text, large.timer.Text, large.rounds.Text });
		Assert.False(host.Main.visualTimer.Pressed);
		Assert.Equal(host.Main.workColor, large.progressBar.SelfModulate);
		// The bar counts in seconds: 30 minutes is 1800, and it starts full.
		Assert.Equal(new[] { 1800.0, 1800.0 }, new[] { large.progressBar.Value, large.progressBar.MaxValue });
		Assert.Equal(new[] { "30:00", "05:00", "15:00", "4" }, Run.Fields());
		Assert.False(Settings.settings.autoAdvance.Pressed);
		Assert.Equal(80, Settings.settings.volumeSlider.Value);
		// The asserted pairs 80 → −8, 50 → −20 and 30 → −28 all lie on dB = 0.4 × value − 40.
		Assert.Equal(-8, host.Main.audioPlayer.VolumeDb, 3);
		// At x 300 the settings panel sits off the window's right edge, which Show reports as
		// closed.
		Assert.Equal(new Vector2(300, 0), host.Main.settingsHolder.RectPosition);
		Assert.True(OS.WindowBorderless);
		Assert.True(host.Tree.Root.TransparentBg);
		// The corners of the whole 300×600 window, clockwise from the top-left.
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(300, 0), new Vector2(300, 600), new Vector2(0, 600) }, OS.WindowMousePassthrough);
	}

	[Fact]
	public void PlayCountsDownWithBothButtonsInStepAndSpacePauses()
	{
		// Play on the small set starts the large one too. After 640 frames of wait, 10 seconds are
		// gone.
		Host host = Run.Start("click Small/Play", "wait 10");
		TimerSet large = host.Large();

		Assert.True(large.playButton.Pressed);
		Assert.Equal("29:50", large.timer.Text);
		// A range rather than 1790 exactly, so the check does not depend on float rounding of the
		// remaining time.
		Assert.InRange(large.progressBar.Value, 1789, 1790);

		// Space pauses, so five more seconds leave the display unchanged.
		Run.Go(host, "space", "wait 5");
		Assert.False(host.Main.visualTimer.Pressed);
		Assert.Equal("29:50", large.timer.Text);
	}

	[Fact]
	public void AFinishedPeriodSoundsAndWaitsPausedInARaisedWindow()
	{
		// A bare "3" means three seconds. Minimizing first shows that the end of the period
		// restores the window.
		Host host = Run.Start("enter WorkControl/Container/LineEdit 3", "click Minimize", "click Large/Play", "wait 3");
		TimerSet large = host.Large();

		Assert.Equal(new[] { "Short Break", "05:00", "1/4" }, new[] { large.activity.Text, large.timer.Text, large.rounds.Text });
		Assert.Equal(host.Main.shortColor, large.progressBar.SelfModulate);
		Assert.Equal(300, large.progressBar.MaxValue);
		// One sound at the default −8 dB marks the end of the period.
		Assert.Equal(new[] { -8f }, host.Main.audioPlayer.PlayedAtDb);
		Assert.False(host.Main.visualTimer.Pressed);
		Assert.False(OS.WindowMinimized);
		Assert.True(OS.IsWindowAlwaysOnTop());
		Assert.Equal(1, OS.AttentionRequests);
	}

	[Fact]
	public void WithAutoAdvanceTheNextPeriodRunsOn()
	{
		// The auto-advance toggle is clicked first, so after the 3-second work period the short
		// break keeps running.
		Host host = Run.Start("click CheckButton", "enter WorkControl/Container/LineEdit 3", "click Large/Play", "wait 5");

		Assert.Equal("Short Break", host.Large().activity.Text);
		Assert.Equal("04:57", host.Large().timer.Text);
		Assert.True(host.Main.visualTimer.Pressed);
		Assert.Single(host.Main.audioPlayer.PlayedAtDb);
		// No attention request is made when the next period runs on by itself.
		Assert.Equal(0, OS.AttentionRequests);
	}

	[Fact]
	public void SkipRunsFourWorkPeriodsThenALongBreakWithoutASound()
	{
		Host host = Run.Start();
		TimerSet large = host.Large();
		var seen = new List<string>();
		// Sixteen skips cover two full cycles of eight periods.
		for (int i = 0; i < 16; i++)
		{
			// Before each skip, the bar's colour must match the current activity.
			Color colour = large.activity.Text == "Work" ? host.Main.workColor : large.activity.Text == "Short Break" ? host.Main.shortColor : host.Main.longColor;
			Assert.Equal(colour, large.progressBar.SelfModulate);
			seen.Add(large.activity.Text + " " + large.rounds.Text);
			host.Do("click Large/Skip");
		}

		string[] cycle =
		{
			"Work 1/4", "Short Break 1/4", "Work 2/4", "Short Break 2/4",
			"Work 3/4", "Short Break 3/4", "Work 4/4", "Long Break 4/4",
		};
		Assert.Equal(cycle.Concat(cycle), seen);
		Assert.Empty(host.Main.audioPlayer.PlayedAtDb);
	}

	[Fact]
	public void RestartGoesBackToTheFullPeriodAndKeepsPlaying()
	{
		// Restart comes five seconds into the period.
		Host host = Run.Start("click Large/Play", "wait 5", "click Large/Restart");

		Assert.Equal("30:00", host.Large().timer.Text);
		Assert.Equal(1799, host.Large().progressBar.Value);
		Assert.True(host.Main.visualTimer.Pressed);
	}

	[Fact]
	public void ConfigSlidesTheSettingsInAndOutAndPauses()
	{
		// Opening the settings pauses the timer. After one second both panels have slid by the
		// full 300.
		Host host = Run.Start("click Large/Play", "click Config", "wait 1");

		Assert.False(host.Main.visualTimer.Pressed);
		Assert.Equal(new Vector2(0, 0), host.Main.settingsHolder.RectPosition);
		Assert.Equal(new Vector2(-300, 0), host.Main.visualTimer.RectPosition);

		Run.Go(host, "click Config", "wait 1");
		Assert.Equal(new Vector2(300, 0), host.Main.settingsHolder.RectPosition);
		Assert.Equal(new Vector2(0, 0), host.Main.visualTimer.RectPosition);
	}

	[Fact]
	public void DurationsAreParsedAndRestartThePeriodPaused()
	{
		// "90" is read as seconds, so it shows 01:30. Entering a new duration resets the period
		// and pauses it.
		Host host = Run.Start("click Large/Play", "wait 2", "enter WorkControl/Container/LineEdit 90");

		Assert.Equal("01:30", host.Large().timer.Text);
		Assert.False(host.Main.visualTimer.Pressed);

		// "1:2:3" is hours, minutes and seconds, committed on unfocus. "abc" leaves 15:00 in
		// place.
		Run.Go(host, "type ShortBreak/Container/LineEdit 1:2:3", "unfocus ShortBreak/Container/LineEdit", "enter LongBreak/Container/LineEdit abc");
		Assert.Equal(new[] { "01:30", "01:02:03", "15:00", "4" }, Run.Fields());

		// Leaving a field unchanged keeps the running period.
		Run.Go(host, "click Large/Play", "wait 1", "unfocus WorkControl/Container/LineEdit");
		Assert.Equal("01:29", host.Large().timer.Text);
		Assert.True(host.Main.visualTimer.Pressed);
	}

	[Fact]
	public void RoundsAreSetWithAMinimumOfOne()
	{
		// Six rounds show at once as "1/6". Zero is raised to one, and text that is not a number
		// sets one.
		Host host = Run.Start("enter Settings/Rounds/Container/LineEdit 6");
		Assert.Equal("1/6", host.Large().rounds.Text);

		Run.Go(host, "enter Settings/Rounds/Container/LineEdit 0");
		Assert.Equal("1/1", host.Large().rounds.Text);

		Run.Go(host, "enter Settings/Rounds/Container/LineEdit x");
		Assert.Equal("1", Settings.settings.rounds.roundsField.Text);
		Assert.Equal(1, Settings.settings.rounds.value);

		// Leaving the field, or entering the same value, keeps the running period.
		Run.Go(host, "click Large/Play", "wait 1", "unfocus Settings/Rounds/Container/LineEdit", "enter Settings/Rounds/Container/LineEdit 01");
		Assert.Equal("29:59", host.Large().timer.Text);
		Assert.True(host.Main.visualTimer.Pressed);
	}

	[Fact]
	public void TheVolumeSliderSetsTheLevelAndPlaysIt()
	{
		// Moving the slider also plays a sound at the new level.
		Host host = Run.Start("set HSlider 50");

		Assert.Equal(-20, host.Main.audioPlayer.VolumeDb, 3);
		Assert.Equal(new[] { -20f }, host.Main.audioPlayer.PlayedAtDb);
	}

	[Fact]
	public void ResetPutsBackTheDefaultsAndShowsThemAtOnce()
	{
		// After Reset, the large set shows the default period at once, without a frame passing.
		Host host = Run.Start("enter Settings/Rounds/Container/LineEdit 6", "enter WorkControl/Container/LineEdit 90",
			"click CheckButton", "set HSlider 50", "click ResetDefault");

		Assert.Equal(new[] { "30:00", "05:00", "15:00", "4" }, Run.Fields());
		Assert.False(Settings.settings.autoAdvance.Pressed);
		Assert.Equal(-8, host.Main.audioPlayer.VolumeDb, 3);
		Assert.Equal(new[] { "30:00", "1/4" }, new[] { host.Large().timer.Text, host.Large().rounds.Text });
	}

	[Fact]
	public void ClosingSavesTheSettingsForTheNextStart()
	{
		// Each run ends a different way: the Close button, then the "close" action. Both keep
		// their changes, so the third Host has the first run's work time and rounds and the second
		// run's short break.
		Host host = Run.Start("enter WorkControl/Container/LineEdit 25:00", "enter Settings/Rounds/Container/LineEdit 6",
			"click CheckButton", "set HSlider 30", "click Close");
		Assert.True(host.Tree.QuitCalled);

		host = Run.Go(new Host(), "enter ShortBreak/Container/LineEdit 7:00", "close");
		Assert.True(host.Tree.QuitCalled);

		host = new Host();
		Assert.Equal(new[] { "25:00", "07:00", "15:00", "6" }, Run.Fields());
		Assert.Equal(new[] { "25:00", "1/6" }, new[] { host.Large().timer.Text, host.Large().rounds.Text });
		Assert.True(Settings.settings.autoAdvance.Pressed);
		// A slider value of 30 gives −28 dB.
		Assert.Equal(-28, host.Main.audioPlayer.VolumeDb, 3);
	}

	[Fact]
	public void TheWindowMinimizesPinsFadesAndMoves()
	{
		// Pinning before minimizing keeps the window on top.
		Host host = Run.Start("click Pin", "click Minimize");
		Assert.True(OS.WindowMinimized);
		Assert.True(OS.IsWindowAlwaysOnTop());

		Run.Go(host, "focus out");
		// Losing focus fades Main to alpha 0.2. Regaining focus restores full alpha and leaves the
		// pin on.
		Assert.Equal(0.2f, host.Main.Modulate.a);
		Run.Go(host, "focus in");
		Assert.Equal(1, host.Main.Modulate.a);
		Assert.True(OS.IsWindowAlwaysOnTop());

		// The second Pin click unpins. Dragging Main from (150, 20) to (200, 70) moves the window
		// from (0, 0) by (50, 50).
		Run.Go(host, "click Pin", "drag Main 150 20 200 70");
		Assert.False(OS.IsWindowAlwaysOnTop());
		Assert.Equal(new Vector2(50, 50), OS.WindowPosition);
	}

	[Fact]
	public void TheGrabHandleResizesAndSwitchesTheLayout()
	{
		// Dragging the handle up by 250 pixels takes the height from 600 to 350. The one-second
		// wait lets the layout switch finish its fade.
		Host host = Run.Start("drag GrabHandle 150 595 150 345", "wait 1");
		TimerSet large = host.Large(), small = host.Main.visualTimer.smallTimer;

		Assert.Equal(new Vector2(300, 350), OS.WindowSize);
		Assert.Equal(new Vector2(300, 350), OS.WindowMousePassthrough[2]);
		Assert.True(small.Visible && small.Modulate.a == 1);
		Assert.False(large.Visible);

		// The drag would leave a height of 105, but the window stops at 240.
		Run.Go(host, "drag GrabHandle 150 345 150 100");
		Assert.Equal(240, OS.WindowSize.y);

		// The drag would reach 905, but the height stops at 600, and the large set returns.
		Run.Go(host, "drag GrabHandle 150 235 150 900", "wait 1");
		Assert.Equal(600, OS.WindowSize.y);
		Assert.True(large.Visible && large.Modulate.a == 1);
		Assert.False(small.Visible);
	}

	[Fact]
	public void HoverTintsAndLeavingRestoresButAPressedPinStaysTinted()
	{
		Host host = Run.Start();
		Control close = host.Find<Control>("Close/Image"), play = host.Find<Control>("Large/Play"), grab = host.Find<Control>("GrabHandle");
		// The hover tint, written as 8-bit channel values over 255.
		var hover = new Color(250 / 255f, 75 / 255f, 89 / 255f);

		Run.Go(host, "hover Close", "hover Large/Play", "hover GrabHandle");
		// Buttons tint SelfModulate: Close on its Image child, Play on itself. The grab handle
		// tints Modulate and keeps its 0.2 alpha.
		Assert.Equal(new[] { hover, hover, new Color(hover.r, hover.g, hover.b, 0.2f) }, new[] { close.SelfModulate, play.SelfModulate, grab.Modulate });

		Run.Go(host, "leave Close", "leave Large/Play", "leave GrabHandle");
		Assert.Equal(new[] { new Color(1, 1, 1), new Color(1, 1, 1), new Color(1, 1, 1, 0.2f) }, new[] { close.SelfModulate, play.SelfModulate, grab.Modulate });

		Run.Go(host, "click Pin", "hover Pin", "leave Pin");
		// While Pin is pressed, leaving it keeps the hover tint.
		Assert.Equal(hover, host.Find<Control>("Pin/Image").SelfModulate);
	}

	[Fact]
	public void TheNotificationStartsHiddenAndAClickHidesIt()
	{
		Host host = Run.Start();
		Assert.False(Notification.notifier.Visible);

		// The test shows the notification directly, then checks that a click hides it again.
		Notification.notifier.Visible = true;
		host.Do("click Notification");
		Assert.False(Notification.notifier.Visible);
	}
}
