using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The balls with a power, each thrown at level 1's first wave (6 zombies of a heart) as a player does
public class BallTests
{
	private static float Nearest()
	{
		Vector3 player = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position;
		return ZombieTests.Zombies().Min(z => Global.DistanceXZ(z.Character.transform.position, player));
	}

	// A screen point (top-left pixels, above the throw area) where each zombie is seen
	private static Dictionary<Enemy, Vector2> OnScreen()
	{
		Dictionary<Enemy, Vector2> seen = new Dictionary<Enemy, Vector2>();
		// Rows stop before 530 so the throw area is not scanned; the step of 4 gives 133 rows of a
		// quarter of the width.
		for(int y = 0; y < 530; y += 4)
		{
			for(int x = 0; x < Screen.width; x += 4)
			{
				RaycastHit hit;
				// y is flipped because ScreenPointToRay counts pixels from the bottom.
				if(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(x, Screen.height - y, 0)), out hit, Mathf.Infinity))
				{
					Enemy zombie = hit.collider.GetComponent<Enemy>();
					// The scan runs top row first, left to right, so the top-most, then left-most
					// point is kept.
					if(zombie != null && !seen.ContainsKey(zombie))
					{
						seen[zombie] = new Vector2(x, y);
					}
				}
			}
		}
		return seen;
	}

	// Level 1 running with the balls of that kind, picked in the slots, the first wave faced
	private static Host Picked(int _ball, int _amount, string _label)
	{
		Host host = Game.Story(1, "tutorialShop", 1, "tutorialBallExtra", 1, "tutorialBallGuided", 1, "unlockball" + _ball, 1, "amountball" + _ball, _amount);
		Game.Play(host);
		PlayTests.Face(host);
		Game.Press(host, _label + " " + _amount);
		return host;
	}

	[Fact]
	public void ThreeSplitsIceFreezesGuidedKnocksItsTargets()
	{
		// THREE: the press splits it in three
		Host host = Picked(BallManager.BALL_THREE, 1, "THREE");
		host.Drag(240, 700, 240, 300);
		host.Frames(10);
		host.Click(240, 300);
		PlayTests.Until(host, () => Object.FindObjectsOfType(typeof(Ball)).Length == 3, 30);

		// ICE: the wave it reaches slides back and stands frozen, twice; the next ball still reaches it
		host = Picked(BallManager.BALL_ICE, 2, "ICE");
		for(int i = 0; i < 2; i++)
		{
			PlayTests.Wait(host, () => WorldEngine.Instance.MyCamera.Mode == CCamera.MODE_PLAYER, 300);
			float near = Nearest();
			host.Drag(240, 700, 240, 300);
			host.Frames(150);
			Assert.True(Nearest() > near);
		}
		float frozen = Nearest();
		host.Frames(90);
		// >= rather than >, because a frozen zombie stands still and its distance may stay equal
		// over the 90 frames.
		Assert.True(Nearest() >= frozen);
		PlayTests.Wait(host, () => WorldEngine.Instance.MyCamera.Mode == CCamera.MODE_PLAYER, 300);
		Game.Press(host, "NORMAL 15");
		host.Drag(240, 700, 240, 300);
		PlayTests.Until(host, () => ZombieTests.Zombies().Length < 6, 300);

		// GUIDED: the drag picks the zombies it passes over, from the left of the wave to its right, and ends
		// off the wave; the ball knocks them down
		host = Picked(BallManager.BALL_GUIDED, 1, "GUIDED");
		Dictionary<Enemy, Vector2> seen = OnScreen();
		Enemy left = seen.Keys.OrderBy(z => seen[z].x).First(), right = seen.Keys.OrderBy(z => seen[z].x).Last();
		host.Drag(240, 700, seen[left].x, seen[left].y, seen[right].x, seen[right].y - 80, seen[right].x, seen[right].y, 420, 450);
		// Both ends of the wave must lose life within 200 frames.
		PlayTests.Until(host, () => left.Life < 100 && right.Life < 100, 200);
	}
}
