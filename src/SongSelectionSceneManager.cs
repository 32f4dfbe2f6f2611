using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using BellaRio;
using BellaRio.DataModel;

/// <summary>
/// Song selection scene: switches between the character, song and shop panels, shows the selected
/// song's levels, score and ranking, and leads into a game or a purchase through the next button.
/// </summary>
public class SongSelectionSceneManager : Singleton<SongSelectionSceneManager> {

	public const int PANEL_CHARACTER = 0;
	public const int PANEL_SONG = 1;
	public const int PANEL_SHOP = 2;

	public GameObject characterPanel;
	public GameObject songPanel;
	public GameObject shopPanel;
	public SongSelectionSceneNavigationUIController navigationUI;

	public Button nextButton;
	public Text nextButtonText;
	public PopupController popup;

	//Song
	public Text easyLevelText;
	public Text normalLevelText;
	public Text hardLevelText;
	public Image normalButtonImage;
	public Image hardButtonImage;
	public Image normalLevelLockImage;
	public Image hardLevelLockImage;
	public Text scoreText;

	//Apple Music preview, filled by GameManager.AppleMusicGetSong
	public GameObject PreviewPanel;
	public Text previewTrack;
	public Text previewArtist;
	public Image previewArt;
	[HideInInspector]
	public string previewLink;

	//Character
	public Image characterPicture;
	public Text characterClassName;

	//Shop
	public GameObject shopListItemPrefab;
	public Transform shopListContent;
	public Image shopComingSoon;

	/// <summary>
	/// True while the shop's packages load; panels cannot be switched meanwhile. IAPManager clears
	/// it once the store initialisation is requested.
	/// </summary>
	[HideInInspector]
	public bool panelChanging;

	public delegate void getShopPackagesDone(ShopPackageModel packageModel);
	public event getShopPackagesDone _getShopPackagesDone;

	public delegate void getShopPackagesError();
	public event getShopPackagesError _getShopPackagesError;

	int selectingPanel = PANEL_SONG;
	SongListItem currentSong;
	string rankedSongId;
	List<ShopListItem> shopListItems = new List<ShopListItem>();
	PackageInfo selectedPackage;

	// _HTTP keeps one static result, so this scene's requests and GameManager's take turns.
	bool requesting;
	bool apiDone;
	bool apiSucceeded;

	void Start() {
		GameManager.I.songSelectionSceneManagerStarted = true;
		popup.gameObject.SetActive(false);

		// A player who never opened the character panel plays with the character at
		// curCharacterIndex.
		var data = GlobalDataContainer.I;
		if ((data.curCharacter == null || string.IsNullOrEmpty(data.curCharacter.type)) && GameManager.I.user.characters.Count > 0) {
			data.curCharacter = GameManager.I.user.characters[data.curCharacterIndex];
		}
		if (data.curCharacter != null && !string.IsNullOrEmpty(data.curCharacter.type)) {
			flushCharacterPicture();
			flushCharacterClassName();
		}

		AudioController.I.playBGM("SongSelection");

		var tutorial = GameManager.I.GetComponent<TutorialProgressManager>();
		if (tutorial.progressTutorialOverall == 4) {
			tutorial.progressTutorialOverall = 5;
			tutorial.saveFile();
		}

		IAPManager.I._onPackageInitialized += onPackageInitialized;
		IAPManager.I._onPackageInitializeFailed += onPackageInitializeFailed;
		IAPManager.I._onPurchaseSuccess += onPurchaseSuccess;
		IAPManager.I._onPurchaseFail += onPurchaseFail;

		// The song panel is opened first, so that its list controller is awake when subscribed.
		SelectPanel(PANEL_SONG);
		SongListController.I.onSongPreviewLoaded += onSongPreviewLoaded;

		StartCoroutine(showReminderAndNews());
	}

	/// <summary>
	/// Stops GameManager counting down the ad free time and re-checking the next button once the
	/// scene is left.
	/// </summary>
	protected override void OnDestroy() {
		base.OnDestroy();
		if (GameManager.IsValid()) {
			GameManager.I.songSelectionSceneManagerStarted = false;
			GameManager.I.CancelInvoke("UpdateNextButtonText");
		}
	}

	void onSongPreviewLoaded(AudioClip clip) {
		if (clip != null && selectingPanel == PANEL_SONG) {
			AudioController.I.playBGM(clip);
		}
	}

	#region Panels

	public int GetSelectingPanel() {
		return selectingPanel;
	}

	/// <summary>
	/// Called by the navigation buttons with PANEL_CHARACTER, PANEL_SONG or PANEL_SHOP. Opening the
	/// shop fetches its packages again.
	/// </summary>
	public void SelectPanel(int panel) {
		if (panelChanging) {
			return;
		}
		selectingPanel = panel;
		characterPanel.SetActive(panel == PANEL_CHARACTER);
		songPanel.SetActive(panel == PANEL_SONG);
		shopPanel.SetActive(panel == PANEL_SHOP);
		navigationUI.setPanel(panel);

		shopComingSoon.gameObject.SetActive(false);
		// On the shop the button shows only once ShopItemDetailsController.refresh allows it.
		nextButton.gameObject.SetActive(panel == PANEL_SONG);
		if (panel == PANEL_SHOP) {
			StartCoroutine(setNextButtonText(LocalizationManager.I.getVal("IAP_Buy"), PANEL_SHOP));
			StartCoroutine(getShopPackagesCoroutine());
		}
	}

	#endregion

	#region Song

	/// <summary>
	/// Normal and Hard are refused for a song that needs an ad, which stays on Easy. Choosing the
	/// current difficulty again does nothing.
	/// </summary>
	public void SetDifficulty(int difficulty) {
		if (difficulty != (int)Difficulty.Easy && GlobalDataContainer.I.SelectedSongNeedToWatchAd) {
			difficulty = (int)Difficulty.Easy;
		}
		if ((int)GlobalDataContainer.I.gDifficulty == difficulty) {
			return;
		}
		GlobalDataContainer.I.gDifficulty = (Difficulty)difficulty;
		showScore();
		refreshRanking(GlobalDataContainer.I.SelectedSongId);
	}

	/// <summary>
	/// item may not be the selected song in GlobalDataContainer yet, so its own id is used.
	/// </summary>
	public void SetSongInfo(SongListItem item) {
		currentSong = item;
		easyLevelText.text = item.easy_level;
		normalLevelText.text = item.normal_level;
		hardLevelText.text = item.hard_level;
		showScore();
		GameManager.I.UpdateNextButtonText();
		if (item.songID != rankedSongId) {
			refreshRanking(item.songID);
		}
	}

	void showScore() {
		if (currentSong == null) {
			return;
		}
		switch (GlobalDataContainer.I.gDifficulty) {
			case Difficulty.Easy:
				scoreText.text = TextHelper.AddThousandSeparator(currentSong.easy_score);
				break;
			case Difficulty.Normal:
				scoreText.text = TextHelper.AddThousandSeparator(currentSong.normal_score);
				break;
			case Difficulty.Hard:
				scoreText.text = TextHelper.AddThousandSeparator(currentSong.hard_score);
				break;
		}
	}

	void refreshRanking(string songId) {
		rankedSongId = songId;
		StartCoroutine(getRankingCoroutine(songId, GlobalDataContainer.I.gDifficulty));
	}

	/// <summary>
	/// An answer is shown only if song and difficulty are still the latest asked for.
	/// </summary>
	IEnumerator getRankingCoroutine(string songId, Difficulty difficulty) {
		RankingUIController.I.clearList();
		yield return StartCoroutine(takeTurn());

		GetRankingSendParam request = new GetRankingSendParam();
		request.song_id = songId;
		request.difficulty = difficulty.ToString();
		yield return StartCoroutine(Singleton<_HTTP>.I.Post<RankingModel>("getRanking", request));
		requesting = false;

		if (_HTTP.code == 1) {
			RankingModel ranking = (RankingModel)_HTTP.result;
			if (ranking.code == 1 && songId == rankedSongId && difficulty == GlobalDataContainer.I.gDifficulty) {
				RankingUIController.I.init(ranking);
			}
		} else {
			Debug.LogError("Request Fail:" + _HTTP.status);
		}
	}

	/// <summary>
	/// Set at the end of the frame, after anything else that changes the label in this frame. These
	/// are the song panel's labels (GameManager and the ads call it), dropped while another panel is
	/// shown.
	/// </summary>
	public IEnumerator setNextButtonText(string text) {
		return setNextButtonText(text, PANEL_SONG);
	}

	IEnumerator setNextButtonText(string text, int panel) {
		yield return new WaitForEndOfFrame();
		if (selectingPanel == panel) {
			nextButtonText.text = text;
		}
	}

	#endregion

	#region Character

	public void flushCharacterPicture() {
		characterPicture.sprite = GameManager.I.getCurrentCharacterPicture();
	}

	public void flushCharacterClassName() {
		characterClassName.text = LocalizationManager.I.getVal(GameManager.I.getCurrentCharacterClassName().ToLower());
	}

	#endregion

	#region Next button

	/// <summary>
	/// Song panel: an ad song without free time shows the ad, any other song is played. Shop
	/// panel: the selected package is bought.
	/// </summary>
	public void btnNextButtonClicked() {
		if (selectingPanel == PANEL_SHOP) {
			if (selectedPackage != null) {
				IAPManager.I.purchaseProduct(selectedPackage.packageName);
			}
			return;
		}

		var data = GlobalDataContainer.I;
		if (data.SelectedSongNeedToWatchAd && GameManager.I.user.songs[data.SelectedSongIndex].freeTimeAfterWatchAd <= 0) {
			Singleton<HeyzapWrapper>.I.ShowVideo();
			return;
		}

		var tutorial = GameManager.I.GetComponent<TutorialProgressManager>();
		if (tutorial.progressTutorialOverall == 2) {
			tutorial.progressTutorialOverall = 3;
			tutorial.saveFile();
		}
		SceneManager.LoadScene("LoadingScene");
	}

	#endregion

	#region Shop

	IEnumerator getShopPackagesCoroutine() {
		panelChanging = true;
		yield return StartCoroutine(takeTurn());

		yield return StartCoroutine(Singleton<_HTTP>.I.Post<ShopPackageModel>("getShopPackages", new BaseSendParam()));
		requesting = false;

		if (_HTTP.code == 1 && ((ShopPackageModel)_HTTP.result).code == 1) {
			if (_getShopPackagesDone != null) {
				_getShopPackagesDone((ShopPackageModel)_HTTP.result);
			}
		} else {
			Debug.LogError("Request Fail:" + _HTTP.status);
			if (_getShopPackagesError != null) {
				_getShopPackagesError();
			}
		}
		panelChanging = false;
	}

	/// <summary>
	/// The store is ready: one list item per package, the first one selected. Skipped when the
	/// shop was left meanwhile; opening it again fetches anew.
	/// </summary>
	void onPackageInitialized(ShopPackageModel packageModel) {
		GlobalDataContainer.I.IAPPackages = packageModel;
		if (selectingPanel != PANEL_SHOP) {
			return;
		}

		foreach (Transform child in shopListContent) {
			Destroy(child.gameObject);
		}
		shopListItems.Clear();
		selectedPackage = null;
		for (int i = 0; i < packageModel.packages.Count; i++) {
			GameObject go = Instantiate(shopListItemPrefab, shopListContent, false);
			ShopListItem item = go.GetComponent<ShopListItem>();
			item.Init(packageModel.packages[i]);
			// A per-iteration copy, so each button selects its own package.
			int index = i;
			go.GetComponent<Button>().onClick.AddListener(() => {
				selectShopItem(index);
			});
			shopListItems.Add(item);
		}
		if (shopListItems.Count > 0) {
			selectShopItem(0);
		}
	}

	void selectShopItem(int index) {
		selectedPackage = GlobalDataContainer.I.IAPPackages.packages[index];
		for (int i = 0; i < shopListItems.Count; i++) {
			shopListItems[i].selected.gameObject.SetActive(i == index);
		}
		ShopItemDetailsController.I.refresh(selectedPackage);
	}

	void onPackageInitializeFailed(ShopPackageModel packageModel, InitializationFailureReason reason) {
		Debug.Log("Shop not available: " + reason);
		showMessage(LocalizationManager.I.getVal("FailToConnect"));
	}

	/// <summary>
	/// Purchases start only for the selected package, which now counts as bought.
	/// </summary>
	void onPurchaseSuccess(string packageId) {
		showMessage(LocalizationManager.I.getVal("IAP_PurchaseSuccess"));
		if (selectedPackage != null && selectedPackage.packageId == packageId) {
			selectedPackage.isPurchased = "true";
			ShopItemDetailsController.I.refresh(selectedPackage);
		}
	}

	void onPurchaseFail(string packageId, string reason, bool retryable) {
		showMessage(LocalizationManager.I.getVal("IAP_PurchaseFail") + "\n" + reason);
	}

	#endregion

	#region Transfer code and news

	/// <summary>
	/// The transfer code is shown once after sign-up or restore; news not yet shown opens in a web
	/// view, once per run.
	/// </summary>
	IEnumerator showReminderAndNews() {
		GameManager gm = GameManager.I;
		if (PlayerPrefs.GetInt("showTransferCodeReminder", 0) == 1) {
			// Checked in the same step as the call, which GameManager would drop while loading.
			while (requesting || gm.apiLoading) {
				yield return null;
			}
			apiDone = apiSucceeded = false;
			gm._getRestoreCodeDone += onApiDone;
			gm._getRestoreCodeError += onApiError;
			gm._getRestoreCodeErrorNoNetwork += onApiError;
			gm.appGetRestoreCode();
			while (!apiDone) {
				yield return null;
			}
			gm._getRestoreCodeDone -= onApiDone;
			gm._getRestoreCodeError -= onApiError;
			gm._getRestoreCodeErrorNoNetwork -= onApiError;

			if (apiSucceeded) {
				PlayerPrefs.SetInt("showTransferCodeReminder", 0);
				PlayerPrefs.Save();
				showMessage(LocalizationManager.I.getVal("TransferCodeReminder") + "\n" + gm.restoreCode);
			}
		}

		if (!GlobalDataContainer.I.gameNewsShown) {
			// Checked in the same step as the call, which GameManager would drop while loading.
			while (requesting || gm.apiLoading) {
				yield return null;
			}
			apiDone = apiSucceeded = false;
			gm._getGameNewsDone += onApiDone;
			gm._getGameNewsError += onApiError;
			gm.appGetNews();
			while (!apiDone) {
				yield return null;
			}
			gm._getGameNewsDone -= onApiDone;
			gm._getGameNewsError -= onApiError;

			if (apiSucceeded && !GlobalDataContainer.I.gameNewsShown && !string.IsNullOrEmpty(GlobalDataContainer.I.gameNewsURL)) {
				GlobalDataContainer.I.gameNewsShown = true;
				UniWebView webView = new GameObject("NewsWebView").AddComponent<UniWebView>();
				webView.toolBarShow = true;
				webView.url = GlobalDataContainer.I.gameNewsURL;
				webView.Load();
				webView.Show();
			}
		}
	}

	void onApiDone() {
		apiDone = true;
		apiSucceeded = true;
	}

	void onApiError() {
		apiDone = true;
	}

	/// <summary>
	/// Waits until neither this scene nor GameManager has a request out, then holds the turn for one of this scene's own requests.
	/// </summary>
	IEnumerator takeTurn() {
		while (requesting || GameManager.I.apiLoading) {
			yield return null;
		}
		requesting = true;
	}

	#endregion

	void showMessage(string message) {
		popup.mode = PopupController.PopupMode.confirmOnly;
		popup.ShowPopup(message);
	}
}
