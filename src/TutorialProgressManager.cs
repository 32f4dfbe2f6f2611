/*
 * Persists tutorial progress and three on-demand tutorial flags as one digit string in
 * persistentDataPath, and counts onboarding taps for analytics. Awake either resets the file or
 * loads it. Loading falls back to initFile when the file is missing or cannot be parsed. Tap
 * counters change only while overall progress is 3, and SendTapCount reports and clears them.
 */
using UnityEngine;

using System.IO;
using System;
using BellaRio;


public class TutorialProgressManager : Singleton<TutorialProgressManager> {
    public int TrialProgress = 1;
    public bool isTrialSuccessful = true;
    public int countOfHitInTrial = 0;

    public int progressTutorialOverall = 0;
    public int character_TutorialonDemand_isIntroduced = 0;
    public int shop_TutorialonDemand_isIntroduced = 0;
    public int setting_TutorialonDemand_isIntroduced = 0;

    public int onboard_gameplay_tap = 0;
    public int onboard_gameplay_tap_score = 0;

    public bool veryBeginingOfTutorial = true;


    //----------- save-load file -------------------
    public String saveNameTutorialFile = "TutorialProgress.sav";
	public string append;
	public string fullPath;

    void Awake ()
    {
        // Kept across scene loads, so the progress fields carry over between scenes.
        DontDestroyOnLoad(this);

        if (GameManager.I.ResetUserPerf) {
            this.initFile();
        } else {
            loadFile();
        }

    }
    void Update()
    {
    }

	public void saveFile() {
		append = saveNameTutorialFile;
		fullPath = Path.Combine(Application.persistentDataPath , append);
		Debug.Log ("loading tutorial path:" + fullPath);

		// The digits are concatenated: overall 5 with all flags at 1 writes "5111". loadFile can
		// split this back only while each flag is a single digit.
		string overAllIntToString = (progressTutorialOverall).ToString() + character_TutorialonDemand_isIntroduced.ToString() + shop_TutorialonDemand_isIntroduced.ToString() + setting_TutorialonDemand_isIntroduced.ToString();

		StreamWriter writer = File.CreateText (fullPath);
		writer.Write (overAllIntToString);
		writer.Close ();
	}

	public void loadFile(){
		append = saveNameTutorialFile;
		fullPath = Path.Combine(Application.persistentDataPath , append);

		if (File.Exists(fullPath)){
			
			StreamReader reader = new StreamReader (fullPath);
			string allAtOnceString = reader.ReadToEnd();
			// Closed before the values are used, so initFile below can recreate the file.
			reader.Close ();
			int allAtOnceInt;
			bool success = int.TryParse (allAtOnceString, out allAtOnceInt);
			if (success) {
				// Splits the number by place value: 5111 gives 5 overall, then 1, 1, 1. A file
				// holding "0000" parses to 0 and clears every field.
				progressTutorialOverall = allAtOnceInt / 1000;
				character_TutorialonDemand_isIntroduced = allAtOnceInt / 100 % 10;
				shop_TutorialonDemand_isIntroduced= allAtOnceInt / 10 % 10;
				setting_TutorialonDemand_isIntroduced = allAtOnceInt % 10;

			} else {
				this.initFile ();
			}
		} else {
			this.initFile ();
		}
	}

	public void initFile(){
		append = saveNameTutorialFile;
		fullPath = Path.Combine(Application.persistentDataPath , append);

		// Uses the same four-digit layout as saveFile, with every digit zero.
		string allAtOnceString = ("0000");

		progressTutorialOverall = 0;
		character_TutorialonDemand_isIntroduced = 0;
		shop_TutorialonDemand_isIntroduced = 0;
		setting_TutorialonDemand_isIntroduced = 0;

		StreamWriter writer = File.CreateText (fullPath);
		writer.Write (allAtOnceString);
		writer.Close ();
	}

    public void AfterLoadPlayer()
    {
        // Marks onboarding finished and every on-demand tutorial introduced, then saves
        // immediately.
        progressTutorialOverall = 5;
        character_TutorialonDemand_isIntroduced = 1;
        shop_TutorialonDemand_isIntroduced = 1;
        setting_TutorialonDemand_isIntroduced = 1;
        saveFile();
    }

	public void ResetTapCount(){
		onboard_gameplay_tap = 0;
		onboard_gameplay_tap_score = 0;
	}

	public void AddTapCount(int x = 1){
		// Counts only while the GameManager's TutorialProgressManager is at progress step 3.
		if (GameManager.I.gameObject.GetComponent<TutorialProgressManager> ().progressTutorialOverall == 3) {
			onboard_gameplay_tap += x;
            Debug.Log("onboard_gameplay_tap: "+ onboard_gameplay_tap);
        }
	}
	public void AddTapCountScored(int x = 1){
		if (GameManager.I.gameObject.GetComponent<TutorialProgressManager> ().progressTutorialOverall == 3) {
            onboard_gameplay_tap_score += x;
            Debug.Log("onboard_gameplay_tap_score: " + onboard_gameplay_tap_score);
        }
    }



	public void SendTapCount(){
		if (GameManager.I.gameObject.GetComponent<TutorialProgressManager> ().progressTutorialOverall == 3) {
			Singleton<FBManager>.I.LogAppEvent("onboard_gameplay_tap", onboard_gameplay_tap_score);
			// Random taps are total taps minus scored taps; for example, 12 taps with 9 scored
			// sends 3.
			Singleton<FBManager>.I.LogAppEvent("onboard_gameplay_random_tap", onboard_gameplay_tap - onboard_gameplay_tap_score);
			ResetTapCount();
		}
	}
}
