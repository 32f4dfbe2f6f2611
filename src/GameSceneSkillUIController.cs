/*
 * Shows the character's active and passive skill state during play. Awake fills the icons and the
 * level label and subscribes to restarts. setCharacter then connects to a BaseCharacter's skill
 * events, whose handlers drive the progress bar, counters and effects. The activeSkillProgress
 * property updates the bar and enables the skill button once progress reaches 1, and
 * setSkillEnabled switches the button and the ready effects.
 */
using UnityEngine;
using UnityEngine.UI;
using BellaRio;
using BellaRio.Characters;
using BellaRio.DataModel;


public class GameSceneSkillUIController : MonoBehaviour {

    public Button activateActiveSkillButton;

    public Text activeSkillProgressLabel;
    public Image activeSkillProgressSlider;
    public Text activeSkillCounter;
    public Text activeSkillLevelLabel;
    public Image activeSkillIcon;

    public GameObject activeSkillReadyEffects;
    public GameObject activeSkillActivateEffects;

    public GameObject passiveSkillEffectPrefab;
    public PassiveSkillEffect passiveSkillEffect;
    public Image passiveSkillIcon;
    public Text passiveSkillCounter;
    

    UserCharacter userProfile;
    CharacterProfile character;

    float _activeSkillProgress;
    public float activeSkillProgress
    {
        get
        {
            return  _activeSkillProgress;
        }
        set
        {
            // Clamped to 0..1 before display; the label truncates, so 0.456 shows as "45%".
            _activeSkillProgress = value > 1f ? 1f : (value < 0f) ? 0f : value;
            activeSkillProgressSlider.fillAmount = _activeSkillProgress;
            activeSkillProgressLabel.text = ((int)(_activeSkillProgress * 100)).ToString() + "%";

            // Only an exact 1 enables the skill, and the clamp produces that for any value of 1 or
            // more.
            if (_activeSkillProgress == 1f)
            {
                setSkillEnabled(true);
                
            }
        }
    }


    void Awake()
    {
        activeSkillReadyEffects.SetActive(false);
        activeSkillActivateEffects.gameObject.SetActive(false);

		GlobalDataContainer _GDC = GlobalDataContainer.I;
		UserCharacter uc = _GDC.curCharacter;
		// curCharacterIndex picks the profile stored here, while SetProfile takes its icons from
		// the profile found through curCharacter.type.
		CharacterProfile c =_GDC.CharacterProfiles[_GDC.curCharacterIndex];

        SetProfile(uc, c);
        GameSceneManager.onGameRestart += reset;

        reset();
    }


    void OnDestroy() {
        GameSceneManager.onGameRestart -= reset;

        // Handlers exist only after setCharacter has run.
        if (baseChar != null)
        {
            baseChar._activeSKillDidActivated -= BaseChar__activeSKillDidActivated;
            baseChar._activeSKillUpdated -= BaseChar__activeSKillUpdated;
            baseChar._activeSkillDidEnd -= BaseChar__activeSkillDidEnd;
            baseChar._passiveSkillDidApplied -= BaseChar__passiveSkillTriggered;
        }
    }

	private void SetProfile(UserCharacter uc, CharacterProfile character)
    {
        Debug.Log("uc level = " + uc.level);

        this.character = character;
        userProfile = uc;

		// Icons come from the 1-based character type: type "2" uses profile index 1.
		int _character =  int.Parse (Singleton<GlobalDataContainer>.I.curCharacter.type) - 1;
        CharacterProfile _characterProfile = GlobalDataContainer.I.CharacterProfiles[_character];
        activeSkillIcon.sprite = _characterProfile.ActiveSkill.SkillIcon;
        passiveSkillIcon.sprite = _characterProfile.PassiveSkill.SkillEnabledIcon;
        Image[] _images = passiveSkillEffect.gameObject.GetComponentsInChildren<Image>();
        foreach(var _img in _images)
        {
            // Only children named "Icon" under the passive effect get the passive icon.
            if (_img.gameObject.name == "Icon")
            {
                _img.sprite = _characterProfile.PassiveSkill.SkillEnabledIcon;
            }
        }


        // Levels are compared as strings, so only exactly "20" shows "Lv. Max".
        if (uc.level == GameSceneConstants.CharacterMaxLevel.ToString())
        {
            activeSkillLevelLabel.text = "Lv. Max";
        }
        else
        {
            activeSkillLevelLabel.text = "Lv. " + uc.level;
        }

        setSkillEnabled(false);
    }



    BaseCharacter baseChar;
    /// <summary>
    /// Subscribes to the character's skill events and resets the display, so the counters show the
    /// new character's limits.
    /// </summary>
    public void setCharacter(BaseCharacter character)
    {
        baseChar = character;

        baseChar._activeSKillDidActivated += BaseChar__activeSKillDidActivated;
        baseChar._activeSKillUpdated += BaseChar__activeSKillUpdated;
        baseChar._activeSkillDidEnd += BaseChar__activeSkillDidEnd;

        baseChar._passiveSkillDidApplied += BaseChar__passiveSkillTriggered;

        reset();
    }


    void BaseChar__passiveSkillTriggered() {
        // A limit of -1 shows no counter; any other value shows as "x N".
        passiveSkillCounter.text = baseChar.passiveSkillLimit == -1 ? "" : "x " + baseChar.passiveSkillLimit;

        // A new effect instance is placed at the passive icon with unit scale, while the existing
        // passiveSkillEffect plays its animation.
        GameObject _passiveSkillEffect = Instantiate(passiveSkillEffectPrefab);
        passiveSkillEffect.PlayAnimation();
        _passiveSkillEffect.name = "PassiveSkillEffect";

        _passiveSkillEffect.transform.parent = passiveSkillIcon.transform;

        _passiveSkillEffect.transform.localScale = Vector3.one;
        _passiveSkillEffect.transform.localPosition = Vector3.zero;
    }

    void BaseChar__activeSkillDidEnd()
    {
        activeSkillProgressLabel.gameObject.SetActive(true);
        activeSkillActivateEffects.SetActive(false);
    }
    void BaseChar__activeSKillDidActivated()
    {
        setSkillEnabled(false);

        activeSkillActivateEffects.SetActive(true);
        activeSkillCounter.text = "x " + baseChar.activeSkillLimit;
    }

    void BaseChar__activeSKillUpdated(float timeRemaining)
    {
        // Progress is the remaining share of the skill's duration: 3 s left of 10 gives 0.3.
        activeSkillProgress = timeRemaining / baseChar.activeSkillDuration;
    }


    public void reset()
    {
        // Setting the property also refreshes the bar and the label to 0%.
        activeSkillProgress = 0;
        activeSkillReadyEffects.SetActive(false);
        activeSkillActivateEffects.SetActive(false);

        if (baseChar != null)
        {
            activeSkillCounter.text = "x " + baseChar.activeSkillLimit;
            if (baseChar.passiveSkillLimit == -1)
            { 
                passiveSkillCounter.text = "";
            }
            else
            {
                passiveSkillCounter.text = "x " + baseChar.passiveSkillLimit;
            }
        }

        setSkillEnabled(false);
    }

    /// <summary>
    /// The activate effects are hidden whenever the button state is set, whether it is being
    /// enabled or disabled.
    /// </summary>
    void setSkillEnabled(bool enabled)
    {
        activeSkillReadyEffects.SetActive(enabled);
        activeSkillActivateEffects.SetActive(false);
        activateActiveSkillButton.interactable = enabled;
    }
}
