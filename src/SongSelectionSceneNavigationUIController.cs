/*
 * Highlights the navigation button of the active song-selection panel and resets the other two.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongSelectionSceneNavigationUIController : MonoBehaviour {

    public Button characterButton;
    public Button shopButton;
    public Button songButton;

    private void setSelected(Button b, bool selected) {
        // Selected items use the RGB 64, 226, 160 colour; unselected text and icon return to
        // white.
        Color selectedColor = new Color(64.0f / 255, 226.0f / 255, 160.0f / 255);

        // The child named "cur" is shown only while selected, and it is tinted either way.
        Image i = b.transform.FindChild("cur").GetComponent<Image>();
        i.gameObject.SetActive(selected);
        i.color = selectedColor;
        b.GetComponentInChildren<Text>().color = selected ? selectedColor : Color.white;

        i = b.transform.FindChild("icon").GetComponent<Image>();
        if (selected) {
            i.color = selectedColor;
        } else {
            i.color = Color.white;
        }
    }

    public void setPanel(int panel) {
        // Clearing the EventSystem selection first leaves no button holding the event system's
        // selected state.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        // Values other than the three panel constants change nothing.
        switch (panel) {
            case SongSelectionSceneManager.PANEL_CHARACTER:
                setSelected(characterButton, true);
                setSelected(shopButton, false);
                setSelected(songButton, false);
                break;
            case SongSelectionSceneManager.PANEL_SONG:
                setSelected(characterButton, false);
                setSelected(shopButton, false);
                setSelected(songButton, true);
                break;
            case SongSelectionSceneManager.PANEL_SHOP:
                setSelected(characterButton, false);
                setSelected(shopButton, true);
                setSelected(songButton, false);
                break;
        }
    }
}
