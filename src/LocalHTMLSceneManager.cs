/*
 * Shows a UniWebView that either loads the StreamingAssets file named by fileName or renders the
 * htmlText string. Both paths go through CreateWebView, so repeated calls reuse one WebView object
 * instead of adding new ones.
 */
using UnityEngine;

public class LocalHTMLSceneManager : MonoBehaviour
{
	public string fileName;
	public string htmlText;
	
	public void LoadFromFile() {
		UniWebView webView = this.CreateWebView();
		webView.url = UniWebViewHelper.streamingAssetURLForPath(fileName);
		webView.Load();
		webView.Show();
	}
	
	public void LoadFromText() {
		UniWebView webView = this.CreateWebView();
		webView.LoadHTMLString(htmlText, null);
		webView.Show();
	}
	
	private UniWebView CreateWebView() {
		// An existing object named WebView is reused, and so is its UniWebView component.
		GameObject go = GameObject.Find("WebView");
		if (go == null) {
			go = new GameObject("WebView");
		}
		
		UniWebView webView = go.GetComponent<UniWebView>();
		if (webView == null) {
			webView = go.AddComponent<UniWebView>();
		}
		// The toolbar is switched on every call, including for a reused view.
		webView.toolBarShow = true;
		return webView;
	}
}
