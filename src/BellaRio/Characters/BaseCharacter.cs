using UnityEngine;
using BellaRio.DataModel;

namespace BellaRio.Characters
{
	/// <summary>
	/// A playable character: a passive skill that changes some judgements a limited number of times
	/// per song, and an active skill that charges from hits, is started from its button and changes
	/// judgements for its duration. GameSceneManager adds the character named by the profile's
	/// ClassName; the character screens add one only to read the skill values.
	/// </summary>
	public abstract class BaseCharacter : MonoBehaviour
	{
		public delegate void activeSKillDidActivated();
		public event activeSKillDidActivated _activeSKillDidActivated;

		/// <summary>
		/// While charging the value is charge x activeSkillDuration, while active the time left, so
		/// value / activeSkillDuration is what the skill bar shows: 1 (ready) when fully charged,
		/// draining to 0 while the skill runs.
		/// </summary>
		public delegate void activeSKillUpdated(float timeRemaining);
		public event activeSKillUpdated _activeSKillUpdated;

		public delegate void activeSkillDidEnd();
		public event activeSkillDidEnd _activeSkillDidEnd;

		public delegate void passiveSkillDidApplied();
		public event passiveSkillDidApplied _passiveSkillDidApplied;

		/// <summary>
		/// Hits (any judgement but Miss, hold fragments included) that charge the active skill.
		/// </summary>
		public const int ActiveSkillChargeHits = 30;
		public const int ActiveSkillUses = 2;

		/// <summary>
		/// Uses left in this song; -1 means no limit.
		/// </summary>
		public int activeSkillLimit;
		public int passiveSkillLimit;
		public float activeSkillDuration;
		public bool isActiveSkillActivating { get; private set; }

		int chargedHits;
		float timeRemaining;

		/// <summary>
		/// The numbers shown in the skill descriptions, from this character's level (characterLevel).
		/// </summary>
		public abstract float activeSkillValue();
		public abstract float passiveSkillValue();
		public abstract float ultimateSkillValue();

		/// <summary>
		/// The judgement each skill turns g into; g itself where the skill does not apply.
		/// </summary>
		protected abstract Greatness passiveSkillRule(Greatness g);
		protected abstract Greatness activeSkillRule(Greatness g);

		protected virtual int passiveSkillStartLimit() { return (int)passiveSkillValue(); }
		protected virtual int activeSkillStartLimit() { return ActiveSkillUses; }

		/// <summary>
		/// Level of the player's own character of this class (its type is the index of the profile
		/// with this ClassName, plus 1), 1 when the player does not own it.
		/// </summary>
		protected int characterLevel()
		{
			string type = (GlobalDataContainer.I.CharacterProfiles.FindIndex(p => p.ClassName == GetType().Name) + 1).ToString();
			UserCharacter uc = GameManager.I.user.characters.Find(c => c.type == type);
			int level;
			return uc != null && int.TryParse(uc.level, out level) && level > 0 ? level : 1;
		}

		protected virtual void Awake()
		{
			resetSkills();
		}

		void OnEnable()
		{
			NoteController.noteStateChanged += chargeActiveSkill;
			GameSceneManager.onGameRestart += Restart;
		}

		void OnDisable()
		{
			NoteController.noteStateChanged -= chargeActiveSkill;
			GameSceneManager.onGameRestart -= Restart;
		}

		void resetSkills()
		{
			activeSkillDuration = activeSkillValue();
			activeSkillLimit = activeSkillStartLimit();
			passiveSkillLimit = passiveSkillStartLimit();
			chargedHits = 0;
			timeRemaining = 0;
			isActiveSkillActivating = false;
		}

		void Restart()
		{
			bool wasActivating = isActiveSkillActivating;
			resetSkills();
			if (wasActivating && _activeSkillDidEnd != null)
				_activeSkillDidEnd();
			if (_activeSKillUpdated != null)
				_activeSKillUpdated(0);
		}

		/// <summary>
		/// Skipped while the active skill runs (it covers what the passive one would change).
		/// </summary>
		public bool canApplyPassiveSkill(Greatness g)
		{
			return passiveSkillLimit != 0 && !isActiveSkillActivating && passiveSkillRule(g) != g;
		}

		public void applyPassiveSkill(ref Greatness g)
		{
			if (!canApplyPassiveSkill(g))
				return;
			g = passiveSkillRule(g);
			if (passiveSkillLimit > 0)
				passiveSkillLimit--;
			if (_passiveSkillDidApplied != null)
				_passiveSkillDidApplied();
		}

		public void applyActiveSkillWithGreatness(ref Greatness g)
		{
			if (isActiveSkillActivating)
				g = activeSkillRule(g);
		}

		/// <summary>
		/// Starts the active skill when it is fully charged and has a use left.
		/// </summary>
		public void ActiveSkillStart()
		{
			if (isActiveSkillActivating || activeSkillLimit == 0 || chargedHits < ActiveSkillChargeHits)
				return;
			if (activeSkillLimit > 0)
				activeSkillLimit--;
			chargedHits = 0;
			timeRemaining = activeSkillDuration;
			isActiveSkillActivating = true;
			if (_activeSKillDidActivated != null)
				_activeSKillDidActivated();
		}

		void chargeActiveSkill(Greatness g, BasicNote note)
		{
			if (isActiveSkillActivating || activeSkillLimit == 0 || g == Greatness.Miss || chargedHits >= ActiveSkillChargeHits)
				return;
			chargedHits++;
			if (_activeSKillUpdated != null)
				_activeSKillUpdated(chargedHits == ActiveSkillChargeHits ? activeSkillDuration : activeSkillDuration * chargedHits / ActiveSkillChargeHits);
		}

		/// <summary>
		/// The active skill runs down only while the game is playing.
		/// </summary>
		void Update()
		{
			if (!isActiveSkillActivating || Singleton<GameSceneManager>.I.gameState != GameSceneManager.GameState.Playing)
				return;
			timeRemaining -= Time.deltaTime;
			if (timeRemaining > 0)
			{
				if (_activeSKillUpdated != null)
					_activeSKillUpdated(timeRemaining);
				return;
			}
			timeRemaining = 0;
			isActiveSkillActivating = false;
			if (_activeSKillUpdated != null)
				_activeSKillUpdated(0);
			if (_activeSkillDidEnd != null)
				_activeSkillDidEnd();
		}
	}
}
