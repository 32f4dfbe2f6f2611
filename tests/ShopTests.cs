/*
 * Tests the character panel and shop on the song selection scene, built by SongSelectionKit after
 * a sign-up. Panels are opened through the navigation tabs, with game time run so that transitions
 * finish. The shop is ready once its two packages are listed and panelChanging is false. Purchases
 * go through StandardPurchasingModule, whose static PayNextPurchases, Catalogue and
 * ConfirmedPurchases are shared between tests. Tests therefore clear the confirmed list and reset
 * the switches in finally blocks. Server failures are staged by pointing _HTTP.api at an
 * unreachable address.
 */
using System.Linq;
using BellaRio;
using BellaRio.DataModel;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	// The character panel opened by its tab, its list filled and snapped.
	static CharacterPanelController CharacterPanel(SongSelectionSceneManager scene)
	{
		scene.navigationUI.characterButton.Click();
		// Half a second lets the panel switch and list snap finish before
		// CharacterPanelController.I is read.
		Kit.Run(0.5f);
		return CharacterPanelController.I;
	}

	// The loaded scene with the shop panel opened by its tab and its two packages listed.
	static SongSelectionSceneManager OpenShop()
	{
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		scene.navigationUI.shopButton.Click();
		Assert.True(Kit.WaitFor(() => scene.shopListContent.childCount == 2 && !scene.panelChanging));
		return scene;
	}

	[Fact]
	public void Characters_TapSelectsAndShowsProfileSkillsAndSongSelectionPicture()
	{
		SongSelectionKit.SignUp();
		// Level 9 with 30 of 120 exp gives the 0.25 fill checked below.
		GameManager.I.user.characters.Add(new UserCharacter { id = "9", type = "2", level = "9", exp = "30", expLevelUp = "120" });
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		CharacterPanelController panel = CharacterPanel(scene);
		GlobalDataContainer data = GlobalDataContainer.I;
		Assert.Equal("Skillix", panel.characterName.text);

		// Index 1 is the added character. The choice shows on the panel and on the song selection
		// picture.
		panel.characterListController.CharacterList[1].GetComponent<Button>().Click();
		Kit.Run(0.5f);
		Assert.Equal(1, data.curCharacterIndex);
		Assert.Same(GameManager.I.user.characters[1], data.curCharacter);
		Sprite deilia = data.CharacterProfiles[1].Picture;
		Assert.Same(deilia, panel.characterArt.sprite);
		Assert.Equal(("Deilia", "Level 9", 0.25f), (panel.characterName.text, panel.characterLevel.text, panel.characterExpCurrent.fillAmount));
		Assert.Equal(("Guardian Wave", "Active skill"), (panel.activeSkill.SkillName.text, panel.activeSkill.SkillType.text));
		Assert.Contains("for 6 seconds", panel.activeSkill.SkillDesc.text);
		Assert.Equal("Turns a Miss into a Good, up to 4 times per song.", panel.passiveSkill.SkillDesc.text);
		Assert.Contains("works 5 more times", panel.ultimateSkill.SkillDesc.text);
		// At level 9 the skill texts carry level-based numbers, the ultimate stays locked and the
		// active skill is open.
		Assert.True(panel.ultimateSkill.Locked && !panel.activeSkill.Locked);
		Assert.Same(deilia, scene.characterPicture.sprite);
		Assert.Equal("Deilia", scene.characterClassName.text);
	}

	[Fact]
	public void Characters_MaxLevelUnlocksUltimateAndReopeningKeepsTheChoice()
	{
		SongSelectionKit.SignUp();
		var characters = GameManager.I.user.characters;
		(characters[0].level, characters[0].exp, characters[0].expLevelUp) = ("20", "0", "0");
		characters.Add(new UserCharacter { id = "9", type = "2", level = "1", exp = "0", expLevelUp = "100" });
		SongSelectionSceneManager scene = SongSelectionKit.Load();
		CharacterPanelController panel = CharacterPanel(scene);
		Assert.Equal(("Level 20", 0f), (panel.characterLevel.text, panel.characterExpCurrent.fillAmount));
		Assert.True(!panel.ultimateSkill.Locked && panel.activeSkill.Locked);
		// Level 20 gives 9 seconds, 7 times and 1 more use, against 4 seconds for Deilia at level
		// 1 below.
		Assert.Contains("for 9 seconds", panel.activeSkill.SkillDesc.text);
		Assert.Contains("up to 7 times", panel.passiveSkill.SkillDesc.text);
		Assert.Contains("used 1 more time", panel.ultimateSkill.SkillDesc.text);

		panel.characterListController.CharacterList[1].GetComponent<Button>().Click();
		Kit.Run(0.5f);
		scene.navigationUI.songButton.Click();
		// Leaving and reopening the panel rebuilds the list without duplicates and keeps index 1
		// chosen.
		CharacterPanel(scene);
		Assert.Equal(2, panel.characterListController.transform.childCount);
		Assert.Equal(1, GlobalDataContainer.I.curCharacterIndex);
		Assert.Equal(("Deilia", "Level 1"), (panel.characterName.text, panel.characterLevel.text));
		Assert.True(panel.ultimateSkill.Locked && !panel.activeSkill.Locked);
		Assert.Contains("for 4 seconds", panel.activeSkill.SkillDesc.text);

		panel.passiveSkill.SkillName = null; // a skill loader that shows only the icon
		CharacterProfile deilia = GlobalDataContainer.I.CharacterProfiles[1];
		// With no name label, SetProfile still sets the icon and adds no BaseCharacter component
		// to the skill object.
		panel.passiveSkill.SetProfile(deilia.ClassName, deilia.PassiveSkill);
		Kit.Run(0.1f);
		Assert.Null(panel.passiveSkill.GetComponent<BellaRio.Characters.BaseCharacter>());
		Assert.Same(deilia.PassiveSkill.SkillIcon, panel.passiveSkill.SkillIcon.sprite);
	}

	[Fact]
	public void Shop_ListsPackagesWithPriceSongPreviewAndComingSoon()
	{
		SongSelectionKit.SignUp();
		GameManager.I.user.characters[0].level = "5"; // Skillix, the current character
		SongSelectionSceneManager scene = OpenShop();
		ShopListItem[] items = scene.shopListContent.GetComponentsInChildren<ShopListItem>();
		Assert.Equal(new[] { "Deilia Starter Pack", "Comet Pack" }, items.Select(i => i.uiPackageName.text));
		var profiles = GlobalDataContainer.I.CharacterProfiles;
		Assert.Same(profiles[1].Icon, items[0].charHolder.GetComponentInChildren<CharacterListItem>().CharacterUIImage.sprite);
		// The list order matches the product ids held in IAPPackages.
		Assert.Equal(new[] { "pack.starter", "pack.comet" }, GlobalDataContainer.I.IAPPackages.packages.Select(p => p.product.definition.id));
		// The first package is selected on open, so the details and the Buy label describe it.
		Assert.True(items[0].selected.gameObject.activeSelf && !items[1].selected.gameObject.activeSelf);
		ShopItemDetailsController details = ShopItemDetailsController.I;
		// The price text is a discount line, then currency code and price. The default catalogue
		// gives USD 0.00, and a later test sets EUR 4.99.
		Assert.Equal(("-50%\nUSD 0.00", "Deilia Starter Pack", "Deilia"), (details.priceText.text, details.packageName.text, details.characterDetail.charname.text));
		Assert.True(scene.nextButton.gameObject.activeSelf);
		Assert.Equal("Buy", scene.nextButtonText.text);
		details.characterDetail.OnDetailClick();
		CharUILoader page = details.characterDetail.shopCharacterDetailPage.GetComponent<CharUILoader>();
		Assert.True(page.gameObject.activeSelf);
		// The detail page shows the package's character at level 1 with no exp, whatever the
		// player owns.
		Assert.Equal(("Deilia", "Level 1", 0f), (page.characterName.text, page.characterLevel.text, page.characterExpCurrent.fillAmount));
		Assert.Equal("Second Chance", page.passiveSkill.SkillName.text);
		Assert.Contains("for 4 seconds", page.activeSkill.SkillDesc.text); // Deilia's level 1
		details.characterDetail.OnDetailBack();

		SongDetails song = details.GetComponentInChildren<SongDetails>();
		Assert.Equal(("Glass River", "007_preview"), (song.songNameLabel.text, song.songInfo.resource_preview));
		song.OnPlay();
		Assert.True(Kit.WaitFor(() => AudioController.I.bgSoundSource.clip.name == "007_preview"));
		Assert.True(song.stop.gameObject.activeSelf && !song.play.gameObject.activeSelf);
		song.OnStop();
		// Playing swaps the background music to the preview clip. Stopping returns to the
		// SongSelection track and brings back the play button.
		Assert.Equal("SongSelection", AudioController.I.bgSoundSource.clip.name);
		Assert.True(song.play.gameObject.activeSelf);

		// The second package is not on sale yet: the coming-soon box and date show, Buy hides and
		// the picture falls back to profile 0.
		items[1].GetComponent<Button>().Click();
		Assert.True(scene.shopComingSoon.gameObject.activeSelf);
		Assert.Equal("Coming soon: 2030/01/01", details.comingSoonText.text);
		Assert.False(scene.nextButton.gameObject.activeSelf);
		Assert.Same(profiles[0].Icon, details.characterDetail.charPic.sprite);
	}

	[Fact]
	public void BuyPackage_UnpaidFailsThenPaidReplacesSongsAndCharactersAndDuplicateIsConfirmed()
	{
		SongSelectionKit.SignUp();
		SongSelectionSceneManager scene = OpenShop();
		// ConfirmedPurchases is static and survives between tests, so it is emptied first.
		StandardPurchasingModule.ConfirmedPurchases.Clear();
		try {
			// An unknown product name fails with that name in the popup message.
			IAPManager.I.purchaseProduct("No Such Pack");
			Assert.True(scene.popup.isShowing);
			Assert.Equal("The purchase did not go through.\nItem Not Avaiable: No Such Pack", scene.popup.popupMessageText.text);
			scene.popup.confirmButton.Click();
			// With PayNextPurchases off the store declines and no character is added.
			scene.nextButton.Click();
			Assert.True(scene.popup.isShowing);
			Assert.Equal("The purchase did not go through.\nPaymentDeclined", scene.popup.popupMessageText.text);
			Assert.Single(GameManager.I.user.characters);
			scene.popup.confirmButton.Click();

			// From here the store pays. The finally block turns this off again for later tests.
			StandardPurchasingModule.PayNextPurchases = true;
			scene.nextButton.Click();
			Assert.True(Kit.WaitFor(() => scene.popup.isShowing));
			Assert.Equal("Thank you! Your purchase is ready.", scene.popup.popupMessageText.text);
			// The paid package replaces the characters with types 1 and 2, and the purchase is
			// confirmed to the store once.
			Assert.Equal(new[] { "1", "2" }, GameManager.I.user.characters.Select(c => c.type));
			Assert.Equal("pack.starter", StandardPurchasingModule.ConfirmedPurchases.Single().definition.id);
			// Buy hides once the package is owned.
			Assert.False(scene.nextButton.gameObject.activeSelf);

			// Bought again (the store delivering it anew): confirmed, nothing replaced.
			var songs = GameManager.I.user.songs;
			IAPManager.I.purchaseProduct("Deilia Starter Pack");
			Assert.True(Kit.WaitFor(() => StandardPurchasingModule.ConfirmedPurchases.Count == 2));
			// The re-delivered purchase is confirmed, yet the songs list is the same object, so
			// nothing was replaced.
			Assert.Same(songs, GameManager.I.user.songs);
			scene.navigationUI.songButton.Click();
			Kit.Run(0.5f);
			// Three songs, including the package's Glass River, and two characters after the first
			// purchase.
			Assert.Equal(new[] { "Morning Lane", "Night Signal", "Glass River" }, SongListController.I.theSongList.Select(i => i.songNameText.text));
			Assert.Equal(2, CharacterPanel(scene).itemList.Count);
		} finally {
			StandardPurchasingModule.PayNextPurchases = false;
		}
		IAPManager.I.OnRestorePurchases();
		// Restoring only logs that it is not supported.
		Assert.Contains(Debug.Logged, l => l.Contains("RestorePurchases FAIL. Not supported"));
	}

	[Fact]
	public void Shop_ReopensWithNewPricesKeepsItsLabelAndReportsAFailedFetch()
	{
		SongSelectionKit.SignUp();
		GlobalDataContainer.I.SelectedSongIndex = 1; // Night Signal, an ad song
		SongSelectionSceneManager scene = OpenShop();
		// The song's ad-free time running out while the shop is shown leaves the buy button as it is.
		GameManager.I.user.songs[1].freeTimeAfterWatchAd = 0.2f;
		Kit.Run(0.5f);
		Assert.Equal("Buy", scene.nextButtonText.text);
		try {
			// A new catalogue price for the starter pack should show once the shop reopens.
			StandardPurchasingModule.Catalogue["pack.starter"] = new ProductMetadata("4,99 €", "Starter", "", "EUR", 4.99m);
			scene.navigationUI.songButton.Click();
			scene.navigationUI.shopButton.Click();
			scene.navigationUI.songButton.Click();
			// The last song tap comes while the shop is still changing in and is ignored, so the
			// shop stays selected.
			Assert.Equal(SongSelectionSceneManager.PANEL_SHOP, scene.GetSelectingPanel());
			Assert.True(Kit.WaitFor(() => !scene.panelChanging && scene.shopListContent.childCount == 2));
			// The reopened shop fetched prices again: EUR 4.99 under the same discount line.
			Assert.Equal("-50%\nEUR 4.99", ShopItemDetailsController.I.priceText.text);
		} finally {
			// Removing the entry restores the default price for the other tests.
			StandardPurchasingModule.Catalogue.Remove("pack.starter");
		}

		_HTTP.api = "http://127.0.0.1:1/api/";
		scene.navigationUI.songButton.Click();
		scene.navigationUI.shopButton.Click();
		Assert.True(Kit.WaitFor(() => scene.popup.isShowing));
		Assert.Equal("Failed to connect to the server.", scene.popup.popupMessageText.text);
		// The failed fetch shows the connect error and leaves panelChanging false, so the song tab
		// still switches.
		Assert.False(scene.panelChanging);
		scene.navigationUI.songButton.Click();
		Assert.True(scene.songPanel.activeSelf);
	}

	[Fact]
	public void BuyPackage_ServerFailureCanBeRetriedAndADoubleTapBuysOnce()
	{
		SongSelectionKit.SignUp();
		SongSelectionSceneManager scene = OpenShop();
		StandardPurchasingModule.ConfirmedPurchases.Clear();
		try {
			StandardPurchasingModule.PayNextPurchases = true;
			// The store pays but the server cannot be reached.
			_HTTP.api = "http://127.0.0.1:1/api/";
			scene.nextButton.Click();
			Assert.True(Kit.WaitFor(() => scene.popup.isShowing));
			Assert.StartsWith("The purchase did not go through.", scene.popup.popupMessageText.text);
			Assert.Single(GameManager.I.user.characters);
			Assert.Empty(StandardPurchasingModule.ConfirmedPurchases); // left pending until the server has it
			scene.popup.confirmButton.Click();

			_HTTP.api = Kit.Server + "/api/";
			scene.nextButton.Click();
			// The second tap comes while the first purchase is in flight. One purchase results:
			// two characters and a single confirmation.
			scene.nextButton.Click();
			Assert.True(Kit.WaitFor(() => scene.popup.isShowing));
			Assert.Equal("Thank you! Your purchase is ready.", scene.popup.popupMessageText.text);
			Assert.Equal(2, GameManager.I.user.characters.Count);
			// The confirmation to the store may follow the popup, so game time runs before it is
			// counted.
			Kit.Run(0.5f);
			Assert.Single(StandardPurchasingModule.ConfirmedPurchases);
		} finally {
			StandardPurchasingModule.PayNextPurchases = false;
		}
	}

	[Fact]
	public void BuyPackage_PaidButUnverifiedIsDeliveredAgainAndCreditedInALaterSession()
	{
		SongSelectionKit.SignUp();
		SongSelectionSceneManager scene = OpenShop();
		StandardPurchasingModule.ConfirmedPurchases.Clear();
		StandardPurchasingModule.PayNextPurchases = true;
		_HTTP.api = "http://127.0.0.1:1/api/";
		try {
			// The payment succeeds and the server call fails. PayNextPurchases is off before the
			// next session, so a later delivery can only be this pending purchase.
			scene.nextButton.Click();
		} finally {
			StandardPurchasingModule.PayNextPurchases = false;
		}
		Assert.True(Kit.WaitFor(() => scene.popup.isShowing));
		_HTTP.api = Kit.Server + "/api/";
		// A new scene and IAPManager, no purchase started: the store delivers the pending one when the shop opens.
		scene = OpenShop();
		Assert.True(Kit.WaitFor(() => scene.popup.isShowing));
		Assert.Equal("Thank you! Your purchase is ready.", scene.popup.popupMessageText.text);
		Assert.Equal(2, GameManager.I.user.characters.Count);
		// Crediting the pending purchase also confirms it, with pack.starter as the only confirmed
		// product.
		Assert.Equal("pack.starter", StandardPurchasingModule.ConfirmedPurchases.Single().definition.id);
	}
}
