using UnityEngine;

public class FadeAlpha : MonoBehaviour
{

	public Renderer rend;
	// Use this for initialization
	void Start ()
	{
		rend = GetComponent<Renderer>();

		//Set the main Color of the Material to red
		rend.material.color = new Color(1, 0,0);
	}
}
