/*
 * Drives the result screen after a song. Awake resets the counters, hides the buttons and
 * subscribes the two submit handlers. Start sends the score through resultSubmitCoroutine, whose
 * response raises either the done or the error event. On success the white overlay fades, the
 * counters count up from zero, the grade pops in, and the new-record icon or feedback panel may
 * follow. On failure a retry popup appears and the buttons are enabled without any animation.
 * btnNextButtonClicked steps between the results view and the exp-gain popup before leaving the
 * scene. PlayerPrefs play counts decide when the feedback prompt appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BellaRio;
using BellaRio.DataModel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

[Serializable]
public class ResultSceneManager : Singleton<ResultSceneManager>
{
	public Image whiteOverlay;

	/// <summary>
	/// Set to ShowingResultDetails in Start; only btnNextButtonClicked moves it to
	/// ShowingExpDetails.
	/// </summary>
	ResultSceneState state;

	public PopupController popupController;
	public GameObject nextButton;
	public GameObject playAgainButton;
    public List<ResultGrade> resultGrade;

	public Text songName;
	public Text difficulty;
	public Text score;
	public Text highScore;
	public Text maxCombo;

	public Text perfectCount;
	public Text greatCount;
	public Text goodCount;
	public Text missCount;

	public Text rank;

	public Image userProfilePic;
	public Text userName;
	public Text userLevel;
	public GameObject iconNewRecord;

	public Image uiGrade;
	public Image uiGradeGlow;

    public GameObject[] btn_hideForTutorial;

	public GameObject highScoreContainer;
	public GameObject rankContainer;

	public ResultSubmitModel recordSet;

	public ExpGainPopupController expGainPopup;

	/// <summary>
	/// Both are subscribed in Awake and raised only from resultSubmitCoroutine, so Awake must run
	/// before any submit.
	/// </summary>
	public event resultSubmitDone _resultSubmitDone;
	public event resultSubmitError _resultSubmitError;
	public delegate void resultSubmitDone ();
	public delegate void resultSubmitError ();

	/// <summary>
	/// Ranges 0 to 5, matching D through S+. GradeCalculation sets it, and the onboarding grade
	/// event reports it.
	/// </summary>
	public int gradeIndex;
    public Image feedbackLight;
    /// <summary>
    /// CheckFeedback sets this in Start, and the grade animation reads it once it finishes.
    /// </summary>
    bool needToShowFeedback;
    public GameObject feedbackPanel;
    public GameObject buttonPanel;
    enum ResultSceneState {
        ShowingResultDetails,
        ShowingExpDetails
    }

	protected override void Awake()
    {
		base.Awake();
        iconNewRecord.SetActive (false);
		uiGrade.gameObject.SetActive (false);
		maxCombo.text = "0";
		perfectCount.text = "0";
		greatCount.text = "0";
		goodCount.text = "0";
		missCount.text = "0";
		score.text = "0";




        // Restores full alpha before the looping fade starts.
        feedbackLight.GetComponent<Image>().color = new Color(feedbackLight.GetComponent<Image>().color.r, feedbackLight.GetComponent<Image>().color.g, feedbackLight.GetComponent<Image>().color.b, 1);
        feedbackLight.transform.localScale = 
			new Vector3 (.5f, .5f, 1);
        // Over 3 seconds the light fades out while it grows from 0.5 to 1.2 scale, and both tweens
        // restart forever, so the light pulses.
        feedbackLight.DOFade(0, 3)
            .SetLoops(-1, LoopType.Restart);
        feedbackLight.transform.DOScale(1.2f, 3)
            .SetLoops(-1, LoopType.Restart);

        // Runs only while tutorial progress is exactly 3. Setting progress to 4 and saving it
        // keeps this branch from running again.
        if (Singleton<GameManager>.I.gameObject.GetComponent<TutorialProgressManager>() != null &&
            Singleton<GameManager>.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
        {
            // The field now points at a new empty GameObject, so later SetActive calls on
            // playAgainButton no longer affect the scene's button.
            playAgainButton = new GameObject();
            foreach (GameObject buttons in btn_hideForTutorial)
                buttons.SetActive(false);
            
            Singleton<GameManager>.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall = 4;
            Singleton<GameManager>.I.gameObject.GetComponent<TutorialProgressManager>().saveFile();
        }

        // Both values are parsed from stored strings and throw if those strings are not numeric.
        expGainPopup.currentLvl = int.Parse(GlobalDataContainer.I.curCharacter.level);
        expGainPopup.currentExp = float.Parse(GlobalDataContainer.I.curCharacter.exp);

        nextButton.SetActive(false);
        playAgainButton.SetActive(false);
        expGainPopup.gameObject.SetActive(false);
		popupController.gameObject.SetActive (false);
        // These handlers are subscribed before Start calls resultSubmit, which raises them.
        _resultSubmitDone += GameManager_I__resultSubmitDone;
		_resultSubmitError += GameManager_I__resultSubmitError;
		iconNewRecord.SetActive (false);

		// High score and rank stay hidden until a submit succeeds.
		highScoreContainer.GetComponent<CanvasGroup> ().alpha = 0;
		rankContainer.GetComponent<CanvasGroup> ().alpha = 0;

		userProfilePic.sprite = GameManager.I.getCurrentCharacterPicture ();
		userName.text = GlobalDataContainer.I.gUserName;
		userLevel.text = "Level " + GlobalDataContainer.I.curCharacter.level;

        feedbackPanel.SetActive(false);
    }

    void fadeOutWhiteOverlay()
    {
        // After the 0.5 second fade this starts the music and the counter animation, the first
        // step of the reveal chain.
        whiteOverlay.DOFade(0, .5f).OnComplete(() =>
        {
            AudioController.I.playBGM("ResultPage");
            showPerfectnessAnimation();
        });
    }

	void Start()
	{
        state = ResultSceneState.ShowingResultDetails;
		songName.text = GlobalDataContainer.I.SelectedSongName;
		difficulty.text = GlobalDataContainer.I.gDifficulty.ToString();
		// GradeCalculation reads GlobalDataContainer.I.score, so the copy must come before the
		// submit.
		GlobalDataContainer.I.score = GameSceneResultCounter.score;
		resultSubmit ();
        needToShowFeedback = false;
        // CheckFeedback must run before UpdatePlayerPref, because it reads the counts that
        // UpdatePlayerPref then increments.
        CheckFeedback();
        UpdatePlayerPref();
        // At max level the exp popup is skipped, so the button panel shows at once.
        buttonPanel.SetActive(expGainPopup.currentLvl == GameSceneConstants.CharacterMaxLevel);
    }

	public void btnNextButtonClicked()
	{
        // Below max level, the first press opens the exp popup. A press while the popup is active
        // hides it and shows the button panel. Any other press loads song selection. At max level
        // the popup never opens, so the first press leaves the scene.
        if (state == ResultSceneState.ShowingResultDetails && expGainPopup.currentLvl < GameSceneConstants.CharacterMaxLevel)
        {
            expGainPopup.gameObject.SetActive (true);
            state = ResultSceneState.ShowingExpDetails;
            expGainPopup.setPopupDetails ();
            expGainPopup.startAnimation (recordSet);
        }
        else if (expGainPopup.gameObject.activeInHierarchy)
        {
            expGainPopup.gameObject.SetActive (false);
            buttonPanel.SetActive (true);
        }
        else
        {   
            SceneManager.LoadScene("SongSelectionScene");
        }
	}

	public void btnPlayAgainButtonClicked()
    {
        SceneManager.LoadScene("LoadingScene");
    }

	public void btnShareClicked()
	{

	}

    /// <summary>
    /// The error path computes the grade locally from the score and keeps high score and rank
    /// hidden. The counters and grade image are not animated here.
    /// </summary>
    void GameManager_I__resultSubmitError()
	{
		GradeCalculation ();
		highScoreContainer.GetComponent<CanvasGroup> ().alpha = 0;
		rankContainer.GetComponent<CanvasGroup> ().alpha = 0;
		nextButton.SetActive (true);
        playAgainButton.SetActive(true);
        // Play again stays disabled while the selected song needs an ad.
        playAgainButton.GetComponent<Button>().interactable = !GlobalDataContainer.I.SelectedSongNeedToWatchAd;
    }

	void GameManager_I__resultSubmitDone()
	{
		highScoreContainer.GetComponent<CanvasGroup> ().alpha = 1; // Show it when done
		rankContainer.GetComponent<CanvasGroup> ().alpha = 1;
		rank.text = recordSet.Rank;
		// Parsing and reprinting normalizes the server string, so "00120" becomes "120" before
		// separators are added; the parse throws on non-integer text.
		highScore.text = int.Parse(recordSet.HighScore).ToString() ;
        highScore.text = TextHelper.AddThousandSeparator(highScore.text);



        nextButton.SetActive(true);
        // Play again is shown only once tutorial progress is past 4. This line requires a
        // TutorialProgressManager on the GameManager object.
        if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall > 4)
        {
            playAgainButton.SetActive(true);
            playAgainButton.GetComponent<Button>().interactable = !GlobalDataContainer.I.SelectedSongNeedToWatchAd;
        }

        expGainPopup.setPopupDetails ();



        // On a new record, the in-memory score for the current difficulty is set on the first song
        // whose id matches. A difficulty other than Easy, Normal or Hard leaves the song
        // unchanged.
        if (recordSet.isNewRecord) {

            // Replace current highscore (in memory with new highest high score)
            foreach (BellaRio.DataModel.UserSongs songs in GameManager.I.user.songs)
            {
                if (songs.id == GlobalDataContainer.I.SelectedSongId)
                {
                    switch (GlobalDataContainer.I.gDifficulty)
                    {
                        case Difficulty.Easy:
                            songs.score_easy = GameSceneResultCounter.score.ToString();
                            break;
                        case Difficulty.Normal:
                            songs.score_normal = GameSceneResultCounter.score.ToString();
                            break;
                        case Difficulty.Hard:
                            songs.score_hard = GameSceneResultCounter.score.ToString();
                            break;
                    }
                    break;

                }
            }

		}

		// resultSubmitCoroutine has already replaced user.characters with the server's list, so
		// this points curCharacter at the fresh entry with the same id.
		for(int i = 0; i < GameManager.I.user.characters.Count; i++)
		{
			if (GameManager.I.user.characters [i].id == GlobalDataContainer.I.curCharacter.id) {
				GlobalDataContainer.I.curCharacter = GameManager.I.user.characters [i];
				break;
			}
		}
    }

	void GradeCalculation()
	{
		// The float cast keeps the division fractional. For example, with a FullComboScore of
		// 1,000,000 and a score of 820,000 this gives 82, which lands in index 3, "A".
		float scorePercent = (GlobalDataContainer.I.score / (float)GameSceneConstants.FullComboScore) * 100;

		gradeIndex = 0;
		string[] index = {"D", "C", "B", "A", "S", "S+"};
		if (scorePercent >= 100)  {
			gradeIndex = 5;
		} else if (scorePercent >= 90 && scorePercent < 100) {
			gradeIndex = 4;
		} else if (scorePercent >= 75 && scorePercent < 90) {
			gradeIndex = 3;
		} else if (scorePercent >= 60 && scorePercent < 75) {
			gradeIndex = 2;
		} else if (scorePercent >= 40 && scorePercent < 60) {
			gradeIndex = 1;
		} else {
			gradeIndex = 0;
		}

		String GradeWord = index [gradeIndex];

        
        // The sprites are found by name; if no ResultGrade has that name, the sprites stay as they
        // were.
        foreach (ResultGrade grade in resultGrade) {
            if(grade.Name == GradeWord)
            {
                uiGrade.sprite = grade.grade;
                uiGradeGlow.sprite = grade.gradeGlow;
                break;
            }
        }


   

    }

    void showPerfectnessAnimation()
    {
        // f tweens from 0 to 1 over one second, and each counter shows its final value times f,
        // truncated. For example, 250 perfects show 125 at f = 0.5. On completion the grade
        // animation starts.
        DOTween.To((f) =>
        {
            Debug.Log("showPerfectnessAnimation: " + f + "GameSceneResultCounter.perfectNumber: " + GameSceneResultCounter.perfectNumber);
            maxCombo.text = ((int)(GameSceneResultCounter.maxCombo * f)).ToString();
            perfectCount.text = ((int)(GameSceneResultCounter.perfectNumber * f)).ToString();
            greatCount.text = ((int)(GameSceneResultCounter.greatNumber * f)).ToString();
            goodCount.text = ((int)(GameSceneResultCounter.goodNumber * f)).ToString();
            missCount.text = ((int)(GameSceneResultCounter.missNumber * f)).ToString();
            score.text = ((int)(GameSceneResultCounter.score * f)).ToString();
            score.text = TextHelper.AddThousandSeparator (score.text);

        }, 0, 1, 1).OnComplete(() =>
        {
            showGradeAnimation();
        });
    }

    void showGradeAnimation()
    {
		uiGrade.gameObject.SetActive (true);

        // The grade scales to 2.2 and back to 1, 0.3 seconds each way, and only then the
        // new-record icon and the feedback panel appear.
        Sequence mySequence = DOTween.Sequence(); 
        mySequence.Append(uiGrade.transform.DOScale (2.2f, .30f));
        mySequence.Append(uiGrade.transform.DOScale (1f, .30f));
        mySequence.OnComplete(() => {
            if (recordSet.isNewRecord)
            {
                iconNewRecord.SetActive(true);
            }
            if (needToShowFeedback)
            {
                ShowFeedback();
            }
        });
 
        mySequence.Play ();
    }

	public void resultSubmit()
	{
		StartCoroutine (resultSubmitCoroutine ());
	}

	IEnumerator resultSubmitCoroutine()
	{
		// Removing before adding keeps exactly one retry subscription however many times a retry
		// re-enters resultSubmit.
		popupController._didRetry -= resultSubmit;
		popupController._didRetry += resultSubmit;
		popupController.ShowLoadingPopup ();


		ResultSubmitSendParam request = new ResultSubmitSendParam ();
		request.difficulty = GlobalDataContainer.I.gDifficulty.ToString ();
		request.song_id = GlobalDataContainer.I.SelectedSongId;
		request.score = GameSceneResultCounter.score;
		request.maxScore = GlobalDataContainer.I.maxScore;
		// The character id sent is the stored type minus one, so type "3" is sent as "2".
		request.characterId = ( int.Parse(GlobalDataContainer.I.curCharacter.type) - 1 ).ToString();
		request.level = int.Parse( GlobalDataContainer.I.curCharacter.level );

		request.missCnt = GameSceneResultCounter.missNumber;
		request.goodCnt = GameSceneResultCounter.goodNumber;
		request.greatCnt = GameSceneResultCounter.greatNumber;
		request.perfectCnt = GameSceneResultCounter.perfectNumber;

		yield return StartCoroutine (_HTTP.I.Post<ResultSubmitModel> ("resultSubmit", request));

		// A _HTTP.code of 1 is the success case; any other code falls to the retry popup.
		if (_HTTP.code == 1)
		{
			popupController.hidePopup();
			recordSet = (ResultSubmitModel)_HTTP.result;
            // The characters are replaced before _resultSubmitDone, which looks up curCharacter in
            // this list.
            Singleton<GameManager>.I.user.characters = recordSet.characters;
            _resultSubmitDone ();
            fadeOutWhiteOverlay();
            // GradeCalculation runs while the overlay is still fading, so the grade sprites and
            // gradeIndex are set before the grade is shown and before the onboarding grade event
            // is logged.
            GradeCalculation();
            // Tutorial progress 4 was set in Awake when this run started at progress 3, so only
            // that run logs the onboarding results.
            if (Singleton<GameManager>.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 4)
            {
                Singleton<FBManager>.I.LogAppEvent("onboard_score_combo", new int[] {GameSceneResultCounter.maxCombo});
                Singleton<FBManager>.I.LogAppEvent("onboard_score_perfect", new int[] {GameSceneResultCounter.perfectNumber});
                Singleton<FBManager>.I.LogAppEvent("onboard_score_great", new int[] {GameSceneResultCounter.greatNumber});
                Singleton<FBManager>.I.LogAppEvent("onboard_score_good", new int[] {GameSceneResultCounter.goodNumber});
                Singleton<FBManager>.I.LogAppEvent("onboard_score_miss", new int[] {GameSceneResultCounter.missNumber});
                Singleton<FBManager>.I.LogAppEvent("onboard_score_grade", new int[] {gradeIndex});
                Singleton<TutorialProgressManager>.I.SendTapCount();

            }
            Singleton<FBManager>.I.LogAppEvent("track_play_complete_" + GlobalDataContainer.I.SelectedSongName, new int[] {});
		}
		else
		{
			Debug.LogError("Request Fail:" + _HTTP.status);
            // The retry-only popup's retry goes back into resultSubmit through _didRetry.
            popupController.mode = PopupController.PopupMode.retryOnly;
			popupController.ShowPopup(LocalizationManager.I.getVal ("FailToConnect"));
			_resultSubmitError ();
		}
	}

	//FaceBook
    public void inviteFriends()
    {
        Singleton<FBManager>.I.appInvite(null);
    }

	public void OnFeedbackClick() {
		Debug.Log("OnFeedbackClick");
		Singleton<GameManager>.I.GoToStore();
	}

    private IEnumerator FeedbackAnimation()
    {
        feedbackLight.DOFade(0, 3)
            .SetLoops(-1, LoopType.Restart);
        feedbackLight.transform.DOScale(2, 3)
            .SetLoops(-1, LoopType.Restart);
        yield return 0;
    }

    //PlayerPref
    public void CheckFeedback() {
        // Sums the played flags of the seven listed song ids. The prompt is triggered when the
        // current song is one of them, has never been played, and the other six are already
        // flagged.
        int numberPlayed = 0;
        int totalPlayed;
        bool newSong = false;
        string[] arraySongIds = {
                    "1",
                    "2",
                    "7",
                    "11",
                    "31",
                    "32",
                    "38"
            };
        for (int i = 0; i < 7; i++)
        {
            numberPlayed += PlayerPrefGet("Song" + arraySongIds[i], 0);
            if (arraySongIds[i] == GlobalDataContainer.I.SelectedSongId) {
                newSong = true;
                    }

        }


        // A current song that is unplayed, together with a sum of 6, means every other listed song
        // has been played.
        if (PlayerPrefGet("Song" + GlobalDataContainer.I.SelectedSongId, 0) == 0 && numberPlayed == 6)
        {
            if (newSong) {
                needToShowFeedback = true;
                Singleton<FBManager>.I.LogAppEvent("CompletedAllFreeSongs", new int[] { });
            }

        }

        // Adds one for the current play without saving it; UpdatePlayerPref saves it. A stored 9
        // becomes 10 here and triggers the prompt.
        totalPlayed =  PlayerPrefGet("TotalPlayed", 0);
        totalPlayed++;
        if (totalPlayed == 10)
        {
            needToShowFeedback = true;
            Singleton<FBManager>.I.LogAppEvent("Completed10Games", new int[] { });
        } else if (totalPlayed == 25)
        {
            needToShowFeedback = true;
            Singleton<FBManager>.I.LogAppEvent("Completed25Games", new int[] { });
        }
        else if (totalPlayed == 50)
        {
            needToShowFeedback = true;
            Singleton<FBManager>.I.LogAppEvent("Completed50Games", new int[] { });
        }

    }

    /// <summary>
    /// Flags the current song as played if it is one of the seven, and stores the incremented
    /// total.
    /// </summary>
    public void UpdatePlayerPref() {
        Debug.Log("SelectedSongId: " + GlobalDataContainer.I.SelectedSongId);

        string[] arraySongIds = {
                    "1",
                    "2",
                    "7",
                    "11",
                    "31",
                    "32",
                    "38"
            };

        for (int i = 0; i < 7; i++)
        {
            if (GlobalDataContainer.I.SelectedSongId == arraySongIds[i]) {
                PlayerPrefSet("Song" + arraySongIds[i], 1);
            }

        }

        int TotalPlayed = PlayerPrefGet("TotalPlayed", 0);
        PlayerPrefSet("TotalPlayed", TotalPlayed + 1);

    }

    public void ShowFeedback() {
        feedbackPanel.SetActive(true);

    }

    public void OnFeedbackCancelClick() {
        Singleton<FBManager>.I.LogAppEvent("FeedbackCancel", new int[] { });
        feedbackPanel.SetActive(false);
    }

    /// <summary>
    /// Logs the accept, hides the panel and opens the store.
    /// </summary>
    public void OnFeedbackAcceptClick() {
        Singleton<FBManager>.I.LogAppEvent("FeedbackAccept", new int[] { });
        feedbackPanel.SetActive(false);
        OnFeedbackClick();
    }

    public void PlayerPrefSet(string key, int x)
    {
        Debug.Log("PlayerPrefSet: " + key + "," + x);
        PlayerPrefs.SetInt(key, x);
    }

    /// <summary>
    /// Returns the given default when the key has never been set.
    /// </summary>
    public int PlayerPrefGet(string key, int x)
    {
        int value = PlayerPrefs.GetInt(key, x);
        Debug.Log("PlayerPrefGet: " + key + "," + value);
        return value;

    }

    /// <summary>
    /// The Android back key does the same as the Next button, once that button is shown (the
    /// submit has answered).
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && nextButton.activeSelf)
            btnNextButtonClicked();
    }
}
