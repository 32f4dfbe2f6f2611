/*
 * Drives song playback and note spawning for the game scene. Start picks the main clip and up to
 * three stem tracks from the tutorial and calibration state, leaves every source paused at its
 * start, and initPattern parses the matching note pattern. While the state is Playing, Update
 * advances its own clock by the frame time and hands each note whose spawn time has come to
 * NoteController; once the main source stops, the game ends. Game-state and restart events pause,
 * resume or rewind all sources together, and TrackFade raises or lowers single stem tracks.
 */
using UnityEngine;
using DG.Tweening;
using BellaRio;
using BellaRio.Characters;
using BellaRio.DataModel;

public class AudioNoteSynchronizer : Singleton<AudioNoteSynchronizer>
{
    #region Notifications
    //Create Event
    public delegate void NotePlayed(NoteDefinition theNote);
    public static event NotePlayed noteDidAppear;
    #endregion

    NotesModel wholeModel;
    NoteDefinition[] allNotes;
    AudioSource source;
    AudioSource[] trackSource = new AudioSource[3];
    bool[] trackPlaying = new bool[3];

    /// <summary>
    /// Song clock in seconds, advanced by Time.deltaTime in Update rather than read from the audio
    /// source.
    /// </summary>
    float timeNow;
    int noteIndexNow = 0;

    bool songPlaying;

    // Use this for initialization
    void Start()
    {
       
        GameSceneManager.onGameStateChanged += onGameStateChanged;
        GameSceneManager.onGameRestart += Restart;
        CalibrationButtons.onRestartClicked += Restart;

        source = AudioController.I.bgSoundSource;
        trackSource = AudioController.I.bgTrackSource;

        // Regular songs use the clips loaded into GlobalDataContainer. A tutorial progress of 1 or
        // less plays a trial clip chosen by TrialProgress. The last branch is left for the
        // calibration run with progress above 1, which plays the fixed calibration track.
        if (!GameSceneManager.isCalibration && GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall > 1)
		{
			source.clip = GlobalDataContainer.I.loadedAudioClip;

			for (int i = 0; i != 3; ++i)
			{
				trackSource[i].clip = GlobalDataContainer.I.loadedAudioClipTracks[i];
			}
        }
		else if(GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall <= 1)
		{
            Debug.Log("here");
			switch (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress) {
				case 1:
					source.clip = Resources.Load<AudioClip> ("Trial1");
					break;
				case 2:
					source.clip = Resources.Load<AudioClip> ("Trial2");
					break;
				case 3:
					source.clip = Resources.Load<AudioClip> ("Trial3");
					break;
				case 4:
					source.clip = Resources.Load<AudioClip> ("Trial4");
					break;	
			}
		}
        else
        {
            source.clip = Resources.Load<AudioClip>("CalibratorTrack - 60BPM");

			// remove tracks in Calibrator's SceneSelecte, since we do not want to multitrack in case user played non-multitrack song, then reenter Calibrator's SceneSelect

			for(int i=0; i!=3; ++i)
			{
				GlobalDataContainer.I.loadedAudioClipTracks[i] = null;
				trackSource[i].clip = GlobalDataContainer.I.loadedAudioClipTracks[i];
			}
		}

		foreach (var track in trackSource)
		{
			track.loop = false;
			// Stem tracks start at a muted fraction of the main volume: with main volume 1 and
			// MultiTrackMinVolume 0.3 they play at 0.3 until TrackFade raises them.
			track.volume = SourceVolume() * GameSceneConstants.MultiTrackMinVolume;
		}

        source.loop = false;
        // Stop, Play, Pause leaves every source paused at the start of its clip, so the later
        // SourceUnPause in onGameStateChanged starts the main source and the stems together.
        SourceStop();
        SourcePlay();
        SourcePause();

        initPattern();

        timeNow = 0f;

	}

    void initPattern()
    {
		string _currentScene = "";
        string _songJSON = string.Empty;

		if (GameManager.IsValid()) {
			if(!GameSceneManager.isCalibration && GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall > 1){
				// The user's song is matched by comparing its id as a string with SelectedSongId,
				// and the pattern field is chosen by the selected difficulty; with no match the
				// JSON stays empty.
				foreach (UserSongs song in GameManager.I.user.songs) {
					if (song.id.ToString ().Equals (GlobalDataContainer.I.SelectedSongId)) {
						switch (GlobalDataContainer.I.gDifficulty) {
							case Difficulty.Easy:
								_songJSON = song.pattern_easy;
								break;
							case Difficulty.Normal:
								_songJSON = song.pattern_normal;
								break;
							case Difficulty.Hard:
								_songJSON = song.pattern_hard;
								break;
						}
						break;
					}
				}
			}
			else if (GameSceneManager.isCalibration && GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall >= 2) {
				
				_currentScene = GameManager.I.currentScene;
				_songJSON = Resources.Load<TextAsset> ("CalibrationScene").text;

			} else {
				_currentScene = GameManager.I.currentScene;
				switch (GameManager.I.GetComponent<TutorialProgressManager>().TrialProgress) {
				case 1:
					_songJSON = Resources.Load<TextAsset> ("Trial1").text;
					break;
				case 2:
					_songJSON = Resources.Load<TextAsset> ("Trial2").text;
					break;
				case 3:
					_songJSON = Resources.Load<TextAsset> ("Trial3").text;
					break;
				case 4:
					_songJSON = Resources.Load<TextAsset> ("Trial4").text;
					break;
				default:
					break;
				}
			}
			
		}

        Debug.Log("Loaded JSON: " + _songJSON);
		wholeModel = NotesModel.CreateFromJSON(_songJSON);
        allNotes = wholeModel.notes;

    }

    // Update is called once per frame
    void Update()
    {

        if (Singleton<GameSceneManager>.I.gameState == GameSceneManager.GameState.Playing)
        {
            if (source.isPlaying == false)
            {
                Debug.Log("song ended");
                Singleton<GameSceneManager>.I.gameState = GameSceneManager.GameState.End;
				return;
			}

            // Ring spacing is beats per second times note speed: 120 BPM at speed 3 gives 2 × 3 =
            // 6.
            GameSceneConstants.DistanceBetweenRings = (wholeModel.bpm / 60f) * GameSceneConstants.noteSpeed;

            // Notes are taken in array order and the loop stops at the first one not yet due, so
            // the pattern has to be sorted by time; a note listed after a later one waits until
            // that one spawns.
            for (int i = noteIndexNow; i < allNotes.Length; ++i)
            {
                // A note spawns SpwanTimeBeforeClick seconds before its time, shifted by
                // SoundDelay: a note at 10 s at speed 3 spawns once timeNow reaches 10 − 5/3 ≈
                // 8.33 s, and a delay of 0.1 moves that to ≈ 8.43 s.
                if (allNotes[i].time - GameSceneConstants.SpwanTimeBeforeClick + GameSceneConstants.SoundDelay <= timeNow)
                {
                    NoteDefinition noteToSpawn = allNotes[i];

                    NoteController.I.spawnNote(noteToSpawn);

                    noteIndexNow += 1;
                }
                else
                {
                    break;
                }

            }

            timeNow += Time.deltaTime;
			GameSceneConstants.TimeNow = timeNow;
		}

    }

    /// <summary>
    /// Rewinds to the start: the sources return to paused at zero, the hold answer sound stops, the
    /// note index and clock reset and the pattern is parsed again. Every stem is then put back at
    /// its muted volume and marked faded out, so TrackFade can raise it again.
    /// </summary>
    void Restart()
    {
        Debug.Log("AudioNoteSync: restarting");
        SourceStop();
        SourcePlay();
        SourcePause();

        AudioController.I.StopAnswerSoundForHold (-1);

        noteIndexNow = 0;

        initPattern();

        timeNow = 0;
      
		for(int i=0; i!=3; ++i)
		{
			trackSource[i].volume = SourceVolume() * GameSceneConstants.MultiTrackMinVolume;
			trackPlaying[i] = false;
		}
	}

    /// <summary>
    /// Resumes all sources when play begins. Any other state pauses them and stops the hold answer
    /// sound, except the End of a calibration run with tutorial progress 5 or more, which goes
    /// through calibrationBack without pausing.
    /// </summary>
    void onGameStateChanged(GameSceneManager.GameState gameState)
    {
        if (source == null)
        {
            return;
        }

        if (gameState == GameSceneManager.GameState.Playing)
        {
            Debug.Log("play song");
            SourceUnPause();
        }
        else
        {
            if (gameState == GameSceneManager.GameState.End && GameSceneManager.isCalibration && GameManager.I.GetComponent<TutorialProgressManager>().progressTutorialOverall >= 5)
            {
                GameSceneManager.I.calibrationBack();
            }
            else
            {
                AudioController.I.StopAnswerSoundForHold(-1);

                Debug.Log("pause song because of game state: " + gameState);
                SourcePause();
            }
        }
    }

    void OnDestroy()
    {

        GameSceneManager.onGameRestart -= Restart;
        GameSceneManager.onGameStateChanged -= onGameStateChanged;
        CalibrationButtons.onRestartClicked -= Restart;

        if (source != null)
            source.Stop();

    }

    void SourceUnPause()
    {
        source.UnPause();

        foreach(var track in trackSource)
        {
            track.UnPause();
        }
    }

    void SourcePause()
    {
        source.Pause();

        foreach (var track in trackSource)
        {
            track.Pause();
        }
    }

    void SourcePlay()
    {
        source.Play();

        foreach (var track in trackSource)
        {
            track.Play();
        }
    }

    void SourceStop()
    {
        source.Stop();

        foreach (var track in trackSource)
        {
            track.Stop();
        }
    }

    /// <summary>
    /// Fades one stem, id 0 to 2, over 0.5 s with DOTween's DOFade, either up to the main volume or
    /// back down to the muted fraction; other ids are ignored. trackPlaying makes a repeated
    /// request in the same direction do nothing, so a running fade is not restarted.
    /// </summary>
    public void TrackFade(int trackid, bool isIn)
	{
        if (trackid < 0 || trackid > 2)
        {
            return;
        }

        float duration = 0.5f;

        if (isIn)
        {
            if (!trackPlaying[trackid])
            {
                Debug.Log ("TrackFade id:" + (trackid+1) + (isIn == false ? " FadeOut" : " FadeIn"));  
                trackPlaying[trackid] = true;      
				trackSource [trackid].DOFade (SourceVolume(), duration);
			}
		}
		else
		{
			if (trackPlaying[trackid])
			{
                Debug.Log ("TrackFade id:" + (trackid+1) + (isIn == false ? " FadeOut" : " FadeIn"));
                trackPlaying[trackid] = false;
                // Fading out returns to the level Start and Restart set: a main volume of 0.8
                // gives 0.8 × 0.3 = 0.24.
                trackSource[trackid].DOFade(SourceVolume() * GameSceneConstants.MultiTrackMinVolume, duration);
            }
		}
	}

	/// <summary>
	/// Only the first slot is checked.
	/// </summary>
	public bool IsMultiTrack()
	{
		return GlobalDataContainer.I.loadedAudioClipTracks [0] != null;
	}

    public float SourceVolume()
    {
        return source.volume;
    }
}
