// Stand-in for the UniWebView plugin: a web view component that loads a page's text (file or HTTP) and tracks whether it is shown; nothing is drawn.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public string url;
	public bool toolBarShow;

	/// <summary>Test hooks: the text of the last loaded page (null while loading or when loading failed) and whether the view is shown.</summary>
	public string loadedContent { get; private set; }
	public bool isShowing { get; private set; }

	static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
	Task<string> loading;

	/// <summary>Reads a file:// url at once; GETs an http(s) one in the background, its text kept by Update once it arrives.</summary>
	public void Load()
	{
		loadedContent = null;
		var uri = new Uri(url);
		loading = uri.IsFile ? Task.FromResult(File.Exists(uri.LocalPath) ? File.ReadAllText(uri.LocalPath) : null) : http.GetStringAsync(uri);
		Update();
	}

	void Update()
	{
		if (loading == null || !loading.IsCompleted) return;
		loadedContent = loading.IsCompletedSuccessfully ? loading.Result : null;
		loading = null;
		if (loadedContent != null) Debug.Log("UniWebView: loaded " + url);
		else Debug.LogWarning("UniWebView: failed to load " + url);
	}

	public void LoadHTMLString(string htmlString, string baseUrl)
	{
		url = baseUrl;
		loading = null;
		loadedContent = htmlString;
		Debug.Log("UniWebView: loaded HTML text");
	}

	public void Show() { isShowing = true; }
}

public static class UniWebViewHelper
{
	/// <summary>The file:// URL of a path under Application.streamingAssetsPath.</summary>
	public static string streamingAssetURLForPath(string path)
	{
		return new Uri(Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, path))).AbsoluteUri;
	}
}
