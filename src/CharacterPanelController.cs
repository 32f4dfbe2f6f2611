/*
 * Shows the selected character's art, localized class name, level, skills and experience bar.
 * CharacterListController calls SetProfile with the user's record and the matching profile.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using BellaRio;
using BellaRio.DataModel;

public class CharacterPanelController : Singleton<CharacterPanelController> {
    public CharacterListController characterListController;

    public CharacterSkillUILoader activeSkill;
    public CharacterSkillUILoader passiveSkill;
    public CharacterSkillUILoader ultimateSkill;

    public Image characterArt;
    public Text characterName;
    public Text characterLevel;
    public Image characterExpCurrent;

    public List<GameObject> itemList;

    public void SetProfile(UserCharacter uc, CharacterProfile p) {
        characterArt.sprite = p.Picture;
        // Class names are lower-cased to form the localization key.
        characterName.text = Singleton<LocalizationManager>.I.getVal(p.ClassName.ToLower());
        characterLevel.text = "Level " + uc.level;

        activeSkill.SetProfile(p.ClassName, p.ActiveSkill);
        passiveSkill.SetProfile(p.ClassName, p.PassiveSkill);
        ultimateSkill.SetProfile(p.ClassName, p.UltimateSkill);

        Debug.Log("uc.expLevelUp: " + uc.expLevelUp + ", uc.exp: " + uc.exp);
        // A null or "0" level-up threshold gives an empty bar instead of dividing by it; otherwise
        // exp "30" over "120" fills 0.25.
        if (uc.expLevelUp != null && uc.expLevelUp != "0") {
            characterExpCurrent.fillAmount = float.Parse(uc.exp) / float.Parse(uc.expLevelUp);
        } else {
            characterExpCurrent.fillAmount = 0.0F;
        }

        // Below the max level (20) the ultimate skill is locked and the active skill shown
        // unlocked; from the max level the reverse.
        ultimateSkill.Locked = int.Parse(uc.level) < GameSceneConstants.CharacterMaxLevel;
        // The active skill's lock is always the opposite of the ultimate skill's.
        activeSkill.Locked = !ultimateSkill.Locked;
    }
}
