/*
 * Serializable records Unity can store: a character's class name, images and three skills, and
 * each skill's text keys, icons and type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BellaRio
{
	[Serializable]
	public struct CharacterProfile{
		public string ClassName;
		public Sprite Icon;
		public Sprite Picture;
		public SkillProfile ActiveSkill;
		public SkillProfile PassiveSkill;
		public SkillProfile UltimateSkill;
	}
	[Serializable]
	public struct SkillProfile
	{
		public string SkillNameKey;
		public string SkillDescriptionKey;
		public Sprite SkillIcon;
		public Sprite SkillEnabledIcon;
		public SkillType skillType;
	}
}
