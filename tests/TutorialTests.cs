/*
 * Drives the tutorial trials and the calibration screens in GameSceneKit's game scene, running
 * frames until a tutor line or play state appears, then tapping on. Talk checks a tutor line
 * against the localized text and taps into the next trial; TapHintNote clears the hint pause of
 * trial 1. Progress is checked both in TutorialProgressManager and in TutorialProgress.sav, a
 * four-digit string. The calibration tests cover option values, their clamping and the restart and
 * pause controls.
 */
using System.IO;
using BellaRio;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameSceneKit;

public class TutorialTests
{
	/// <summary>
	/// Localized text for a key, which the dialogues must match.
	/// </summary>
	static string Line(string key) => LocalizationManager.I.getVal(key);

	// Frames until the tutor scene shows the line, then a tap on it starts the next trial.
	static void Talk(string key)
	{
		// Up to 300 steps of 0.1 s for a non-empty line; Tutor is null-checked first because the
		// tutor scene may not be up yet.
		Assert.True(EngineHost.RunUntil(() => Tutor != null && Tutor.dialog.text != "", 300, 0.1f));
		Assert.Equal(Line(key), Tutor.dialog.text);
		// The tap starts the trial, then frames run until the game is playing again.
		Tutor.onAnywhereClicked();
		RunUntilPlaying();
	}

	// Trial 1: the first note stops the game with the hint until it is tapped.
	static void TapHintNote()
	{
		// The hint shows as UI_blackBoard with the game Paused; one touch and one frame must hide
		// it.
		Assert.True(EngineHost.RunUntil(() => Manager.UI_blackBoard.activeSelf, 100, Dt));
		Assert.Equal(GameSceneManager.GameState.Paused, Manager.gameState);
		Touch(0, TouchPhase.Began);
		EngineHost.Frame(Dt);
		Assert.False(Manager.UI_blackBoard.activeSelf);
	}

	static string ProgressFile => Path.Combine(Application.persistentDataPath, "TutorialProgress.sav");

	[Fact]
	public void Tutorial_NewPlayerRepeatsAFailedTrialPassesAllFourAndSavesProgress2()
	{
		Kit.Boot();
		Install();
		// A new player enters the tutorial from character selection.
		Kit.Make<SelectCharacterSceneController>().OnNewPlayerClicked();
		Talk("Tutorial_Intro01");
		Assert.True(Manager.tutorialCanvas.gameObject.activeSelf && !Manager.gamePlayCanvas.gameObject.activeSelf);
		// Trial 1 opens with its note line and a count of 0 of 4.
		Assert.Equal((Line("TutorialNote01"), "0/4"), (Manager.dialog_Tutor.text, Manager.UI_score_inTutorial.text));
		TapHintNote();
		// Only the hint note was hit, 1 of 4, so the tutor answers with a retry line and the trial
		// runs again.
		Assert.Equal("1/4", Manager.UI_score_inTutorial.text);
		Talk("TutorialNote03"); // 1 of 4: the trial again

		TapHintNote();
		// The remaining three notes are tapped, giving 4 of 4 in a colour tag with the tick shown.
		TapAt(3, -0.5f);
		TapAt(4, 0.5f);
		TapAt(5, 0);
		Assert.Equal("<color=#bbffbb>4/4</color>", Manager.UI_score_inTutorial.text);
		Assert.True(Manager.UI_tick_inTutorial.activeSelf);
		GameManager.I.useAuto = true; // holds, flicks and the mix played by auto play
		Talk("TutorialNote02");
		// The later trials count out of 20, 4 and 12.
		Assert.Equal((Line("TutorialNote04"), "0/20"), (Manager.dialog_Tutor.text, Manager.UI_score_inTutorial.text));
		Talk("TutorialNote05");
		Assert.Equal((Line("TutorialNote06"), "0/4"), (Manager.dialog_Tutor.text, Manager.UI_score_inTutorial.text));
		Talk("TutorialNote07");
		Assert.Equal("0/12", Manager.UI_score_inTutorial.text);
		// After the last trial the tutor and skill panel hide, play returns to
		// SelectCharacterScene, and step 2 is saved as "2000": the overall digit, then three intro
		// flags at 0.
		Assert.False(Manager.theTutor.activeSelf || Manager.activeSkillPanel.activeSelf);
		Assert.True(SceneIs("SelectCharacterScene"));
		Assert.Equal(2, TutorialProgressManager.I.progressTutorialOverall);
		Assert.Equal("2000", File.ReadAllText(ProgressFile));
	}

	[Fact]
	public void Tutorial_LastTrialFailedThenPassedByAReturningPlayerSavesProgress5()
	{
		Kit.Boot();
		// A stored token makes the second boot a returning player.
		PlayerPrefs.SetString("userToken", "token-1");
		Kit.Boot(Application.persistentDataPath);
		Install();
		TutorialProgressManager tutorial = TutorialProgressManager.I;
		// With the very beginning passed, the tutor scene starts at the last trial.
		tutorial.veryBeginingOfTutorial = false;
		tutorial.TrialProgress = 4; // three trials passed
		SceneManager.LoadScene("TutorTalkingScene");
		Talk("TutorialNote07");
		Talk("TutorialNote08"); // no note hit
		GameManager.I.useAuto = true;
		// A returning player goes on to SongSelectionScene and is saved at step 5, "5000".
		Assert.True(SceneIs("SongSelectionScene"));
		Assert.Equal("5000", File.ReadAllText(ProgressFile));
	}

	[Fact]
	public void ProgressFile_ResetWhenUnreadable()
	{
		Kit.Boot();
		// Unparsable contents reset all four fields to 0 and rewrite the file as "0000".
		File.WriteAllText(ProgressFile, "garbage");
		Kit.Boot(Application.persistentDataPath);
		TutorialProgressManager tutorial = TutorialProgressManager.I;
		Assert.Equal((0, 0, 0, 0), (tutorial.progressTutorialOverall, tutorial.character_TutorialonDemand_isIntroduced,
			tutorial.shop_TutorialonDemand_isIntroduced, tutorial.setting_TutorialonDemand_isIntroduced));
		Assert.Equal("0000", File.ReadAllText(ProgressFile));
	}

	[Fact]
	public void Calibration_SettingsSavedThenRunWithItsButtonsBackToOptions()
	{
		Kit.Boot();
		Install();
		FB.LoggedEvents.Clear();
		TutorialProgressManager.I.progressTutorialOverall = 5;
		CalibrationUIManager options = Kit.Make<CalibrationUIManager>();
		// Defaults: speed at one decimal, delay at two.
		Assert.Equal(("3.0", "0.00"), (options.noteSpeedText.text, options.noteDelayText.text));
		// Adjusting adds to the current values: 3.0 + 0.5 = 3.5 and 0 + 0.1 = 0.10.
		options.adjustNoteSpeed(0.5f);
		options.adjustNoteDelay(0.1f);
		Assert.Equal(("3.5", "0.10"), (options.noteSpeedText.text, options.noteDelayText.text));
		options.StartCalibration();
		RunUntilPlaying();
		Assert.True(Manager.calibrationCanvas.gameObject.activeSelf && !Manager.gamePlayCanvas.gameObject.activeSelf);
		Assert.Equal("CalibratorTrack - 60BPM", AudioController.I.bgSoundSource.clip.name);
		// Starting calibration copies the saved values into GameSceneConstants and plays the
		// calibration track on its own canvas.
		Assert.Equal((3.5f, 0.1f), (GameSceneConstants.noteSpeed, GameSceneConstants.SoundDelay));

		CalibrationButtons buttons = GameSceneKit.CalibrationButtons;
		buttons.CalibrationAutoTap(true);
		RunTo(2.2f); // the first note, at 2 s and 0.1 s of sound delay
		Assert.Equal(1, Manager.calibrationTapCount);
		// One touch-delay step is 0.02, saved at once under "TouchDelay".
		buttons.adjustTouchDelay(true);
		Assert.Equal(("0.02", 0.02f), (buttons.touchDelayText.text, PlayerPrefs.GetFloat("TouchDelay")));
		// Restart while playing, then while paused: the first note again, the track from its start.
		AudioSource track = AudioController.I.bgSoundSource;
		// After a restart or resume, the game clock must be at t and the track's time must match
		// the clock, each within one frame Dt.
		void InStep(float t) { RunUntilPlaying(); Assert.Equal(t, GameSceneConstants.TimeNow, Dt); Assert.Equal(GameSceneConstants.TimeNow, track.time, Dt); }
		buttons.OnRestartCalibration();
		InStep(0);
		RunTo(2.2f);
		// The tap count carries across a restart: 1 before, 2 after.
		Assert.Equal(2, Manager.calibrationTapCount);
		buttons.PauseClicked();
		buttons.OnRestartCalibration();
		InStep(0);
		// Pause stops the notes and the track; pause again, and both go on in step.
		RunTo(5);
		buttons.PauseClicked();
		(float, float) pausedAt = (GameSceneConstants.TimeNow, track.time);
		Kit.Run(0.5f);
		Assert.Equal(pausedAt, (GameSceneConstants.TimeNow, track.time));
		buttons.PauseClicked();
		InStep(pausedAt.Item1);
		Assert.True(SceneIs("OptionScene")); // the track's end
		Assert.Contains(FB.LoggedEvents, e => e.name == "calibration_tap" && e.valueToSum == 18); // 2 before the last restart, its 16
	}

	[Fact]
	public void CalibrationSettings_ClampedToTheirRanges()
	{
		Kit.Boot();
		CalibrationUIManager options = Kit.Make<CalibrationUIManager>();
		// Speed clamps to 0.5..10 and note delay to −5..5, and the clamped values are what get
		// saved.
		options.adjustNoteSpeed(20);
		options.adjustNoteDelay(9);
		Assert.Equal(("10.0", "5.00"), (options.noteSpeedText.text, options.noteDelayText.text));
		options.adjustNoteSpeed(-20);
		options.adjustNoteDelay(-20);
		Assert.Equal(("0.5", "-5.00"), (options.noteSpeedText.text, options.noteDelayText.text));
		Assert.Equal((0.5f, -5f), (PlayerPrefs.GetFloat("Speed"), PlayerPrefs.GetFloat("SoundDelay")));

		CalibrationButtons buttons = Kit.Make<CalibrationButtons>();
		// 120 steps down would reach −2.40, but it stops at −2.00 and one step up gives −1.98; the
		// saved float is compared within 0.021 for drift from repeated steps.
		for (int i = 0; i < 120; i++) buttons.adjustTouchDelay(false);
		Assert.Equal("-2.00", buttons.touchDelayText.text);
		Assert.Equal(-2f, PlayerPrefs.GetFloat("TouchDelay"), 0.021f);
		buttons.adjustTouchDelay(true);
		Assert.Equal("-1.98", buttons.touchDelayText.text);
	}
}
