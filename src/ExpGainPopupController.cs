using BellaRio;
using BellaRio.DataModel;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result scene's exp popup. ResultSceneManager sets currentLvl and currentExp from the current
/// character as it was before the song; setPopupDetails shows them and startAnimation runs the bar
/// to the level and exp the server returned for that character, passing through every level gained.
/// </summary>
public class ExpGainPopupController : MonoBehaviour {
	public Text level;
	public Image expFill;

	public int currentLvl;
	public float currentExp;

	/// <summary>
	/// Exp needed to leave currentLvl, taken from the current character while it is at that level
	/// (ResultSceneManager calls setPopupDetails before and after it moves curCharacter to the
	/// server's entry).
	/// </summary>
	float currentExpLevelUp;

	public void setPopupDetails() {
		UserCharacter uc = GlobalDataContainer.I.curCharacter;
		if (uc.level == currentLvl.ToString())
			currentExpLevelUp = parseExp(uc.expLevelUp);
		show(currentLvl + expFraction(currentExp, currentExpLevelUp));
	}

	/// <summary>
	/// Without an answer (failed submit) or an entry for the current character the bar stays.
	/// </summary>
	public void startAnimation(ResultSubmitModel result) {
		if (result == null || result.characters == null)
			return;
		UserCharacter uc = result.characters.Find(c => c.id == GlobalDataContainer.I.curCharacter.id);
		if (uc == null)
			return;

		float from = currentLvl + expFraction(currentExp, currentExpLevelUp);
		currentLvl = int.Parse(uc.level);
		currentExp = float.Parse(uc.exp);
		currentExpLevelUp = parseExp(uc.expLevelUp);
		float to = currentLvl + expFraction(currentExp, currentExpLevelUp);

		// The tweened value is level + filled part of the bar, so each level gained fills the bar
		// once and moves the level text on.
		DOTween.To((v) => show(v), from, to, 1);
	}

	void show(float levelAndFill) {
		int lvl = Mathf.FloorToInt(levelAndFill);
		level.text = "Level " + lvl;
		expFill.fillAmount = levelAndFill - lvl;
	}

	/// <summary>
	/// A null or "0" threshold (the top level) shows an empty bar, as the character panel does.
	/// </summary>
	static float parseExp(string value) {
		float exp;
		return float.TryParse(value, out exp) ? exp : 0;
	}

	static float expFraction(float exp, float expLevelUp) {
		return expLevelUp > 0 ? Mathf.Clamp01(exp / expLevelUp) : 0;
	}
}
