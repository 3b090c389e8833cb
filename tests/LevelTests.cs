using System.Globalization;
using UnityEngine;
using Xunit;

// The levels: a story level's waves shown as they come; survival past its last level; the last story level won;
// the level data's decimals read alike in every culture
public class LevelTests
{
	[Fact]
	public void AStoryLevelShowsTheWavesLeft()
	{
		Host host = Game.Story(1, "tutorialShop", 1);
		Game.Play(host);
		host.Frames(2);
		// The counter reads 2 while only one wave is on the board.
		Assert.True(Game.Shows(host, "WAVES LEFT 2"));
		Assert.Single(WorldEngine.Instance.MyGameBoard.EnemyManager.Patterns);
	}

	// Past the last level of the data, the last one goes on
	[Fact]
	public void SurvivalPastItsLastLevelGoesOnWithIt()
	{
		Host host = Game.Survival();
		Game.Play(host);
		for(int i = 0; i < 4; i++)
		{
			// Each call moves Global.Level on by one: after four it is 4, past the data's last
			// level.
			WorldEngine.Instance.NextLevelSurvival();
			host.Frames(70);
			Assert.Equal(WorldEngine.STATE_RUN, WorldEngine.Instance.State);
		}
		Assert.Equal(4, Global.Level);
		// Level 4 is played with the last level's waves: one wave of 20.
		Assert.Equal(new int[] { 20 }, GameLevelManager.Instance.Zombies.ConvertAll(z => z.Number).ToArray());
	}

	// The last level (1) played and its only wave blown up: the win panel, its end dialog skipped
	private static Host WonTheLastLevel()
	{
		Host host = Game.Story(1, "tutorialShop", 1);
		Game.Play(host);
		// With nothing left to come and the patterns stopped, the one explosion on the wave
		// already out ends the level.
		GameLevelManager.Instance.Zombies.Clear();
		GameLevelManager.Instance.Survivors.Clear();
		EnemyManager enemies = WorldEngine.Instance.MyGameBoard.EnemyManager;
		enemies.StopPatterns();
		host.Frames(15);
		enemies.ApplyExplosion(enemies.Patterns[0].Leader.transform.position, BallManager.EXPLOSION_DAMAGE_NUCLEAR, 50, Ball.FORCE_BLAST);
		PlayTests.Until(host, () => Game.Shows(host, "EXIT"));
		Game.Skip(host);
		return host;
	}

	// NEXT after the last level: the credits
	[Fact]
	public void TheLastLevelWonGoesOnToTheCredits()
	{
		Host host = WonTheLastLevel();
		// NEXT is pressed only once the end dialog is gone.
		PlayTests.Until(host, () => WorldEngine.Instance.DialogEngine == null);
		Game.Press(host, "NEXT");
		PlayTests.Until(host, () => Engine.CurrentScene == "Menus" && Game.Shows(host, "ALEX MORGAN"));
	}

	// The last level won and left by EXIT: CONTINUE opens the map at that level
	[Fact]
	public void TheLastLevelWonAndLeftContinuesOnItsMap()
	{
		Host host = WonTheLastLevel();
		Game.Press(host, "NEXT");
		Game.Press(host, "EXIT");
		PlayTests.Until(host, () => Engine.CurrentScene == "Menus" && Game.Shows(host, "CREDITS"));
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Game.Press(host, "CONTINUE");
		PlayTests.Until(host, () => Game.Shows(host, "RIVERSIDE"));
		Assert.True(Game.Shows(host, "Level-2"));
	}

	// On a device that writes 2,5 the level file's 2.5 is still 2.5
	[Fact]
	public void TheLevelDataReadsItsDecimalsInAnyCulture()
	{
		// The culture is process-wide. It is restored in finally so the next test doesn't run
		// under de-DE; tests never run in parallel.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Host host = Game.Story(1, "tutorialShop", 1);
			// The level data is replaced before any frame of the reloaded scene runs, so the scene
			// reads this text.
			Engine.LoadScene("Engine");
			WorldEngine.Instance.levelsData[1] = new TextAsset("Level1", "<level level=\"1\" experience=\"1000\" balls=\"15\">"
				+ "<zombie type=\"2\" pattern=\"0\" movement=\"0\" number=\"3\" distance=\"2.5\" speed=\"1.5\" money=\"100\" timeout=\"0.5\"/>"
				+ "<survivor type=\"0\" scare=\"5\" speed=\"2.5\" money=\"200\" timeout=\"1.5\"/></level>");
			PlayTests.Until(host, () => WorldEngine.Instance.State == WorldEngine.STATE_UPGRADE);
			Zombie zombie = GameLevelManager.Instance.Zombies[0];
			Survivior survivor = GameLevelManager.Instance.Survivors[0];
			// Parsed under de-DE's comma decimals, "2.5" would not come out as 2.5.
			Assert.Equal(new float[] { 2.5f, 1.5f, 0.5f, 2.5f, 1.5f }, new float[] { zombie.Distance, zombie.Speed, zombie.Timeout, survivor.Speed, survivor.Timeout });
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
