using UnityEngine;
using Xunit;

// The levels: a story level's waves shown as they come; survival past its last level; the last story level won
public class LevelTests
{
	[Fact]
	public void AStoryLevelShowsTheWavesLeft()
	{
		Host host = Game.Story(1, "tutorialShop", 1);
		Game.Play(host);
		host.Frames(2);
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
			WorldEngine.Instance.NextLevelSurvival();
			host.Frames(70);
			Assert.Equal(WorldEngine.STATE_RUN, WorldEngine.Instance.State);
		}
		Assert.Equal(4, Global.Level);
		Assert.Equal(new int[] { 20 }, GameLevelManager.Instance.Zombies.ConvertAll(z => z.Number).ToArray());
	}

	// The last level won and left by EXIT: CONTINUE opens the map at that level
	[Fact]
	public void TheLastLevelWonAndLeftContinuesOnItsMap()
	{
		Host host = Game.Story(1, "tutorialShop", 1);
		Game.Play(host);
		GameLevelManager.Instance.Zombies.Clear();
		GameLevelManager.Instance.Survivors.Clear();
		EnemyManager enemies = WorldEngine.Instance.MyGameBoard.EnemyManager;
		enemies.StopPatterns();
		host.Frames(15);
		enemies.ApplyExplosion(enemies.Patterns[0].Leader.transform.position, BallManager.EXPLOSION_DAMAGE_NUCLEAR, 50, Ball.FORCE_BLAST);
		JobTests.Until(host, () => Game.Shows(host, "EXIT"));
		Game.Skip(host);
		Game.Press(host, "NEXT");
		Game.Press(host, "EXIT");
		JobTests.Until(host, () => Engine.CurrentScene == "Menus" && Game.Shows(host, "CREDITS"));
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Game.Press(host, "CONTINUE");
		JobTests.Until(host, () => Game.Shows(host, "RIVERSIDE"));
		Assert.True(Game.Shows(host, "Level-2"));
	}
}
