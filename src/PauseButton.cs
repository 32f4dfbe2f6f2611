using UnityEngine;

/// <summary>
/// Empty behaviour kept as a component slot.
/// </summary>
public class PauseButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

}
