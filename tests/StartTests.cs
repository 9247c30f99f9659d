using System.Collections;
using System.Reflection;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewGameReachesTapToPlayAndATouchPlaysTheTutorialLevel()
	{
		Play.Start();
		Assert.Matches(@"Camera/loadingProgress: \d+%", Play.Run("frames 2"));
		Assert.Contains("Camera/tapToPlay: Tap to play", Play.Run("frames 300"));
		Play.Run("touch 320 700", "frames 30");
		Assert.Null(Program.Find("Camera/tapToPlay"));
	}

	[Fact]
	public void TheStartFillsEverySheetFromTheShippedData()
	{
		Play.ToTitle();
		foreach (PropertyInfo sheet in typeof(Sheets).GetProperties(BindingFlags.Static | BindingFlags.Public))
			Assert.NotNull(sheet.GetValue(null));
		foreach (IEnumerable sheet in new IEnumerable[] { Sheets.agentSheets, Sheets.weaponSheets, Sheets.powers, Sheets.floorCombos, Sheets.boosts, Sheets.enemiesGuideBook, Sheets.armory, Sheets.sortedFloors, Sheets.sortedPowers, Sheets.realMoneyAllItems, Sheets.levelSheet.waveSets, Sheets.mapSheet.islandDefinitions, Sheets.mapSheet.heroDefs })
			Assert.True(Count(sheet) > 1);
	}

	static int Count(IEnumerable items)
	{
		int n = 0;
		foreach (object item in items)
			n++;
		return n;
	}
}
