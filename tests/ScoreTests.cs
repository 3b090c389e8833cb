using System.Linq;
using UnityEngine;
using Xunit;

// cInterface.ReportFinalScore: the banner for the share of a wave knocked down, and the extra money
public class ScoreTests
{
	// Survival's wave of ten, knocked down whole by a nuclear: a strike, its extra money, the prize slot machine
	[Fact]
	public void ANuclearKnockingASurvivalWaveOfTenIsAStrike()
	{
		Host host = Game.Survival();
		// Only the wave of ten is left to come.
		GameLevelManager.Instance.Zombies.RemoveAll(z => z.Number != 10);
		Game.Skip(host);
		Game.Press(host, "[m_ballsTextures_6]");
		Game.Play(host);
		PlayTests.Face(host);
		Game.Press(host, "NUCLEAR 1");
		PlayTests.ThrowAndPress(host);
		PlayTests.Until(host, () => Game.Shows(host, "STRIKE X3"));
		Assert.Equal(1, Global.Strikes);
		PlayTests.Until(host, () => host.ScreenLines().Any(l => l.StartsWith("text \"PRESS FOR PRIZE")));
		// 5000$ - 600$ for the nuclear + 10 × 50$ knocked + 2 × 50$ for the strike = 5000$.
		Assert.Equal(5000 - 600 + 10 * 50 + 2 * 50, Global.Money);
	}

	// Survival's MICRO STRIKE prize (a normal ball or a big one): a tap while the big one stands in the reel's window
	// (at the slot area's top, y 240, plus the picture's margin of 4) gives it, and a tap after that changes nothing
	[Fact]
	public void APrizeStoppedByATapGivesTheBallInItsWindowOnce()
	{
		Host host = Game.Survival();
		Game.Skip(host);
		Game.Play(host);
		cInterface face = WorldEngine.Instance.MyInterface;
		for(int i = 0; i < 5; i++)
		{
			// Five knocked down out of five: MICRO STRIKE, whose prize is the slot machine.
			face.AddEnemyKnocked(50, 7, 100);
		}
		face.ReportFinalScore(5, 50, 7);
		PlayTests.Until(host, () =>
		{
			string big = host.ScreenLines().FirstOrDefault(l => l.StartsWith("picture m_ballsTextures_2 "));
			return big != null && host.ScreenLines().Any(l => l.StartsWith("text \"PRESS FOR PRIZE"))
				&& System.Math.Abs(int.Parse(big.Split('(')[1].Split(',', ' ')[1]) - 244) < 25;
		});
		int balls = BallManager.Instance.AmountBalls[BallManager.BALL_BIG];
		host.Click(240, 300);
		Assert.True(Game.Shows(host, "BALL BIG"));
		// A second tap after the prize is given must not give another ball.
		host.Click(240, 300);
		Assert.True(Game.Shows(host, "BALL BIG"));
		Assert.Equal(balls + 1, BallManager.Instance.AmountBalls[BallManager.BALL_BIG]);
	}

	[Theory]
	[InlineData(5, 5, "MICRO STRIKE X1", 1, 0)]
	[InlineData(6, 6, "MINI STRIKE X2", 1, 0)]
	[InlineData(10, 10, "STRIKE X3", 2, 1)]
	[InlineData(15, 15, "MEGA STRIKE X4", 3, 1)]
	[InlineData(20, 20, "ULTRA STRIKE X5", 4, 1)]
	[InlineData(4, 5, "GREAT", 0, 0)]
	[InlineData(3, 6, "GOOD", 0, 0)]
	[InlineData(1, 6, null, 0, 0)]
	public void TheShareKnockedDownGivesTheBannerAndMoney(int _knocked, int _total, string _banner, int _times, int _strikes)
	{
		Host host = Game.Story(1, "tutorialShop", 1, "money", 1000);
		Game.Play(host);
		cInterface face = WorldEngine.Instance.MyInterface;
		const float ANGLE = 7;
		const int MONEY = 50;
		for(int i = 0; i < _knocked; i++)
		{
			face.AddEnemyKnocked(MONEY, ANGLE, 100);
		}
		host.Frames(1);
		// The counter shows the number knocked down before the report.
		Assert.True(Game.Shows(host, "X" + _knocked));
		face.ReportFinalScore(_total, MONEY, ANGLE);
		host.Frames(5);
		foreach(string banner in new string[] { "MICRO STRIKE X1", "MINI STRIKE X2", "STRIKE X3", "MEGA STRIKE X4", "ULTRA STRIKE X5", "GREAT", "GOOD" })
		{
			Assert.Equal(banner == _banner, Game.Shows(host, banner));
		}
		host.Frames(40);
		// The only money added is MONEY × _times. For 10 of 10, 1000 + 50 × 2 = 1100; GREAT, GOOD
		// and no banner add nothing.
		Assert.Equal(1000 + MONEY * _times, Global.Money);
		Assert.Equal(_strikes, Global.Strikes);
	}
}
