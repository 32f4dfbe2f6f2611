/*
 * Reveals a UI Text one character at a time, waiting interval seconds between characters. Every
 * Play replays the text captured on the first call.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UITextTypeWriter : MonoBehaviour 
{
	Text txt;
	string story;
	public float interval = 0.05f;

	void Start(){
		txt = GetComponent<Text>();
		story = "";
	}

	public void Play()
	{
		if (story == "")
		{
			story = txt.text;	
		}

		txt.text = "";
		StartCoroutine("PlayText");
	}

	IEnumerator PlayText()
	{
		foreach (char c in story)
		{
			txt.text += c;
			yield return new WaitForSeconds (interval);
		}
	}
}
