/*
 * Tests the song selection scene from the player's side. Each test signs up a new player, may edit
 * that player's local song scores, loads the scene through SongSelectionKit.Load, and drives it
 * with row taps, SetDifficulty calls and next-button clicks. It then reads back the scene
 * manager's texts and lock images, the selection kept in GlobalDataContainer, the background clip
 * and the ranking rows. Scene work finishes over later frames, so the helpers poll until the
 * expected state appears.
 */
using System.IO;
using System.Linq;
using BellaRio;
using BellaRio.DataModel;
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SongSelectionTests
{
	/// <summary>
	/// Flattens each ranking row under listContents into "index name score" as displayed, so a
	/// whole ranking compares as one ordered string array; an empty ranking gives an empty array.
	/// </summary>
	static string[] Rows(RankingUIController r) =>
		r.listContents.GetComponentsInChildren<RankingListItem>().Select(i => i.playerIndex.text + " " + i.playerName.text + " " + i.playerScore.text).ToArray();

	// The server keeps every test's players, so rankings are checked where other tests submit no results.
	static void ShowsRanking(RankingUIController r, params string[] rows)
	{
		// Polls until the rows match exactly, in count and order; if that never happens, the
		// failure message lists the rows actually shown.
		Assert.True(Kit.WaitFor(() => Rows(r).SequenceEqual(rows)), string.Join(", ", Rows(r)));
	}

	/// <summary>
	/// Checks for an exact whole line in the captured log; the lock on the shared list guards the
	/// read.
	/// </summary>
	static bool Logged(string line)
	{
		lock (Debug.Logged) return Debug.Logged.Contains(line);
	}

	/// <summary>
	/// The same index is used for theSongList and user.songs, so the rows must be in the user's
	/// song order; it then waits for that song's "&lt;resource_name&gt;_preview" clip with no API
	/// call pending.
	/// </summary>
	static void SelectSong(int index)
	{
		SongListController.I.theSongList[index].GetComponent<Button>().Click();
		string preview = GameManager.I.user.songs[index].resource_name + "_preview";
		Assert.True(Kit.WaitFor(() => AudioController.I.bgSoundSource.clip.name == preview && !GameManager.I.apiLoading));
	}

	[Fact]
	public void BrowseSongs_RowsSelectPreviewLevelsScoresAndAdLock()
	{
		SongSelectionKit.SignUp();
		// Sets a local Easy score on the second song before loading; the raw "500000" must later
		// show grouped as "500,000".
		GameManager.I.user.songs[1].score_easy = "500000";
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		GlobalDataContainer data = GlobalDataContainer.I;
		SongListController list = SongListController.I;
		Assert.Equal(new[] { "Morning Lane", "Night Signal" }, list.theSongList.Select(i => i.songNameText.text));
		Assert.Equal(new[] { "Artist: Ana Sol", "Artist: Kei Moro" }, list.theSongList.Select(i => i.composerText.text));
		// On entry the first row is selected (id "1", index 0) and its preview is playing.
		Assert.Equal(("1", "Morning Lane", 0), (data.SelectedSongId, data.SelectedSongName, data.SelectedSongIndex));
		Assert.Equal("001_preview", AudioController.I.bgSoundSource.clip.name);
		Assert.True(AudioController.I.bgSoundSource.isPlaying);
		// Level numbers for Easy, Normal and Hard, then the score for the current difficulty (Easy
		// by default); a song with no stored score shows "0".
		Assert.Equal(("2", "5", "8", "0"), (scene.easyLevelText.text, scene.normalLevelText.text, scene.hardLevelText.text, scene.scoreText.text));
		Assert.False(scene.normalLevelLockImage.gameObject.activeSelf || scene.hardLevelLockImage.gameObject.activeSelf);
		Assert.Equal("Play", scene.nextButtonText.text);

		SelectSong(1);
		Assert.Equal(("2", "Night Signal", 1), (data.SelectedSongId, data.SelectedSongName, data.SelectedSongIndex));
		Assert.Equal(("3", "6", "9", "500,000"), (scene.easyLevelText.text, scene.normalLevelText.text, scene.hardLevelText.text, scene.scoreText.text));
		// The second song needs an ad: Normal and Hard show lock images, Normal's button turns
		// grey, only the selected title takes the highlight colour, and the next button asks for
		// an ad.
		Assert.True(scene.normalLevelLockImage.gameObject.activeSelf && scene.hardLevelLockImage.gameObject.activeSelf);
		Assert.Equal(Color.grey, scene.normalButtonImage.color);
		Assert.Equal((Color)new Color32(42, 50, 99, 255), list.theSongList[1].songNameText.color);
		Assert.Equal(Color.white, list.theSongList[0].songNameText.color);
		Assert.Equal("Watch an ad to play", scene.nextButtonText.text);
	}

	[Fact]
	public void ChooseDifficulty_ShowsScoreAndRankingOwnRowOnlyWhenRanked()
	{
		SongSelectionKit.SignUp();
		// Ann's result on song 1 Hard puts her above the server's rival; she has none on Normal.
		var result = new ResultSubmitSendParam { song_id = "1", difficulty = "Hard", score = 900000, characterId = "0" };
		// Posts the Hard result through the game's own HTTP helper before the scene loads, so the
		// server ranking already holds the player; _HTTP.result is polled for the reply type.
		GameManager.I.StartCoroutine(_HTTP.I.Post<ResultSubmitModel>("resultSubmit", result));
		Assert.True(Kit.WaitFor(() => _HTTP.result is ResultSubmitModel));
		// scoreText reads these local values, which are set apart from the server submission;
		// Normal gets a local score but no server result.
		GameManager.I.user.songs[0].score_hard = "900000";
		GameManager.I.user.songs[0].score_normal = "123456";
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		RankingUIController ranking = RankingUIController.I;

		// SetDifficulty takes the enum's int value and stores it in gDifficulty; the ranking
		// reloads for it, so ShowsRanking polls rather than reading at once.
		scene.SetDifficulty((int)Difficulty.Hard);
		Assert.Equal(Difficulty.Hard, GlobalDataContainer.I.gDifficulty);
		Assert.Equal("900,000", scene.scoreText.text);
		ShowsRanking(ranking, "1 Ann 900,000", "2 Tobi 420,000");
		// The player's own row shows the raw "900000", while scoreText and the list rows are
		// comma-grouped.
		Assert.Equal(("Morning Lane", "Hard", "1", "900000"), (ranking.songNameLabel.text, ranking.difficultylabel.text, ranking.playerIndexLabel.text, ranking.playerScoreLabel.text));
		Assert.True(ranking.playerNameLabel.gameObject.activeSelf && ranking.playerProfilePic.gameObject.activeSelf);

		// A local Normal score with no server result leaves the player out of the ranking: the own
		// row reads "--" and hides name, score and picture.
		scene.SetDifficulty((int)Difficulty.Normal);
		Assert.Equal("123,456", scene.scoreText.text);
		ShowsRanking(ranking, "1 Mika 640,000");
		Assert.Equal(("Normal", "--"), (ranking.difficultylabel.text, ranking.playerIndexLabel.text));
		Assert.False(ranking.playerNameLabel.gameObject.activeSelf || ranking.playerScoreLabel.gameObject.activeSelf || ranking.playerProfilePic.gameObject.activeSelf);
	}

	[Fact]
	public void ChooseDifficulty_AdSongFallsBackToEasyAndRefusesNormalHard()
	{
		SongSelectionKit.SignUp();
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		RankingUIController ranking = RankingUIController.I;
		// Hard is chosen first on the free song so the switch to the ad song shows the fallback.
		scene.SetDifficulty((int)Difficulty.Hard);
		Assert.Equal(Difficulty.Hard, GlobalDataContainer.I.gDifficulty);

		SelectSong(1);
		Assert.Equal(Difficulty.Easy, GlobalDataContainer.I.gDifficulty);
		ShowsRanking(ranking, "1 Mika 500,000");
		Assert.Equal(("Night Signal", "Easy"), (ranking.songNameLabel.text, ranking.difficultylabel.text));
		// Each refused request must leave gDifficulty at Easy.
		foreach (Difficulty d in new[] { Difficulty.Normal, Difficulty.Hard }) {
			scene.SetDifficulty((int)d);
			Assert.Equal(Difficulty.Easy, GlobalDataContainer.I.gDifficulty);
		}
		// Half a second of frames lets any reload started by the refused calls happen; label and
		// rows must still be Easy's.
		Kit.Run(0.5f);
		Assert.Equal("Easy", ranking.difficultylabel.text);
		Assert.Equal(new[] { "1 Mika 500,000" }, Rows(ranking));

		// Back on the free song the locks clear and Hard is accepted again.
		SelectSong(0);
		Assert.False(scene.normalLevelLockImage.gameObject.activeSelf || scene.hardLevelLockImage.gameObject.activeSelf);
		scene.SetDifficulty((int)Difficulty.Hard);
		Assert.Equal(Difficulty.Hard, GlobalDataContainer.I.gDifficulty);
	}

	[Fact]
	public void WatchAd_UnlocksFreeTimeCountedDownWhileInScene()
	{
		SongSelectionKit.SignUp();
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		UserSongs song = GameManager.I.user.songs[1];
		SelectSong(1);
		Assert.Equal("Watch an ad to play", scene.nextButtonText.text);

		// Clicking with the ad song selected plays an ad, and free time is 600 as soon as the
		// click returns.
		scene.nextButton.Click();
		Assert.Equal(600, song.freeTimeAfterWatchAd);
		// The button text and the unmuted background follow on the next frame.
		EngineHost.Frame(1f / 60);
		Assert.Equal("Play", scene.nextButtonText.text);
		Assert.False(AudioController.I.bgSoundSource.mute);
		// One second spent in the scene takes one second off: 600 − 1 = 599, within ±0.1 for frame
		// steps.
		Kit.Run(1);
		Assert.InRange(song.freeTimeAfterWatchAd, 598.9f, 599.1f);
		Assert.Equal("SongSelectionScene", SceneManager.GetActiveScene().name);

		// With free time left, the same button starts play; the later check shows the counter
		// frozen once the scene is left.
		scene.nextButton.Click();
		EngineHost.Frame(1f / 60);
		Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
		float left = song.freeTimeAfterWatchAd;
		Kit.Run(1);
		Assert.Equal(left, song.freeTimeAfterWatchAd);
	}

	[Fact]
	public void WatchAd_FreeTimeEndsAtZeroAndAdNotReadyBlocksPlay()
	{
		SongSelectionKit.SignUp();
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		UserSongs song = GameManager.I.user.songs[1];
		SelectSong(1);
		HZIncentivizedAd.FetchFindsAd = false; // the ad fetched at launch plays, no other is found after it
		scene.nextButton.Click();
		EngineHost.Frame(1f / 60);
		Assert.Equal("Play", scene.nextButtonText.text);

		// Only 0.02 s is left, so two frames run it out; the counter must stop at exactly 0, and
		// with no ad found the button reads "Ad not ready".
		song.freeTimeAfterWatchAd = 0.02f;
		EngineHost.RunFrames(2);
		Assert.Equal(0, song.freeTimeAfterWatchAd);
		Assert.Equal("Ad not ready", scene.nextButtonText.text);
		// A click while no ad is ready keeps the scene and its text unchanged.
		scene.nextButton.Click();
		Kit.Run(1);
		Assert.Equal("SongSelectionScene", SceneManager.GetActiveScene().name);
		Assert.Equal("Ad not ready", scene.nextButtonText.text);

		// Play on another song as soon as its row is selected, with the next re-check still to come.
		SongListController.I.theSongList[0].GetComponent<Button>().Click();
		Assert.True(EngineHost.RunUntil(() => GlobalDataContainer.I.SelectedSongIndex == 0, 30));
		// The free song plays even though the last ad check failed.
		scene.nextButton.Click();
		EngineHost.Frame(1f / 60);
		Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
		// After the switch the manager is destroyed and the started flag cleared, and leaving with
		// a re-check pending must log no exception.
		Kit.Run(1);
		Assert.Null(Object.FindObjectOfType<SongSelectionSceneManager>());
		Assert.False(GameManager.I.songSelectionSceneManagerStarted);
		Assert.DoesNotContain(Debug.Logged, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void PlaySong_LoadsLoadingSceneAndSavesTutorialStep()
	{
		SongSelectionKit.SignUp();
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		// Step 2 before play; pressing Play raises it to 3 and writes it to TutorialProgress.sav,
		// whose first character is the overall step.
		TutorialProgressManager.I.progressTutorialOverall = 2;
		scene.nextButton.Click();
		EngineHost.Frame(1f / 60);
		Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
		Assert.Equal(3, TutorialProgressManager.I.progressTutorialOverall);
		Assert.StartsWith("3", File.ReadAllText(Path.Combine(Application.persistentDataPath, "TutorialProgress.sav")));
		// Load's defaults are kept: the first song at Easy.
		Assert.Equal(("1", Difficulty.Easy), (GlobalDataContainer.I.SelectedSongId, GlobalDataContainer.I.gDifficulty));
	}

	[Fact]
	public void AppleMusicPreview_FillsPanelFromLookupWithBgmMuted()
	{
		SongSelectionKit.SignUp();
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		// The panel and the background mute come at once; track, artist, artwork and link come
		// later from a lookup, so the test waits for previewLink.
		SongListController.I.ShowItunesPreview();
		Assert.True(scene.PreviewPanel.activeSelf);
		Assert.True(AudioController.I.bgSoundSource.mute);
		Assert.True(Kit.WaitFor(() => scene.previewLink != null));
		Assert.Equal(("Morning Lane", "Ana Sol"), (scene.previewTrack.text, scene.previewArtist.text));
		Assert.Equal(100, scene.previewArt.sprite.texture.width);
		Assert.Equal("http://itunes.apple.com/us/album/id1000000001?i=1000000001", scene.previewLink);
	}

	[Fact]
	public void ReminderAndNews_ShownOnceOnEntering()
	{
		SongSelectionKit.SignUp();
		// Reminder flag on and no restore code, so entering opens the popup with the player's
		// login as the transfer code.
		PlayerPrefs.SetInt("showTransferCodeReminder", 1);
		GameManager.I.restoreCode = null;
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		Assert.True(scene.popup.isShowing);
		Assert.Equal("Keep your transfer code to move your account to another phone:\n" + GameManager.I.user.me.login, scene.popup.popupMessageText.text);
		// Showing the reminder clears its flag.
		Assert.Equal(0, PlayerPrefs.GetInt("showTransferCodeReminder"));
		// The news view opens on the server's /news page, and its loaded content is checked.
		UniWebView news = Object.FindObjectOfType<UniWebView>();
		Assert.Equal(Kit.Server + "/news", news.url);
		Assert.True(news.isShowing);
		Assert.True(Kit.WaitFor(() => news.loadedContent != null));
		Assert.Contains("New songs are in the shop.", news.loadedContent);
		scene.popup.confirmButton.Click();
		Assert.False(scene.popup.isShowing);

		// Flag cleared and news marked shown, so a second entry shows neither.
		scene = SongSelectionKit.Load();
		Kit.Run(0.5f);
		Assert.False(scene.popup.isShowing);
		Assert.Null(Object.FindObjectOfType<UniWebView>());
	}

	[Fact]
	public void UnreachableServer_SongsStillPreviewRankingEmptyReminderAndNewsKeptForNextEntry()
	{
		SongSelectionKit.SignUp();
		PlayerPrefs.SetInt("showTransferCodeReminder", 1);
		_HTTP.api = "http://127.0.0.1:1/api/"; // nothing listens there; the bundles still come from the server stand-in
		// Load's default settle condition needs a ranking and shown news, which never come here,
		// so it waits for the "appGetNews()" log line instead.
		SongSelectionSceneManager scene = SongSelectionKit.Load(() => Logged("appGetNews()"));
		RankingUIController ranking = RankingUIController.I;
		Assert.Empty(Rows(ranking));
		Assert.Equal(("Easy", "--"), (ranking.difficultylabel.text, ranking.playerIndexLabel.text));
		Assert.Equal("Play", scene.nextButtonText.text);
		Assert.False(scene.popup.isShowing);
		// With the requests failed, the flag stays 1 and gameNewsShown false, keeping both for the
		// next entry.
		Assert.Equal(1, PlayerPrefs.GetInt("showTransferCodeReminder"));
		Assert.False(GlobalDataContainer.I.gameNewsShown);
		Assert.Null(Object.FindObjectOfType<UniWebView>());

		// With the API address restored, the next entry shows the reminder and the news.
		_HTTP.api = Kit.Server + "/api/";
		scene = SongSelectionKit.Load();
		Assert.True(scene.popup.isShowing);
		Assert.Equal(0, PlayerPrefs.GetInt("showTransferCodeReminder"));
		Assert.NotNull(Object.FindObjectOfType<UniWebView>());
	}
}
