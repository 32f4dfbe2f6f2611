/*
 * Loads the saved note speed and sound delay into the shared game constants and shows them on two
 * labels. Buttons step either value, and each change is clamped, written to PlayerPrefs and copied
 * into GameSceneConstants at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CalibrationUIManager : Singleton<CalibrationUIManager>
{
    public Text noteDelayText;
    public Text noteSpeedText;
    void Awake()
    {
        float noteSpeedValue = PlayerPrefs.GetFloat ("Speed", GameSceneConstants.noteSpeedDefault);
        float NoteDelayValue = PlayerPrefs.GetFloat ("SoundDelay", 0f);

        GameSceneConstants.SoundDelay = NoteDelayValue;
        GameSceneConstants.noteSpeed = noteSpeedValue;

        noteSpeedText.text = noteSpeedValue.ToString ("F1");
        noteDelayText.text = NoteDelayValue.ToString ("F2");
    }

    public void adjustNoteDelay(float delay)
    {
        // The step is added to the saved value, not to the label: a saved 4.9 plus 0.25 gives
        // 5.15, which is clamped to the ±5 limit.
        float NoteDelayValue = PlayerPrefs.GetFloat ("SoundDelay", 0f);
        NoteDelayValue += delay;
        if (NoteDelayValue < -5f)
        {
            NoteDelayValue = -5f;
        }
        if (NoteDelayValue > 5f)
        {
            NoteDelayValue = 5f;
        }

        PlayerPrefs.SetFloat ("SoundDelay", NoteDelayValue);
        PlayerPrefs.Save ();

        noteDelayText.text = NoteDelayValue.ToString ("F2");
        GameSceneConstants.SoundDelay = NoteDelayValue;
    }

    public void adjustNoteSpeed(float speed)
    {
        float noteSpeedValue = PlayerPrefs.GetFloat ("Speed", GameSceneConstants.noteSpeedDefault);

        noteSpeedValue += speed;

        Debug.Log ("adjustNoteSpeed: " + noteSpeedValue);

        // Clamps to noteSpeedMin and noteSpeedMax, 0.5 to 10.
        noteSpeedValue = Mathf.Max(GameSceneConstants.noteSpeedMin, noteSpeedValue);
        noteSpeedValue = Mathf.Min(GameSceneConstants.noteSpeedMax, noteSpeedValue);

        PlayerPrefs.SetFloat ("Speed", noteSpeedValue );
        PlayerPrefs.Save ();

        noteSpeedText.text = noteSpeedValue.ToString("F1");
        GameSceneConstants.noteSpeed = noteSpeedValue;
    }

    /// <summary>
    /// Starts the calibration run from the option screen.
    /// </summary>
    public void StartCalibration()
    {
        // The static flag is set before the scene loads, so the game scene's Start methods see a
        // calibration run.
        GameSceneManager.isCalibration = true;
        SceneManager.LoadScene("GameScene");
    }
}
