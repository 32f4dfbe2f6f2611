/*
 * Shows one skill's icon, localized name, type and description, with an optional lock overlay. To
 * fill in the description's number, it briefly adds the character's component class, found by
 * name, and reads the skill value that matches the skill type. The component is then destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using BellaRio;
using BellaRio.Characters;

public class CharacterSkillUILoader : MonoBehaviour {

	public Image SkillIcon;
	public Text SkillName;
	public Text SkillType;
	public Text SkillDesc;
    public Image SkillLocked;

    private bool _isLocked;

    /// <summary>
    /// Setting the flag also shows or hides the overlay when one is assigned.
    /// </summary>
    public bool Locked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            _isLocked = value;

            if (SkillLocked != null)
            {
                SkillLocked.gameObject.SetActive(_isLocked);
            }
        }
    }

    public void SetProfile(string charName, SkillProfile p)
    {
        // The type name must match a class in BellaRio.Characters; otherwise the type is null.
        System.Type type = System.Type.GetType("BellaRio.Characters." + charName);
        BaseCharacter baseChar = gameObject.AddComponent(type) as BaseCharacter;

        LocalizationManager lm = LocalizationManager.I;
        if (SkillName != null)
        {
            SkillName.text = lm.getVal(p.SkillNameKey);
            SkillType.text = LocalizationManager.I.getVal(p.skillType.ToString());

            if (p.skillType == BellaRio.SkillType.ActiveSkill)
            {
                // The localized description is a format string whose {0} receives the value cast
                // to int, so 12.7 shows as 12.
                SkillDesc.text = string.Format(lm.getVal(p.SkillDescriptionKey), (int)baseChar.activeSkillValue());
            }
            else if (p.skillType == BellaRio.SkillType.PassiveSkill)
            {
                SkillDesc.text = string.Format(lm.getVal(p.SkillDescriptionKey), (int)baseChar.passiveSkillValue());
            }
            else if (p.skillType == BellaRio.SkillType.UltimateSkill)
            {
                SkillDesc.text = string.Format(lm.getVal(p.SkillDescriptionKey), (int)baseChar.ultimateSkillValue());
            }


        }
        // The temporary component only serves the lookup above; Unity removes it at the end of the
        // frame.
        GameObject.Destroy(baseChar);
        SkillIcon.sprite = p.SkillIcon;
	}
}
