/*
 * Tests run story level 1 with 1000 money, throw balls by dragging up from the screen's bottom or
 * call EnemyManager directly, and check zombie lives, money and the player's and world's states.
 * Zombies are counted as the Enemy objects left in the scene, so each death lowers the count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Zombies and survivors in a running story level (level 1: first wave of 6 zombies with a heart each, 100$ each)
public class ZombieTests
{
	private static EnemyManager Enemies
	{
		get { return WorldEngine.Instance.MyGameBoard.EnemyManager; }
	}

	internal static Enemy[] Zombies()
	{
		return Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().ToArray();
	}

	// Faces the wave and throws a normal ball straight ahead; waits for its run to end
	private static void Throw(Host _host)
	{
		PlayTests.Face(_host);
		_host.Drag(240, 700, 240, 300);
		// Waits up to 60 frames for the ball to appear, then up to 200 for it to go.
		PlayTests.Wait(_host, () => WorldEngine.Instance.MyGameBoard.MyBall != null, 60);
		PlayTests.Wait(_host, () => WorldEngine.Instance.MyGameBoard.MyBall == null, 200);
	}

	private static Host Running()
	{
		Host host = Game.Story(1, "tutorialShop", 1, "money", 1000);
		Game.Play(host);
		host.Frames(30);
		return host;
	}

	[Fact]
	public void AKnockedZombieLosesAHeartAndDiesWithoutHearts()
	{
		Host host = Running();
		foreach(Enemy zombie in Zombies())
		{
			// At 200 a knock costs one heart of 100 and leaves the zombie alive, so no money is
			// paid and all 6 remain.
			zombie.Life = 200;
		}
		Throw(host);
		Enemy[] knocked = Zombies().Where(z => z.Life < 200).ToArray();
		Assert.NotEmpty(knocked);
		Assert.All(knocked, z => Assert.Equal(100, z.Life));
		Assert.Equal(1000, Global.Money);
		host.Frames(60);
		Assert.Equal(6, Zombies().Length);
		foreach(Enemy zombie in knocked)
		{
			// At 100 the next knock empties their hearts; each death pays 100, so 2 deaths give
			// 1200.
			zombie.Life = 100;
		}
		host.Frames(90);
		Throw(host);
		host.Frames(60);
		int dead = 6 - Zombies().Length;
		Assert.True(dead > 0);
		Assert.Equal(1000 + 100 * dead, Global.Money);
	}

	[Fact]
	public void NoBallIsThrownWithoutBallsLeft()
	{
		Host host = Running();
		// With no normal balls the drag throws nothing and the player stays idle.
		BallManager.Instance.AmountBalls[BallManager.BALL_NORMAL] = 0;
		PlayTests.Face(host);
		host.Drag(240, 700, 240, 300);
		host.Frames(30);
		Assert.Null(WorldEngine.Instance.MyGameBoard.MyBall);
		Assert.Equal(Player.STATE_IDLE, WorldEngine.Instance.MyGameBoard.MyPlayer.State);
	}

	[Fact]
	public void AWaveKilledEndsItsPatternAndTheLastOneWins()
	{
		Host host = Running();
		Pattern wave = Enemies.Patterns.Single();
		// Emptying the level's zombie list and stopping the patterns keeps new zombies from
		// coming, so the single nuclear blast at the first zombie is expected to kill the whole
		// wave.
		GameLevelManager.Instance.Zombies.Clear();
		Enemies.StopPatterns();
		host.Frames(15);
		Enemies.ApplyExplosion(Zombies()[0].Character.transform.position, BallManager.EXPLOSION_DAMAGE_NUCLEAR, 50, Ball.FORCE_BLAST);
		host.Frames(120);
		Assert.Empty(Zombies());
		Assert.DoesNotContain(wave, Enemies.Patterns);
		// a survivor still to come: no victory yet
		host.Frames(60);
		Assert.Equal(WorldEngine.STATE_RUN, WorldEngine.Instance.State);
		GameLevelManager.Instance.Survivors.Clear();
		host.Frames(150);
		Assert.Equal(WorldEngine.STATE_WIN, WorldEngine.Instance.State);
	}

	[Fact]
	public void ASurvivorReachingThePlayerPaysItsMoney()
	{
		Host host = Running();
		// InitialAngle is in radians; adding 180 degrees puts the survivor opposite the wave, so
		// 30 turns into 210. Reaching the player pays its 200, giving 1200.
		float away = (Enemies.Patterns[0].InitialAngle * Mathf.Rad2Deg + 180) % 360;
		Enemies.AddSurvivor(0, 5, 10, away, 200);
		Survivor survivor = Enemies.Survivors.Single();
		for(int i = 0; i < 300 && Enemies.Survivors.Count > 0; i++)
		{
			host.Frames(1);
		}
		Assert.Empty(Enemies.Survivors);
		Assert.Equal(1200, Global.Money);
	}

	[Fact]
	public void AScaredSurvivorFleesWithoutPaying()
	{
		Host host = Running();
		// Placed at the wave's own angle, the survivor turns scared, then escapes, and leaves the
		// list without paying.
		float near = Enemies.Patterns[0].InitialAngle * Mathf.Rad2Deg;
		Enemies.AddSurvivor(0, 1, 10, near, 200);
		Survivor survivor = Enemies.Survivors.Single();
		host.Frames(40);
		Assert.Equal(Survivor.STATE_SCARED, survivor.State);
		host.Frames(40);
		Assert.Equal(Survivor.STATE_ESCAPE, survivor.State);
		for(int i = 0; i < 300 && Enemies.Survivors.Count > 0; i++)
		{
			host.Frames(1);
		}
		Assert.Empty(Enemies.Survivors);
		Assert.Equal(1000, Global.Money);
	}
}
