/*
 * Edits the round count in a text field, never below min. Enter or focus loss parses the text. A
 * non-number restores the stored count, and a number under min becomes min. Assigning value
 * updates the count and the text without resetting Main.
 */
using Godot;
using System;

public class Rounds : Panel
{
	[Export] public int min = 1;
	private int m_value = 4;

	public LineEdit roundsField => GetNode<LineEdit>("Container/LineEdit");

	public int value
	{
		get => m_value;
		set
		{
			m_value = value;
			roundsField.Text = value.ToString();
		}
	}

	public override void _Ready()
	{
		roundsField.Connect( "text_entered", this, "ParseText");
		roundsField.Connect("focus_exited", this, "ExitedFocus");
	}

	void ExitedFocus()
	{
		// Clears the selection before parsing.
		roundsField.Select(0, 0);
		ParseText(roundsField.Text);
	}

	public void ParseText(string incoming)
	{
		int parsed = 0;
		int old = m_value;
		if (Int32.TryParse(incoming, out parsed))
		{
			m_value = parsed;
			
			if (parsed < min)
			{
				m_value = min;
				roundsField.Text = min.ToString();
			}

			// Only a successful parse that changes the value resets the current period.
			if (m_value != old)
				Main.main?.Reset();
		}
		else
		{
			roundsField.Text = m_value.ToString();
		}
	}

}
