/*
 * Turns on this object's mesh renderer whenever a trigger enters it; nothing here hides it again.
 */
using UnityEngine;

public class ChannelLineController : MonoBehaviour {
	void Start () {

	}


	void Update () {

	}


	void OnTriggerEnter () {
		gameObject.GetComponent<MeshRenderer>().enabled = true;
	}
}
