using Godot;
using System;

public class Rounds : Panel
{
	[Export] public int min = 1;
	private int m_value = 4;

	public LineEdit currentTime => GetNode<LineEdit>("Container/LineEdit");

	public int value
	{
		get => m_value;
		set
		{
			m_value = value;
			currentTime.Text = value.ToString();
		}
	}

	public override void _Ready()
	{
		currentTime.Connect( "text_entered", this, "ParseText");
		currentTime.Connect("focus_exited", this, "ExitedFocus");
	}

	void ExitedFocus()
	{
		currentTime.Select(0, 0);
		ParseText(currentTime.Text);
	}

	public void ParseText(string incoming)
	{
		int cat = 0;
		int old = m_value;
		// Values below min are raised to min, e.g. 0 becomes 1. Text that is not a number puts the
		// old value back.
		if (Int32.TryParse(incoming, out cat))
		{
			m_value = cat;
			
			if (cat < min)
			{
				m_value = min;
				currentTime.Text = min.ToString();
			}

			// Only a successful parse that changes the value resets the current period.
			if (m_value != old)
				Main.main?.Reset();
		}
		else
		{
			currentTime.Text = m_value.ToString();
		}
	}

}
