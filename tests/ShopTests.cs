/*
 * Each test starts a level with given starting values, presses shop buttons by their shown text or
 * by a ball's picture name, and checks money and experience in Global and the counts and unlocks
 * in BallManager.
 */
using UnityEngine;
using Xunit;

// The shop: no ball without its price, no unlock without its experience, CLEAR back to the level's values
public class ShopTests
{
	/// <summary>
	/// Presses the button named by the ball's picture in brackets, as in [m_ballsTextures_6].
	/// </summary>
	private static void PressBall(Host _host, int _ball)
	{
		Game.Press(_host, "[m_ballsTextures_" + _ball + "]");
	}

	[Fact]
	public void BuyingNeedsTheMoneyAndUnlockingTheExperience()
	{
		Host host = Game.Story(1, "tutorialShop", 1, "money", 150, "experience", 150, "unlockball1", 1);
		Assert.False(Game.Shows(host, "200$"));
		PressBall(host, BallManager.BALL_ICE);
		Assert.Equal(150, Global.Money);
		Assert.Equal(0, BallManager.Instance.AmountBalls[BallManager.BALL_ICE]);
		Assert.False(Game.Shows(host, "UNLOCK 200"));
		PressBall(host, BallManager.BALL_BIG);
		Assert.False(BallManager.Instance.UnlockedBalls[BallManager.BALL_BIG]);
		Assert.Equal(150, Global.Experience);
	}

	[Fact]
	public void ClearRestoresTheLevelsValues()
	{
		Host host = Game.Story(1, "tutorialShop", 1, "money", 1000, "experience", 150, "amountball2", 2);
		Game.Press(host, "UNLOCK 100");
		PressBall(host, BallManager.BALL_ICE);
		PressBall(host, BallManager.BALL_ICE);
		// The unlock and the two ice balls together took 400 of the 1000.
		Assert.Equal(600, Global.Money);
		Game.Press(host, "CLEAR");
		Assert.Equal(1000, Global.Money);
		Assert.Equal(150, Global.Experience);
		Assert.False(BallManager.Instance.UnlockedBalls[BallManager.BALL_ICE]);
		Assert.Equal(0, BallManager.Instance.AmountBalls[BallManager.BALL_ICE]);
		// CLEAR goes back to the level's values: the 2 big balls from amountball2, 15 normal ones,
		// and 1000 money, which is also stored under the money key.
		Assert.Equal(2, BallManager.Instance.AmountBalls[BallManager.BALL_BIG]);
		Assert.Equal(15, BallManager.Instance.AmountBalls[BallManager.BALL_NORMAL]);
		Assert.Equal(1000, PlayerPrefs.GetInt("money", 0));
		Assert.True(Game.Shows(host, "UNLOCK 100"));
	}

	[Fact]
	public void SurvivalHasEveryBallUnlocked()
	{
		Host host = Game.Survival();
		Game.Skip(host);
		Assert.DoesNotContain(host.ScreenLines(), l => l.StartsWith("picture m_lock"));
	}
}
