using Godot;

public class Settings : VBoxContainer
{
	public static Settings settings;

	public Button resetDefaultButton => GetNode<Button>("ResetDefault");
	public Timer workTimer => GetNode<Timer>("WorkControl");
	public Timer shortBreakTimer => GetNode<Timer>("ShortBreak");
	public Timer longBreakTimer => GetNode<Timer>("LongBreak");
	public Rounds rounds => GetNode<Rounds>("Rounds");
	public CheckButton autoAdvance => GetNode<CheckButton>("Advance/Container/CheckButton");
	public HSlider volumeSlider => GetNode<HSlider>("Volume/Container/HSlider");

	public override void _Ready()
	{
		settings = this;
	}

	/// <summary>
	/// Passing true skips the file and applies the defaults in SaveData.defaultConfig.
	/// </summary>
	public void Load(bool reset)
	{
		SaveData.ConfigData data = SaveData.defaultConfig;
		
		if(reset == false)
			data = SaveData.Load();

		// Rounds are set first: each parse calls Main.Reset, which shows them with the durations
		// and resets the running period.
		rounds.value = data.rounds;
		workTimer.ParseText(data.workTimer);
		shortBreakTimer.ParseText(data.shortBreakTimer);
		longBreakTimer.ParseText(data.longBreakTimer);

		autoAdvance.Pressed = data.autoAdvance;
		volumeSlider.Value = data.volumeSlider;
	}

	public void Save()
	{
		// Times are stored in short form, e.g. "30:00", which ParseTime reads back as minutes and
		// seconds.
		SaveData.Save(new SaveData.ConfigData
		{
			workTimer = workTimer.getTime.ToShortForm(),
			shortBreakTimer = shortBreakTimer.getTime.ToShortForm(),
			longBreakTimer = longBreakTimer.getTime.ToShortForm(),
			rounds = rounds.value,
			autoAdvance = autoAdvance.Pressed,
			volumeSlider = (int)volumeSlider.Value,
		});
	}
}
