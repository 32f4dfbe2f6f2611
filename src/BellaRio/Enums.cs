/*
 * Serializable enums for song difficulty plus calibration, tutorial and none modes, skill slots,
 * and hit grades from Perfect to Miss.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BellaRio
{
	[Serializable]
	public enum Difficulty {
		Easy = 0,
		Normal = 1,
		Hard = 2,

		Calibration = 9999,
		Tutorial = 9998,
		NONE = 9997
	}

	[Serializable]
	public enum SkillType
	{
		ActiveSkill = 0,
		PassiveSkill = 1,
		UltimateSkill = 2
	}
	[Serializable]
	public enum Greatness {
		Perfect = 0,
		Great = 1,
		Good = 2,
		Miss = 3,
	}
}
