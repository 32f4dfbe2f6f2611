/*
 * Fills one leaderboard row with the name, a thousand-separated score, the rank number and a
 * character icon.
 */
using UnityEngine;
using UnityEngine.UI;

using BellaRio;
using BellaRio.DataModel;

public class RankingListItem : MonoBehaviour {

    public Text playerName;
    public Text playerScore;
    public Image playProfilePic;
    public Text playerIndex;

    public void init(RankingList rl, int indexValue) {
        playerName.text = rl.name;
        playerScore.text = TextHelper.AddThousandSeparator(rl.score);
        playerIndex.text = indexValue.ToString();
        try {
            // Here the type is used as the index with no offset. If parsing or the lookup throws,
            // the row logs it and uses the icon at index 3.
            playProfilePic.sprite = Singleton<GlobalDataContainer>.I.CharacterProfiles[int.Parse(rl.type)].Icon;

        }catch {
            Debug.LogError("player " + indexValue + " " + rl.name + ", character type invalid: " + rl.type);
            playProfilePic.sprite = Singleton<GlobalDataContainer>.I.CharacterProfiles[3].Icon;
        }
    }
}
