using System.Collections;
using System.Collections.Generic;
using BellaRio;
using UnityEngine;

/// <summary>
/// Loads assets from asset bundles under GlobalDataContainer.assetBundlePath; each bundle is
/// downloaded once and kept.
/// </summary>
public class AssetLoader : Singleton<AssetLoader>
{
	public enum AssetType { AudioClip }

	/// <summary>
	/// The asset of the last LoadBundle, null when the bundle or the asset is missing.
	/// </summary>
	public Object loaded;

	private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

	public IEnumerator LoadBundle(AssetType type, string bundle, string resource)
	{
		loaded = null;
		AssetBundle assetBundle;
		if (!bundles.TryGetValue(bundle, out assetBundle)) {
			WWW www = new WWW(GlobalDataContainer.I.assetBundlePath + bundle);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				assetBundle = www.assetBundle;
			} else {
				Debug.LogError("Bundle " + bundle + ": " + www.error);
			}
			www.Dispose();
			if (assetBundle == null) {
				yield break;
			}
			bundles[bundle] = assetBundle;
		}
		switch (type) {
			case AssetType.AudioClip:
				loaded = assetBundle.LoadAsset<AudioClip>(resource);
				break;
		}
	}
}
