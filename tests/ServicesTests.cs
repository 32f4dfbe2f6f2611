/*
 * Covers the app's services on a fresh boot: audio playback and saved volumes, and the local web
 * pages with the top scene's countdown. It also covers the save screen named Test, and the push
 * and analytics calls, whose effects are read from OneSignal.clearCount, FB.LoggedEvents and
 * FB.Mobile.Invites. Persistence is checked by booting again with Application.persistentDataPath,
 * which keeps the folder the first boot wrote.
 */
using System;
using System.IO;
using Facebook.Unity;
using OneSignalPush;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void Sound_NamedEffectsMusicHoldLoopAndSavedVolumes()
	{
		Kit.Boot();
		AudioController audio = AudioController.I;
		// A fresh folder gives 0.1. The volumes saved below differ from the defaults, so the
		// reload is seen to read them.
		Assert.Equal(0.1f, audio.answerSoundSource.volume);
		audio.PlaySFX("CountDown");
		Assert.True(audio.sfxSource.isPlaying);

		// Asking again for the playing track keeps its place; an unknown name keeps it too.
		audio.playBGM("SongSelection");
		Kit.Run(0.5f);
		audio.playBGM("SongSelection");
		audio.playBGM("NoSuchTrack");
		Assert.Equal("SongSelection", audio.bgSoundSource.clip.name);
		// 0.45 rather than 0.5 allows for frame timing. A restarted track would sit near 0, as the
		// check for the new track shows.
		Assert.True(audio.bgSoundSource.isPlaying && audio.bgSoundSource.time >= 0.45f);
		audio.playBGM("Opening");
		Assert.Equal("Opening", audio.bgSoundSource.clip.name);
		Assert.True(audio.bgSoundSource.isPlaying && audio.bgSoundSource.time < 0.1f);

		// One hold loop for all fingers: it stops when the last finger lets go, or at once for -1.
		audio.PlayAnswerSoundForHold(0);
		audio.PlayAnswerSoundForHold(1);
		audio.PlayAnswerSoundForHold(1);
		audio.StopAnswerSoundForHold(1);
		Assert.True(audio.answerSoundSourceForHold.isPlaying);
		Assert.Equal("HoldNote", audio.answerSoundSourceForHold.clip.name);
		audio.StopAnswerSoundForHold(0);
		Assert.False(audio.answerSoundSourceForHold.isPlaying);
		audio.PlayAnswerSoundForHold(2);
		audio.StopAnswerSoundForHold();
		Assert.False(audio.answerSoundSourceForHold.isPlaying);
		// Finger 2 is still listed after the no-argument stop, so that stop halts the sound
		// without clearing the list.
		Assert.Equal(new[] { 2 }, audio.holdFingerIDs);

		audio.sfxVolume = 0.3f;
		audio.answerSoundVolume = 0.2f;
		audio.musicSoundVolume = 0.5f;
		Kit.Boot(Application.persistentDataPath);
		audio = AudioController.I;
		Assert.Equal(0.3f, audio.sfxSource.volume);
		Assert.Equal(0.2f, audio.answerSoundSource.volume);
		// The hold source follows answerSoundVolume rather than a setting of its own.
		Assert.Equal(0.2f, audio.answerSoundSourceForHold.volume);
		Assert.Equal(0.5f, audio.bgSoundSource.volume);
	}

	[Fact]
	public void WebPages_FileFromStreamingAssetsHtmlTextAndTopSceneCountdown()
	{
		Kit.Boot();
		Directory.CreateDirectory(Application.streamingAssetsPath);
		File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "ServicesTests.html"), "<p>Help</p>");
		LocalHTMLSceneManager pages = Kit.Make<LocalHTMLSceneManager>(m => {
			m.fileName = "ServicesTests.html";
			m.htmlText = "<p>Text</p>";
		});
		pages.LoadFromFile();
		UniWebView view = GameObject.Find("WebView").GetComponent<UniWebView>();
		Assert.Equal("<p>Help</p>", view.loadedContent);
		pages.LoadFromText();
		// Loading again reuses the one UniWebView on the WebView object instead of adding another.
		Assert.Single(GameObject.Find("WebView").GetComponents<UniWebView>());
		Assert.Equal("<p>Text</p>", view.loadedContent);
		Assert.True(view.isShowing && view.toolBarShow);

		// The webview starts hidden so that its appearance after the countdown can be checked.
		TopSceneManager top = Kit.Make<TopSceneManager>(t => t.webview.SetActive(false));
		EngineHost.Frame(0.016f);
		Kit.Run(1.5f);
		// After 1.5 s the text reads 9 s, and after 9.5 s it reads 1 s with the view still hidden.
		// One more second shows the view. The text then stops at 0 s instead of going negative.
		Assert.Equal("Show web view in 9s", top.countDownText.text);
		Kit.Run(8);
		Assert.Equal("Show web view in 1s", top.countDownText.text);
		Assert.False(top.webview.activeSelf);
		Kit.Run(1);
		Assert.True(top.webview.activeSelf);
		Kit.Run(2);
		Assert.Equal("Show web view in 0s", top.countDownText.text);
	}

	[Fact]
	public void ICloudScreen_SavesLoadsResetsAndRefusesNonNumber()
	{
		Kit.Boot();
		Test screen = Kit.Make<Test>();
		screen.numInput.text = "42";
		screen.SaveNum();
		screen.strInput.text = "hello";
		screen.SaveString();
		screen.numInput.text = "4x";
		// The FormatException leaves the earlier 42 in place, as the load after the reboot shows.
		Assert.Throws<FormatException>(screen.SaveNum);

		Kit.Boot(Application.persistentDataPath);
		screen = Kit.Make<Test>();
		screen.LoadNum();
		screen.LoadString();
		Assert.Equal("42", screen.num.text);
		Assert.Equal("hello", screen.str.text);
		screen.Reset();
		Assert.Equal("", screen.num.text + screen.str.text);
		screen.LoadNum();
		screen.LoadString();
		// With nothing stored, the loaders give 0 for the number and an empty string for the text.
		Assert.Equal("0", screen.num.text);
		Assert.Equal("", screen.str.text);
	}

	[Fact]
	public void PushAndAnalytics_InitResumeClearsAndEventsLogged()
	{
		Kit.Boot();
		OneSignal.initialized = null;
		OneSignalManager.I.startThings();
		Assert.Equal(OneSignal.OSInFocusDisplayOption.Notification, OneSignal.initialized.inFocusDisplayType);
		Assert.NotNull(OneSignal.initialized.notificationOpenedDelegate);
		int cleared = OneSignal.clearCount;
		OneSignal.RaiseNotificationReceived(new OSNotification());
		EngineHost.ApplicationPause(true);
		// Pausing and resuming each clear the notifications once.
		Assert.Equal(cleared + 1, OneSignal.clearCount);
		EngineHost.ApplicationPause(false);
		Assert.Equal(cleared + 2, OneSignal.clearCount);

		FB.LoggedEvents.Clear();
		LogManager.Log("opened_shop");
		FBManager.I.LogAppEvent("level", 3);
		FBManager.I.LogAppEvent("speed", 1.5f);
		FBManager.I.LogAppEvent("scores", new[] { 7, 8 });
		FBManager.I.appInvite("https://example.com/app");
		Assert.Equal(new[] { "opened_shop", "level", "speed", "scores" }, FB.LoggedEvents.ConvertAll(e => e.name));
		// Only the int and float overloads set valueToSum. The array goes into parameters, where
		// value1 holds its second item, 8. appInvite logs no event and is only recorded among the
		// invites.
		Assert.Equal(new float?[] { null, 3, 1.5f, null }, FB.LoggedEvents.ConvertAll(e => e.valueToSum));
		Assert.Equal(8, FB.LoggedEvents[3].parameters["value1"]);
		Assert.Equal("https://example.com/app", FB.Mobile.Invites[^1].ToString());
	}
}
