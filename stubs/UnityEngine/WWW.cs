// Stand-in for Unity 4's UnityEngine.WWW: a real HTTP GET on a background task. So that simulated
// runs repeat exactly, the player loop waits (up to a timeout) for requests in flight before it
// resumes coroutines, so a download always completes within the frame after it started.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static readonly List<Task> s_Pending = new List<Task>();

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task m_Task;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			this.url = url;
			m_Task = Task.Run(Fetch);
			lock (s_Pending)
				s_Pending.Add(m_Task);
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		/// <summary>Null on success, else e.g. "404 Not Found" or the failure's message.</summary>
		public string error { get { return m_Done ? m_Error : null; } }

		async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.GetAsync(url, m_Cancel.Token))
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			finally
			{
				m_Done = true;
			}
		}

		public void Dispose() { m_Cancel.Cancel(); }

		/// <summary>Waits for the requests in flight (10 s at most).</summary>
		internal static void WaitPending()
		{
			Task[] pending;
			lock (s_Pending)
			{
				pending = s_Pending.ToArray();
				s_Pending.Clear();
			}
			if (pending.Length > 0)
				Task.WaitAll(pending, TimeSpan.FromSeconds(10));
		}
	}
}
