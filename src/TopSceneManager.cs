/*
 * Counts down once per second, starting one second after Start and showing 9 down to 0. At zero it
 * activates the webview object and stops repeating.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TopSceneManager : MonoBehaviour {

	public GameObject webview;
    public Text countDownText;



    private int countDown = 10;

    // Use this for initialization
    void Start () {
        InvokeRepeating("Show", 1,1);

    }
	void Show(){

		countDown--;
		countDownText.text = "Show web view in " +countDown +"s";
		if (countDown == 0) {
			webview.SetActive (true);
			CancelInvoke();
		}
	}

}
