/*
 * Fills two character panels with localized skill names and descriptions for the first two entries
 * of GlobalDataContainer.I.CharacterProfiles. Start turns each profile's ClassName into a type in
 * the BellaRio.Characters namespace and attaches it as a temporary component, only to read its
 * three skill values. It formats those values into the localized description strings and then
 * destroys both components.
 */
using System;
using UnityEngine;
using BellaRio;
using BellaRio.Characters;
using UnityEngine.UI;

public class DefaultCharacterLoader : MonoBehaviour {

    public Image char1Image;
    public Text char1Name;
    public Text char1ActiveSkillText;
    public Text char1ActiveSkillDescText;
    public Text char1PassiveSkillText;
    public Text char1PassiveSkillDescText;
    public Text char1UltimateSkillText;
    public Text char1UltimateSkillDescText;

    public Image char2Image;
    public Text char2Name;
    public Text char2ActiveSkillText;
    public Text char2ActiveSkillDescText;
    public Text char2PassiveSkillText;
    public Text char2PassiveSkillDescText;
    public Text char2UltimateSkillText;
    public Text char2UltimateSkillDescText;

    // Use this for initialization
    void Start () {
        
        // CharacterProfiles must hold at least two entries, or the index 1 read throws.
        CharacterProfile character1 = GlobalDataContainer.I.CharacterProfiles[0];
        CharacterProfile character2 = GlobalDataContainer.I.CharacterProfiles[1];
        
        // A name without an assembly qualifier is searched only in the calling assembly and
        // mscorlib, so ClassName must match a class in the BellaRio.Characters namespace there.
        Type character1Type = Type.GetType("BellaRio.Characters." + character1.ClassName);
        Type character2Type = Type.GetType("BellaRio.Characters." + character2.ClassName);
        
        // The as cast yields null if the added component is not a BaseCharacter, and the skill
        // value calls below then throw.
        BaseCharacter _character1 = gameObject.AddComponent(character1Type) as BaseCharacter;
        BaseCharacter _character2 = gameObject.AddComponent(character2Type) as BaseCharacter;
        
        LocalizationManager localizationManager = LocalizationManager.I;
        
        char1ActiveSkillText.text = localizationManager.getVal (character1.ActiveSkill.SkillNameKey);
        char1PassiveSkillText.text = localizationManager.getVal (character1.PassiveSkill.SkillNameKey);
        char1UltimateSkillText.text = localizationManager.getVal (character1.UltimateSkill.SkillNameKey);
        
        char2ActiveSkillText.text = localizationManager.getVal (character2.ActiveSkill.SkillNameKey);
        char2PassiveSkillText.text = localizationManager.getVal (character2.PassiveSkill.SkillNameKey);
        char2UltimateSkillText.text = localizationManager.getVal (character2.UltimateSkill.SkillNameKey);
        
        // The localized description is a format string that takes the value as {0}; the int cast
        // drops any fraction, so 12.7 shows as 12.
        char1ActiveSkillDescText.text = String.Format (localizationManager.getVal (character1.ActiveSkill.SkillDescriptionKey), (int)_character1.activeSkillValue());
        char2ActiveSkillDescText.text = String.Format (localizationManager.getVal (character2.ActiveSkill.SkillDescriptionKey), (int)_character2.activeSkillValue());
        
        char1PassiveSkillDescText.text = String.Format (localizationManager.getVal (character1.PassiveSkill.SkillDescriptionKey), (int)_character1.passiveSkillValue());
        char2PassiveSkillDescText.text = String.Format (localizationManager.getVal (character2.PassiveSkill.SkillDescriptionKey), (int)_character2.passiveSkillValue());
        
        char1UltimateSkillDescText.text = String.Format (localizationManager.getVal (character1.UltimateSkill.SkillDescriptionKey), (int)_character1.ultimateSkillValue());
        char2UltimateSkillDescText.text = String.Format (localizationManager.getVal (character2.UltimateSkill.SkillDescriptionKey), (int)_character2.ultimateSkillValue());

        // Unity's Destroy is deferred to the end of the frame, and the values are already read by
        // then.
        Destroy (_character1);
        Destroy (_character2);
    }

}
