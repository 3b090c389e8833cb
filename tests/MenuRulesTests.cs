using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menu's state stack: Escape on the main menu asks EXIT?, and the main menu keeps no page under it
public class MenuRulesTests
{
	private static bool OnMain(Host _host)
	{
		// The main menu draws no BACK; pages over it do.
		return Game.Shows(_host, "HIGHSCORES") && Game.Shows(_host, "CREDITS") && !Game.Shows(_host, "BACK");
	}

	[Fact]
	public void ExitNoReturnsToTheMainMenuThatAsksAgain()
	{
		Host host = Game.Menu();
		host.Run("key escape");
		Assert.True(Game.Shows(host, "EXIT?"));
		// NO must leave the game running and the main menu asking again on the next Escape.
		Game.Press(host, "NO");
		Assert.True(OnMain(host));
		host.Run("key escape");
		Assert.True(Game.Shows(host, "EXIT?"));
		Assert.False(host.Finished);
	}

	// The shop's BACK opens the menu at the map (the game scene let go whole); BACK there goes to the main menu, where Escape asks EXIT? (not the map)
	[Fact]
	public void BackFromTheMapToTheMainMenuKeepsNoPageUnderIt()
	{
		Host host = Game.Story(1, "tutorialShop", 1);
		// Captured from the shop on, so an exception while the game scene is let go shows up here.
		List<string> log = PlayTests.Log();
		Game.Press(host, "BACK");
		PlayTests.Until(host, () => Engine.CurrentScene == "Menus" && Game.Shows(host, "RIVERSIDE"));
		Engine.Output = Console.WriteLine;
		Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
		Game.Press(host, "BACK");
		Assert.True(OnMain(host));
		host.Run("key escape");
		Assert.True(Game.Shows(host, "EXIT?"));
	}
}
