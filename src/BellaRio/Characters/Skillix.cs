namespace BellaRio.Characters
{
	/// <summary>
	/// Character 1. Passive: a Great becomes a Perfect, 3 times per song (one more every 4 levels).
	/// Active: for 5 seconds (one more every 4 levels) every Great and Good becomes a Perfect.
	/// Ultimate (level 20): the active skill can be used one more time per song.
	/// </summary>
	public class Skillix : BaseCharacter
	{
		public override float activeSkillValue()
		{
			return 5 + (characterLevel() - 1) / 4;
		}

		public override float passiveSkillValue()
		{
			return 3 + (characterLevel() - 1) / 4;
		}

		public override float ultimateSkillValue()
		{
			return 1;
		}

		protected override int activeSkillStartLimit()
		{
			return ActiveSkillUses + (characterLevel() >= GameSceneConstants.CharacterMaxLevel ? (int)ultimateSkillValue() : 0);
		}

		protected override Greatness passiveSkillRule(Greatness g)
		{
			return g == Greatness.Great ? Greatness.Perfect : g;
		}

		protected override Greatness activeSkillRule(Greatness g)
		{
			return g == Greatness.Great || g == Greatness.Good ? Greatness.Perfect : g;
		}
	}
}
