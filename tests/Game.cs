// Test helper: starts the game (play's Host) at a given point, each time with a PlayerPrefs file of its own
// and Global's statics back to their starting values (Engine.Reset doesn't reset them).
//   Game.Menu()                  the main menu, after the logo
//   Game.Story(level, prefs...)  story level `level` in the Engine scene: the shop (level >= 1) or the
//                                presentation (level 0); `prefs` are saved progress, pairs "key", value
//   Game.Survival()              survival in the Engine scene, at the shop
//   Game.Load(host, state)       loads the Engine scene as Global and the prefs are, waits for WorldEngine's state
//   Game.Play(host)              from the shop on to the level running (NEXT, PLAY, dialogs skipped; not level 0,
//                                whose tutorial can't be skipped the first time)
//   Game.Skip(host)              skips the dialog shown over the game, if any
//   Game.Press(host, label)      clicks the button drawn with that label (fails the test if there is none)
//   Game.Tap(host, label)        the same, as a quick tap of three frames
//   Game.Shows(host, text)       whether the last frame drew that text (or a button with that label)
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public static class Game
{
	public static Host Menu()
	{
		Host host = Start();
		host.Frames(180);
		return host;
	}

	public static Host Story(int _level, params object[] _prefs)
	{
		Host host = Start();
		PlayerPrefs.SetInt("level", _level);
		// Pairs are read while both halves exist; a key left without a value is dropped.
		for(int i = 0; i + 1 < _prefs.Length; i += 2)
		{
			// Ints go to SetInt; any other value is cast to string, so a value of another type
			// throws.
			if(_prefs[i + 1] is int)
			{
				PlayerPrefs.SetInt((string)_prefs[i], (int)_prefs[i + 1]);
			}
			else
			{
				PlayerPrefs.SetString((string)_prefs[i], (string)_prefs[i + 1]);
			}
		}
		// Load reads Global.Level as well as the prefs, so both are set.
		Global.Level = _level;
		return Load(host, _level == 0 ? WorldEngine.STATE_PRESENTATION : WorldEngine.STATE_UPGRADE);
	}

	public static Host Survival()
	{
		Host host = Start();
		Global.GameMode = Global.GAME_MODE_SURVIVAL;
		return Load(host, WorldEngine.STATE_UPGRADE);
	}

	// Shop -> presentation -> level dialog -> running
	public static void Play(Host _host)
	{
		// A shop tutorial, when shown, would cover the NEXT button.
		Skip(_host);
		Press(_host, "NEXT");
		_host.Frames(30);
		Press(_host, "PLAY");
		// At most 20 rounds of 15 frames (300 frames), skipping each dialog that comes up, then
		// fails if the level isn't running.
		for(int i = 0; i < 20 && WorldEngine.Instance.State != WorldEngine.STATE_RUN; i++)
		{
			Skip(_host);
			_host.Frames(15);
		}
		Assert.Equal(WorldEngine.STATE_RUN, WorldEngine.Instance.State);
	}

	public static void Press(Host _host, string _label)
	{
		Vector2 at = Button(_host, _label);
		_host.Click(at.x, at.y);
	}

	// A quick player's tap on the button: three frames, not a click's eleven
	public static void Tap(Host _host, string _label)
	{
		Vector2 at = Button(_host, _label);
		UnityEngine.Engine.Tap(at.x, at.y);
		_host.Frames(3);
	}

	private static Vector2 Button(Host _host, string _label)
	{
		string line = _host.ScreenLines().FirstOrDefault(l => l.StartsWith("button \"" + _label + "\""));
		Assert.True(line != null, "no button " + _label + " in:\n" + string.Join("\n", _host.ScreenLines()));
		// The two words after " click " (7 characters) are the button's x and y.
		string[] words = line.Substring(line.IndexOf(" click ") + 7).Split(' ');
		return new Vector2(float.Parse(words[0]), float.Parse(words[1]));
	}

	public static bool Shows(Host _host, string _text)
	{
		return _host.ScreenLines().Any(l => l.StartsWith("text \"" + _text + "\"") || l.StartsWith("button \"" + _text + "\""));
	}

	// Skips a dialog shown over the game, if any (waits for its SKIP button to come in)
	public static void Skip(Host _host)
	{
		WorldEngine world = WorldEngine.Instance;
		// Waits up to 90 frames for SKIP only while a dialog exists; with none it goes on at once.
		for(int i = 0; i < 90 && !Shows(_host, "SKIP") && (world.DialogEngine != null || (world.MyInterface != null && world.MyInterface.MyDialog != null)); i++)
		{
			_host.Frames(1);
		}
		if(Shows(_host, "SKIP"))
		{
			Press(_host, "SKIP");
			_host.Frames(20);
		}
	}

	private static Host Start()
	{
		string prefs = Path.GetTempFileName();
		// GetTempFileName creates the file. Deleting it gives the game a path of its own with no
		// saved progress.
		File.Delete(prefs);
		Environment.SetEnvironmentVariable("ZOMBIE_PREFS", prefs);
		Global.GameMode = Global.GAME_MODE_3_STRIKES;
		Global.Level = Global.LEVEL_TUTORIAL;
		// These statics outlive a scene reload, so every test sets them back itself.
		Global.Money = Global.Experience = Global.InitMoney = Global.InitExperience = Global.Strikes = 0;
		Global.UserID = null;
		Global.City = string.Empty;
		Global.AdvertisingSpace = 0;
		Global.Sound = true;
		Global.AskToGoToMenuState = -1;
		return new Host();
	}

	// Loads the Engine scene (Global.Level, Global.GameMode and the prefs as they are) and waits for the state
	public static Host Load(Host _host, int _state)
	{
		UnityEngine.Engine.LoadScene("Engine");
		// At most 60 frames for the state, then 30 more so its screen is drawn before the caller
		// looks at it.
		for(int i = 0; i < 60 && WorldEngine.Instance.State != _state; i++)
		{
			_host.Frames(1);
		}
		_host.Frames(30);
		Assert.Equal(_state, WorldEngine.Instance.State);
		return _host;
	}
}
