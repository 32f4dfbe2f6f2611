/*
 * Chooses the tutor's localized line from the TutorialProgressManager on GameManager, and loads
 * GameScene when the player taps anywhere or presses Escape.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BellaRio;

public class TutorTalkingSceneController : MonoBehaviour {
	public Text dialog;
	public int dialogProgress;
	public bool readyToLoadScene;

	void Start () {
		// Checked in order: the very first visit, which clears its own flag so it shows once; a
		// failed trial, split at progress 4; then a successful trial at progress up to 2, exactly
		// 3 or exactly 4.
		if (GameManager.I.GetComponent<TutorialProgressManager>().veryBeginingOfTutorial == true) {
			dialog.text = Singleton<LocalizationManager>.I.getVal("Tutorial_Intro01");
			Singleton<FBManager>.I.LogAppEvent("onboard_welcome");
			readyToLoadScene = true;
			GameManager.I.GetComponent<TutorialProgressManager>().veryBeginingOfTutorial = false;

		} else if (GameManager.I.GetComponent<TutorialProgressManager>().isTrialSuccessful == false) {
			if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress < 4) {
				dialog.text = Singleton<LocalizationManager>.I.getVal("TutorialNote03");
				readyToLoadScene = true;
			} else {
				dialog.text = Singleton<LocalizationManager>.I.getVal("TutorialNote08");
				readyToLoadScene = true;
			}

		} else if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress <= 2) {
			dialog.text = Singleton<LocalizationManager>.I.getVal("TutorialNote02");
			readyToLoadScene = true;

		} else if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 3) {
			dialog.text = Singleton<LocalizationManager>.I.getVal("TutorialNote05");
			readyToLoadScene = true;

		} else if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 4) {
			dialog.text = Singleton<LocalizationManager>.I.getVal("TutorialNote07");
			readyToLoadScene = true;

		}
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			onAnywhereClicked();
		}
	}
	public void onAnywhereClicked(){
		// Every branch in Start sets this to true. Only a successful trial above progress 4 leaves
		// it at its inspector value, and then taps just advance dialogProgress.
		if (readyToLoadScene) {
			SceneManager.LoadScene("GameScene");
		} else {
			dialogProgress++;
		}
	}
}
