/*
 * One song row in a shop package; it forwards its play and stop taps, with its index, to
 * ShopItemDetailsController.
 */
using UnityEngine;
using UnityEngine.UI;
using BellaRio.DataModel;

public class SongDetails : MonoBehaviour {

    public SongInfo songInfo;
    public int index;
    public Text songNameLabel;
    public Button play;
    public Button stop;

    public void init(SongInfo info,int idx) {
        songInfo = info;
		int bundle = int.Parse(songInfo.assetbundle_file);
		// The bundle number is zero-padded to three digits, so bundle "7" gives "007_preview".
		songInfo.resource_preview = bundle.ToString("D3") + "_preview";
        songNameLabel.text = info.name;
		index = idx;

		play.gameObject.SetActive(true);
		stop.gameObject.SetActive(false);
    }

    public void OnPlay() {
        Singleton<ShopItemDetailsController>.I.OnPlay(index);
    }

    public void OnStop() {
        Singleton<ShopItemDetailsController>.I.OnStop();
    }


}
