using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenusTests
{
	[Fact]
	public void LogoThenMainMenu()
	{
		Environment.SetEnvironmentVariable("ZOMBIE_PREFS", Path.GetTempFileName());
		Host host = new Host();
		host.Run("wait 8");
		string[] lines = host.ScreenLines().ToArray();
		Assert.Contains(lines, l => l.StartsWith("button \"PLAY\""));
		Assert.Contains(lines, l => l.StartsWith("button \"HIGHSCORES\""));
		Assert.Contains(lines, l => l.StartsWith("button \"CREDITS\""));
	}
}
