// Stand-in for Unity's asset types (TextAsset, Texture/Texture2D, Sprite, AssetBundle); images keep their size only.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data;

		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }

		public string text { get { return Encoding.UTF8.GetString(data); } }
		public override string ToString() { return text; }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The format and mipmap arguments are ignored here, while Unity's Texture2D keeps them as
		/// its format and mipmap count.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Takes the size from a PNG header; false (texture unchanged) for other data.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!PngSize(data, out w, out h)) return false;
			width = w;
			height = h;
			return true;
		}

		internal static bool PngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
			w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
			h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
			return true;
		}

		internal static Texture2D FromPng(byte[] data, string name)
		{
			var t = new Texture2D(2, 2) { name = name };
			t.LoadImage(data);
			return t;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			// The rect, pivot and pixelsPerUnit are dropped in this stub, whereas Unity's Sprite
			// keeps them as its rect, pivot and pixelsPerUnit.
			return new Sprite { texture = texture };
		}
	}

	/// <summary>A zip whose entries are the assets: .wav AudioClip, .json/.txt TextAsset, .png Texture2D.
	/// Assets are found by entry name without extension, or by full entry path, case-insensitively.</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Null (with an error logged) when the bytes are not a zip.</summary>
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			try
			{
				var bundle = new AssetBundle();
				using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					foreach (var e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						var ms = new MemoryStream();
						using (var s = e.Open()) s.CopyTo(ms);
						var bytes = ms.ToArray();
						string name = Path.GetFileNameWithoutExtension(e.Name);
						Object asset = null;
						switch (Path.GetExtension(e.Name).ToLowerInvariant())
						{
							case ".wav": asset = AudioClip.FromWav(bytes, name); break;
							case ".json": case ".txt": asset = new TextAsset(bytes) { name = name }; break;
							case ".png": asset = Texture2D.FromPng(bytes, name); break;
						}
						if (asset != null) bundle.assets[e.FullName] = asset;
					}
				return bundle;
			}
			catch (Exception ex) when (ex is InvalidDataException || ex is ArgumentException)
			{
				Debug.LogError("AssetBundle: data is not a bundle (" + ex.Message + ")");
				return null;
			}
		}

		Object Find(string name, Type type)
		{
			Object a;
			if (name == null) return null;
			if (assets.TryGetValue(name, out a) && type.IsInstanceOfType(a)) return a;
			return assets.Values.FirstOrDefault(o => type.IsInstanceOfType(o) && string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase));
		}

		public T LoadAsset<T>(string name) where T : Object { return (T)Find(name, typeof(T)); }
	}
}
