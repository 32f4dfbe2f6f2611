/*
 * Drives a song leaderboard screen made of three parts: a banner with song, composer and
 * difficulty, a list of ranked players, and the current user's own row. init stores the
 * RankingModel and then fills all three in order; fillYou reads modelNow, so it must run after
 * that assignment. clearList resets the screen to placeholder dashes with the own row hidden, then
 * refreshes the banner for the current selection.
 */
using UnityEngine;
using BellaRio;
using BellaRio.DataModel;
using UnityEngine.UI;

public class RankingUIController : Singleton<RankingUIController> {
    public RankingModel modelNow;
    public GameObject listContents;
    public GameObject listPrefab;

    public System.Collections.Generic.List<GameObject> wholeList;

    public Text songNameLabel;
    public Text composerLabel;
    public Text difficultylabel;


    public Text playerNameLabel;
    public Text playerScoreLabel;
    public Text playerIndexLabel;
    public Image playerProfilePic;

    public void init(RankingModel rm) {
        wholeList = new System.Collections.Generic.List<GameObject>();
        modelNow = rm;
        fillTopbanner();
        fillList(rm.Ranks);
        fillYou();

    }

    public void clearList() {
        playerIndexLabel.text = "--";
        playerScoreLabel.text = "--";
        playerNameLabel.gameObject.SetActive(false);
        playerScoreLabel.gameObject.SetActive(false);
        playerProfilePic.gameObject.SetActive(false);
        difficultylabel.text = Singleton<LocalizationManager>.I.getVal(Singleton<GlobalDataContainer>.I.gDifficulty.ToString());
        foreach (Transform item in listContents.transform) {
            Destroy(item.gameObject);
        }

        fillTopbanner();

    }

    private void fillList(System.Collections.Generic.List<RankingList> ranks) {
        foreach (Transform item in listContents.transform) {
            Destroy(item.gameObject);
        }

        for (int i = 0; i < ranks.Count; i++) {
            GameObject go = Instantiate(listPrefab);
            go.transform.parent = listContents.transform;
            go.transform.localScale = Vector3.one;
            RankingListItem rli = go.GetComponent<RankingListItem>();
            // Ranks are shown one-based, so the first entry is labelled 1.
            rli.init(ranks[i], i + 1);
            wholeList.Add(go);
        }

        // Content is sized at 110 units per row, so 5 ranks give a height of 550.
        listContents.GetComponent<RectTransform>().sizeDelta = new Vector2(11.0F, 110.0F * ranks.Count);
    }

    private void fillTopbanner() {
        songNameLabel.text = Singleton<GlobalDataContainer>.I.SelectedSongName;


        difficultylabel.text = Singleton<LocalizationManager>.I.getVal(Singleton<GlobalDataContainer>.I.gDifficulty.ToString());

        // Searches the user's songs for the selected one. Each non-matching song before it sets
        // "NULL"; the match overwrites that and breaks. An empty song list leaves the label as it
        // was.
        foreach (UserSongs us in GameManager.I.user.songs) {
            if (us.id.Equals(Singleton<GlobalDataContainer>.I.SelectedSongId)) {
                string composer = Singleton<LocalizationManager>.I.getVal("Artist:");
                string res = us.composer;
                if (res.StartsWith("Composed by ")) {
                    // Substring(11) keeps the space after "by", so "Composed by X" becomes the
                    // localized prefix plus " X". Any other text gets a space added.
                    composerLabel.text = composer + res.Substring(11);
                } else {
                    composerLabel.text = composer + " " + res;
                }
                break;
            } else {
                composerLabel.text = "NULL";
            }
        }

    }

    private void fillYou() {
        playerNameLabel.text = Singleton<GlobalDataContainer>.I.gUserName;


        // Score and icon are picked for the global difficulty, and the stored character type
        // indexes CharacterProfiles directly. Any other difficulty value leaves both unchanged.
        switch (Singleton<GlobalDataContainer>.I.gDifficulty) {
            case Difficulty.Easy:
                playerScoreLabel.text = modelNow.Me.score_easy;
                playerProfilePic.sprite = Singleton<GlobalDataContainer>.I.CharacterProfiles[modelNow.Me.character_type_easy].Icon;
                break;
            case Difficulty.Normal:
                playerScoreLabel.text = modelNow.Me.score_normal;
                playerProfilePic.sprite = Singleton<GlobalDataContainer>.I.CharacterProfiles[modelNow.Me.character_type_normal].Icon;
                break;
            case Difficulty.Hard:
                playerScoreLabel.text = modelNow.Me.score_hard;
                playerProfilePic.sprite = Singleton<GlobalDataContainer>.I.CharacterProfiles[modelNow.Me.character_type_hard].Icon;
                break;
        }

        // A score of "0" is taken as no entry for this user, so the rank shows "--" and the name,
        // score and icon are hidden.
        if (playerScoreLabel.text.Equals("0")) {
            playerIndexLabel.text = "--";
            playerNameLabel.gameObject.SetActive(false);
            playerScoreLabel.gameObject.SetActive(false);
            playerProfilePic.gameObject.SetActive(false);
        } else {
            playerIndexLabel.text = modelNow.Me.rank;
            playerNameLabel.gameObject.SetActive(true);
            playerScoreLabel.gameObject.SetActive(true);
            playerProfilePic.gameObject.SetActive(true);
        }
    }
}
