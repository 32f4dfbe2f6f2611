/*
 * Drives GameScene frame by frame through GameSceneKit. Each test boots, installs the scene
 * builders, signs a player in, loads the scene and waits for Playing. It then touches lanes at
 * chosen song times and checks the judgement counts, score, skill UI or pause state. The judgement
 * counters and song clock are statics that the next game keeps, so each test starts from Kit.Boot.
 */
using System.Linq;
using BellaRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameSceneKit;

public class GameSceneTests
{
	// A signed-in player (Skillix unless another character type is given) enters GameScene with the pattern.
	static void StartGame(string pattern, float seconds, string characterType = "1")
	{
		// Kit.Boot clears the scene builders, so Install has to come after it or GameScene loads
		// with nothing built.
		Kit.Boot();
		Install();
		SignedIn(pattern, seconds, characterType);
		SceneManager.LoadScene("GameScene");
		RunUntilPlaying();
	}

	/// <summary>
	/// Played-out notes stay in the pool inactive, so only the active ones are notes on screen.
	/// </summary>
	static int ActiveTapNotes => GameSceneObjectPools.tapNotePool.Count(n => n.gameObject.activeSelf);

	[Fact]
	public void PlaySong_AutoPlayAfterLoadingIsPerfectRunAndLoadsResult()
	{
		Kit.Boot();
		Install();
		SignedUp(0, Difficulty.Easy);
		SceneManager.LoadScene("LoadingScene");
		// Enter is only clicked once the loading screen shows its tap-to-start prompt and the
		// button is interactable.
		Assert.True(Kit.WaitFor(() => Loading != null && Loading.click2Start.gameObject.activeSelf && Loading.enterGame.interactable));
		Loading.enterGame.Click();
		RunUntilPlaying();
		// Auto play is switched on only after the countdown, while the song clock runs.
		GameManager.I.useAuto = true;
		RunTo(6);
		Assert.DoesNotContain(GameSceneObjectPools.holdNotePool, h => h.gameObject.activeSelf); // holds played out are recycled
		// Over three seconds of unbroken combo fade the first extra track in.
		Assert.Equal(AudioController.I.bgSoundSource.volume, AudioController.I.bgTrackSource[0].volume);
		Assert.True(SceneIs("ResultScene"));
		EngineHost.Frame(Dt);
		// One frame after ResultScene becomes active, the game scene's pools object is gone.
		Assert.Null(Object.FindObjectOfType<GameSceneObjectPools>());
		Assert.DoesNotContain(Debug.Logged, l => l.StartsWith("Exception"));
		// In a perfect run each tap note and each hold fragment is one Perfect. Perfect, combo and
		// max combo therefore all equal that sum, with no Great, Good or Miss.
		int steps = GlobalDataContainer.I.tapNoteNumber + GlobalDataContainer.I.maxFragmentNumber;
		Assert.Equal((steps, 0, 0, 0, steps, steps), Counts());
		Assert.Equal(GameSceneConstants.FullComboScore, GameSceneResultCounter.score);
	}

	[Fact]
	public void PlaySong_TouchesJudgedByTimeAndLane()
	{
		StartGame(Pattern(Tap(2, -0.5f), Tap(3, 0.5f), Hold(4, 0, 3, 1), Tap(6, 0.5f, "SwipeUp"), Tap(7, -0.5f), Tap(8, 0)), 9);
		Manager.currentCharacter.passiveSkillLimit = 0; // the passive skill used up
		RunTo(0.3f);
		// At 0.3 s no note is out yet, and at 0.4 s the tap at 2 appears.
		Assert.Equal(0, ActiveTapNotes);
		RunTo(0.4f); // 5 / noteSpeed seconds before its time
		Assert.Equal(1, ActiveTapNotes);
		TapAt(2, 0.5f); // another lane
		// A touch in the wrong lane judges nothing.
		Assert.Equal(0, GameSceneResultCounter.perfectNumber);
		TapAt(2.01f, -0.5f);
		Assert.Contains(GameSceneObjectPools.greatnessPool, mark => mark.gameObject.activeSelf && mark.TapPerfect.activeSelf);
		GameObject glow = Object.FindObjectOfType<NoteController>().tapGlow[0];
		Assert.True(glow.activeSelf);
		Touch(-0.5f, TouchPhase.Canceled, 1f); // the finger's touch canceled by the system
		EngineHost.Frame(Dt);
		Assert.False(glow.activeSelf); // its glow slot is free again
		TapAt(3.07f, 0.5f);
		HoldAt(4, 5.1f, 0);
		FlickAt(6, 0.5f);
		TapAt(8.15f, 0); // the note at 7 went by untouched
		// The tap at 2, the hold's three ticks and the flick make 5 Perfect. The tap hit 0.07 late
		// is the Great, the one 0.15 late the Good, and the untouched note at 7 the Miss. The Miss
		// breaks the combo, so combo is 1 and max combo is 6.
		Assert.Equal((5, 1, 1, 1, 1, 6), Counts());
		Assert.Equal(738732, GameSceneResultCounter.score); // 6294 of the perfect run's 8520
		Assert.True(SceneIs("ResultScene"));
	}

	[Fact]
	public void HoldReleasedEarlyAndFlicksTheWrongWayOrNeverLiftedMiss()
	{
		StartGame(Pattern(Hold(2, 0, 3, 1), Tap(4, 0.5f, "SwipeUp"), Tap(5, -0.5f, "SwipeDown")), 6);
		// The hold's ticks are at 2, 2.5 and 3, so lifting at 2.6 scores the first two and misses
		// the last.
		HoldAt(2, 2.6f, 0);
		FlickAt(4, 0.5f, up: false);
		// This SwipeDown note is touched but never lifted, so it counts as a Miss like the
		// wrong-way flick.
		TapAt(5, -0.5f);
		RunTo(5.6f);
		// Three Misses leave combo at 0 after a max of 2.
		Assert.Equal((2, 0, 0, 3, 0, 2), Counts());
	}

	[Fact]
	public void Skills_PassiveAndActiveChangeJudgements()
	{
		// The 30-division hold makes 30 judged ticks, so a full run is 1 + 30 + 1 + 1 = 33.
		StartGame(Pattern(Tap(2, 0), Hold(3, 0, 30, 1.45f), Tap(5, 0), Tap(10.5f, 0)), 11.5f);
		TapAt(2.07f, 0); // a Great, made Perfect by Skillix's passive skill (3 a song)
		Assert.Equal((1, 0, 0, 0, 1, 1), Counts());
		Assert.Equal("x 2", SkillUI.passiveSkillCounter.text);
		Assert.NotNull(SkillUI.passiveSkillIcon.transform.Find("PassiveSkillEffect"));
		Assert.False(SkillUI.activateActiveSkillButton.interactable);
		HoldAt(3, 4.6f, 0); // 30 hits charge the active skill
		Assert.Equal("100%", SkillUI.activeSkillProgressLabel.text);
		Assert.True(SkillUI.activeSkillReadyEffects.activeSelf);
		SkillUI.activateActiveSkillButton.Click();
		Assert.True(Manager.currentCharacter.isActiveSkillActivating);
		Assert.Equal("x 1", SkillUI.activeSkillCounter.text);
		Assert.True(SkillUI.activeSkillActivateEffects.activeSelf);
		TapAt(5.15f, 0); // a Good, made Perfect while the skill lasts (5 s)
		RunTo(10);
		Assert.False(Manager.currentCharacter.isActiveSkillActivating);
		Assert.False(SkillUI.activeSkillActivateEffects.activeSelf);
		Assert.Equal("0%", SkillUI.activeSkillProgressLabel.text);
		// Hit 0.07 late after the active skill has ended, this Great is turned into a Perfect by
		// the passive skill, its count going from 2 to 1.
		TapAt(10.57f, 0);
		Assert.Equal((33, 0, 0, 0, 33, 33), Counts());
		Assert.Equal("x 1", SkillUI.passiveSkillCounter.text);
	}

	[Fact]
	public void Skills_PassiveOnlyWhileItsCountLastsAndActiveOnlyWhenCharged()
	{
		StartGame(Pattern(Tap(2, 0), Tap(2.5f, 0), Tap(3, 0)), 4, "2"); // Deilia: a Miss becomes a Good twice a song
		// With no charge, activating the active skill does nothing.
		Manager.activateActiveSkill();
		Assert.False(Manager.currentCharacter.isActiveSkillActivating);
		RunTo(3.3f);
		// None of the three taps is touched. Two Misses become Goods, and the third stays a Miss.
		Assert.Equal((0, 0, 2, 1, 0, 2), Counts());
		Assert.Equal("x 0", SkillUI.passiveSkillCounter.text);
	}

	[Fact]
	public void PauseResumeRestartAutoPlayAndQuit()
	{
		StartGame(Pattern(Tap(2, 0), Tap(3, 0)), 4);
		TapAt(2, 0);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame(Dt);
		Assert.True(Manager.pauseMenu.activeSelf && GameSceneConstants.isPausing);
		Assert.False(AudioController.I.bgSoundSource.isPlaying);
		float pausedAt = GameSceneConstants.TimeNow;
		// While paused the song clock does not move.
		Kit.Run(1);
		Assert.Equal(pausedAt, GameSceneConstants.TimeNow);
		Manager.PauseClicked(); // resume: the countdown, then play on
		Assert.False(Manager.pauseMenu.activeSelf);
		RunUntilPlaying();
		Assert.True(AudioController.I.bgSoundSource.isPlaying);
		TapAt(3, 0);
		Assert.Equal((2, 0, 0, 0, 2, 2), Counts());

		Manager.PauseClicked();
		Manager.RestartClicked();
		// Restart resets the counts at once, before the new countdown.
		Assert.Equal((0, 0, 0, 0, 0, 0), Counts());
		RunUntilPlaying();
		EngineHost.Frame(Dt);
		// The song clock starts again from near zero after the restart.
		Assert.True(GameSceneConstants.TimeNow < 0.1f);
		Manager.autoPlayToggle.isOn = true;
		// With auto play on, the note at 2 is played as a Perfect with no touch.
		RunTo(2.2f);
		Assert.Equal((1, 0, 0, 0, 1, 1), Counts());

		Manager.backButtonClicked();
		// Back loads song selection within a single 0.1 s frame.
		Assert.True(SceneIs("SongSelectionScene", 1));
	}

	[Fact]
	public void Pause_OnFocusLossFreezesNotesUntilEscapeResumes()
	{
		StartGame(Pattern(Tap(2, 0), Tap(3, 0)), 4);
		TapAt(2, 0);
		EngineHost.ApplicationFocus(false);
		// Losing focus pauses the game straight away, without Escape.
		Assert.Equal(GameSceneManager.GameState.Paused, Manager.gameState);
		TapNote next = GameSceneObjectPools.tapNotePool.Single(n => n.gameObject.activeSelf);
		float z = next.transform.localPosition.z;
		Kit.Run(1);
		Touch(0, TouchPhase.Began);
		EngineHost.Frame(Dt);
		// A touch while paused neither moves the next note nor judges it.
		Assert.Equal(z, next.transform.localPosition.z);
		EngineHost.PressKey(KeyCode.Escape);
		// Escape while paused resumes through the countdown.
		EngineHost.Frame(Dt);
		RunUntilPlaying();
		TapAt(3, 0);
		Assert.Equal((2, 0, 0, 0, 2, 2), Counts());
	}
}
