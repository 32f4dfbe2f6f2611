/*
 * Runs a calibration screen. On Start it loads touch delay, sound delay, speed and auto-tap from
 * PlayerPrefs into fields and labels. It steps the touch delay by 0.02 within bounds, saves the
 * changes and switches scenes. The static GameSceneConstants.isPausing holds the pause state:
 * PauseClicked flips it, raises onPauseClicked and sets Time.timeScale, and a restart raises
 * onRestartClicked between pause toggles.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class CalibrationButtons : MonoBehaviour {
    public float TouchDelayValueMax = 2;
    public float TouchDelayValueMin = -2;

    public float SoundDelayValueMax = 2;
    public float SoundDelayValueMin = -2;

    public float SpeedValueMax = 5;
    public float SpeedValueMin = 1;

    public float TouchDelayValue = 0;
    public float SoundDelayValue = 0;
    public float SpeedValue = 5;

    public Text touchDelayText;
    public Text soundDelayText;
    public Text speedText;
    public Toggle AutoTap;

    private void Start()
    {
        Application.targetFrameRate = 60;
        TouchDelayValue = PlayerPrefs.GetFloat("TouchDelay", 0);
        SoundDelayValue = PlayerPrefs.GetFloat("SoundDelay", 0);
        SpeedValue = PlayerPrefs.GetFloat("Speed", 5);
        // CalibrationAutoTap only ever stores 1 or 0, so any other stored value reads as off.
        if (PlayerPrefs.GetFloat("AutoTap", 0) == 1)
        {
            AutoTap.isOn = true;
        }
        else
        {
            AutoTap.isOn = false;
        }

        touchDelayText.text = TouchDelayValue.ToString("0.00");
        soundDelayText.text = SoundDelayValue.ToString("0.00");
        speedText.text = SpeedValue.ToString("0.00");

        // A scene entered while the flag is true gets toggled back to unpaused, which also sets
        // timeScale to 1.
        if (GameSceneConstants.isPausing)
        {
            PauseClicked();
        }
    }

    public delegate void OnCalRestartClicked();
    public static event OnCalRestartClicked onRestartClicked;

    public delegate void OnPauseClicked(bool isPausing);
    public static event OnPauseClicked onPauseClicked;
    public void NoteTypeChanged(int option)
    {

    }

    private void TouchDelayChanged(float input)
    {
        PlayerPrefs.SetFloat("TouchDelay", input);
    }

    public void adjustTouchDelay(bool adding)
    {
        if (adding)
        {
            TouchDelayValue += 0.02f;
        }
        else
        {
            TouchDelayValue -= 0.02f;
        }

        // An out-of-range step is clamped but neither saved nor shown; e.g. 2.00 plus 0.02 gives
        // 2.02, clamped to 2, and the label keeps 2.00.
        if (TouchDelayValue <= TouchDelayValueMax && TouchDelayValue>=TouchDelayValueMin)
        {
            TouchDelayChanged(TouchDelayValue);
            touchDelayText.text = TouchDelayValue.ToString("0.00");
        }
        else
        {
            TouchDelayValue = Mathf.Clamp(TouchDelayValue, TouchDelayValueMin, TouchDelayValueMax);
        }
    }

    public void CalibrationAutoTap(bool Ticked)
    {
        // A static field outlives the scene load that StartButtonClicked performs.
        GameSceneConstants.CalibrationAutoTap = Ticked;
        if (Ticked)
        {
            PlayerPrefs.SetFloat("AutoTap", 1);
        } else
        {
            PlayerPrefs.SetFloat("AutoTap", 0);
        }
    }

    public void StartButtonClicked()
    {
        SceneManager.LoadScene("GameScene");
    }

    public void onBackButtonClicked()
    {
        SceneManager.LoadScene("OptionScene");
    }

    public void OnRestartCalibration()
    {
        // The restart runs paused and play then resumes, so the rewound track unpauses with the
        // change of game state.
        if (!GameSceneConstants.isPausing)
        {
            PauseClicked();
        }
        if (onRestartClicked != null)
        {
            onRestartClicked();
        }
        // Unless a handler changes the flag, both paths end here with isPausing false.
        PauseClicked();
    }

    public void PauseClicked()
    {
        GameSceneConstants.isPausing = !GameSceneConstants.isPausing;
        // Listeners get the new state before Time.timeScale changes.
        if (onPauseClicked!=null)
        {
            onPauseClicked(GameSceneConstants.isPausing);
        }

        if (!GameSceneConstants.isPausing)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
    }
}
