/*
 * Holds one period duration edited in a text field. Enter, or focus loss with changed text, parses
 * the field. A successful parse stores the duration and resets Main's current period. The field is
 * then rewritten in short form, so bad input reverts to the last good value. TimeExtensions
 * supplies that formatting and a lenient parser used by the settings and the display.
 */
using Godot;
using System;

public class Timer : Node
{
	private TimeSpan duration;
	public LineEdit currentTime => GetNode<LineEdit>("Container/LineEdit");

	public override void _Ready()
	{
		currentTime.Text = TimeSpan.FromSeconds(getSeconds).ToShortForm();

		currentTime.Connect("text_entered", this, "ParseText");
		currentTime.Connect("focus_exited", this, "ExitedFocus");
	}

	void ExitedFocus()
	{
		currentTime.Select(0, 0);
		// A field left unchanged keeps the running period as it is.
		if (currentTime.Text != TimeSpan.FromSeconds(getSeconds).ToShortForm())
			ParseText(currentTime.Text);
	}

	public void ParseText(string value)
	{
		if (value.ParseTime(out TimeSpan result))
		{
			duration = result;
			Main.main?.Reset();
		}
		currentTime.Text = TimeSpan.FromSeconds(getSeconds).ToShortForm();
	}

	public TimeSpan getTime => duration;

	/// <summary>
	/// Whole seconds, with fractions truncated.
	/// </summary>
	public int getSeconds => (int) duration.TotalSeconds;

}

internal static class TimeExtensions
{
	/// <summary>
	/// Leaves out leading zero units. For example, 1 h 5 min gives 01:05:00, 5 min gives 05:00, 45
	/// s gives 45, and zero gives 00.
	/// </summary>
	public static string ToShortForm(this TimeSpan t)
	{
		if (t.Hours > 0)
		{
			return t.ToString(@"hh\:mm\:ss");
		}
		if (t.Minutes > 0)
		{
			return t.ToString(@"mm\:ss");
		}
		if (t.Seconds > 0)
		{
			return t.ToString("ss");
		}
		return "00";
	}

	/// <summary>
	/// Splits on . : , - _ ; and reads one, two or three parts as s, m:s or h:m:s. For example,
	/// "5.30" is 5 min 30 s and "90" is 1 min 30 s. A part that int.Parse rejects, such as an empty
	/// one, returns false.
	/// </summary>
	public static bool ParseTime(this string time, out TimeSpan result)
	{
		try
		{
			char[] delim = {'.', ':', ',', '-', '_', ';'};
			string[] split = time.Split(delim);

			TimeSpan r = new TimeSpan();

			if (split.Length == 1)
				r = new TimeSpan(0, 0, int.Parse(split[0]));

			if (split.Length == 2)
				r = new TimeSpan(0, int.Parse(split[0]), int.Parse(split[1]));

			if (split.Length == 3)
				r = new TimeSpan(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]));
			
			result = r;
			return true;
		}
		catch (Exception)
		{
			result = new TimeSpan();
			return false;
		}
	}
}
