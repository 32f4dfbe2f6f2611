using UnityEngine;

/// <summary>
/// The transition edge for show and hide animation.
/// * Top - The web view will slide in or slide out at the top of the screen.
/// * Left - The web view will slide in or slide out at the left of the screen.
/// * Bottom - The web view will slide in or slide out at the bottom of the screen.
/// * Right - The web view will slide in or slide out at the right of the screen.
/// </summary>
public enum UniWebViewTransitionEdge {

	/// <summary>
	/// No edge. There will be no slide in/out effect.
	/// </summary>
	None = 0,
	
	/// <summary>
	/// The top edge. The web view will slide in or slide out at the top of the screen.
	/// </summary>
	Top = 1,
	
	/// <summary>
	/// The left edge. The web view will slide in or slide out at the left of the screen.
	/// </summary>
	Left = 2,
	
	/// <summary>
	/// The bottom edge. The web view will slide in or slide out at the bottom of the screen.
	/// </summary>
	Bottom = 3,
	
	/// <summary>
	/// The right edge. The web view will slide in or slide out at the right of the screen.
	/// </summary>
	Right = 4
}
