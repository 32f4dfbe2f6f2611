using System.IO;
using System.Linq;
using BellaRio;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Mode = PopupController.PopupMode;

public class AccountTests
{
	const string ClosedPort = "http://127.0.0.1:9/api/";

	static string Text(string key) => LocalizationManager.I.getVal(key);

	static bool SceneIs(string name) => SceneManager.GetActiveScene().name == name;

	static void Escape()
	{
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame(0.016f);
	}

	// A popup as a scene holds it: hidden, a label under each button, the buttons calling it.
	static void Hidden(PopupController popup)
	{
		foreach (Button button in new[] { popup.confirmButton, popup.cancelButton }) {
			GameObject label = new GameObject("Label");
			label.transform.SetParent(button.transform, false);
			label.AddComponent<LocalizeText>();
		}
		popup.confirmButton.onClick.AddListener(popup.ConfirmButtonDidPressed);
		popup.cancelButton.onClick.AddListener(popup.CancelButtonDidPressed);
		popup.gameObject.SetActive(false);
	}

	// The title screen after its Start.
	static HomeSceneManager Title()
	{
		HomeSceneManager home = Kit.Make<HomeSceneManager>(h => {
			Hidden(h.popup);
			Hidden(h.popupForUpdate);
			Hidden(h.popupForLoadFromCloud);
		});
		EngineHost.Frame(0.016f);
		return home;
	}

	// The character screen: the name field shows what is typed in its own Text, which the controller
	// reads as the name, the transfer code and for the blank check; Next calls OnSelectClicked.
	static SelectCharacterSceneController CharacterScreen()
	{
		SelectCharacterSceneController screen = Kit.Make<SelectCharacterSceneController>(c => {
			Hidden(c.popupController);
			c.nameInputPlaceHolder.gameObject.AddComponent<LocalizeText>();
			c.UI_tutorText.AddComponent<Text>();
			c.btnSelect.AddComponent<Button>().onClick.AddListener(c.OnSelectClicked);
			Text shown = c.nameInputField.gameObject.AddComponent<Text>();
			c.nameInputField.textComponent = c.uiInputValue = c.restoreCodeText = shown;
			c.nameInputFieldGameObject = c.nameInputField.gameObject;
		});
		EngineHost.Frame(0.016f);
		return screen;
	}

	// Types into the name field and taps Next once Update has enabled it.
	static void TypeAndNext(SelectCharacterSceneController screen, string typed)
	{
		screen.nameInputField.text = typed;
		EngineHost.Frame(0.016f);
		screen.btnSelect.GetComponent<Button>().Click();
	}

	// A player signed up on a phone; returns the transfer code.
	static string SignedUp(string serverURL = null)
	{
		Kit.Boot(null, serverURL);
		GameManager.I.appSignUp("Ann", 1);
		Assert.True(Kit.WaitFor(() => GlobalDataContainer.I.gUserToken != null && !GameManager.I.apiLoading));
		return GameManager.I.restoreCode;
	}

	// A returning player: signed up once, then the next launch shows the title screen.
	static HomeSceneManager ReturningPlayerAtTitle(string serverURL = null)
	{
		SignedUp(serverURL);
		Kit.Boot(Application.persistentDataPath, serverURL);
		return Title();
	}

	// A new player after the tutorial (progress 2) on the character screen.
	static SelectCharacterSceneController NameEntry(string serverURL = null)
	{
		Kit.Boot(null, serverURL);
		TutorialProgressManager.I.progressTutorialOverall = 2;
		return CharacterScreen();
	}

	[Fact]
	public void SignUp_NameNextLoadsSongSelection()
	{
		SelectCharacterSceneController screen = NameEntry();
		TypeAndNext(screen, "Bob");
		// The scene's animator goes on to "userSignUp" once the name is confirmed.
		Assert.True(screen.canvasAnimator.GetBool("nameConfirmed"));
		screen.canvasAnimator.Play("userSignUp");
		Assert.True(Kit.WaitFor(() => SceneIs("SongSelectionScene")));
		Assert.Equal("Bob", GlobalDataContainer.I.gUserName);
		Assert.Equal(GlobalDataContainer.I.gUserToken, Cipher.Decrypt(PlayerPrefs.GetString("userToken")));
		Assert.Equal("1", GameManager.I.user.characters.Single().type);
		Assert.Equal(14, GameManager.I.restoreCode.Length);
	}

	[Fact]
	public void SignUp_BlankNameSendsNothingAndServerFailureRetries()
	{
		SelectCharacterSceneController screen = NameEntry(ClosedPort);
		PopupController popup = screen.popupController;
		Assert.False(screen.btnSelect.GetComponent<Button>().interactable);

		TypeAndNext(screen, "   ");
		Assert.True(popup.isShowing);
		Assert.Equal(Text("validation_blankname_errMsg"), popup.popupMessageText.text);
		Assert.False(screen.canvasAnimator.GetBool("nameConfirmed"));
		Assert.True(screen.nameInputFieldGameObject.activeSelf);
		popup.confirmButton.Click();

		TypeAndNext(screen, "Bob");
		screen.canvasAnimator.Play("userSignUp");
		Assert.True(Kit.WaitFor(() => popup.isShowing));
		Assert.Equal(Mode.retryOnly, popup.mode);
		Assert.Equal(Text("FailToConnect"), popup.popupMessageText.text);
		Assert.Null(GlobalDataContainer.I.gUserToken);
		int Errors() => Debug.Logged.Count(l => l == "app sign up error");
		Assert.False(Kit.WaitFor(() => Errors() > 1, 500)); // sent once, not again each frame

		_HTTP.api = Kit.Server + "/api/";
		GameManager.I.appSignUp("Bob", 3); // the server refuses a character it does not start with
		Assert.True(Kit.WaitFor(() => Errors() == 2));
		popup.confirmButton.Click();
		Assert.True(GameManager.I.apiLoading);
		Assert.True(popup.loadingIcon.activeSelf);
		Assert.True(Kit.WaitFor(() => SceneIs("SongSelectionScene")));
		Assert.Equal("Bob", GlobalDataContainer.I.gUserName);
	}

	[Fact]
	public void LogIn_LoadsSongSelection()
	{
		HomeSceneManager home = ReturningPlayerAtTitle();
		home.HomeSceneOnClick();
		Assert.True(Kit.WaitFor(() => SceneIs("SongSelectionScene")));
		Assert.Equal("Ann", GlobalDataContainer.I.gUserName);
		Assert.NotEmpty(GameManager.I.user.songs);
	}

	[Fact]
	public void LogIn_FailureShowsRetryAndSecondTapRetries()
	{
		HomeSceneManager home = ReturningPlayerAtTitle();
		_HTTP.api = ClosedPort;
		home.HomeSceneOnClick();
		Assert.True(Kit.WaitFor(() => home._start.text == Text("FailToConnect_TouchAnyWhereToRetry")));
		_HTTP.api = Kit.Server + "/api/";
		home.HomeSceneOnClick();
		Assert.True(Kit.WaitFor(() => SceneIs("SongSelectionScene")));
		Assert.Single(Debug.Logged, l => l == "Scene loaded: SongSelectionScene");
	}

	[Fact]
	public void LogIn_NeedUpdateShowsUpdatePopupThatGoesToStore()
	{
		using var outdated = global::Server.GameServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--needUpdate", "1" });
		outdated.Start();
		HomeSceneManager home = ReturningPlayerAtTitle(outdated.Urls.First().TrimEnd('/') + "/api/");
		home.HomeSceneOnClick();
		PopupController popup = home.popupForUpdate;
		Assert.True(Kit.WaitFor(() => popup.isShowing));
		Assert.Equal(Text("NeedUpdate"), popup.popupMessageText.text);
		Assert.False(popup.cancelButton.gameObject.activeSelf);
		popup.confirmButton.Click();
		Assert.StartsWith("market://", Application.OpenedUrls.Single());
		Assert.True(Application.QuitRequested);
		Assert.False(SceneIs("SongSelectionScene"));
	}

	[Fact]
	public void Restore_ByTransferCodeAndFromCloudPopup()
	{
		string code = SignedUp();
		string phone = Application.persistentDataPath;

		// Another phone: the title screen's load-profile button opens the character screen on code entry;
		// a wrong code shows its error, then the right one restores.
		Kit.Boot();
		SelectCharacterSceneController screen = null;
		EngineHost.SceneBuilders["SelectCharacterScene"] = () => screen = CharacterScreen();
		Title().OnLoadProfileClick();
		Assert.True(EngineHost.RunUntil(() => screen != null));
		EngineHost.Frame(0.016f);
		TypeAndNext(screen, "ZZZZZZZZZZZZZZ");
		screen.canvasAnimator.Play("userRestore");
		Assert.True(Kit.WaitFor(() => screen.errorText.gameObject.activeSelf));
		Assert.Equal(Text("transferCodeNotValid"), screen.errorText.text);
		screen.canvasAnimator.Play("inputTransferCode");
		TypeAndNext(screen, code);
		screen.canvasAnimator.Play("userRestore");
		Assert.True(Kit.WaitFor(() => SceneIs("SongSelectionScene")));
		Assert.Single(Debug.Logged, l => l == "Scene loaded: SongSelectionScene");
		Assert.Equal("Ann", GlobalDataContainer.I.gUserName);
		Assert.Equal("5111", File.ReadAllText(Path.Combine(Application.persistentDataPath, "TutorialProgress.sav")));

		// The first phone after a reinstall (prefs and tutorial progress gone, the iCloud store kept): the
		// title screen offers to load the profile.
		File.Delete(Path.Combine(phone, "playerprefs.json"));
		File.Delete(Path.Combine(phone, "TutorialProgress.sav"));
		Kit.Boot(phone);
		HomeSceneManager home = Title();
		home.HomeSceneOnClick();
		PopupController popup = home.popupForLoadFromCloud;
		Assert.Equal(string.Format(Text("RestoreAccountFromCloud"), "Ann"), popup.popupMessageText.text);
		Assert.Equal(Text("LoadFromCloud"), popup.confirmButton.GetComponentInChildren<Text>().text);
		popup.confirmButton.Click();
		Assert.True(Kit.WaitFor(() => SceneIs("SongSelectionScene")));
		Assert.Equal("Ann", GlobalDataContainer.I.gUserName);
		Assert.Equal(GlobalDataContainer.I.gUserToken, Cipher.Decrypt(PlayerPrefs.GetString("userToken")));
		Assert.Equal(5, TutorialProgressManager.I.progressTutorialOverall);
	}

	[Fact]
	public void Restore_WrongCodeAndNoNetwork()
	{
		string code = SignedUp();
		Kit.Boot();
		GameManager.I.isLoadProfile = true;
		SelectCharacterSceneController screen = CharacterScreen();
		TypeAndNext(screen, code.Substring(1));
		Assert.False(screen.btnSelect.GetComponent<Button>().interactable);

		// A wrong code, then the right one with no network: the error shows and code entry is back.
		foreach ((string typed, string api, string shown) in new[] {
				("ZZZZZZZZZZZZZZ", Kit.Server + "/api/", "transferCodeNotValid"), (code, ClosedPort, "FailToConnect") }) {
			_HTTP.api = api;
			TypeAndNext(screen, typed);
			screen.canvasAnimator.Play("userRestore");
			Assert.True(Kit.WaitFor(() => screen.errorText.gameObject.activeSelf));
			Assert.Equal(Text(shown), screen.errorText.text);
			Assert.Equal(SelectCharacterSceneController.aniState.inputTransferCode, screen.currentState);
			screen.canvasAnimator.Play("inputTransferCode"); // where the fail trigger leads
		}

		// Escape leaves code entry for the title, whose cloud popup shows the restore-failed popup for a
		// wrong code and with no network.
		Escape();
		Assert.True(SceneIs("HomeScene"));
		HomeSceneManager home = Title();
		home.profileCode = "ZZZZZZZZZZZZZZ";
		foreach (string api in new[] { Kit.Server + "/api/", ClosedPort }) {
			_HTTP.api = api;
			home.HomeSceneOnClick();
			home.popupForLoadFromCloud.confirmButton.Click();
			Assert.True(GameManager.I.apiLoading);
			Assert.True(Kit.WaitFor(() => home.popup.isShowing));
			Assert.Equal(Text("RestoreAccountFromCloudFail"), home.popup.popupMessageText.text);
			home.popup.confirmButton.Click();
		}
		Assert.True(GlobalDataContainer.I.gIsNewUser);
		Assert.Equal(0, TutorialProgressManager.I.progressTutorialOverall);
	}

	[Fact]
	public void Quit_EscapeAsksAndConfirmQuits()
	{
		Kit.Boot();
		PopupController popup = Title().popup;
		Escape();
		Assert.True(popup.isShowing);
		Assert.Equal(Text("sureQuitApp"), popup.popupMessageText.text);
		Assert.True(popup.cancelButton.gameObject.activeSelf);
		popup.confirmButton.Click();
		Assert.True(Application.QuitRequested);
		Assert.False(popup.isShowing);
	}

	[Fact]
	public void Quit_EscapeOnTheQuestionCancelsAndAsksAgain()
	{
		Kit.Boot();
		PopupController popup = Title().popup;
		Escape();
		Escape();
		Assert.False(popup.isShowing);
		Escape();
		Assert.True(popup.isShowing);
		popup.cancelButton.Click();
		Assert.False(Application.QuitRequested);
	}

	// Each mode picks the buttons (whatever the previous show left) and what Escape and Confirm do.
	[Theory]
	[InlineData(Mode.confirmOnly, "Confirm", false, "confirm", "confirm")]
	[InlineData(Mode.confirmCancel, "Confirm", true, "cancel", "confirm")]
	[InlineData(Mode.retryOnly, "retry", false, "", "retry")]
	[InlineData(Mode.retryCancel, "retry", true, "cancel", "retry")]
	[InlineData(Mode.Loading, null, false, "", "")]
	public void Popup_ModesPickButtonsEscapeAndConfirm(Mode mode, string label, bool cancelShown, string escapeRaises, string confirmRaises)
	{
		Kit.Boot();
		PopupController popup = Kit.Make<PopupController>(Hidden);
		string raised = "";
		popup._didConfirm += () => raised += "confirm";
		popup._didCancel += () => raised += "cancel";
		popup._didRetry += () => raised += "retry";
		popup.mode = mode == Mode.Loading ? Mode.confirmCancel : Mode.Loading;
		popup.ShowPopup("before");
		EngineHost.Frame(0.016f);

		popup.mode = mode;
		popup.ShowPopup("message");
		Assert.Equal(label != null, popup.confirmButton.gameObject.activeSelf);
		Assert.Equal(cancelShown, popup.cancelButton.gameObject.activeSelf);
		Assert.Equal(label == null, popup.loadingIcon.activeSelf);
		if (label != null) Assert.Equal(Text(label), popup.confirmButton.GetComponentInChildren<Text>().text);
		Escape();
		Assert.Equal(escapeRaises, raised);
		Assert.Equal(escapeRaises == "", popup.isShowing);

		raised = "";
		popup.ShowPopup("message");
		popup.ConfirmButtonDidPressed();
		Assert.Equal(confirmRaises, raised);
		Assert.Equal(confirmRaises != "confirm", popup.isShowing);
	}
}
