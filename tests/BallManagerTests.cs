/*
 * Checks that NEW GAME wipes saved progress but keeps the user id, and that the shop tutorial
 * dialog opens only on the first visit.
 */
using UnityEngine;
using Xunit;

// BallManager: NEW GAME clearing the progress (not the user id), the shop's tutorial shown once
public class BallManagerTests
{
	[Fact]
	public void NewGameClearsProgressButKeepsTheUserId()
	{
		Host host = Game.Menu();
		PlayerPrefs.SetInt("level", 2);
		PlayerPrefs.SetInt("money", 700);
		PlayerPrefs.SetInt("unlockball3", 1);
		PlayerPrefs.SetInt("tutorialShop", 1);
		PlayerPrefs.SetString("userid", "u-2");
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Game.Press(host, "NEW GAME");
		Assert.Equal(0, Global.Level);
		Assert.Equal(0, Global.Money);
		Assert.Equal(0, PlayerPrefs.GetInt("level", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("money", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("unlockball3", 0));
		// The -1 default shows that the key is deleted, not set to zero.
		Assert.Equal(-1, PlayerPrefs.GetInt("tutorialShop", -1));
		Assert.Equal("u-2", PlayerPrefs.GetString("userid", "null"));
	}

	[Fact]
	public void TheShopTutorialShowsOnlyTheFirstTime()
	{
		Host host = Game.Story(1);
		Assert.NotNull(WorldEngine.Instance.DialogEngine);
		// A new Host keeps the ZOMBIE_PREFS file from Game.Story, so the reload sees what the
		// first visit saved.
		host = new Host();
		Global.Level = 1;
		Game.Load(host, WorldEngine.STATE_UPGRADE);
		Assert.Null(WorldEngine.Instance.DialogEngine);
	}
}
