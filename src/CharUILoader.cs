/*
 * Fills a character screen from the selected character: art, localized class name, level, the
 * three skill panels, an experience bar and which skill is locked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BellaRio;
using BellaRio.DataModel;

public class CharUILoader : MonoBehaviour {

	public CharacterSkillUILoader activeSkill;
    public CharacterSkillUILoader passiveSkill;
	public CharacterSkillUILoader ultimateSkill;

	public Image characterArt;
	public Text characterName;
	public Text characterLevel;
	public Image characterExpCurrent;


	void Awake() 
	{
        UserCharacter uc = GlobalDataContainer.I.curCharacter;
        // The character type is a 1-based number: type "3" selects profile index 2.
        CharacterProfile p = GlobalDataContainer.I.CharacterProfiles[int.Parse (GlobalDataContainer.I.curCharacter.type) - 1];

        SetProfile (uc, p);
    }

    public void SetProfile(UserCharacter uc, CharacterProfile p)
    {
        characterArt.sprite = p.Picture;
		characterName.text = LocalizationManager.I.getVal(p.ClassName.ToLower());
		characterLevel.text = "Level " + uc.level;

		activeSkill.SetProfile (p.ClassName, p.ActiveSkill);
		passiveSkill.SetProfile (p.ClassName, p.PassiveSkill);
		ultimateSkill.SetProfile (p.ClassName, p.UltimateSkill);             

		Debug.Log ("uc.expLevelUp: " + uc.expLevelUp + ", uc.exp: " + uc.exp);
		// The bar fills to exp / expLevelUp, for example 150 / 600 = 0.25; a missing or "0"
		// threshold shows an empty bar instead of dividing by zero.
		if(uc.expLevelUp != null && uc.expLevelUp != "0")
			characterExpCurrent.fillAmount = float.Parse(uc.exp) / float.Parse(uc.expLevelUp);
		else
			characterExpCurrent.fillAmount = 0;

        // Below level 20 the ultimate skill is locked and the active skill open; at 20 or above it
        // is the other way round.
        ultimateSkill.Locked = int.Parse(uc.level) < GameSceneConstants.CharacterMaxLevel;
        activeSkill.Locked = !ultimateSkill.Locked;
    }
	
}
