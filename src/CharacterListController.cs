/*
 * Builds the character picker, one button per user character, and keeps the chosen character in
 * GlobalDataContainer in step with the snap scroller. Each enable rebuilds the list, mirrors it
 * into CharacterPanelController.itemList and snaps to the stored index. Later selections arrive
 * through SnapController.OnItemSelected, which stores the index and character and then refreshes
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using BellaRio;

public class CharacterListController : MonoBehaviour {

    [HideInInspector]
    public List<CharacterListItem> CharacterList = new List<CharacterListItem>();

    private List<GameObject> createdObject = new List<GameObject>();

    public GameObject characterListItemPrefab;
    public SnapController snapController;

    RectTransform theListRectTransform;

    bool playerScrolling = false;

    private void Awake() {
        theListRectTransform = gameObject.GetComponent<RectTransform>();
    }

    private void itemDidSelected(int i) {
        Singleton<GlobalDataContainer>.I.curCharacterIndex = i;
        Singleton<GlobalDataContainer>.I.curCharacter = GameManager.I.user.characters[i];
        SetCurrentCharacterProfile();
    }

    private void OnEnable() {
        fillListItems();
    }

    public void fillListItems() {

        //clear existing list components
        foreach (Transform item in transform) {
            Object.Destroy(item.gameObject);
        }
        for (int i = 0; i < createdObject.Count; i++) {
            DestroyImmediate(createdObject[i]);
        }
        createdObject.Clear();
        CharacterList.Clear();

        int defaultIndex = 0;

        lock (Singleton<CharacterPanelController>.I.itemList) {
            Singleton<CharacterPanelController>.I.itemList.Clear();
            for (int i = 0; i < GameManager.I.user.characters.Count; i++) {
                GameObject newItem = Object.Instantiate(characterListItemPrefab);
                createdObject.Add(newItem);
                CharacterListItem tempListItem = newItem.GetComponent<CharacterListItem>();
                // Character type is a one-based number held in a string, so type "1" maps to
                // CharacterProfiles[0].
                int iType = int.Parse(GameManager.I.user.characters[i].type) - 1;

                // Copied on each iteration so each click handler snaps to its own item rather than
                // to the loop's final i.
                int tapIndex = i;
                tempListItem.GetComponent<Button>().onClick.AddListener(() => {
                    snapController.snapToItems(tapIndex);
                });

                tempListItem.CharacterUIImage.sprite = Singleton<GlobalDataContainer>.I.CharacterProfiles[iType].Icon;

                // If curCharacterIndex matches no character, defaultIndex stays 0 and the profile
                // is not refreshed here.
                if (i == Singleton<GlobalDataContainer>.I.curCharacterIndex) {
                    defaultIndex = i;

                    Singleton<GlobalDataContainer>.I.curCharacter = GameManager.I.user.characters[i];
                    SetCurrentCharacterProfile();
                }

                CharacterList.Add(tempListItem);
                Singleton<CharacterPanelController>.I.itemList.Add(tempListItem.gameObject);
                newItem.transform.parent = gameObject.transform;
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // one after reparenting.
                newItem.GetComponent<RectTransform>().localScale = Vector3.one;
            }
        }

        // The handler is detached while the content height is recomputed and the default item is
        // snapped to, then attached again. Removing it before adding also keeps repeated fills
        // from subscribing it more than once.
        snapController.OnItemSelected -= itemDidSelected;
        snapController.refreshContentHeight();

        Debug.Log("character default index : " + defaultIndex);
        snapController.snapToItems(defaultIndex);
        snapController.OnItemSelected += itemDidSelected;
    }

    public void SetCurrentCharacterProfile() {
        Singleton<CharacterPanelController>.I.SetProfile(Singleton<GlobalDataContainer>.I.curCharacter, Singleton<GlobalDataContainer>.I.CharacterProfiles[int.Parse(Singleton<GlobalDataContainer>.I.curCharacter.type) - 1]);
        Singleton<SongSelectionSceneManager>.I.flushCharacterPicture();
        Singleton<SongSelectionSceneManager>.I.flushCharacterClassName();
    }

}
