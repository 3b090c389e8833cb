// Stands in for the game's highscores web server (ZombieBowling_Insert.php and ZombieBowling_Consult.php):
// a small HTTP server on loopback that stores the scores in a file. It also answers proxy-style requests
// (request line holding the whole URL), so the game reaches it through http_proxy=http://127.0.0.1:PORT.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class HighscoreServer
{
	private TcpListener m_listener;
	private readonly string m_file;
	private readonly List<string[]> m_scores = new List<string[]>(); // name, money, strikes, level, date
	private readonly object m_lock = new object();

	public HighscoreServer(int port, string file)
	{
		m_file = file;
		m_listener = new TcpListener(IPAddress.Loopback, port);
		if (File.Exists(m_file))
		{
			foreach (string line in File.ReadAllLines(m_file))
			{
				string[] fields = line.Split(';');
				if (fields.Length == 5)
					m_scores.Add(fields);
			}
		}
	}

	// The port listened on (useful when started with port 0).
	public int Port
	{
		get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
	}

	public void Start()
	{
		m_listener.Start();
		Task.Run(AcceptLoop);
	}

	public void Stop()
	{
		m_listener.Stop();
	}

	private async Task AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = await m_listener.AcceptTcpClientAsync();
			}
			catch (Exception)
			{
				return; // stopped
			}
			_ = Task.Run(() => Serve(client));
		}
	}

	private void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string requestLine = reader.ReadLine();
				string line;
				while ((line = reader.ReadLine()) != null && line.Length > 0)
				{
					// headers are not needed
				}
				byte[] bytes = Encoding.UTF8.GetBytes(Answer(requestLine));
				string head = "HTTP/1.1 200 OK\r\n"
					+ "Content-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
				stream.Write(Encoding.ASCII.GetBytes(head));
				stream.Write(bytes);
			}
			catch (IOException)
			{
			}
		}
	}

	// Does the page's work (the game's two GETs: Insert and Consult); returns the body.
	private string Answer(string requestLine)
	{
		string path = requestLine.Split(' ')[1];
		Uri uri = new Uri(path.StartsWith("/") ? "http://localhost" + path : path);
		lock (m_lock)
		{
			if (uri.AbsolutePath.EndsWith("ZombieBowling_Insert.php"))
			{
				Dictionary<string, string> query = ParseQuery(uri.Query);
				string[] score = { query["name"], query["money"], query["strikes"], query["level"], DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
				m_scores.Add(score);
				File.AppendAllText(m_file, string.Join(";", score) + "\n");
				return "OK";
			}
			// most money first; equal money: in the order they came
			return string.Join("#", m_scores.OrderByDescending(s => int.Parse(s[1])).Select(s => string.Join(";", s) + ";"));
		}
	}

	private static Dictionary<string, string> ParseQuery(string query)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int equal = pair.IndexOf('=');
			string key = equal < 0 ? pair : pair.Substring(0, equal);
			string value = equal < 0 ? "" : pair.Substring(equal + 1);
			values[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
		}
		return values;
	}
}

static class Program
{
	static void Main(string[] args)
	{
		HighscoreServer server = new HighscoreServer(int.Parse(args[0]), args[1]);
		server.Start();
		Console.WriteLine("listening on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}
}
