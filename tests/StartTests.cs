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
}
