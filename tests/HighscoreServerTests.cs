using System.IO;
using System.Net;
using System.Net.Http;
using Xunit;

// The highscores server stand-in: inserts, the table most money first, a refused insert, the table kept over a restart
public class HighscoreServerTests
{
	private static readonly HttpClient s_client = new HttpClient();

	private static HttpResponseMessage Get(HighscoreServer _server, string _page)
	{
		return s_client.GetAsync("http://127.0.0.1:" + _server.Port + "/" + _page).Result;
	}

	private static string Table(HighscoreServer _server)
	{
		return Get(_server, "ZombieBowling_Consult.php").Content.ReadAsStringAsync().Result;
	}

	[Fact]
	public void ScoresComeBackMostMoneyFirstAndStayAfterARestart()
	{
		string file = Path.GetTempFileName();
		HighscoreServer server = new HighscoreServer(0, file);
		server.Start();
		foreach(string score in new string[] { "name=ANN&money=300&strikes=1&level=2", "name=BOB+B&money=900&strikes=4&level=5", "name=CID&money=500&strikes=2&level=3" })
		{
			Assert.Equal(HttpStatusCode.OK, Get(server, "ZombieBowling_Insert.php?" + score).StatusCode);
		}
		Assert.Equal(HttpStatusCode.BadRequest, Get(server, "ZombieBowling_Insert.php?name=DAN&money=lots&strikes=1&level=1").StatusCode);
		Assert.Equal(HttpStatusCode.BadRequest, Get(server, "ZombieBowling_Insert.php?money=100&strikes=1&level=1").StatusCode);
		string table = Table(server);
		string[] rows = table.Split('#');
		Assert.Equal(3, rows.Length);
		Assert.StartsWith("BOB B;900;4;5;", rows[0]);
		Assert.StartsWith("CID;500;2;3;", rows[1]);
		Assert.StartsWith("ANN;300;1;2;", rows[2]);
		server.Stop();
		server = new HighscoreServer(0, file);
		server.Start();
		Assert.Equal(table, Table(server));
		server.Stop();
		File.Delete(file);
	}
}
