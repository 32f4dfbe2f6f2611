/*
 * Runs the gameplay scene. Awake picks one of three modes from the tutorial progress and the
 * static isCalibration flag: a tutorial trial, calibration, or normal play with a character
 * component added by class name. It shows the matching canvas and starts ResumeAnimationCoroutine,
 * which moves gameState to Playing. The gameState setter raises the static onGameStateChanged
 * event, which this instance also handles, so setting End either plays the end sequence or grades
 * the tutorial trial and picks the next scene. Update turns combo duration into a track level from
 * 0 to 3, and pausing from every source goes through pauseGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BellaRio;
using BellaRio.Characters;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 게임씬 관리
/// 게임 로딩, 
/// </summary>
public class GameSceneManager : Singleton<GameSceneManager>
{
    /// <summary>
    /// Tap counter for calibration. It is reset to zero only in Awake's calibration branch, raised
    /// by AddCalibrationTapCount and sent as an event value in calibrationBack.
    /// </summary>
    public int calibrationTapCount;

	/// <summary>
	/// Static backing delegate, so handlers stay attached across scene instances until they remove
	/// themselves. RestartClicked is the only caller shown.
	/// </summary>
	private static Action _onGameRestart;
	/**
	 * 게임을 재시작 할떄
	 */ 
	public static event Action onGameRestart
	{
		add {
			_onGameRestart += value;
		}

		remove {
			_onGameRestart -= value;
		}
	}

	private GameState _gameState;
	/// <summary>
	/// Setting a different value logs it and raises onGameStateChanged. Setting the current value
	/// does nothing, so listeners hear each change once.
	/// </summary>
	public GameState gameState {
		get {
			return _gameState;
		}

		set {
			if(_gameState != value){
				_gameState = value;
				Debug.Log("Game State did changed to: " + value);
				if(_onGameStateChanged != null){
					_onGameStateChanged(value);
				}
			}
		}
	}

	/// <summary>
	/// Static and shared across scene loads. This instance adds its own handler in Awake and
	/// removes it in OnDestroy.
	/// </summary>
	private static Action<GameState> _onGameStateChanged;
	public static event Action<GameState> onGameStateChanged
	{
		add {
			_onGameStateChanged += value;
		}

		remove {
			_onGameStateChanged -= value;
		}
	}

	public enum GameState{
		Starting,
		Playing,
		Paused,
		End
	}
   
    /// <summary>
    /// Static flag that Awake reads to choose calibration mode. Nothing here assigns it, so it
    /// keeps its value across scene loads.
    /// </summary>
    public static bool isCalibration;

    public Canvas calibrationCanvas;
    public Canvas gamePlayCanvas;
    public Canvas tutorialCanvas;
    public GameObject theTutor;
    public Text dialog_Tutor;
    public Text UI_score_inTutorial;
    public GameObject UI_tick_inTutorial;
    public GameObject UI_blackBoard;
    public Image hand;
    public Image handHold;
    public int passingLine;
    public GameObject tunnel;
    public Text Debug_PosX;
    public GameSceneSkillUIController skillUIController;
    public GameObject pauseMenu;
    
    public GameObject simulateEndGameButton;
    public GameObject StartgameParticles;
    public Animator SpaceshipStartAnimator;
    public GameObject GameStartAnimation;
    public GameObject tunnelMaterial;
    public GameObject passiveSkillPanel, activeSkillPanel;
    public List<Material> greatnessMaterial;
    /// <summary>
    /// Holds the running resume coroutine so that pauseGame can stop that exact instance before
    /// starting a new one. Every Awake branch sets it, so it is set before any pause.
    /// </summary>
    private IEnumerator resumeAnimationCoroutine;
    /// <summary>
    /// Screen size saved in Start before the resolution is lowered. It is put back before every
    /// scene load out of this scene.
    /// </summary>
    private int nativeWidth, nativeHeight;

    [HideInInspector]public BaseCharacter currentCharacter;

    public GameObject fullCombo;
    public Toggle autoPlayToggle;

    /// <summary>
    /// The mode is chosen in order: progressTutorialOverall of 1 or less means a tutorial trial;
    /// otherwise isCalibration with TrialProgress other than 4 means calibration; anything else is
    /// normal play. Each branch enables exactly one of the three canvases.
    /// </summary>
    protected override void Awake() { // Use this for initialization
        Debug.Log("TrialProgress:" + GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress);
        Debug.Log("isCalibration" + isCalibration);
        GameSceneManager.onGameStateChanged += GameSceneManager_onGameStateChanged;
        CalibrationButtons.onPauseClicked += pauseGame;
       
        // A tutorial trial that has reached TrialProgress 4 hides both skill panels and the tutor.
        // The next check still selects the tutorial canvas for it.
        if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall <= 1 && GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress >= 4 )
        {
            activeSkillPanel.SetActive(false);
            passiveSkillPanel.SetActive(false);
            theTutor.SetActive(false);
        }
        if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall <= 1)
        {         
            gamePlayCanvas.gameObject.SetActive(false);
            calibrationCanvas.gameObject.SetActive(false);
            tutorialCanvas.gameObject.SetActive(true);
        
            // Because overall progress is below 2 here, the coroutine skips the countdown sound
            // and the two-second wait.
            resumeAnimationCoroutine = ResumeAnimationCoroutine();
            StartCoroutine(resumeAnimationCoroutine);
            // Each trial starts at zero hits and unsuccessful. GameSceneManager_onGameStateChanged
            // compares the hits with passingLine when the trial ends.
            GameManager.I.GetComponent<TutorialProgressManager>().countOfHitInTrial = 0;
            GameManager.I.gameObject.GetComponent<TutorialProgressManager>().isTrialSuccessful = false;
        }
        else if (isCalibration && GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress != 4)
        {
            // Calibration restarts its tap count every time the scene loads in this mode.
            calibrationTapCount = 0;
            gamePlayCanvas.gameObject.SetActive(false);
            calibrationCanvas.gameObject.SetActive(true);
            tutorialCanvas.gameObject.SetActive(false);
            resumeAnimationCoroutine = ResumeAnimationCoroutine();
            StartCoroutine(resumeAnimationCoroutine);
        }
        else
        {
            gamePlayCanvas.gameObject.SetActive(true);
            calibrationCanvas.gameObject.SetActive(false);
            tutorialCanvas.gameObject.SetActive(false);
            // The type string counts from one but CharacterProfiles is indexed from zero: a type
            // of "2" selects index 1. A non-numeric type makes int.Parse throw.
            int characterClassIndex = int.Parse(GlobalDataContainer.I.curCharacter.type) - 1;

            CharacterProfile selectedCharacterProfile = GlobalDataContainer.I.CharacterProfiles[characterClassIndex];
			string className = selectedCharacterProfile.ClassName;

			// Written through the field, so no onGameStateChanged event is raised for this initial
			// value.
			_gameState = GameState.Starting;
			// The character component is created from its class name inside
			// BellaRio.Characters. If the name matches no type, GetType returns null and
			// AddComponent fails.
			currentCharacter = gameObject.AddComponent(Type.GetType("BellaRio.Characters." + className)) as BaseCharacter;
			// These handlers tint the camera and tunnel while the active skill runs. OnDestroy
			// removes them again.
			currentCharacter._activeSKillDidActivated += ActiveSKillStartHandler;

            currentCharacter._activeSkillDidEnd += ActiveSKillCompleteUIHandler;
            skillUIController.setCharacter(currentCharacter);

            resumeAnimationCoroutine = ResumeAnimationCoroutine();
            StartCoroutine(resumeAnimationCoroutine);
        }
        simulateEndGameButton.SetActive(false);
        autoPlayToggle.gameObject.SetActive(false);
    }

    /// <summary>
    /// Losing focus pauses unless the game is already pausing or calibrating. That first branch
    /// wins even during a tutorial trial. The tutorial branch is reached only when a trial loses
    /// focus while already pausing or calibrating. It then calls the End handler directly, so
    /// gameState is left unchanged and other listeners get no event.
    /// </summary>
    void OnApplicationFocus (bool hasFocus)
    {
        Debug.Log("OnApplicationFocus: has Focus: " + hasFocus);

        // pause if user doesnot focus
        if (!hasFocus && !GameSceneConstants.isPausing && !isCalibration)
        {
            pauseGame(true);
        }else if(!hasFocus &&  GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall <= 1){
			bool isSampleMode = false;
			if(!isSampleMode) { 
				GameSceneManager_onGameStateChanged(GameState.End);			
			}
		}
    }

    /// <summary>
    /// Waits until the end of the current frame, then sets End through the setter, which runs
    /// GameSceneManager_onGameStateChanged.
    /// </summary>
    IEnumerator simulateEndGame() {
        yield return new WaitForEndOfFrame();
        gameState = GameState.End;
    }

    /// <summary>
    /// Runs after Awake. It sets the tutor text and passingLine from TrialProgress, lowers the
    /// resolution, reads speed, delay and quality from PlayerPrefs, and resets the combo and track
    /// UI.
    /// </summary>
    void Start()
    {
        Debug.Log("progressTutorialOverall" + GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall);
        // At overall progress 3 the tutorial tap count starts fresh. pauseGame and
        // backButtonClicked send it at that same stage.
        if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
        {
            Singleton<TutorialProgressManager>.I.ResetTapCount();
        }

		bool isSampleMode = false; 

		if(isSampleMode){
			// set trial progress to First Attempt & Hide UI.
			GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress  = 4;
		}
    
        UI_blackBoard.SetActive(false);
        // TrialProgress values 1 to 3 pick the tutor's line. Any other value leaves the text
        // unchanged.
        switch (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress)
        {
            case 1:

                dialog_Tutor.text = Singleton<LocalizationManager>.I.getVal("TutorialNote01");
                break;

            case 2:


                dialog_Tutor.text = Singleton<LocalizationManager>.I.getVal("TutorialNote04");
                break;

            case 3:

                dialog_Tutor.text = Singleton<LocalizationManager>.I.getVal("TutorialNote06");
                break;
        }

        nativeWidth = Screen.width; nativeHeight = Screen.height;
        // Width is fixed at 1280 and height follows the aspect ratio. For example, a 1080x1920
        // screen gives a ratio of about 1.7778 and a resolution of 1280x2275 after truncation.
        float aspectRatio = (float)Screen.height / Screen.width;
		Screen.SetResolution (1280, (int)(1280f * aspectRatio), true);
		Application.targetFrameRate = 60;
		
		pauseMenu.SetActive(false);
        // This static flag survives from the previous scene, so it is cleared here. PauseClicked
        // and OnApplicationFocus read it.
        GameSceneConstants.isPausing = false;
        // The Speed and SoundDelay keys fall back to the default note speed and to zero when they
        // have never been saved.
        GameSceneConstants.noteSpeed = PlayerPrefs.GetFloat("Speed", GameSceneConstants.noteSpeedDefault);
        GameSceneConstants.SoundDelay = PlayerPrefs.GetFloat("SoundDelay", 0);
		// Hits needed to pass each trial: 4, 20, 4 and 12 for trials 1 to 4. Other values keep the
		// inspector's passingLine.
		switch (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress)
        {
            case 1:
                passingLine = 4;
                break;
            case 2:
                passingLine = 20;
                break;
            case 3:
                passingLine = 4;
                break;
            case 4:
                passingLine = 12;
                break;
        }

        if (isSampleMode) {
			passingLine = 0;
		}
		
        // Must run after passingLine is set so that the counter shows the right target.
        updateTutorialHits();
		
		fullCombo.SetActive(false);
        comboTime = 0;
        // Level 0 shows the first track image, hides the glow and sets currentTrackCount to 0.
        // SetTrack(0) in the first Update then returns early without playing effects.
        SetTrackImage(0);

        endGameEffect.SetActive(false);
        // Removes speed effects still parented under the holder.
        foreach (Transform i in SpeedEffectHolder)
        {
            Destroy(i.gameObject);
        }

        // Restart is hidden when the selected song requires watching an ad.
        restartGameButton.gameObject.SetActive(!GlobalDataContainer.I.SelectedSongNeedToWatchAd);

        GameSceneConstants.quality = PlayerPrefs.GetString("Quality", "Low");
        // The background effect appears only when Quality is "High"; an unset preference reads as
        // "Low".
        backgroundEffect.SetActive(GameSceneConstants.quality == "High");

		trackPanel.SetActive(Singleton<AudioNoteSynchronizer>.I.IsMultiTrack());
    }

    /// <summary>
    /// Shows hits over target, such as "3/4". Once hits reach passingLine, for example 4/4 or 5/4,
    /// the text is wrapped in a green rich-text colour tag and the tick is shown. With passingLine
    /// 0 the target counts as met from the start.
    /// </summary>
    public void updateTutorialHits() {
        UI_score_inTutorial.text = GameManager.I.gameObject.GetComponent<TutorialProgressManager>().countOfHitInTrial + "/" + passingLine;
        bool yes = (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().countOfHitInTrial - passingLine) >= 0;
        if (yes)
        {
            UI_score_inTutorial.text = "<color=#bbffbb>" + UI_score_inTutorial.text + "</color>";
        }
        UI_tick_inTutorial.SetActive(yes);
    }
    // Update is called once per frame
    void Update()
    {
		// Forces a garbage collection on every 30th frame, about twice a second at the 60 fps
		// target set in Start.
		if (Time.frameCount%30 == 0) {
			System.GC.Collect();
		}

		// Escape does nothing during a tutorial trial. It leaves calibration when overall progress
		// is 5 or more, and otherwise toggles pause.
		if (Input.GetKeyUp(KeyCode.Escape))
        {
            Debug.Log("progressTutorialOverall" + GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall);
            if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall <= 1)
            {
            }
            else if (isCalibration && GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall >= 5)
            {
                calibrationBack();
            }
            else
            {
               PauseClicked();
			}
        }

        // comboTime counts seconds of an unbroken combo and drops to zero as soon as comboNumber
        // is zero.
        if (GameSceneResultCounter.comboNumber == 0)
        {
            comboTime = 0;
        }
        else
        {
            comboTime += Time.deltaTime;
        }
        // Thresholds in seconds: above 3 gives level 1, above 10 level 2, above 20 level 3. At 12
        // s the level is 2. SetTrack ignores repeated levels, so calling it every frame only acts
        // on a change.
        if (comboTime > 20)
        {
            SetTrack(3);
        }
        else if (comboTime > 10)
        {
            SetTrack(2);
        }
        else if (comboTime > 3)
        {
            SetTrack(1);
        }
        else
        {
            SetTrack(0);
        }
    }
	
	/// <summary>
	/// Shows only trackImage[x] of the four slots. For a value outside 0 to 3, none is shown. For
	/// levels above 0 it moves the glow over that slot and fades it in and out once.
	/// </summary>
	public void SetTrackImage(int x) {
        currentTrackCount = x;
        for(int i=0; i<4; i++)
        {
            trackImage[i].gameObject.SetActive(i == x);
        }

        trackEffect.gameObject.SetActive(x > 0);
        if (x > 0)
        {
            // Slots are 107.8 apart starting at -46.2, so levels 1, 2 and 3 sit at x = -46.2, 61.6
            // and 169.4.
            trackEffect.transform.localPosition = new Vector3(-46.2f + (x-1) * 107.8f, -16.2f, 0);
            trackEffect.color = new Color(1, 1, 1, 0);
            // Two yoyo loops take the alpha from 0 to 1 and back to 0 over one second in total.
            trackEffect.DOFade(1, 0.5f).SetLoops(2, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Dropping to 0 plays the slow-down effect and calls TrackFade(..., false) for audio tracks 0,
    /// 1 and 2. Rising to level x plays the speed-up effect and calls TrackFade(x - 1, true) for
    /// that one track. Climbing 1, 2, 3 therefore touches tracks 0, 1 and 2 in turn.
    /// </summary>
    void SetTrack(int x)
    {
        if (x == currentTrackCount)
            return;
        currentTrackCount = x;
        
        if (x == 0)
        {
            Singleton<GameSceneManager>.I.PlaySpeedDownEffect();
            Singleton<AudioNoteSynchronizer>.I.TrackFade(0, false);
			Singleton<AudioNoteSynchronizer>.I.TrackFade(1, false);
			Singleton<AudioNoteSynchronizer>.I.TrackFade(2, false);
		}
        else
        {
            Singleton<GameSceneManager>.I.PlaySpeedUpEffect();
            Singleton<AudioNoteSynchronizer>.I.TrackFade(x - 1, true);
        }
        SetTrackImage(x);

    }

    /// <summary>
    /// Outside calibration it unpauses through pauseGame, which restarts the countdown coroutine.
    /// In calibration that step is skipped and the state is set straight to Playing. onGameRestart
    /// listeners run before the spaceship animation replays from time zero.
    /// </summary>
    public void RestartClicked()
    {
        if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
        {
            FBManager.I.LogAppEvent("onboard_gameplay_restart");
        }

        if (!isCalibration)
        {
			pauseGame(false);
		}

        // Cleared here as well, because calibration never reaches pauseGame in this method.
        GameSceneConstants.isPausing = false;
        GlobalCamera.Instance.GetComponent<Camera>().backgroundColor = new Color(42.0f / 255.0f, 50.0f / 255.0f, 99.0f / 255.0f);
        if (_onGameRestart != null)
        {
            _onGameRestart();
        }

		if(isCalibration){
			gameState = GameState.Playing;
        }
        SpaceshipStartAnimator.enabled = true;
        SpaceshipStartAnimator.Play("spaceship_start", -1, 0.0f);
       

        foreach(Transform i in SpeedEffectHolder)
        {
            Destroy(i.gameObject);
        }
    }

    /// <summary>
    /// Returns early when there is no pause menu or the menu already matches the request, so
    /// repeated calls do nothing. Pausing stops the resume coroutine, sets Paused and halts the
    /// start animation. Unpausing sets Starting and launches a new resume coroutine, which reaches
    /// Playing after the countdown.
    /// </summary>
    public void pauseGame(bool pause)
	{
		if(pauseMenu == null){
			return;
		}
		
		if (pauseMenu.activeSelf == pause)
			return;
		pauseMenu.SetActive (pause);

		if(pause){
            if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
            {
                FBManager.I.LogAppEvent("onboard_gameplay_pause");
                Singleton<TutorialProgressManager>.I.SendTapCount();
            }
            StopCoroutine (resumeAnimationCoroutine);
		    gameState = GameState.Paused;
            SpaceshipStartAnimator.enabled = false;
			GameStartAnimation.SetActive(false);
			StartgameParticles.SetActive(false);
		}
		else {
            if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
            {
                FBManager.I.LogAppEvent("onboard_gameplay_continue");
            }

            SpaceshipStartAnimator.enabled = true;
            GameStartAnimation.SetActive(true);
            StartgameParticles.SetActive(true);
            gameState = GameState.Starting;

			resumeAnimationCoroutine = ResumeAnimationCoroutine ();
			StartCoroutine(resumeAnimationCoroutine);
		}		
	}

	/// <summary>
	/// Toggle: the static isPausing flag becomes the opposite of the menu's visibility, and
	/// pauseGame then applies it.
	/// </summary>
	public void PauseClicked()
	{
		GameSceneConstants.isPausing = !pauseMenu.activeSelf;
		pauseGame(GameSceneConstants.isPausing);
	}

    /// <summary>
    /// Toggles pause through PauseClicked, then sets End at the end of the frame through
    /// simulateEndGame.
    /// </summary>
    public void OnEndGameClick()
    {
        PauseClicked();
		StartCoroutine (simulateEndGame ());
    }


	/// <summary>
	/// From overall progress 2 upward, it plays the countdown sound and waits two seconds first. It
	/// then waits for the end of the frame, hides the start animation and sets Playing, which
	/// activateActiveSkill requires.
	/// </summary>
	IEnumerator ResumeAnimationCoroutine()
	{
        if (GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall >= 2)
        {
            Singleton<AudioController>.I.PlaySFX("CountDown");
            yield return new WaitForSeconds(2.0f);
        }
        yield return new WaitForEndOfFrame();

		GameStartAnimation.SetActive(false);
		gameState = GameState.Playing;
	}

    /// <summary>
    /// Runs when the character raises its active-skill-started event. It recolours the camera
    /// background and turns the tunnel material blue.
    /// </summary>
    public void ActiveSKillStartHandler()
    {
        GlobalCamera.Instance.GetComponent<Camera>().backgroundColor = new Color(71.0f / 255.0f, 24.0f / 255.0f, 255.0f / 255.0f);
        tunnelMaterial.GetComponent<MeshRenderer>().material.color = new Color(0f, 0f, 1f);
    }

    /// <summary>
    /// Restores the camera colour that RestartClicked and the scene exits also use, and sets a
    /// tunnel colour.
    /// </summary>
    public void ActiveSKillCompleteUIHandler()
    {
        GlobalCamera.Instance.GetComponent<Camera>().backgroundColor = new Color(42.0f / 255.0f, 50.0f / 255.0f, 99.0f / 255.0f);
        tunnelMaterial.GetComponent<MeshRenderer>().material.color = new Color(50f / 255f, 75f / 255f, 148f / 255f);
    }

    /// <summary>
    /// Does nothing unless gameState is Playing, so countdown, pause and end ignore it.
    /// </summary>
    public void activateActiveSkill()
    {
        if (gameState == GameState.Playing)
        {
            if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
            {
                FBManager.I.LogAppEvent("onboard_gameplay_active_skill");
            }
			Singleton<AudioController>.I.PlaySFX("ActiveSkill");
			currentCharacter.ActiveSkillStart();
		}
    }

    /// <summary>
    /// At overall progress 3, leaving logs a quit event, sends the tap count, and saves overall
    /// progress as 4. The native resolution is restored before song selection loads.
    /// </summary>
    public void backButtonClicked()
	{
        if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
        {
            FBManager.I.LogAppEvent("onboard_gameplay_quit");
        }
        if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
        {
            Singleton<TutorialProgressManager>.I.SendTapCount();
            GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall = 4;
            GameManager.I.gameObject.GetComponent<TutorialProgressManager>().saveFile();
        }
        GlobalCamera.Instance.GetComponent<Camera>().backgroundColor = new Color(42.0f / 255.0f, 50.0f / 255.0f, 99.0f / 255.0f);
        Screen.SetResolution(nativeWidth, nativeHeight, true);
        SceneManager.LoadScene("SongSelectionScene");
	}

    /// <summary>
    /// SceneManager.LoadScene applies at the start of the next frame, so the analytics calls after
    /// it still run within this call.
    /// </summary>
    public void calibrationBack()
    {
        Debug.Log("calibrationBack");

        Screen.SetResolution(nativeWidth, nativeHeight, true);
        SceneManager.LoadScene("OptionScene");

        FBManager.I.LogAppEvent("calibration_tap", calibrationTapCount);
        FBManager.I.LogAppEvent("calibration_exit");
        FBManager.I.LogAppEvent("calibration_delay", GameSceneConstants.SoundDelay);
        FBManager.I.LogAppEvent("calibration_speed", GameSceneConstants.noteSpeed);
    }
    

    /// <summary>
    /// Removes this instance's handlers from the static events; otherwise they would keep pointing
    /// at a destroyed object. Character handlers are removed only if a character was created.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
		GameSceneManager.onGameStateChanged -= GameSceneManager_onGameStateChanged;
		CalibrationButtons.onPauseClicked -= pauseGame;
		
		if(currentCharacter != null){
			currentCharacter._activeSKillDidActivated -= ActiveSKillStartHandler;
			currentCharacter._activeSkillDidEnd -= ActiveSKillCompleteUIHandler;
		}
	}
    /// <summary>
    /// Shows the end effect for three seconds. It then fades the object named whiteOverlay to
    /// opaque white over half a second, and on completion restores the resolution and loads
    /// ResultScene.
    /// </summary>
    IEnumerator EndGame()
    {
        endGameEffect.SetActive(true);
        yield return new WaitForSeconds(3);
        GameObject wo = GameObject.Find("whiteOverlay");
        GlobalCamera.Instance.GetComponent<Camera>().backgroundColor = new Color(42.0f / 255.0f, 50.0f / 255.0f, 99.0f / 255.0f);
        Image i = wo.GetComponent<Image>();
        i.DOColor(new Color(1f, 1f, 1f, 1f), 0.5f).OnComplete(() =>
        {
            Screen.SetResolution(nativeWidth, nativeHeight, true);
            SceneManager.LoadScene("ResultScene");
        });
    }
    /// <summary>
    /// Acts only on End. Outside calibration with overall progress above 2, it plays EndGame. With
    /// progress of 1 or less, it grades the trial, logs the hit count with pass or fail for the
    /// current trial, and loads the next scene. Progress of exactly 2, or calibration above 2, does
    /// nothing.
    /// </summary>
    void GameSceneManager_onGameStateChanged(GameState state)
	{
		if (state == GameState.End) {
            if (!isCalibration && GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall > 2)
            {
                    StartCoroutine(EndGame());
            }
            else if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall <= 1)
            {
                int c = GameManager.I.GetComponent<TutorialProgressManager>().countOfHitInTrial;
                // Passing means hits reach passingLine: 4 of 4 passes and 3 of 4 fails.
                bool isSuccess = GameManager.I.gameObject.GetComponent<TutorialProgressManager>().countOfHitInTrial >= passingLine;

                if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 1)
                {
                    FBManager.I.LogAppEvent("onboard_tap", c);

                    if (!isSuccess)
                    {
                        FBManager.I.LogAppEvent("onboard_tap_fail");
                    }
                    else
                    {
                        FBManager.I.LogAppEvent("onboard_tap_pass");
                    }
                }
                else if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 2)
                {
                    FBManager.I.LogAppEvent("onboard_hold", c);

                    if (!isSuccess)
                    {
                        FBManager.I.LogAppEvent("onboard_hold_fail");
                    }
                    else
                    {
                        FBManager.I.LogAppEvent("onboard_hold_pass");
                    }
                }
                else if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 3)
                {
                    FBManager.I.LogAppEvent("onboard_flick", c);

                    if (!isSuccess)
                    {
                        FBManager.I.LogAppEvent("onboard_flick_fail");
                    }
                    else
                    {
                        FBManager.I.LogAppEvent("onboard_flick_pass");
                    }
                }
                else if (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress == 4)
                {
                    FBManager.I.LogAppEvent("onboard_track", c);

                    if (!isSuccess)
                    {
                        FBManager.I.LogAppEvent("onboard_track_fail");
                    }
                    else
                    {
                        FBManager.I.LogAppEvent("onboard_track_pass");
                    }
                }

                Screen.SetResolution(nativeWidth, nativeHeight, true);
                // A fail keeps TrialProgress and returns to the tutor for a retry. A pass adds
                // one: passes of trials 1 to 3 lead back to the tutor. Passing trial 4 makes it 5
                // and ends the tutorial; new users get overall progress 2 and character selection,
                // others get 5 and song selection, saved either way.
                if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().countOfHitInTrial < passingLine)
                {
                    GameManager.I.gameObject.GetComponent<TutorialProgressManager>().isTrialSuccessful = false;
                    SceneManager.LoadScene("TutorTalkingScene");
                }
                else
                {
                    GameManager.I.gameObject.GetComponent<TutorialProgressManager>().isTrialSuccessful = true;
                    GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress += 1;
                    if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress <= 3)
                    {
                        SceneManager.LoadScene("TutorTalkingScene");
                    }
                    else if (GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress == 4)
                    {
                        SceneManager.LoadScene("TutorTalkingScene");
                    }
                    else if (GlobalDataContainer.I.gIsNewUser)
                    {
                        GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall = 2;
                        GameManager.I.gameObject.GetComponent<TutorialProgressManager>().saveFile();
                        SceneManager.LoadScene("SelectCharacterScene");
                    }
                    else
                    {
                        GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall = 5;
                        GameManager.I.gameObject.GetComponent<TutorialProgressManager>().saveFile();
                        SceneManager.LoadScene("SongSelectionScene");
                    }
                }
            }
        }
	}


	/// <summary>
	/// Adds one to calibrationTapCount and logs it.
	/// </summary>
	public void AddCalibrationTapCount()
	{
		calibrationTapCount += 1;
        Debug.Log("calibrationTapCount: " + calibrationTapCount);
	}

	public Transform SpeedEffectHolder;
	public GameObject SpeedUpEffect;
	public GameObject SpeedDownEffect;

	public GameObject endGameEffect;
	public GameObject backgroundEffect;
	public Animator backgroundRock, backgroundRock2;

	/// <summary>
	/// Last track level applied. SetTrack compares against it to skip repeats.
	/// </summary>
	public int currentTrackCount = 1;
	public GameObject trackPanel;
	/// <summary>
	/// One image per level from 0 to 3. SetTrackImage reads all four entries, so each must be
	/// assigned.
	/// </summary>
	public Image[] trackImage = new Image[4];
	public Image trackEffect;
    public float comboTime;
	/// <summary>
	/// Instantiated under SpeedEffectHolder while keeping its local placement, and destroyed after
	/// 1.5 s. Start and RestartClicked clear any that are left.
	/// </summary>
	public void PlaySpeedUpEffect()
	{
		GameObject a = Instantiate(SpeedUpEffect, SpeedEffectHolder, false);
		Destroy(a, 1.5f);
	}

	/// <summary>
	/// Same pattern with a shorter life of 0.5 s.
	/// </summary>
	public void PlaySpeedDownEffect()
	{
		GameObject a = Instantiate(SpeedDownEffect, SpeedEffectHolder, false);
		Destroy(a, 0.5f);
	}

	/// <summary>
	/// Hidden in Start when the selected song needs an ad watched.
	/// </summary>
	public Button restartGameButton;

}
