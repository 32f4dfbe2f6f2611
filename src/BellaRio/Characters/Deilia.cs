namespace BellaRio.Characters
{
	/// <summary>
	/// Character 2. Passive: a Miss becomes a Good, 2 times per song (one more every 4 levels).
	/// Active: for 4 seconds (one more every 4 levels) every Good and Miss becomes a Great.
	/// Ultimate (level 20): the passive skill works 5 more times per song.
	/// </summary>
	public class Deilia : BaseCharacter
	{
		public override float activeSkillValue()
		{
			return 4 + (characterLevel() - 1) / 4;
		}

		public override float passiveSkillValue()
		{
			return 2 + (characterLevel() - 1) / 4;
		}

		public override float ultimateSkillValue()
		{
			return 5;
		}

		protected override int passiveSkillStartLimit()
		{
			return (int)passiveSkillValue() + (characterLevel() >= GameSceneConstants.CharacterMaxLevel ? (int)ultimateSkillValue() : 0);
		}

		protected override Greatness passiveSkillRule(Greatness g)
		{
			return g == Greatness.Miss ? Greatness.Good : g;
		}

		protected override Greatness activeSkillRule(Greatness g)
		{
			return g == Greatness.Good || g == Greatness.Miss ? Greatness.Great : g;
		}
	}
}
