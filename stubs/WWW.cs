// Stand-in for UnityEngine.WWW (engine): a real HTTP GET (HttpClient, through the http_proxy setting) run in the background.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static HttpClient client;
		private static string clientProxy;

		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private volatile bool done;
		private byte[] data = new byte[0];
		private string failure;

		/// <summary>Starts the download at once.</summary>
		public WWW(string url)
		{
			HttpClient http = Client();
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await http.GetAsync(url, cancel.Token))
					{
						data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
						if (!response.IsSuccessStatusCode)
						{
							failure = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				done = true;
			});
		}

		/// <summary>
		/// A client for the http_proxy setting as it is now (read on each request, so a later change
		/// takes effect; HttpClient's default proxy reads it only once).
		/// </summary>
		private static HttpClient Client()
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? string.Empty;
			lock (typeof(WWW))
			{
				if (client == null || proxy != clientProxy)
				{
					clientProxy = proxy;
					client = new HttpClient(new HttpClientHandler { UseProxy = proxy.Length > 0, Proxy = proxy.Length > 0 ? new WebProxy(proxy) : null });
				}
				return client;
			}
		}

		public bool isDone
		{
			get { return done; }
		}

		/// <summary>Null when the download succeeded, else what went wrong.</summary>
		public string error
		{
			get { return done ? failure : null; }
		}

		public byte[] bytes
		{
			get { return done ? data : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
		}

		/// <summary>Stops a download still running.</summary>
		public void Dispose()
		{
			cancel.Cancel();
		}
	}
}
