// Stand-in for UnityEngine's WWW (real HTTP(S) GET/POST in the background, file:// reads at once; see README).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		byte[] data;
		string failure;
		volatile bool finished;

		public WWW(string url) : this(url, null)
		{
		}

		// A file:// read is done at once; HTTP runs in the background.
		public WWW(string url, WWWForm form)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					data = File.ReadAllBytes(url.Substring("file://".Length));
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				finished = true;
				return;
			}
			Interlocked.Increment(ref running);
			Task.Run(() => Fetch(url, form));
		}

		// Downloads not finished yet (see Engine.DownloadsRunning).
		internal static int running;

		internal bool isDone
		{
			get { return finished; }
		}

		// Null while running and on success; a failure never gives made-up data.
		public string error
		{
			get { return finished ? failure : null; }
		}

		public float progress
		{
			get { return finished ? 1f : 0f; }
		}

		public byte[] bytes
		{
			get { return finished && data != null ? data : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		// A new texture at each call, like Unity's.
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				using (HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content()))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			finished = true;
			Interlocked.Decrement(ref running);
		}
	}
}
