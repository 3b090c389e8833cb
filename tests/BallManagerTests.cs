using UnityEngine;
using Xunit;

// BallManager: progress saved and loaded, NEW GAME clearing it (not the user id), tutorials shown once
public class BallManagerTests
{
	[Fact]
	public void ProgressSavedByTheShopIsLoadedOnTheNextRun()
	{
		Host host = Game.Story(1, "tutorialShop", 1, "money", 500, "experience", 150, "userid", "u-1");
		Game.Press(host, "UNLOCK 100");
		Game.Press(host, "[m_ballsTextures_1]");
		Game.Press(host, "NEXT");
		host = new Host();
		Global.Money = Global.Experience = 0;
		BallManager.Instance.Init();
		Assert.Equal(1, Global.Level);
		Assert.Equal(300, Global.Money);
		Assert.Equal(50, Global.Experience);
		Assert.Equal("u-1", Global.UserID);
		Assert.True(BallManager.Instance.UnlockedBalls[BallManager.BALL_ICE]);
		Assert.False(BallManager.Instance.UnlockedBalls[BallManager.BALL_BIG]);
		Assert.Equal(1, BallManager.Instance.AmountBalls[BallManager.BALL_ICE]);
	}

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
		Assert.Equal(-1, PlayerPrefs.GetInt("tutorialShop", -1));
		Assert.Equal("u-2", PlayerPrefs.GetString("userid", "null"));
	}

	[Fact]
	public void TheShopTutorialShowsOnlyTheFirstTime()
	{
		Host host = Game.Story(1);
		Assert.NotNull(WorldEngine.Instance.DialogEngine);
		Assert.True(Game.Shows(host, "SKIP") || Game.Shows(host, "NEXT"));
		host = new Host();
		Global.Level = 1;
		Game.Load(host, WorldEngine.STATE_UPGRADE);
		Assert.Null(WorldEngine.Instance.DialogEngine);
	}
}
