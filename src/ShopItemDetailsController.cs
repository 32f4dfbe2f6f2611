/*
 * Shows a shop package's price, name, first character and song list, and plays song previews in
 * place of the menu music. refresh rebuilds the song rows under this transform and records their
 * SongDetails. Each row's play and stop buttons call OnPlay and OnStop with the row's index.
 * OnPlay loads the preview through AssetLoader in a coroutine and raises onSongPreviewLoaded,
 * whose handler, attached in Start, hands the clip to AudioController.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using BellaRio;
using BellaRio.DataModel;

public class ShopItemDetailsController : Singleton<ShopItemDetailsController> {
    public Text priceText;
    public Text packageName;
    public GameObject characterItemPrefab;
    public GameObject songItemPrefab;
    public CharactorDetails characterDetail;
    public Text comingSoonText;






    #region SongPreviewCallback

    public event System.Action<AudioClip> onSongPreviewLoaded;

    private List<SongDetails> songDetails = new List<SongDetails>();

    



    void Start() {
        onSongPreviewLoaded += onSongPreviewLoadedHandler;
    }

    void Destroy() {
        onSongPreviewLoaded -= onSongPreviewLoadedHandler;
    }

    public void refresh(PackageInfo pkInfo) {
		bool hasCashOffer = true;
        // The price reads as the ISO code plus two decimals, for example "USD 4.99". With
        // hasCashOffer set to true just above, it is always prefixed with "-50%" on its own line.
        priceText.text = pkInfo.product.metadata.isoCurrencyCode + " " + pkInfo.product.metadata.localizedPrice.ToString("F2");
        if (hasCashOffer) {
            priceText.text = "-50%\n" + priceText.text;
        }
        packageName.text = pkInfo.packageName;

        foreach (Transform item in transform) {
            Destroy(item.gameObject);
        }

        if (pkInfo.characters.Count > 0) {
            // Package character types are one-based, so the first one is shifted down to a
            // CharactorDetails profile index.
            characterDetail.init(pkInfo.characters[0] - 1);
        }

        songDetails.Clear();
        for (int i = 0; i < pkInfo.songs.Count; i++) {
            GameObject go = Instantiate(songItemPrefab);
            go.transform.SetParent(transform);
            go.transform.localScale = Vector3.one;
            SongDetails sd = go.GetComponent<SongDetails>();
			int index = i;
            sd.init(pkInfo.songs[i],index);
            songDetails.Add(sd);
        }
		bool isComingSoon = false;
		// Status "0" marks the package as coming soon.
		if(pkInfo.status == "0"){
			isComingSoon = true;
		}
		Singleton<SongSelectionSceneManager>.I.shopComingSoon.gameObject.SetActive(isComingSoon);
		if(Singleton<SongSelectionSceneManager>.I.GetSelectingPanel() == SongSelectionSceneManager.PANEL_SHOP){
			// On the shop panel, the next button shows only for a released package whose
			// isPurchased is not "true" in any letter case.
			Singleton<SongSelectionSceneManager>.I.nextButton.gameObject.SetActive(!isComingSoon && !pkInfo.isPurchased.ToLower().Equals("true"));
		}

		if (isComingSoon) {
			Debug.Log("releasedate" + pkInfo.release_date);
			comingSoonText.text = Singleton<LocalizationManager>.I.getVal("IAP_ComingSoon");
			System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			// release_date is in Unix seconds. 8 * 60 * 60 adds 28800 seconds, or eight hours,
			// before formatting, so a release_date of 0 yields 1970/01/01.
			System.DateTime t = dt.AddSeconds(pkInfo.release_date + 8 * 60 * 60);
			Debug.Log(t.ToString("yyyy/MM/dd"));
			comingSoonText.text += t.ToString(": yyyy/MM/dd");


		}
    }

    public void OnPlay(int index) {
        Debug.Log("OnPlay" + index);
        for (int i = 0; i < songDetails.Count; i++) {
            // Only the chosen row shows its stop button; every other row goes back to play.
            songDetails[i].stop.gameObject.SetActive(index == i);
            songDetails[i].play.gameObject.SetActive(!(index == i));
        }
        Singleton<AudioController>.I.bgSoundSource.Stop();
        StartCoroutine(LoadPreviewClip(songDetails[index].songInfo.assetbundle_file, songDetails[index].songInfo.resource_preview, index));
    }

    public void OnStop() {
        Debug.Log("OnStop");
        for (int i = 0; i < songDetails.Count; i++) {
            songDetails[i].stop.gameObject.SetActive(false);
            songDetails[i].play.gameObject.SetActive(true);
        }

        Singleton<AudioController>.I.bgSoundSource.Stop();
        Singleton<AudioController>.I.playBGM("SongSelection");
    }

    private IEnumerator LoadPreviewClip(string bundle, string resource, int index) {
        if (string.IsNullOrEmpty(bundle) || string.IsNullOrEmpty(resource)) {
            yield return 0;
        } else {
            yield return StartCoroutine(Singleton<AssetLoader>.I.LoadBundle(AssetLoader.AssetType.AudioClip, bundle, resource));
            if (onSongPreviewLoaded != null) {
                // The event receives null if the loaded asset is not an AudioClip.
                onSongPreviewLoaded(Singleton<AssetLoader>.I.loaded as AudioClip);
            }
        }
    }

    private void onSongPreviewLoadedHandler(AudioClip clip) {
        Singleton<AudioController>.I.playBGM(clip);
    }

    #endregion

}
