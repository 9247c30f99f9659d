using System.IO;
using Xunit;

public class MapTests
{
	[Fact]
	public void Scratch()
	{
		string save = Play.ToTitle("/tmp/mapscene/run/save");
		HQ.center.playerState.zeppelinIslandName = "playerBase";
		HQ.center.SaveGame();
		File.WriteAllText("/tmp/mapscene/scratch.txt", Play.Run("frames 1"));
	}
}
