// Stand-in for the Unity engine's WWW (not Unity itself): a real HTTP GET on a background task, through the proxy named by
// http_proxy when it is set (HttpClient's default proxy reads http_proxy/https_proxy/no_proxy on Linux).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static readonly HttpClient s_client = new HttpClient() { Timeout = TimeSpan.FromSeconds(20) };
		internal const int FRAMES_TO_ANSWER = 30;	// a yielded WWW's page comes in a second of game time after it was asked for
		internal readonly int m_frame = Engine.FrameCount;
		private readonly Task m_task;
		private volatile bool m_done;
		private string m_text = string.Empty;
		private string m_error;

		public WWW(string url)
		{
			m_task = Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await s_client.GetAsync(url))
					{
						m_text = await response.Content.ReadAsStringAsync();
						if (!response.IsSuccessStatusCode)
							m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					m_error = e.InnerException != null ? e.Message + " " + e.InnerException.Message : e.Message;
				}
				m_done = true;
			});
		}

		public string text { get { return m_done ? m_text : string.Empty; } }
		public string error { get { return m_done ? m_error : null; } }

		// blocks until the request is over (host use, e.g. tests)
		public bool Wait(int milliseconds) { return m_task.Wait(milliseconds) && m_done; }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+"); }
	}
}
