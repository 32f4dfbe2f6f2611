// Stand-in for UnityEngine.Resources: assets read from the Resources/ folder next to the running assemblies.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static string Root => Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location) ?? AppContext.BaseDirectory, "Resources");

		/// <summary>TextAsset from &lt;path&gt;.json or .txt, AudioClip from &lt;path&gt;.wav; null when missing or of another type.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			var basePath = Path.Combine(Root, path);
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				foreach (var ext in new[] { ".json", ".txt" })
					if (File.Exists(basePath + ext))
						return new TextAsset(File.ReadAllText(basePath + ext)) { name = Path.GetFileName(path) };
			if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip)) && File.Exists(basePath + ".wav"))
				return AudioClip.FromWav(File.ReadAllBytes(basePath + ".wav"), Path.GetFileName(path));
			return null;
		}
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
