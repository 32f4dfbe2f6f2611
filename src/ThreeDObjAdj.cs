/*
 * Places this object at one of five inspector-set local positions, chosen once at start by the
 * aspect ratio GlobalCamera reports.
 */
using UnityEngine;

public class ThreeDObjAdj : MonoBehaviour {

	public Vector3 a16to9Pos;
	public Vector3 a5to3Pos;
	public Vector3 a16to10Pos;
	public Vector3 a3to2Pos;
	public Vector3 a4to3Pos;

	// Use this for initialization
	void Start () {
		GlobalCamera.AspectRatio aspn = GlobalCamera.aspectnow;
		Debug.Log(aspn);
		// Any other ratio value leaves the position as set in the scene.
		switch(aspn) {
			case GlobalCamera.AspectRatio.a16to9:
				this.gameObject.transform.localPosition = a16to9Pos;
				break;
			case GlobalCamera.AspectRatio.a5to3:
				this.gameObject.transform.localPosition = a5to3Pos;
				break;
			case GlobalCamera.AspectRatio.a16to10:
				this.gameObject.transform.localPosition = a16to10Pos;
				break;
			case GlobalCamera.AspectRatio.a3to2:
				this.gameObject.transform.localPosition = a3to2Pos;
				break;
			case GlobalCamera.AspectRatio.a4to3:
				this.gameObject.transform.localPosition = a4to3Pos;
				break;
		}
	}
}
