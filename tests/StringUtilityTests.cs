/*
 * Checks GI_StringUtility's ordinal suffixes (13 takes th), its minutes:seconds:milliseconds time
 * format and its random capital-letter strings.
 */
using Xunit;

public class StringUtilityTests
{
	[Theory]
	[InlineData(1, "1st")]
	[InlineData(22, "22nd")]
	[InlineData(3, "3rd")]
	[InlineData(13, "13th")]
	[InlineData(104, "104th")]
	public void PositionsGetTheirOrdinalSuffix(int place, string text)
	{
		Assert.Equal(text, GI_StringUtility.FormatPosition(place));
	}

	[Fact]
	public void TimesAreMinutesSecondsAndMilliseconds()
	{
		// 75.25 s is 1 minute, 15 seconds and 250 milliseconds.
		Assert.Equal("01:15:250", GI_StringUtility.FormatTime(75.25f));
	}

	[Fact]
	public void RandomStringsAreCapitalLettersOfTheGivenLength()
	{
		Assert.Matches("^[A-Z]{12}$", GI_StringUtility.RandomString(12));
	}
}
