/*
 * Holds a list entry's Image and a character picture sprite.
 */
using UnityEngine;
using UnityEngine.UI;


using BellaRio;


public class CharacterListItem : MonoBehaviour {

    public Sprite CharacterPicImage;
    public Image CharacterUIImage;

}
