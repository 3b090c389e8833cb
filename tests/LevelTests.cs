using UnityEngine;
using Xunit;

// GameLevelManager: the story level's and the survival level's data; survival moving on a level
public class LevelTests
{
	[Fact]
	public void AStoryLevelGivesItsBallsWavesAndSurvivors()
	{
		Host host = Game.Story(1, "tutorialShop", 1);
		Assert.Equal(1000, GameLevelManager.Instance.Experience);
		Assert.Equal(15, BallManager.Instance.AmountBalls[BallManager.BALL_NORMAL]);
		Assert.Equal(3, GameLevelManager.Instance.Zombies.Count);
		Assert.Equal(2, GameLevelManager.Instance.Survivors.Count);
		Assert.Equal(new int[] { 2, 3, 4 }, GameLevelManager.Instance.Zombies.ConvertAll(z => z.Type).ToArray());
		Game.Play(host);
		host.Frames(2);
		Assert.True(Game.Shows(host, "WAVES LEFT 2"));
		Assert.Single(WorldEngine.Instance.MyGameBoard.EnemyManager.Patterns);
		Assert.Equal(2f, WorldEngine.Instance.MyGameBoard.EnemyManager.Patterns[0].Type);
	}

	[Fact]
	public void SurvivalStartsWithItsFirstLevelAndMovesOn()
	{
		Host host = Game.Survival();
		Assert.Equal(0, Global.Level);
		Assert.Equal(30, BallManager.Instance.AmountBalls[BallManager.BALL_NORMAL]);
		Assert.Equal(3, GameLevelManager.Instance.UnitsGenerationZombies);
		Assert.Equal(1, GameLevelManager.Instance.UnitsGenerationSurvivors);
		Assert.Equal(new int[] { 0, 1 }, GameLevelManager.Instance.Zombies.ConvertAll(z => z.Type).ToArray());
		Game.Play(host);
		WorldEngine.Instance.NextLevelSurvival();
		host.Frames(2);
		Assert.Equal(1, Global.Level);
		Assert.True(Game.Shows(host, "LEVEL 2"));
		Assert.Equal(5, GameLevelManager.Instance.UnitsGenerationZombies);
		Assert.Equal(2, GameLevelManager.Instance.UnitsGenerationSurvivors);
		Assert.Equal(new int[] { 5, 6 }, GameLevelManager.Instance.Zombies.ConvertAll(z => z.Type).ToArray());
		host.Frames(70);
		Assert.Equal(WorldEngine.STATE_RUN, WorldEngine.Instance.State);
		// past the last level of the data, the last one goes on
		WorldEngine.Instance.NextLevelSurvival();
		host.Frames(2);
		Assert.Equal(2, Global.Level);
		Assert.Equal(5, GameLevelManager.Instance.UnitsGenerationZombies);
	}
}
