// The rules that the jobs rest on: reading and showing durations, and loading the settings.
using System;
using Xunit;

public class RuleTests
{
	[Theory]
	[InlineData("45", true, 45)]
	[InlineData("1:30", true, 90)]
	[InlineData("1:2:3", true, 3723)]
	[InlineData("1:2:3:4", true, 0)]
	[InlineData("1:x", false, 0)]
	public void ParseTimeReadsSecondsMinutesAndHours(string text, bool parsed, int seconds)
	{
		// Hours, minutes and seconds are colon-separated from the right, so "1:2:3" gives 3600 +
		// 120 + 3 = 3723 seconds, while four parts fail.
		Assert.Equal(parsed, text.ParseTime(out TimeSpan result));
		// A failed parse must also leave the out value at zero seconds.
		Assert.Equal(seconds, result.TotalSeconds);
	}

	[Theory]
	[InlineData(3723, "01:02:03")]
	[InlineData(300, "05:00")]
	[InlineData(45, "45")]
	[InlineData(0, "00")]
	public void ToShortFormDropsLeadingZeroUnits(int seconds, string shown)
	{
		// Leading zero units are dropped but two digits are kept, so 300 seconds shows as "05:00".
		Assert.Equal(shown, TimeSpan.FromSeconds(seconds).ToShortForm());
	}

	[Fact]
	public void LoadGivesTheDefaultsForAMissingOrCorruptFile()
	{
		// Null deletes Config.xml, which gives the missing-file case.
		Run.Config(null);
		Assert.Equal(SaveData.defaultConfig, SaveData.Load());

		// Unclosed XML with a non-numeric rounds value gives the corrupt case.
		Run.Config("<ConfigData><rounds>x</rounds>");
		Assert.Equal(SaveData.defaultConfig, SaveData.Load());
	}
}
