/*
 * One row of the song list. SongListController fills the hidden fields, updateListItemInfo copies
 * the name and composer into the two Text labels, and setSelected switches both labels between a
 * fixed highlight colour and white.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongListItem : MonoBehaviour {

	[HideInInspector]
	public string songID;
	[HideInInspector]
	public string songName;

	[HideInInspector]
	public string composer;

	[HideInInspector]
	public string easy_level;

	[HideInInspector]
	public string normal_level;

	[HideInInspector]
	public string hard_level;

	[HideInInspector]
	public string easy_score;

	[HideInInspector]
	public string normal_score;

	[HideInInspector]
	public string hard_score;

	[HideInInspector]
	public string bundle;

    [HideInInspector]
    public string resource;

	public Text songNameText;
	public Text composerText;

	/// <summary>
	/// Copied into GlobalDataContainer by SongListController when this row is selected.
	/// </summary>
	public bool needToWatchAdFirst;

    public string itunes_id;


	// Use this for initialization
	void Start () {
		updateListItemInfo();
	}

    public void updateListItemInfo() {
		songNameText.text = songName;
		composerText.text = composer;
	}

	public void setSelected(bool isSelected) {
		if (isSelected) {
			songNameText.color = new Color32(42, 50, 99, 255);
			composerText.color = new Color32(42, 50, 99, 255);
		} else {
			songNameText.color = Color.white;
			composerText.color = Color.white;
		}
	}

}
