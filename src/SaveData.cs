/*
 * Saves settings as XML in Config.xml, next to the executable in exported builds and under the
 * project's .config folder otherwise. Save creates the folder and serializes a ConfigData. Load
 * returns defaultConfig when the file is missing or cannot be deserialized.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Godot;
using Directory = System.IO.Directory;

public class SaveData : Node
{
	[Serializable] public struct ConfigData
	{
		/// <summary>
		/// Durations are stored as text that ParseTime reads back, e.g. "00:30:00" for thirty
		/// minutes.
		/// </summary>
		public string workTimer;
		public string shortBreakTimer;
		public string longBreakTimer;
		public int rounds;
		public bool autoAdvance;
		public int volumeSlider;
	}

	public static readonly string saveLocation = OS.HasFeature("standalone") ? OS.GetExecutablePath().GetBaseDir() : ProjectSettings.GlobalizePath("res://.config");

	public static readonly string configFile = "/Config.xml";

	public static ConfigData defaultConfig = new ConfigData
	{
		workTimer = "00:30:00",
		shortBreakTimer = "00:05:00",
		longBreakTimer = "00:15:00",
		rounds = 4,
		autoAdvance = false,
		volumeSlider = 80,
	};

	public static void Save(ConfigData saveData)
	{
		try
		{
			Directory.CreateDirectory(saveLocation);

			XmlSerializer serializer = new XmlSerializer(typeof(ConfigData));
			// StreamWriter replaces any existing file.
			using (StreamWriter writer = new StreamWriter(saveLocation + configFile))
			{
				GD.Print("Save to: " + saveLocation);
				serializer.Serialize(writer, saveData);
			}
		}
		catch (Exception e)
		{
			GD.Print(e);
			// Logged and then rethrown, so the caller saving on close sees the failure.
			throw;
		}

	}

	public static ConfigData Load()
	{
		string location = saveLocation + configFile;
		if (File.Exists(location))
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ConfigData));
			StreamReader reader = new StreamReader(location);

			// Starts from the defaults so a failed deserialize returns them unchanged.
			ConfigData data = defaultConfig;
			try
			{
				data = (ConfigData) serializer.Deserialize(reader);
			}
			catch 
			{
				GD.Print("Corrupt config file");
			}
			finally
			{
				reader.Close();
			}
			return data;
		}
		GD.Print("File does not exist");
		return defaultConfig;
	}

}
