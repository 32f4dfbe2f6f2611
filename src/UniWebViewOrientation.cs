using UnityEngine;

/// <summary>
/// The orientation type for a UniWebView.
/// </summary>
public enum UniWebViewOrientation {
	/// <summary>
	/// The portrait orientation of UniWebView. Use this if you want UniWebView show in the portrait orientation.
	/// </summary>
	Portrait = 0,
	
	/// <summary>
	/// The landscape orientation of UniWebView. Use this if you want UniWebView show in the landscape orientation.
	/// </summary>
	LandScape = 1
}
