/*
 * Fills a shop character card from a CharacterProfile and opens or closes the detailed character
 * page. init must run before OnDetailClick, which passes the stored profile to the page's
 * CharUILoader.
 */
using UnityEngine;

using UnityEngine.UI;
using BellaRio;
using BellaRio.DataModel;
public class CharactorDetails : MonoBehaviour {
    public Image charPic;
    public Text charname;
    public CharacterSkillUILoader activeSkill;
    public CharacterSkillUILoader passiveSkill;
    public CharacterSkillUILoader ultimateSkill;
    public GameObject shopCharacterDetailPage;

    private CharacterProfile cp;
    // Use this for initialization
    public void init(int charactorIndex) {
        // charactorIndex is zero-based into CharacterProfiles; ShopItemDetailsController passes a
        // package's first character type minus one.
        cp = Singleton<GlobalDataContainer>.I.CharacterProfiles[charactorIndex];
        charPic.sprite = cp.Icon;
        charname.text = Singleton<LocalizationManager>.I.getVal(cp.ClassName.ToLower());
        activeSkill.SetProfile(cp.ClassName, cp.ActiveSkill);
        passiveSkill.SetProfile(cp.ClassName, cp.PassiveSkill);
        ultimateSkill.SetProfile(cp.ClassName, cp.UltimateSkill);
    }
    public void OnDetailClick() {
        Debug.Log("OnDetailClick");
        shopCharacterDetailPage.SetActive(true);
        CharUILoader cu = shopCharacterDetailPage.GetComponent<CharUILoader>();
        // The page gets a new UserCharacter at level 1 with 0 of 100 experience, not a record from
        // the user's data.
        UserCharacter uc = new UserCharacter();
        uc.exp = "0";
        uc.expLevelUp = "100";
        uc.level = "1";
        cu.SetProfile(uc, cp);
    }

    public void OnDetailBack() {
        Debug.Log("OnDetailBack");
        shopCharacterDetailPage.SetActive(false);
    }
}
