/*
 * Fills the game scene's header with the user's name, the chosen difficulty, the current character
 * icon and the selected song's name. The song is found by comparing song ids as strings with
 * SelectedSongId, and with no match the song label keeps its text.
 */
using UnityEngine;
using BellaRio;
using UnityEngine.UI;

public class GameSceneProfileUIController : MonoBehaviour {


    public Image userProfilePic;

    public Text userName;
    public Text songNameText;
    public Text songDifficultyText;

   

    void Awake()
    {

        userName.text = GlobalDataContainer.I.gUserName;
        songDifficultyText.text = GlobalDataContainer.I.gDifficulty.ToString();


        userProfilePic.sprite = GameManager.I.getCurrentCharacterIcon();

        foreach (var _song in GameManager.I.user.songs)
        {
            if (_song.id.ToString().Equals(GlobalDataContainer.I.SelectedSongId))
            {
                songNameText.text = _song.name;
                break;
            }
        }
    }

}
