using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// A level's begin dialog as the data gives it: a last line that goes on by itself, a word wider than the text box
public class DialogTests
{
	/// <summary>
	/// Each line's `next` goes in as {0} and its text as {1}; the first test's last line has
	/// next="1", the one that goes on by itself.
	/// </summary>
	private const string LINE = "<dialog window=\"1\" character=\"PROTA\" face=\"NORMAL\" sound=\"0\" next=\"{0}\">{1}</dialog>";

	// Level 1 from its shop to its begin dialog, read from these lines
	private static Host Begin(params string[] _lines)
	{
		Host host = Game.Story(1, "tutorialShop", 1);
		// Swapped in after Story has loaded the scene and before PLAY, which opens the begin
		// dialog from this data.
		WorldEngine.Instance.dialog.GetComponent<Dialog>().levelsDataBegin[1] = new TextAsset("Level1Begin", "<list_dialogs>" + string.Concat(_lines) + "</list_dialogs>");
		Game.Press(host, "NEXT");
		host.Frames(30);
		Game.Press(host, "PLAY");
		return host;
	}

	[Fact]
	public void ALastLineThatGoesOnClosesTheDialog()
	{
		Host host = Begin(string.Format(LINE, 0, "Here they come."), string.Format(LINE, 1, "Go!"));
		PlayTests.Until(host, () => Game.Shows(host, "HERE THEY COME."));
		// Capturing starts before NEXT, so an exception thrown while the last line closes the
		// dialog lands in the log.
		List<string> log = PlayTests.Log();
		Game.Press(host, "NEXT");
		PlayTests.Until(host, () => WorldEngine.Instance.State == WorldEngine.STATE_RUN);
		// Output goes back to the console before asserting, so no later test writes into this
		// list.
		Engine.Output = System.Console.WriteLine;
		Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public async Task AWordWiderThanTheBoxGetsALineOfItsOwn()
	{
		string word = new string('W', 60);
		Host host = Begin(string.Format(LINE, 0, "A " + word + " came."));
		// Waited on another task, so a dialog that never draws the word fails after 30 seconds
		// instead of holding the run.
		Task<bool> drawn = Task.Run(() => PlayTests.Wait(host, () => Game.Shows(host, word), 90));
		Assert.True(await Task.WhenAny(drawn, Task.Delay(30000)) == drawn, "the dialog hung");
		Assert.True(await drawn && Game.Shows(host, "A") && Game.Shows(host, "CAME."));
	}
}
