/*
 * Drives the loading screen before a song. Awake wires the pattern result handlers and, when a
 * GameManager exists, starts loading the selected song's audio from an asset bundle. That
 * coroutine loads the main clip and up to three extra tracks, then requests the note pattern for
 * the difficulty from the server, then asks GameManager to clean memory, whose done event enables
 * the start button. Entering needs both patternLoaded and audioLoaded; it starts the loading_Exit
 * animation, and Update loads GameScene once that state finishes. At tutorial stage 3 a
 * multi-track popup and a battery animation run, keeping the start button disabled until it is
 * confirmed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BellaRio;
using BellaRio.DataModel;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingSceneManager : Singleton<LoadingSceneManager> {

    public Animator anim;
    public Animator loading;
    public Animator loadSceneArt;

    public Button enterGame;
    public Image image, white;
    public Text click2Start;

    private UserSongs song;
    private bool patternLoaded = false;
    private bool audioLoaded = false;

    public delegate void getSongPatternpDone();
    public event getSongPatternpDone _getSongPatternDone;

    public delegate void getSongPatternError();
    public event getSongPatternError _getSongPatternError;

    protected override void Awake()
    {
        base.Awake();
        song = new UserSongs();

        loading.gameObject.SetActive(true);
        click2Start.gameObject.SetActive(false);

        _getSongPatternError += delegate() {
            // On failure patternLoaded is cleared and the retry prompt shown; EnterGame then
            // restarts whichever load is missing.
            patternLoaded = false;
            click2Start.text = LocalizationManager.I.getVal("FailToConnect_TouchAnyWhereToRetry");
            click2Start.gameObject.SetActive(true);
        };

        _getSongPatternDone += delegate() {
            patternLoaded = true;
            click2Start.text = LocalizationManager.I.getVal("TAB_TO_START");
            click2Start.gameObject.SetActive(true);
        };

        if(GameManager.IsValid()){
            // Resets time to normal speed; animators on scaled time would not advance at 0.
            Time.timeScale = 1;
            GameManager.I._cleanMemoryDone += GameManager_I__cleanMemoryDone;
            // Stops the current background music before Start plays LoadingBGM.
            AudioController.I.bgSoundSource.Stop();
            tutorialProgress = GameManager.I.gameObject.GetComponent<TutorialProgressManager>().TrialProgress;

            StartCoroutine(loadAudioFileCoroutine());
        }
    }

    public AudioClip LoadingBGM;
    public int tutorialProgress;

    private float startTime;
    public Text songDescription;

    void Start()
    {
		loadSceneArt.SetBool("isExit", false);
        AudioController.I.playBGM(LoadingBGM);
        startTime = Time.time;

        //Set song info description
        string songDescriptionString = GameManager.I.user.songs[GlobalDataContainer.I.SelectedSongIndex].description;
        // This reads the song by SelectedSongIndex while loadAudioFileCoroutine matches
        // SelectedSongId, so both must point at the same song.
        songDescription.text = songDescriptionString;
        songDescription.GetComponent<UITextTypeWriter>().Play();

        Debug.Log("progressTutorialOverall:" + TutorialProgressManager.I.progressTutorialOverall);
        for(int i = 0; i < 4; i++)
        {
            // All four battery toggles start off; ChangeBattery later turns them on one per
            // second.
            battery[i].isOn = false;
        }

        // Stage 3 of the overall tutorial shows the multi-track popup; otherwise the popup object
        // is hidden.
        if(TutorialProgressManager.I.progressTutorialOverall == 3)
        {
            ShowMultiTrackPopup();
        }
        else
        {
            popupForMultiTrack.gameObject.SetActive(false);
        }
    }


    IEnumerator loadAudioFileCoroutine()
    {
        foreach (UserSongs _song in GameManager.I.user.songs)
        {
            // With no id match, song stays the empty UserSongs made in Awake.
            if (_song.id.ToString().Equals(GlobalDataContainer.I.SelectedSongId))
            {
                song = _song;
                break;
            }
        }

        yield return StartCoroutine(AssetLoader.I.LoadBundle(AssetLoader.AssetType.AudioClip, song.assetbundle_file, song.resource_name));
        // AssetLoader.I.loaded holds the result of the last LoadBundle; the cast gives null if it
        // is not an AudioClip.
        GlobalDataContainer.I.loadedAudioClip = AssetLoader.I.loaded as AudioClip;

        for(int i = 0; i < 3; i++)
        {
            // Extra tracks use the resource name with suffix 'a', 'b', 'c'.
            char p = (char)('a' + i);
            yield return StartCoroutine(AssetLoader.I.LoadBundle(AssetLoader.AssetType.AudioClip, song.assetbundle_file, song.resource_name + p));
            // If the loader's result is still the main clip, no separate track was obtained, so
            // the slot is set to null.
            if(GlobalDataContainer.I.loadedAudioClip != (AssetLoader.I.loaded as AudioClip))
            {
                GlobalDataContainer.I.loadedAudioClipTracks[i] = AssetLoader.I.loaded as AudioClip;

            }   
            else
            {
                GlobalDataContainer.I.loadedAudioClipTracks[i] = null;
            }
        }

        // Only the main clip decides audioLoaded; missing extra tracks do not block entering.
        audioLoaded = GlobalDataContainer.I.loadedAudioClip != null;
        // The pattern request runs after every audio load, including retries started from
        // EnterGame.
        yield return StartCoroutine("loadingPatternCoroutine");
        // Its done event re-enables the start button and shows the prompt.
        GameManager.I.CleanMemory();

    }

    void Update()
    {
        // Escape, the Android back key, enters only once both loads succeeded.
        if (Input.GetKeyUp(KeyCode.Escape) && patternLoaded && audioLoaded)
        {
            EnterGame();
        }

        AnimatorStateInfo aniStateInfo = loadSceneArt.GetCurrentAnimatorStateInfo(0);
        if (aniStateInfo.IsName("loading_Exit"))
        {
            // The scene switch waits until normalized time reaches 1, one full play of
            // loading_Exit after the crossfade started in EnterGame.
            if (loadSceneArt.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                SceneManager.LoadScene("GameScene");
            }
        }

        // The flag turns a request from ShowMultiTrackPopup into a single InvokeRepeating call
        // that lights one toggle each second, starting now.
        if(batteryStartLooping == true)
        {
            batteryStartLooping = false;
            InvokeRepeating("ChangeBattery", 0, 1.0f);
        }
        
    }
    public Toggle[] battery = new Toggle[4];
    int batteryIndex = 0;
    bool batteryStartLooping = false;
    void ChangeBattery()
    {
        // The index is advanced before use, so from 0 the toggles light in order 1, 2, 3, 0; only
        // Start turns them off.
        batteryIndex++;
        if(batteryIndex >= 4)
            batteryIndex = 0;

        battery[batteryIndex].isOn = true;
    }

    IEnumerator loadingPatternCoroutine()
    {
        // The button stays disabled during the request; afterwards it is re-enabled unless the
        // multi-track popup is up.
        enterGame.interactable = false;
        loading.gameObject.SetActive(true);
        click2Start.gameObject.SetActive(false);

        ////////////////loading song pattern

        GetSongPatternSendParam request = new GetSongPatternSendParam();
        request.song_id = GlobalDataContainer.I.SelectedSongId;
        request.difficulty = GlobalDataContainer.I.gDifficulty.ToString();
        
        // _HTTP leaves the outcome in static code, status and result fields, read below once the
        // post coroutine finishes.
        yield return StartCoroutine(_HTTP.I.Post<UserSongs>("getSongPattern", request));

        loading.gameObject.SetActive(false);
        if(popupForMultiTrack.isShowing == false)
            enterGame.interactable = true;
        //Result
        if(_HTTP.code == 1)
        {
            //Success
            UserSongs song = (UserSongs)_HTTP.result;
            // _HTTP.code 1 means the request went through and song.code 1 means the server
            // accepted it; any other value on either raises the error event.
            if (song.code == 1)
            { 
                SetSongPattern(song);
                if (_getSongPatternDone != null)
                {
                    _getSongPatternDone();
                }
            }
            else
            {
                if (_getSongPatternError != null)
                {
                    _getSongPatternError();
                }
            }
            
        }    
        else
        {
            if (_getSongPatternError != null)
            {
                _getSongPatternError();
            }
            Debug.LogError("Request Fail:" + _HTTP.status);
        }
       
        yield return null;
    }
    private void SetSongPattern(UserSongs song)
    {
        //Find corresponding song
        foreach (UserSongs _song in GameManager.I.user.songs)
        {
            // The server's id is a string, so the local numeric id is compared as text.
            if (_song.id.ToString().Equals(song.id))
            {
                // Only the chosen difficulty's pattern is copied into the user's song list, and
                // the max score is computed from that same pattern.
                switch(GlobalDataContainer.I.gDifficulty)
                {
                    case Difficulty.Easy:
                        _song.pattern_easy = song.pattern_easy;
                        GameManager.I.calculateMaxScore(song.pattern_easy);
                    break;
                    case Difficulty.Normal:
                        _song.pattern_normal = song.pattern_normal;
                        GameManager.I.calculateMaxScore(song.pattern_normal);
                    break;
                    case Difficulty.Hard:
                        _song.pattern_hard = song.pattern_hard;
                        GameManager.I.calculateMaxScore(song.pattern_hard);
                    break;
                }

                break;
            }
        }
    }
    private void Sleep()
    {
        GameManager.I.CleanMemory();
    }
    void GameManager_I__cleanMemoryDone()
    {
        // Unity's null check is true once the button is destroyed, so a done event arriving after
        // this scene is gone changes nothing.
        if(enterGame != null)
        {
            enterGame.interactable = true;
            loading.gameObject.SetActive(false);
            click2Start.gameObject.SetActive(true);
        }
    }
    public void EnterGame()
    {
        // While the multi-track popup is up, entering is refused.
        if(popupForMultiTrack.isShowing == true)
            return;

        if (patternLoaded && audioLoaded)
        {
			//loadSceneArt animation
			if (loadSceneArt.GetBool ("isExit") == false)
			{
				// isExit keeps a second tap from restarting the exit crossfade or logging the
				// events twice.
				loadSceneArt.SetBool ("isExit", true);

				loadSceneArt.CrossFade ("loading_Exit", 0.2f);

                if(GameManager.I.gameObject.GetComponent<TutorialProgressManager>().progressTutorialOverall == 3)
                {
                    float calcTime = Time.time - startTime;
                    int divisor = (int)(calcTime * 100);
                    // Seconds since Start, truncated to two decimals: 12.3456 s becomes 1234, then
                    // 12.34.
                    calcTime = divisor / 100f;
                    FBManager.I.LogAppEvent("onboard_start_first_level", calcTime);
                }

				FBManager.I.LogAppEvent("TAP_TO_START");
				AudioController.I.PlaySFX("TapToStart");
				// Marks the coming GameScene run as a normal play rather than calibration.
				GameSceneManager.isCalibration = false;
			}
        } 
        else
        {
            // Entering before both loads finish retries what failed instead: the audio (which then
            // requests the pattern again) or the pattern.
            if (!audioLoaded)
                StartCoroutine(loadAudioFileCoroutine());
            else
                StartCoroutine("loadingPatternCoroutine");   

        }
    }

    public PopupController popupForMultiTrack;

    public void ShowMultiTrackPopup()
    {
        Debug.Log("ShowMultiTrackPopup");
        popupForMultiTrack.mode = PopupController.PopupMode.confirmOnly;
        popupForMultiTrack.ShowPopup(LocalizationManager.I.getVal("LoadingSceneButTitle") + "\n\n" +  LocalizationManager.I.getVal("LoadingSceneButDesc"));
        // Confirming re-enables the start button; each call adds another such handler.
        popupForMultiTrack._didConfirm +=()=>{
            enterGame.interactable = true;
        };

        //for battery
        batteryStartLooping = true;
        enterGame.interactable = false;
    }
}
