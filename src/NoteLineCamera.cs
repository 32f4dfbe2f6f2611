using UnityEngine;

public class NoteLineCamera : MonoBehaviour {

    Camera camera;

	// Use this for initialization
	void Start () {
        camera = GetComponent<Camera>();
        // Copies the main camera's view, then draws only the NoteLine layer on top of it.
        camera.CopyFrom(Camera.main);
        camera.cullingMask = 1 << LayerMask.NameToLayer("NoteLine");
        // Clearing depth only keeps the main camera's image underneath.
        camera.clearFlags = CameraClearFlags.Depth;
    }

	// Update is called once per frame
	void Update () {
	
	}
}
