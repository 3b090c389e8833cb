// One test for each thing the game does, played through play's Host as a player would (taps, drags, keys, waits),
// each with a PlayerPrefs file of its own. The game reaches the highscores stand-in through http_proxy, which the
// engine stand-in's WWW reads once, at its first request: so it is set when the test assembly loads, to a port
// where the highscores tests start their server (nothing listens there otherwise: no server); loopback itself goes direct.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayTests
{
	/// <summary>
	/// Picked once, when the class is first used. FreePort lets the port go again, so it is only
	/// likely to stay free until the server takes it.
	/// </summary>
	private static readonly int s_port = FreePort();

	/// <summary>
	/// Runs before any test. The game's WWW reads http_proxy once, at its first request, so setting
	/// it later would miss.
	/// </summary>
	[ModuleInitializer]
	internal static void PointTheGameAtTheHighscores()
	{
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + s_port);
		// Loopback goes direct, not through the proxy port.
		Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
	}

	private static int FreePort()
	{
		// Port 0 lets the system choose a free port.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Runs frames until the condition holds (at most _frames), a little real time each for the network's answers
	internal static bool Wait(Host _host, Func<bool> _done, int _frames)
	{
		for(int i = 0; i < _frames && !_done(); i++)
		{
			_host.Frames(1);
			// Every tenth frame, 1 ms of real time, for an answer from the network to come in.
			if(i % 10 == 0)
			{
				Thread.Sleep(1);
			}
		}
		// Checked again after the last frame, so a condition met on that frame still counts.
		return _done();
	}

	internal static void Until(Host _host, Func<bool> _done, int _frames = 600)
	{
		Assert.True(Wait(_host, _done, _frames), "not reached in:\n" + string.Join("\n", _host.ScreenLines()));
	}

	// Runs the test with the highscores stand-in listening where the game looks for it, on a scores file of its own
	private static void WithServer(IEnumerable<string> _scores, Action<HighscoreServer, string> _test)
	{
		string file = Path.GetTempFileName();
		File.WriteAllLines(file, _scores);
		// The port is the one the proxy variable already points at.
		HighscoreServer server = new HighscoreServer(s_port, file);
		server.Start();
		try
		{
			_test(server, file);
		}
		finally
		{
			// Stopped before its file is deleted.
			server.Stop();
			File.Delete(file);
		}
	}

	private static void Says(Host _host, string _text)
	{
		Until(_host, () => Game.Shows(_host, _text));
	}

	internal static List<string> Log()
	{
		List<string> log = new List<string>();
		// Replaces Engine.Output; callers set it back to Console.WriteLine before asserting.
		Engine.Output = log.Add;
		return log;
	}

	private static bool OnMain(Host _host)
	{
		return Game.Shows(_host, "HIGHSCORES") && Game.Shows(_host, "CREDITS");
	}

	// The logo, then the main menu
	[Fact]
	public void TheLogoThenTheMainMenu()
	{
		Game.Menu();
		// ZOMBIE_PREFS still points at the file Menu used.
		Host host = new Host();	// started again, on the prefs file Game gave
		host.Frames(2);
		// Two frames in, the logo is still up and PLAY is not.
		Assert.Contains("picture m_imageLogo  (0,160 480x480)", host.ScreenLines());
		Assert.False(Game.Shows(host, "PLAY"));
		Until(host, () => Game.Shows(host, "PLAY"), 300);
		Assert.True(Game.Shows(host, "HIGHSCORES") && Game.Shows(host, "CREDITS"));
		Assert.DoesNotContain(host.ScreenLines(), l => l.StartsWith("picture m_imageLogo"));
	}

	// The main menu's sound button, store buttons and version
	[Fact]
	public void TheMainMenusSoundStoresAndVersion()
	{
		Host host = Game.Menu();
		AudioSource music = ((MenusScript)UnityEngine.Object.FindObjectOfType(typeof(MenusScript))).audio;
		Assert.True(Game.Shows(host, "VERSION 1.3"));
		Assert.Equal(1f, music.volume);
		Game.Press(host, "[m_soundOn]");
		Assert.False(Global.Sound);
		Assert.Equal(0f, music.volume);
		Game.Press(host, "[m_soundOff]");
		Assert.Equal(1f, music.volume);
		List<string> log = Log();
		foreach(string store in new string[] { "AppleStore", "GooglePlay", "AmazonStore", "WindowsPhone" })
		{
			Game.Press(host, "[m_icon" + store + "]");
		}
		Engine.Output = Console.WriteLine;
		// One window.open per store button: four.
		Assert.Equal(4, log.Count(l => l.StartsWith("eval: window.open('http")));
		Assert.True(OnMain(host));
	}

	// Escape goes back through the pages, then EXIT? YES quits
	[Fact]
	public void EscapeGoesBackThenExitQuits()
	{
		Host host = Game.Menu();
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Game.Press(host, "NEXT");
		Says(host, "Level-1");
		// Three pages were opened (PLAY, STORY, NEXT), so three Escapes reach the main menu.
		for(int i = 0; i < 3; i++)
		{
			host.Run("key escape");
		}
		Assert.True(OnMain(host));
		host.Run("key escape");
		Assert.True(Game.Shows(host, "EXIT?"));
		Game.Press(host, "YES");
		Assert.True(host.Finished);
	}

	// STORY without progress (the story picture, NEXT, the map); SURVIVAL loads the game
	[Fact]
	public void StoryShowsTheStoryThenTheMapAndSurvivalLoadsTheGame()
	{
		Host host = Game.Menu();
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Assert.Contains(host.ScreenLines(), l => l.StartsWith("picture m_storyGame"));
		Game.Press(host, "NEXT");
		Says(host, "SPRINGFIELD");
		Game.Press(host, "BACK");
		Game.Press(host, "BACK");
		Game.Press(host, "SURVIVAL");
		Until(host, () => Engine.CurrentScene == "Engine" && State == WorldEngine.STATE_UPGRADE);
		Assert.Equal(Global.GAME_MODE_SURVIVAL, Global.GameMode);
	}

	// The map walks the girl to the next city and PLAY loads that level
	[Fact]
	public void TheMapWalksToTheNextCityAndPlaysIt()
	{
		Host host = Game.Menu();
		PlayerPrefs.SetInt("level", 1);
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Game.Press(host, "CONTINUE");
		// The girl's picture line, position included, taken before she walks.
		string girl = host.ScreenLines().First(l => l.StartsWith("picture Girl"));
		Assert.False(Game.Shows(host, "Level-2"));
		Says(host, "RIVERSIDE");
		Assert.True(Game.Shows(host, "Level-2"));
		Assert.NotEqual(girl, host.ScreenLines().First(l => l.StartsWith("picture Girl")));
		Game.Press(host, "PLAY");
		Assert.True(Game.Shows(host, "LOADING..."));
		Until(host, () => Engine.CurrentScene == "Engine" && State == WorldEngine.STATE_UPGRADE);
		Assert.Equal(1, Global.Level);
	}

	// The highscores table fetched from the server, scrolled by its arrows and a drag; no server, no table;
	// left before the answer, a game still loads
	[Fact]
	public void HighscoresShowTheServersTableAndScroll()
	{
		Host host = Game.Menu();
		// Nine scores, P1 with 999 down to P9 with 991, so P1 ranks first and P9 last.
		WithServer(Enumerable.Range(1, 9).Select(i => "P" + i + ";" + (1000 - i) + ";0;0;2024-01-01"), (server, file) =>
		{
			Game.Press(host, "HIGHSCORES");
			Until(host, () => Game.Shows(host, "1. P1"));
			// The ninth row starts below the shown part of the table.
			Assert.False(Game.Shows(host, "9. P9"));
			string top = host.ScreenLines().First(l => l.StartsWith("text \"1. P1\""));
			Game.Press(host, "[m_arrowDown]");
			Assert.NotEqual(top, host.ScreenLines().FirstOrDefault(l => l.StartsWith("text \"1. P1\"")));
			// Dragged 300 pixels up to scroll the table toward its end.
			host.Drag(240, 550, 240, 250);
			Until(host, () => Game.Shows(host, "9. P9"), 120);
			// dragged back a little, the down arrow goes to the end of the table and no further
			string last = host.ScreenLines().First(l => l.StartsWith("text \"9. P9\""));
			host.Drag(240, 300, 240, 350);
			Game.Press(host, "[m_arrowDown]");
			Assert.Equal(last, host.ScreenLines().First(l => l.StartsWith("text \"9. P9\"")));
			// At the end of the table the down arrow is no longer drawn.
			Assert.False(Game.Shows(host, "[m_arrowDown]"));
		});
		// The server is stopped, so this request fails and the game logs the failure.
		List<string> log = Log();
		Game.Press(host, "BACK");
		Game.Press(host, "HIGHSCORES");
		Until(host, () => log.Any(l => l.StartsWith("Error consulting")));
		Engine.Output = Console.WriteLine;
		host.Frames(5);
		Assert.False(Game.Shows(host, "1. P1"));
		// left before its answer came (in a second) and a game started: the answer that comes while it loads doesn't stop it
		Game.Press(host, "BACK");
		// Three-frame taps get from HIGHSCORES into survival before the answer comes.
		Game.Tap(host, "HIGHSCORES");
		Game.Tap(host, "BACK");
		Game.Tap(host, "PLAY");
		Game.Tap(host, "SURVIVAL");
		Until(host, () => Engine.CurrentScene == "Engine" && State == WorldEngine.STATE_UPGRADE);
	}

	// The credits' four entries open their pages
	[Fact]
	public void CreditsOpenTheirPages()
	{
		Host host = Game.Menu();
		Game.Press(host, "CREDITS");
		List<string> buttons = host.ScreenLines().Where(l => l.StartsWith("button") && !l.StartsWith("button \"BACK\"")).ToList();
		Assert.Equal(4, buttons.Count);
		List<string> log = Log();
		foreach(string button in buttons)
		{
			string[] words = button.Substring(button.IndexOf(" click ") + 7).Split(' ');
			host.Click(float.Parse(words[0]), float.Parse(words[1]));
		}
		Engine.Output = Console.WriteLine;
		// Distinct: the four entries open four different pages.
		Assert.Equal(4, log.Where(l => l.StartsWith("eval: window.open('http")).Distinct().Count());
	}

	private static int State
	{
		get { return WorldEngine.Instance.State; }
	}

	// Once the camera is back on the player and the zombies go on, turns to the nearest wave with the arrow buttons,
	// until the player stands ready to throw
	internal static void Face(Host _host)
	{
		GameBoard board = WorldEngine.Instance.MyGameBoard;
		// Up to 300 frames, then goes on whether or not reached; 45 more frames let the arrow
		// buttons come in.
		Wait(_host, () => WorldEngine.Instance.MyCamera.Mode == CCamera.MODE_PLAYER && board.EnemyManager.State == EnemyManager.STATE_IDLE, 300);
		_host.Frames(45);
		// At most three turns, stopping once no arrow is drawn.
		for(int i = 0; i < 3 && (Game.Shows(_host, "[m_arrowLeft]") || Game.Shows(_host, "[m_arrowRight]")); i++)
		{
			Game.Press(_host, Game.Shows(_host, "[m_arrowLeft]") ? "[m_arrowLeft]" : "[m_arrowRight]");
			_host.Frames(60);
		}
		Wait(_host, () => board.MyPlayer.State == Player.STATE_IDLE, 30);
	}

	// Throws the ball picked straight ahead and presses the screen when it knocks a zombie down: a bomb or nuclear explodes
	internal static void ThrowAndPress(Host _host)
	{
		GameBoard board = WorldEngine.Instance.MyGameBoard;
		// A drag up from the screen's bottom throws the ball picked.
		_host.Drag(240, 700, 240, 300);
		if(Wait(_host, () => board.MyBall != null, 60))
		{
			// Waits until the ball is gone or some enemy is down; the click after that explodes a
			// bomb or nuclear.
			Until(_host, () => board.MyBall == null || UnityEngine.Object.FindObjectsOfType(typeof(Enemy)).Any(z => ((Enemy)z).State == Enemy.STATE_DOWN), 150);
			_host.Click(240, 300);
		}
	}

	// Level 0 from its presentation through the turning and throwing tutorial
	private static void Tutorial(Host _host)
	{
		Says(_host, "PLAY");
		Game.Press(_host, "PLAY");
		Says(_host, "ZOMBIES! THEY ARE COMING FOR US!");
		Game.Press(_host, "NEXT");
		Says(_host, "KNOCK THEM DOWN WITH YOUR BOWLING BALLS.");
		Game.Press(_host, "NEXT");
		Says(_host, "DRAG IN THE UPPER SCREEN TO TURN.");
		// A drag across the upper screen turns the player.
		_host.Drag(100, 200, 350, 200);
		Says(_host, "NOW DRAG UP FROM THE BOTTOM TO THROW A BALL.");
		_host.Drag(240, 700, 240, 300);
		Says(_host, "GREAT! NOW STOP THEM ALL!");
		Game.Press(_host, "NEXT");
	}

	// Level 0 from its presentation to the win panel with its end dialog
	private static void WinTutorial(Host _host)
	{
		Tutorial(_host);
		Face(_host);
		_host.Drag(240, 700, 240, 300);
		Says(_host, "KEEP THE ZOMBIES AWAY FROM ME AND I WILL PAY");
		Game.Press(_host, "NEXT");
		Face(_host);
		_host.Drag(240, 700, 240, 300);
		Says(_host, "WELL DONE! THE CITY IS SAFE FOR NOW.");
		Assert.Equal(WorldEngine.STATE_WIN, State);
	}

	// The shop (its loading from the map is tested with the map): its tutorial, money and experience, unlock and buy, BACK to the map
	[Fact]
	public void TheShopUnlocksAndSellsThenGoesBackToTheMap()
	{
		// 400 experience unlocks the ball and buying it costs 300$: 900 - 400 = 500 experience,
		// 1000 - 300 = 700$.
		Host host = Game.Story(1, "money", 1000, "experience", 900);
		Says(host, "BUY BALLS WITH MONEY. UNLOCK NEW BALLS WITH");
		Game.Skip(host);
		Assert.True(Game.Shows(host, "MONEY 1000$") && Game.Shows(host, "EXPERIENCE 900"));
		Game.Press(host, "UNLOCK 400");
		Game.Press(host, "[m_ballsTextures_3]");
		Assert.True(Game.Shows(host, "MONEY 700$") && Game.Shows(host, "EXPERIENCE 500"));
		Game.Press(host, "BACK");
		Until(host, () => Engine.CurrentScene == "Menus" && Game.Shows(host, "RIVERSIDE"));
	}

	// The presentation (story and survival), PLAY on to the level's dialog
	[Fact]
	public void ThePresentationNamesTheLevelThenItsDialog()
	{
		Host host = Game.Menu();
		PlayerPrefs.SetInt("level", 1);
		PlayerPrefs.SetInt("tutorialShop", 1);
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Game.Press(host, "CONTINUE");
		Says(host, "RIVERSIDE");
		Game.Press(host, "PLAY");
		Until(host, () => Game.Shows(host, "SHOP"));
		Game.Press(host, "NEXT");
		Says(host, "RIVERSIDE");
		Assert.True(Game.Shows(host, "Level-2"));
		Game.Press(host, "PLAY");
		Says(host, "HERE THEY MARCH IN SQUARES AND ZIGZAGS. AIM WELL!");
		host = Game.Survival();
		Game.Skip(host);
		Game.Press(host, "NEXT");
		Says(host, "SURVIVAL");
	}

	// The tutorial level teaches turning and throwing, then the survivor's tutorial
	[Fact]
	public void TheTutorialTeachesTurningAndThrowing()
	{
		Host host = Game.Story(0);
		Tutorial(host);
		Face(host);
		host.Drag(240, 700, 240, 300);
		Says(host, "KEEP THE ZOMBIES AWAY FROM ME AND I WILL PAY");
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialBasic", -1));
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialSurvivor", -1));
	}

	// Turning, facing the wave, a bomb picked in the slots, thrown and exploded: the wave's six zombies die, 100$ each
	[Fact]
	public void ABombThrownAtTheWaveKillsItsZombies()
	{
		// Same unlock and buy as the shop test, so the money is 700$ when the level starts.
		Host host = Game.Story(1, "tutorialShop", 1, "tutorialBallExtra", 1, "money", 1000, "experience", 900);
		Game.Press(host, "UNLOCK 400");
		Game.Press(host, "[m_ballsTextures_3]");
		Game.Play(host);
		Player player = WorldEngine.Instance.MyGameBoard.MyPlayer;
		float angle = player.RotationAngle;
		host.Drag(240, 200, 400, 200);
		Assert.NotEqual(angle, player.RotationAngle);
		Face(host);
		Game.Press(host, "BOMB 1");
		ThrowAndPress(host);
		// >= because other earnings may come on top of the six zombies' 600$.
		Until(host, () => Global.Money >= 700 + 6 * 100, 300);
		// The one bomb bought was thrown.
		Assert.Equal(0, BallManager.Instance.AmountBalls[BallManager.BALL_EXPLODE]);
		Assert.True(Game.Shows(host, Global.Money + "$"));
	}

	// Pause by the button and Escape, RESUME, the in-game sound, EXIT to the menu
	[Fact]
	public void PauseResumesAndExits()
	{
		Host host = Game.Story(1, "tutorialShop", 1);
		Game.Play(host);
		Game.Press(host, "[m_pause]");
		Assert.Equal(WorldEngine.STATE_PAUSE, State);
		Says(host, "RESUME");
		Assert.True(Game.Shows(host, "RETRY") && Game.Shows(host, "EXIT"));
		Game.Press(host, "RESUME");
		Until(host, () => State == WorldEngine.STATE_RUN);
		host.Run("key escape");
		Assert.Equal(WorldEngine.STATE_PAUSE, State);
		host.Run("key escape");
		Assert.Equal(WorldEngine.STATE_RUN, State);
		Game.Press(host, "[m_soundOn]");
		Assert.False(Global.Sound);
		Game.Press(host, "[m_pause]");
		Says(host, "EXIT");
		Game.Press(host, "EXIT");
		Until(host, () => Engine.CurrentScene == "Menus" && OnMain(host));
	}

	// The tutorial level won: the win panel and end dialog, NEXT saves and goes to the next level's map
	[Fact]
	public void WinningGoesToTheNextLevelsMap()
	{
		Host host = Game.Story(0);
		WinTutorial(host);
		Game.Press(host, "NEXT");
		host.Frames(60);
		Assert.False(Game.Shows(host, "WELL DONE! THE CITY IS SAFE FOR NOW."));
		Game.Press(host, "NEXT");
		Until(host, () => Engine.CurrentScene == "Menus" && Game.Shows(host, "RIVERSIDE"));
		Assert.Equal(1, PlayerPrefs.GetInt("level", 0));
	}

	// Survival lost: the lose panel, the score submitted by name, RANKING shows it in the table
	[Fact]
	public void LosingInSurvivalSubmitsTheScore()
	{
		Host host = Game.Survival();
		Game.Play(host);
		// Nothing is thrown, so survival is lost by itself; up to 4000 frames.
		Until(host, () => State == WorldEngine.STATE_LOSE, 4000);
		Says(host, "YOUR SCORE " + Global.Money);
		Assert.True(Game.Shows(host, "RETRY") && Game.Shows(host, "EXIT"));
		WithServer(new string[0], (server, file) =>
		{
			host.Run("type ZED");
			Game.Press(host, "SUBMIT");
			Says(host, "RANKING");
			// The score file's line starts with the typed name and the score.
			Assert.StartsWith("ZED;" + Global.Money + ";", File.ReadAllText(file));
			Game.Press(host, "RANKING");
			Until(host, () => Engine.CurrentScene == "Menus" && Game.Shows(host, "1. ZED"));
		});
	}

	// Survival: 5000$, nuclear balls clear its first level: "LEVEL 2" and the next begins.
	// Waves may come from two sides at once and win now and then: that run is lost, and the level is played again
	[Fact]
	public void SurvivalMovesOnWhenALevelIsCleared()
	{
		Host host = null;
		bool cleared = false;
		// At most three runs, each on a fresh game.
		for(int run = 0; run < 3 && !cleared; run++)
		{
			host = Game.Survival();
			cleared = ClearSurvivalLevel(host);
		}
		Assert.True(cleared);
		Assert.Equal(1, Global.Level);
		Until(host, () => State == WorldEngine.STATE_RUN && WorldEngine.Instance.MyGameBoard.EnemyManager.Patterns.Count > 0);
	}

	private static bool ClearSurvivalLevel(Host _host)
	{
		Game.Skip(_host);
		Assert.True(Game.Shows(_host, "MONEY 5000$"));
		// Eight nuclear balls bought out of the 5000$.
		for(int i = 0; i < 8; i++)
		{
			Game.Press(_host, "[m_ballsTextures_6]");
		}
		Game.Play(_host);
		bool cleared = false;
		for(int i = 0; i < 20 && !cleared && State != WorldEngine.STATE_LOSE; i++)
		{
			Face(_host);
			string nuclear = _host.ScreenLines().FirstOrDefault(l => l.StartsWith("button \"NUCLEAR"));
			if(nuclear != null)
			{
				// Pressed by its label as drawn (e.g. "NUCLEAR 8"), since the count in it goes
				// down.
				Game.Press(_host, nuclear.Split('"')[1]);
			}
			ThrowAndPress(_host);
			cleared = Wait(_host, () => Game.Shows(_host, "LEVEL 2"), 200);
		}
		return cleared;
	}

	// Progress kept: the tutorial level won and left, the next run continues at the next level's shop;
	// a ball unlocked and bought there is kept for the run after
	[Fact]
	public void ProgressIsKeptForTheNextRun()
	{
		Host host = Game.Story(0);
		WinTutorial(host);
		Game.Press(host, "NEXT");
		host.Frames(60);
		Game.Press(host, "EXIT");
		Until(host, () => Engine.CurrentScene == "Menus" && OnMain(host));
		// A new Host on the same prefs file stands for the next run.
		host = new Host();
		host.Frames(180);
		Game.Press(host, "PLAY");
		Game.Press(host, "STORY");
		Game.Press(host, "CONTINUE");
		Says(host, "RIVERSIDE");
		Game.Press(host, "PLAY");
		Until(host, () => Engine.CurrentScene == "Engine" && Game.Shows(host, "SHOP"));
		Assert.True(Game.Shows(host, "MONEY 1000$") && Game.Shows(host, "EXPERIENCE 900"));
		Game.Skip(host);
		Game.Press(host, "UNLOCK 100");
		Game.Press(host, "[m_ballsTextures_1]");
		Game.Press(host, "NEXT");
		// The new Host and Init read the balls back from the saved prefs.
		host = new Host();
		BallManager.Instance.Init();
		Assert.True(BallManager.Instance.UnlockedBalls[BallManager.BALL_ICE]);
		Assert.False(BallManager.Instance.UnlockedBalls[BallManager.BALL_BIG]);
		Assert.Equal(1, BallManager.Instance.AmountBalls[BallManager.BALL_ICE]);
	}
}
