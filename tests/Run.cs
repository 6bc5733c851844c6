// Starts the program through the host example, one test at a time, from one working folder that
// the tests own, so Config.xml is only the one that a test leaves or writes.
using System;
using System.IO;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class Run
{
	private static readonly string folder = Path.Combine(Path.GetTempPath(), "pomodoro-tests-" + Environment.ProcessId);

	static Run()
	{
		Directory.CreateDirectory(folder);
		Directory.SetCurrentDirectory(folder);
	}

	/// <summary>
	/// Writes .config/Config.xml, or deletes it for null.
	/// </summary>
	public static void Config(string text)
	{
		string file = Path.Combine(folder, ".config", "Config.xml");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		if (text == null)
			File.Delete(file);
		else
			File.WriteAllText(file, text);
	}

	public static Host Start(params string[] actions)
	{
		Config(null);
		return Go(new Host(), actions);
	}

	public static Host Go(Host host, params string[] actions)
	{
		foreach (string action in actions)
			host.Do(action);
		return host;
	}

	public static TimerSet Large(this Host host) => host.Main.visualTimer.largeTimer;

	public static string[] Fields() => new[]
	{
		Settings.settings.workTimer.currentTime.Text, Settings.settings.shortBreakTimer.currentTime.Text,
		Settings.settings.longBreakTimer.currentTime.Text, Settings.settings.rounds.roundsField.Text,
	};
}
