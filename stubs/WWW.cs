// Stand-in for UnityEngine.WWW (engine): a real HTTP GET (HttpClient, which honours http_proxy) run in the background.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private volatile bool done;
		private byte[] data = new byte[0];
		private string failure;

		/// <summary>Starts the download at once.</summary>
		public WWW(string url)
		{
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await client.GetAsync(url, cancel.Token))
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
