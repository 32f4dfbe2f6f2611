using UnityEngine;

/// <summary>
/// On the main camera: keeps the camera reachable and the screen's aspect ratio class.
/// </summary>
[RequireComponent(typeof(Camera))]
public class GlobalCamera : MonoBehaviour
{
	public enum AspectRatio { a16to9, a5to3, a16to10, a3to2, a4to3 }

	public static GlobalCamera Instance;
	public static AspectRatio aspectnow;

	private static readonly float[] ratios = { 16f / 9f, 5f / 3f, 16f / 10f, 3f / 2f, 4f / 3f };

	void Awake()
	{
		Instance = this;
		// Long side over short side, so portrait and landscape screens map alike.
		float r = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
		int nearest = 0;
		for (int i = 1; i < ratios.Length; i++) {
			if (Mathf.Abs(r - ratios[i]) < Mathf.Abs(r - ratios[nearest])) {
				nearest = i;
			}
		}
		aspectnow = (AspectRatio)nearest;
	}
}
