// Stand-in for the Unity engine: a download with .NET's HttpClient; not Unity.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// The GET starts at construction. The shared HttpClient uses HttpClient.DefaultProxy, which
	// honours the standard http_proxy variable. A coroutine that yields a WWW is resumed in the next
	// frame, once the download has finished (the frame waits for it, so runs are repeatable).
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task fetch;
		private byte[] data = new byte[0];
		private string failure;

		public WWW(string url)
		{
			this.url = url;
			fetch = Fetch(url);
		}

		private async Task Fetch(string address)
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(address).ConfigureAwait(false))
				{
					if (response.IsSuccessStatusCode)
					{
						data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					}
					else
					{
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}

		public string url { get; }
		public bool isDone => fetch.IsCompleted;
		public byte[] bytes => isDone && failure == null ? data : new byte[0];
		public int size => bytes.Length;
		public string error => isDone ? failure : null;

		internal void WaitDone()
		{
			fetch.Wait();
		}

		public void Dispose()
		{
		}
	}
}
