/*
 * Shows one package in the shop list with its name and a character icon built from the character
 * list prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using BellaRio;
using BellaRio.DataModel;

public class ShopListItem : MonoBehaviour {

    public GameObject characterListItemPrefab;

    public Text uiPackageName;
    public Image uiPackagePic;
    public Text uiCharacterCount;
    public Text uiMusicCount;
    public Image selected;

    public Transform charHolder;

    private GameObject character;

    public void Init(PackageInfo t) {

        //clear existing list components
        foreach (Transform item in charHolder) {
            Destroy(item.gameObject);
        }
        // Placed with worldPositionStays false, so it takes the holder's local layout instead of
        // keeping its world transform.
        character = Instantiate(characterListItemPrefab, charHolder, false);

        foreach (Image item in character.GetComponentsInChildren<Image>()) {
            if (item.name == "ProfileImage") {
                // The profile image stops catching raycasts, letting clicks pass through it.
                item.raycastTarget = false;
            }
        }


        uiPackageName.text = t.packageName;

        if (t.characterCount > 0) {
            // Types are one-based. -1 marks a package with no characters, and SetCharacterInfo
            // clears the sprite for it.
            SetCharacterInfo(t.characters[0]-1);
        } else {
            SetCharacterInfo(-1);
        }

    }

    public void SetCharacterInfo(int characterType) {
        if(characterType == -1) {
            character.GetComponent<CharacterListItem>().CharacterUIImage.sprite = null;
        } else {
            character.GetComponent<CharacterListItem>().CharacterUIImage.sprite = Singleton<GlobalDataContainer>.I.CharacterProfiles[characterType].Icon;
        }
        
    }



}
