// Stand-in for Unity's WWW: a real HTTP GET through HttpClient (honouring http_proxy), waited on as a yield instruction.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		byte[] data = new byte[0];
		string err;
		AssetBundle bundle;

		public WWW(string url)
		{
			Task.Run(() => Fetch(url));
		}

		async Task Fetch(string url)
		{
			try
			{
				using (var res = await client.GetAsync(url, cancel.Token))
				{
					data = await res.Content.ReadAsByteArrayAsync(cancel.Token);
					if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) { err = e is OperationCanceledException ? "Aborted" : e.Message; }
			done = true;
		}

		public override bool keepWaiting { get { return !done; } }
		/// <summary>Null on success; the status ("404 Not Found") or the failure's message otherwise.</summary>
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }

		/// <summary>A new texture sized from the PNG header (8x8 when the data is no PNG).</summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		public AssetBundle assetBundle
		{
			get { return bundle ?? (bundle = done && err == null ? AssetBundle.LoadFromMemory(data) : null); }
		}

		public void Dispose() { if (!done) cancel.Cancel(); }
	}
}
