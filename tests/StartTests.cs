using System.Collections;
using System.Reflection;
using Xunit;

public class StartTests
{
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
