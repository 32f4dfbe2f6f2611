/*
 * Builds the song-selection list from the user's songs, one prefab item per song parented under
 * this object, and leaves scrolling to a SnapController. Selection always arrives through a snap,
 * from a button click, the end of a drag or the rebuild itself. The snap fires OnItemSelected,
 * which stores the choice in GlobalDataContainer, updates the scene manager, highlights the item
 * and starts loading its preview clip. lastIndex tracks the highlighted item so the previous one
 * can be reset, and one stored coroutine keeps only the newest preview load running.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic; //for list typings
using BellaRio;

public class SongListController : Singleton<SongListController> {

	public GameObject songListItemPrefab;
	public SnapController snapController;

	bool playerScrolling;

	public event System.Action onStartLoadSongPreview;
	public event System.Action<AudioClip> onSongPreviewLoaded;


	[HideInInspector]
	public List<SongListItem> theSongList = new List<SongListItem>();

	List<GameObject> createdGameObject = new List<GameObject>();

	/// <summary>
	/// -1 means no song is selected yet; loadPreviewSong treats this value as the item to
	/// un-highlight.
	/// </summary>
	int lastIndex = -1;
	string iTunesID = string.Empty;


	// Use this for initialization
	void Start () {
		lastIndex = GlobalDataContainer.I.SelectedSongIndex;
		Debug.Log("lastIndex" + lastIndex);
		if (snapController != null) {
			snapController.OnItemSelected += onItemSelected;
            fillListItems();
			// The saved difficulty is read and the global reset to NONE, then the value is
			// re-applied through SetDifficulty after the list is built.
			var diff = (int)GlobalDataContainer.I.gDifficulty;
			GlobalDataContainer.I.gDifficulty = Difficulty.NONE;
			SongSelectionSceneManager.I.SetDifficulty(diff);
		}
	}

	void OnEnable()
	{
		// On first activation OnEnable runs before Start, so the list is filled here and again in
		// Start.
		if (theSongList != null) {
			lastIndex = GlobalDataContainer.I.SelectedSongIndex;
			fillListItems();
			// With no prior selection, the first song's preview is loaded directly.
			if (lastIndex == -1){
				loadPreviewSong(0);
            }
        }
    }

	public void ClearList(){
		foreach (Transform child in transform){
			Destroy(child.gameObject);
		}
	}

	void fillListItems () {
		// ClearList's Destroy is deferred to the end of the frame, while the tracked instances are
		// removed at once with DestroyImmediate before both lists are reset.
		ClearList ();
        var rt = gameObject.GetComponent<RectTransform>();
        for(int i=0; i<createdGameObject.Count ; i++){
            DestroyImmediate(createdGameObject[i]);
        }
        theSongList.Clear();
		createdGameObject.Clear();
		var idx = 0;
        for (int i=0;i<GameManager.I.user.songs.Count;i++) {          
            GameObject newGO = GameObject.Instantiate(songListItemPrefab);	
            createdGameObject.Add(newGO);

			var item = newGO.GetComponent<SongListItem>();

			// A per-iteration copy, so each button's closure snaps to its own row instead of the
			// loop's final value.
			var index = i;
			if (GameManager.I.user.songs[i].needWatchAd) {
				item.needToWatchAdFirst = true;
			}
			item.GetComponent<Button>().onClick.AddListener(()=>{
				snapController.snapToItems(index);
			});
			item.songID = GameManager.I.user.songs[index].id;
			item.songName = GameManager.I.user.songs[index].name;

			var artistKeyword = Singleton<LocalizationManager>.I.getVal("Artist:" );
			var gameManagerComposer = GameManager.I.user.songs[index].composer;
			// A leading "Composed by " is swapped for the localized keyword. The substring keeps
			// the space, so "Composed by X" becomes keyword + " X", which matches the other
			// branch's format.
			if (gameManagerComposer.StartsWith("Composed by ")) {
				item.composer = artistKeyword + gameManagerComposer.Substring("Composed by".Length);
			} else {
				item.composer = artistKeyword + " " + gameManagerComposer;
			}
            item.easy_level = GameManager.I.user.songs[index].level_easy;
			item.normal_level = GameManager.I.user.songs[index].level_normal;
			item.hard_level = GameManager.I.user.songs[index].level_hard;
			item.easy_score = GameManager.I.user.songs[index].score_easy;
			item.normal_score = GameManager.I.user.songs[index].score_normal;
			item.hard_score = GameManager.I.user.songs[index].score_hard;
			item.bundle = GameManager.I.user.songs[index].assetbundle_file;
			item.resource = GameManager.I.user.songs[index].resource_name;


			// The saved selection is restored during the build: idx becomes the row snapped to
			// after the loop, and a first visit (lastIndex -1) defaults the difficulty to Easy.
			if (i == GlobalDataContainer.I.SelectedSongIndex) {
				SongSelectionSceneManager.I.SetSongInfo(item);
				GlobalDataContainer.I.SelectedSongId = item.songID; 
				GlobalDataContainer.I.SelectedSongName = item.songName;
				idx = i;
				if (lastIndex == -1) {
					GlobalDataContainer.I.gDifficulty = Difficulty.Easy;
				}
			}

            item.itunes_id = GameManager.I.user.songs[index].itunes_id;
            item.updateListItemInfo();
            theSongList.Add(item);


            newGO.transform.SetParent(gameObject.transform);
            // Reset after reparenting so the item keeps unit scale under this object.
            newGO.GetComponent<RectTransform>().localScale = Vector3.one;
        }
		snapController.refreshContentHeight();
		// When the snap completes it fires onItemSelected, which loads the preview and lock state
		// for the restored row.
		snapController.snapToItems(idx);
    }

	void onItemSelected(int i) {
		Debug.Log("SongListCOntrlller on item select: " + i);
		loadPreviewSong(i);
		UpdateLockForAdSong();
    }

	void UpdateLockForAdSong() {
		var locked = GlobalDataContainer.I.SelectedSongNeedToWatchAd;
		Color grayColor = Color.grey;
		Color grayText = new Color(0.6f, 0.6f, 0.6f);
		SongSelectionSceneManager.I.normalButtonImage.color = locked? grayColor: Color.white;
		SongSelectionSceneManager.I.normalLevelText.color = locked? grayText: Color.white;
		SongSelectionSceneManager.I.hardButtonImage.color = locked? grayColor: Color.white;
		SongSelectionSceneManager.I.hardLevelText.color = locked? grayText: Color.white;
		SongSelectionSceneManager.I.normalLevelLockImage.gameObject.SetActive(locked);
		SongSelectionSceneManager.I.hardLevelLockImage.gameObject.SetActive(locked);
		// A locked song forces difficulty 0, because the normal and hard buttons are grayed out.
		if (locked) {
			SongSelectionSceneManager.I.SetDifficulty(0);
		}
	}

	void loadPreviewSong(int idx) {
		Debug.Log("loadPreviewSong" + idx);

		if (lastIndex >= 0) {
			theSongList[lastIndex].setSelected(false);
		}
        lastIndex = idx;

		GlobalDataContainer.I.SelectedSongId = theSongList[idx].songID;
        GlobalDataContainer.I.SelectedSongName = theSongList[idx].songName;
        GlobalDataContainer.I.SelectedSongIndex = idx;
		GlobalDataContainer.I.SelectedSongNeedToWatchAd = theSongList[idx].needToWatchAdFirst;
		iTunesID = theSongList[idx].itunes_id;
        SongSelectionSceneManager.I.SetSongInfo(theSongList[idx]);
		
        // Preview clips sit in the song's bundle, under the resource name plus "_preview".
        loadPreviewClip(theSongList[idx].bundle, theSongList[idx].resource + "_preview", idx);

		if (idx < theSongList.Count) {
			theSongList[idx].setSelected(true);
		}
	}

	public void ShowItunesPreview() {
		if (iTunesID.Length>0) {
			AudioController.I.SetBgmMute(true);
			SongSelectionSceneManager.I.PreviewPanel.SetActive(true);
			GameManager.I.AppleMusicGetSong(iTunesID);
		}
	}

	IEnumerator loadPreviewCoroutine;

	public void loadPreviewClip(string bundle, string resource, int index) {
		if( string.IsNullOrEmpty(bundle) || string.IsNullOrEmpty(resource)) {
            return;
        }
        // Stopping the previous load means that scrolling quickly past several songs leaves only
        // the last request running.
        if ( loadPreviewCoroutine!= null) {
			StopCoroutine(loadPreviewCoroutine);
		}
		loadPreviewCoroutine = loadPreviewClipCoroutine(bundle, resource, index);
		StartCoroutine(loadPreviewCoroutine);
	}

	IEnumerator loadPreviewClipCoroutine(string bundle, string resource, int index) {
		if (onStartLoadSongPreview != null) {
			onStartLoadSongPreview();
		}
		yield return StartCoroutine(AssetLoader.I.LoadBundle(AssetLoader.AssetType.AudioClip, bundle, resource));

		// If the selection moved while the bundle was loading, the clip is dropped instead of
		// being reported for the wrong song.
		if (onSongPreviewLoaded != null && GlobalDataContainer.I.SelectedSongIndex == index) {
			onSongPreviewLoaded(AssetLoader.I.loaded as AudioClip);
		}
	}


}
