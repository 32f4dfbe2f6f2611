/*
 * Checks the result screen after a finished song. FinishedGame signs up a player and sets the
 * static counters and selected song. ResultScene builds a ResultSceneManager whose activation
 * starts the score submission. Tests wait for recordSet, which becomes non-null only once a
 * submission has been answered. They then run game time for the animations and read texts, sprites
 * and PlayerPrefs.
 */
using System.Net;
using System.Net.Sockets;
using BellaRio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultTests
{
	// A signed-up player who has just finished song 1 on Easy with the given score (the counts as the game leaves them).
	static void FinishedGame(int score)
	{
		Kit.Boot();
		GameManager.I.appSignUp("Ann", 1);
		Assert.True(Kit.WaitFor(() => GlobalDataContainer.I.gUserToken != null && !GameManager.I.apiLoading));
		TutorialProgressManager.I.progressTutorialOverall = 5;
		GlobalDataContainer data = GlobalDataContainer.I;
		data.curCharacter = GameManager.I.user.characters[0];
		data.SelectedSongId = "1";
		data.SelectedSongName = "Morning Lane";
		data.gDifficulty = Difficulty.Easy;
		data.maxScore = 3456;
		GameSceneResultCounter.perfectNumber = 9;
		// Nine perfects with no greats, goods or misses and a max combo of 9. The score is left to
		// the caller so each test can pick its grade.
		GameSceneResultCounter.greatNumber = GameSceneResultCounter.goodNumber = GameSceneResultCounter.missNumber = 0;
		GameSceneResultCounter.maxCombo = 9;
		GameSceneResultCounter.score = score;
	}

	// The result scene's objects: grade sprites named by their grade, the containers' canvas groups, the retry button's label.
	static ResultSceneManager ResultScene() => Kit.Make<ResultSceneManager>(r => {
		// One sprite per grade, named after it and used for both grade and glow, so the shown
		// grade can be read back from uiGrade.sprite.name.
		foreach (string g in new[] { "D", "C", "B", "A", "S", "S+" }) {
			Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);
			s.name = g;
			r.resultGrade.Add(new ResultGrade { Name = g, grade = s, gradeGlow = s });
		}
		// Wire gives these fields bare child objects, so the canvas groups, button and label the
		// scene reads are added here.
		r.highScoreContainer.AddComponent<CanvasGroup>();
		r.rankContainer.AddComponent<CanvasGroup>();
		r.playAgainButton.AddComponent<Button>();
		r.popupController.confirmButton.gameObject.AddComponent<LocalizeText>();
		// Wired by hand so that Click on the confirm button reaches the popup controller.
		r.popupController.confirmButton.onClick.AddListener(r.popupController.ConfirmButtonDidPressed);
	});

	static string ClosedPort()
	{
		// Port 0 lets the system pick a free port. Stopping the listener at once leaves a port
		// with nothing listening, so requests to it fail to connect.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return "http://127.0.0.1:" + port + "/api/";
	}

	[Fact]
	public void Result_SubmitsGradesAndShowsRecordExpAndFeedback()
	{
		FinishedGame(1000000);
		PlayerPrefs.SetInt("TotalPlayed", 9);
		ResultSceneManager result = ResultScene();
		Assert.True(Kit.WaitFor(() => result.recordSet != null));
		Kit.Run(2.5f); // overlay fade, counters, grade

		Assert.False(result.popupController.isShowing);
		Assert.Equal("ResultPage", AudioController.I.bgSoundSource.clip.name);
		Assert.Equal("1,000,000", result.score.text);
		Assert.Equal("9", result.perfectCount.text);
		Assert.Equal("9", result.maxCombo.text);
		Assert.Equal("1,000,000", result.highScore.text);
		Assert.Equal("1", result.rank.text);
		Assert.Equal(1, result.rankContainer.GetComponent<CanvasGroup>().alpha);
		Assert.True(result.uiGrade.gameObject.activeSelf);
		Assert.Equal("S+", result.uiGrade.sprite.name);
		Assert.True(result.iconNewRecord.activeSelf);
		Assert.Equal("1000000", GameManager.I.user.songs.Find(s => s.id == "1").score_easy);
		// The server added 120 exp: level 2 with 20 of 200.
		Assert.Same(GameManager.I.user.characters[0], GlobalDataContainer.I.curCharacter);
		Assert.Equal("2", GlobalDataContainer.I.curCharacter.level);
		Assert.True(result.feedbackPanel.activeSelf);
		// TotalPlayed went from 9 to 10, and the 10th play is one that opens the feedback panel.
		Assert.Equal(10, PlayerPrefs.GetInt("TotalPlayed"));
		Assert.True(result.nextButton.activeSelf && result.playAgainButton.activeSelf);

		result.btnNextButtonClicked();
		Assert.True(result.expGainPopup.gameObject.activeSelf);
		Assert.Equal("Level 1", result.expGainPopup.level.text);
		Kit.Run(1.1f);
		Assert.Equal("Level 2", result.expGainPopup.level.text);
		// 20 of 200 exp gives the 0.1 fill.
		Assert.Equal(0.1f, result.expGainPopup.expFill.fillAmount, 3);
	}

	[Fact]
	public void Result_FailedSubmitShowsRetryStillGradesAndRetrySends()
	{
		FinishedGame(820000);
		// Set after sign-up and before the scene is made, so only the score submission fails.
		_HTTP.api = ClosedPort();
		ResultSceneManager result = ResultScene();
		PopupController popup = result.popupController;
		Assert.True(Kit.WaitFor(() => popup.isShowing && popup.mode == PopupController.PopupMode.retryOnly));
		Assert.Equal("Failed to connect to the server.", popup.popupMessageText.text);
		Assert.Equal("Retry", popup.confirmButton.GetComponent<Text>().text);
		// The grade is still worked out locally: 820000 lies between 750000 and 900000, giving A.
		// The high-score box stays at alpha 0 with no record.
		Assert.Equal("A", result.uiGrade.sprite.name);
		Assert.Equal(0, result.highScoreContainer.GetComponent<CanvasGroup>().alpha);
		Assert.True(result.nextButton.activeSelf);

		_HTTP.api = Kit.Server + "/api/";
		popup.confirmButton.Click();
		Assert.True(Kit.WaitFor(() => result.recordSet != null));
		Assert.False(popup.isShowing);
		Assert.Equal("820,000", result.highScore.text);
		Assert.Equal("820000", GameManager.I.user.songs.Find(s => s.id == "1").score_easy);
	}

	[Fact]
	public void Result_GradeThresholds()
	{
		FinishedGame(0);
		// Each score is the lowest tested for its grade. A fresh scene is built and destroyed per
		// case so one case's objects do not affect the next.
		var cases = new (int score, string grade)[] { (0, "D"), (400000, "C"), (600000, "B"), (750000, "A"), (900000, "S"), (1000000, "S+") };
		foreach (var (score, grade) in cases) {
			GameSceneResultCounter.score = score;
			ResultSceneManager result = ResultScene();
			Assert.True(Kit.WaitFor(() => result.recordSet != null));
			Assert.True(grade == result.uiGrade.sprite.name, score + " gives " + result.uiGrade.sprite.name);
			Object.DestroyImmediate(result.gameObject);
		}
	}

	[Fact]
	public void Result_FeedbackOn10th25th50thPlayAndAfterLastFreeSong()
	{
		FinishedGame(500000);
		string[] allButFirst = { "2", "7", "11", "31", "32", "38" };
		// playedBefore plus this play gives the 9th play (no prompt), then the 10th, 25th and 50th
		// (prompt). allButFirst marks every free song but song 1 as played, so finishing song 1
		// completes the set. Dropping "2" leaves one unplayed. A list that already holds "1" means
		// the set was complete before this play.
		var cases = new (int playedBefore, string[] songsPlayed, bool prompt)[] {
			(8, new string[0], false), (9, new string[0], true), (24, new string[0], true),
			(49, new string[0], true), (0, allButFirst, true), (0, allButFirst[1..], false), (0, new[] { "1", "2", "7", "11", "31", "32", "38" }, false) };
		foreach (var (playedBefore, songsPlayed, prompt) in cases) {
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt("TotalPlayed", playedBefore);
			foreach (string id in songsPlayed) PlayerPrefs.SetInt("Song" + id, 1);
			ResultSceneManager result = ResultScene();
			Assert.True(Kit.WaitFor(() => result.recordSet != null));
			Kit.Run(2.5f);
			Assert.True(prompt == result.feedbackPanel.activeSelf, playedBefore + " plays, " + songsPlayed.Length + " free songs");
			// The finished song is recorded as played in every case.
			Assert.Equal(1, PlayerPrefs.GetInt("Song1"));
			Object.DestroyImmediate(result.gameObject);
		}
	}
}
