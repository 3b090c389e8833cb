// Stand-in for the Unity engine's WWW (not Unity itself): a real HTTP GET on a background task, through the proxy named by
// http_proxy when it is set (HttpClient's default proxy reads http_proxy/https_proxy/no_proxy on Linux); loopback goes direct.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { Proxy = new DirectLoopback(HttpClient.DefaultProxy), UseProxy = true }) { Timeout = TimeSpan.FromSeconds(20) };
		internal const int FRAMES_TO_ANSWER = 30;	// a yielded WWW's page comes in a second of game time after it was asked for
		internal readonly int m_frame = Engine.FrameCount;
		private readonly Task m_task;
		private volatile bool m_done;
		private string m_text = string.Empty;
		private string m_error;

		public WWW(string url)
		{
			this.url = url;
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

		public string url { get; private set; }
		public bool isDone { get { return m_done; } }
		public string text { get { return m_done ? m_text : string.Empty; } }
		public string error { get { return m_done ? m_error : null; } }

		// blocks until the request is over (host use, e.g. tests)
		public bool Wait(int milliseconds) { return m_task.Wait(milliseconds) && m_done; }

		private class DirectLoopback : IWebProxy
		{
			private readonly IWebProxy m_proxy;
			public DirectLoopback(IWebProxy proxy) { m_proxy = proxy; }
			public ICredentials Credentials { get { return m_proxy.Credentials; } set { m_proxy.Credentials = value; } }
			public Uri GetProxy(Uri uri) { return m_proxy.GetProxy(uri); }
			public bool IsBypassed(Uri uri) { return uri.IsLoopback || m_proxy.IsBypassed(uri); }
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+"); }
	}
}
