using UnityEngine;
using Xunit;

// The menu's state stack: BACK and Escape go back a page; Escape on the main menu asks EXIT?
public class MenuRulesTests
{
	private static bool OnMain(Host _host)
	{
		return Game.Shows(_host, "HIGHSCORES") && Game.Shows(_host, "CREDITS") && !Game.Shows(_host, "BACK");
	}

	[Fact]
	public void BackAndEscapeGoBackAPage()
	{
		Host host = Game.Menu();
		foreach(string page in new string[] { "HIGHSCORES", "CREDITS", "PLAY" })
		{
			Game.Press(host, page);
			Assert.False(OnMain(host));
			Game.Press(host, "BACK");
			Assert.True(OnMain(host), page + ": BACK");
			Game.Press(host, page);
			host.Run("key escape");
			Assert.True(OnMain(host), page + ": Escape");
		}
		// game mode -> story -> map, and back one page at a time
		PlayerPrefs.SetInt("level", 1);
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Game.Press(host, "CONTINUE");
		Assert.True(Game.Shows(host, "PLAY") && !Game.Shows(host, "NEW GAME"));
		Game.Press(host, "BACK");
		Assert.True(Game.Shows(host, "NEW GAME"));
		host.Run("key escape");
		Assert.True(Game.Shows(host, "GAME MODE"));
		Game.Press(host, "BACK");
		Assert.True(OnMain(host));
	}

	[Fact]
	public void EscapeOnTheMainMenuAsksToExit()
	{
		Host host = Game.Menu();
		host.Run("key escape");
		Assert.True(Game.Shows(host, "EXIT?"));
		Game.Press(host, "NO");
		Assert.True(OnMain(host));
		host.Run("key escape");
		Assert.False(host.Finished);
		Game.Press(host, "YES");
		Assert.True(host.Finished);
	}
}
