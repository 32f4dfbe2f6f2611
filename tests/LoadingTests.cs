/*
 * Drives LoadingScene against the in-process server. Each test boots a fresh engine and signs up a
 * player with their first song chosen. It then loads the scene, waits for the start label, and
 * checks what was loaded. Failures are staged by pointing _HTTP.api or the bundle path at an
 * unreachable loopback address. The working address is put back before the tap, which shows that
 * the tap sends the request again.
 */
using System.Linq;
using BellaRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameSceneKit;

public class LoadingTests
{
	// A signed-up player with their first song selected enters LoadingScene; frames until the pattern request is answered.
	static void EnterLoading(Difficulty difficulty, string api = null, string bundles = null)
	{
		Kit.Boot();
		Install();
		SignedUp(0, difficulty);
		GameManager.I.CleanMemory(); // nothing listens yet
		// Both overrides are applied after sign-up, so the steps before them still use the
		// addresses Boot set up. Only the scene's own requests see the changed address.
		if (api != null) _HTTP.api = api;
		if (bundles != null) GlobalDataContainer.I.assetBundlePath = bundles;
		SceneManager.LoadScene("LoadingScene");
		// The label becomes active on failure as well as on success, so the failure tests read its
		// text instead.
		Assert.True(Kit.WaitFor(() => Loading != null && Loading.click2Start.gameObject.activeSelf));
	}

	[Fact]
	public void Loading_LoadsSongAndPatternThenTapEntersGame()
	{
		EnterLoading(Difficulty.Normal);
		GlobalDataContainer data = GlobalDataContainer.I;
		Assert.Equal("001", data.loadedAudioClip.name);
		Assert.Equal(new[] { "001a", "001b", "001c" }, data.loadedAudioClipTracks.Select(clip => clip.name));
		Assert.Equal(7, NotesModel.CreateFromJSON(GameManager.I.user.songs[0].pattern_normal).notes.Length);
		// 6 taps and a hold of 4 divisions: 10 steps at combo multipliers 1.01 .. 1.15.
		Assert.Equal((6, 1, 4, 10810), (data.tapNoteNumber, data.holdNoteNumber, data.maxFragmentNumber, data.maxScore));
		Assert.Equal("Tap to start", Loading.click2Start.text);
		Assert.False(Loading.loading.gameObject.activeSelf);

		Loading.enterGame.Click();
		EngineHost.RunFrames(30); // half of the exit animation
		Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
		// LoadingScene is still active after 30 frames, so the tap starts an exit that delays the
		// scene change rather than switching at once.
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "GameScene", 60));
		RunUntilPlaying();
		Assert.Same(data.loadedAudioClip, AudioController.I.bgSoundSource.clip);
	}

	[Fact]
	public void Loading_FailedPatternRequestShowsRetryAndATapRetries()
	{
		EnterLoading(Difficulty.Easy, "http://127.0.0.1:1/api/"); // the server out of reach
		Assert.Equal("Failed to connect. Touch anywhere to retry.", Loading.click2Start.text);
		EngineHost.PressKey(KeyCode.Escape); // the back key enters only a loaded song
		EngineHost.RunFrames(90);
		Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);

		_HTTP.api = Kit.Server + "/api/";
		// With the address restored, the same enterGame tap that would start the game resends the
		// pattern request.
		Loading.enterGame.Click();
		Assert.True(Kit.WaitFor(() => Loading.click2Start.text == "Tap to start"));
		Assert.NotNull(GameManager.I.user.songs[0].pattern_easy);
		EngineHost.PressKey(KeyCode.Escape);
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "GameScene", 90));
	}

	[Fact]
	public void Loading_FailedAudioIsRequestedAgainOnATap()
	{
		EnterLoading(Difficulty.Easy, null, "http://127.0.0.1:1/bundles/"); // the bundles out of reach, the pattern loads
		Assert.Null(GlobalDataContainer.I.loadedAudioClip);
		GlobalDataContainer.I.assetBundlePath = Kit.Server + "/bundles/";
		Loading.enterGame.Click();
		// Index 2 is the last of the three tracks, so this waits for the whole re-requested set.
		Assert.True(Kit.WaitFor(() => GlobalDataContainer.I.loadedAudioClipTracks[2] != null));
		Assert.Equal("001", GlobalDataContainer.I.loadedAudioClip.name);
		EngineHost.PressKey(KeyCode.Escape);
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "GameScene", 90));
	}
}
