/*
 * On waking, loads the scene named InitScene once, guarded by a per-instance flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToInitScene : MonoBehaviour
{
	private bool enabled = true;
	
	void Awake ()
	{
		if (enabled)
		{
			enabled = false;
			SceneManager.LoadScene("InitScene");
		}
	}
}
