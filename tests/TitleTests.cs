using System;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TitleTests
{
	readonly ITestOutputHelper o;
	public TitleTests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Explore()
	{
		Play.ToTitle();
		string s = Play.Run("touch 320 700", "frames 60");
		o.WriteLine(s);
		o.WriteLine(Application.loadedLevelName);
		HQ hq = HQ.center;
		o.WriteLine(string.Join(",", hq.playerState.battleFloors.Select(f => f.kind + ":" + f.level)));
		o.WriteLine(string.Join(",", hq.playerState.battlePowers.Select(f => f.kind + ":" + f.level)));
		o.WriteLine(hq.currentIsland?.name + " " + hq.currentWaveSet?.name + " " + hq.baronID + " " + hq.islandNumberOnTheBanner);
		o.WriteLine(string.Join("\n", Engine.Errors));
	}

	[Fact]
	public void Explore2()
	{
		string save = Play.ToTitle();
		Play.Run("touch 320 700", "frames 60");
		HQ.center.setGameStateAfterVictory(true);
		o.WriteLine(string.Join("\n", Engine.Errors));
		Play.ToTitle(save);
		o.WriteLine(Application.loadedLevelName + " " + HQ.center.playerState.zeppelinIslandName);
		string s = Play.Run("touch 320 700", "frames 60");
		o.WriteLine(s);
		o.WriteLine(Application.loadedLevelName);
		o.WriteLine(string.Join("\n", Engine.Errors));
	}
}
