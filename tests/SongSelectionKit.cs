// The song selection scene as the engine builds it when it loads (Build), and a signed-up player entering it.
using System;
using System.Linq;
using BellaRio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public static class SongSelectionKit
{
	/// <summary>A fresh launch and a new player "Ann" (character 1) signed up on the server stand-in: songs 1 and 2 (2 needs an ad).</summary>
	public static void SignUp()
	{
		Kit.Boot();
		GameManager.I.appSignUp("Ann", 1);
		Assert.True(Kit.WaitFor(() => GlobalDataContainer.I.gUserToken != null && !GameManager.I.apiLoading));
	}

	/// <summary>
	/// Loads SongSelectionScene (built by Build) and runs frames until settled (by default: the selected song's
	/// preview playing, a ranking shown, the news answered).
	/// </summary>
	public static SongSelectionSceneManager Load(Func<bool> settled = null)
	{
		EngineHost.SceneBuilders["SongSelectionScene"] = Build;
		SceneManager.LoadScene("SongSelectionScene");
		EngineHost.Frame(1f / 60); // the load happens at the end of a frame
		Assert.True(Kit.WaitFor(() => GameManager.I.songSelectionSceneManagerStarted && !GameManager.I.apiLoading
			&& AudioController.I.bgSoundSource.clip.name.EndsWith("_preview")
			&& (settled ?? (() => RankingUIController.I.modelNow != null && GlobalDataContainer.I.gameNewsShown))()));
		return SongSelectionSceneManager.I;
	}

	/// <summary>
	/// The scene's objects: EventSystem, IAPManager, the manager with its three panels (inactive until Start opens
	/// the song panel), navigation, next button, popup, preview panel (AppleMusic) and shop list item prefab.
	/// Song panel: RankingUIController (RankingListItem rows), SongListController (SongListItem rows, SnapController).
	/// Character panel: CharacterPanelController with its CharacterListController (CharacterListItem rows, SnapController).
	/// Shop panel: ShopItemDetailsController (SongDetails rows, CharactorDetails with a CharUILoader page).
	/// Prefabs sit under the inactive "Prefabs" object; button taps are wired as the scene wires them.
	/// </summary>
	public static void Build()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("IAPManager").AddComponent<IAPManager>();
		Transform prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		GameObject characterItem = Add<CharacterListItem>(prefabs, c => {
			c.gameObject.AddComponent<Button>();
			c.CharacterUIImage = Child(c.transform, "ProfileImage").AddComponent<Image>();
		}).gameObject;

		Kit.Make<SongSelectionSceneManager>(m => {
			foreach (GameObject panel in new[] { m.characterPanel, m.songPanel, m.shopPanel, m.PreviewPanel }) panel.SetActive(false);
			m.PreviewPanel.AddComponent<AppleMusic>();
			var nav = m.navigationUI;
			Button[] tabs = { nav.characterButton, nav.songButton, nav.shopButton };
			for (int i = 0; i < tabs.Length; i++) {
				Child(tabs[i].transform, "cur").AddComponent<Image>();
				Child(tabs[i].transform, "icon").AddComponent<Image>();
				Child(tabs[i].transform, "Text").AddComponent<Text>();
				int panel = i; // PANEL_CHARACTER, PANEL_SONG, PANEL_SHOP
				tabs[i].onClick.AddListener(() => m.SelectPanel(panel));
			}
			m.nextButton.onClick.AddListener(m.btnNextButtonClicked);
			Child(m.popup.confirmButton.transform, "Text").AddComponent<LocalizeText>();
			m.popup.confirmButton.onClick.AddListener(m.popup.ConfirmButtonDidPressed);
			m.shopListItemPrefab = Add<ShopListItem>(prefabs, s => {
				s.gameObject.AddComponent<Button>();
				s.characterListItemPrefab = characterItem;
			}).gameObject;

			Transform song = m.songPanel.transform;
			Add<RankingUIController>(song, r => r.listPrefab = Add<RankingListItem>(prefabs).gameObject);
			Add<SongListController>(song, l => {
				l.songListItemPrefab = Add<SongListItem>(prefabs, i => i.gameObject.AddComponent<Button>()).gameObject;
				l.snapController = Snap(l);
			});

			Transform character = m.characterPanel.transform;
			Add<CharacterPanelController>(character, p => p.characterListController = Add<CharacterListController>(character, l => {
				l.characterListItemPrefab = characterItem;
				l.snapController = Snap(l);
			}));

			Transform shop = m.shopPanel.transform;
			Add<ShopItemDetailsController>(shop, d => {
				d.songItemPrefab = Add<SongDetails>(prefabs).gameObject;
				d.characterItemPrefab = characterItem;
				d.characterDetail = Add<CharactorDetails>(shop, c => {
					c.shopCharacterDetailPage = Add<CharUILoader>(shop).gameObject;
					c.shopCharacterDetailPage.SetActive(false);
				});
			}, rows: true);
		});
	}

	/// <summary>
	/// An object under parent holding T: setup first (fields the scene points elsewhere), then the empty fields
	/// wired (Kit.Wire), then activated. With rows, T's own children are rows it clears, so the wired parts move
	/// to a sibling object.
	/// </summary>
	public static T Add<T>(Transform parent, Action<T> setup = null, bool rows = false) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		T c = go.AddComponent<T>();
		setup?.Invoke(c);
		Kit.Wire(c);
		if (rows) {
			Transform parts = Child(parent, typeof(T).Name + "Parts").transform;
			foreach (Transform t in go.transform.Cast<Transform>().ToArray()) t.SetParent(parts, false);
		}
		go.SetActive(true);
		return c;
	}

	// A scroll view beside the list (under an inactive panel), scrolling the list object: its rows in a vertical layout.
	static SnapController Snap(Component list)
	{
		list.gameObject.AddComponent<VerticalLayoutGroup>();
		SnapController snap = Child(list.transform.parent, "ScrollView").AddComponent<SnapController>();
		snap.GetComponent<ScrollRect>().content = (RectTransform)list.transform;
		return snap;
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}
}
