using BellaRio;

/// <summary>
/// Judgement counts, combo and score of the running game, read by the game and result scenes.
/// Nothing else subscribes it, so from its first use (GameSceneManager reads the combo every frame)
/// it listens to NoteController.noteStateChanged itself. It is cleared when a game starts (the first
/// Playing state of a new GameSceneManager, so a pause and resume keeps the counts) and on
/// GameSceneManager.onGameRestart.
/// </summary>
public static class GameSceneResultCounter {
	public static int perfectNumber;
	public static int greatNumber;
	public static int goodNumber;
	public static int missNumber;
	public static int comboNumber;
	public static int maxCombo;
	public static int score;

	/// <summary>
	/// Judged scores times the combo multiplier, added up in the same float steps as
	/// GameManager.calculateMaxScore, so an all-Perfect run gives exactly its maxScore sum.
	/// </summary>
	static float rawScore;

	/// <summary>
	/// The game scene whose judgements are being counted.
	/// </summary>
	static GameSceneManager countedGame;

	static GameSceneResultCounter() {
		NoteController.noteStateChanged += Count;
		GameSceneManager.onGameRestart += Clear;
		GameSceneManager.onGameStateChanged += (state) => {
			if (state == GameSceneManager.GameState.Playing && !ReferenceEquals(countedGame, GameSceneManager.I)) {
				countedGame = GameSceneManager.I;
				Clear();
			}
		};
	}

	public static void Clear() {
		perfectNumber = greatNumber = goodNumber = missNumber = 0;
		comboNumber = maxCombo = score = 0;
		rawScore = 0;
	}

	/// <summary>
	/// One judgement is one scoring step: a tap or flick gives one, a hold gives one per division
	/// (its head and every fragment), as calculateMaxScore counts them. The combo is raised before
	/// the multiplier is looked up, and a Miss ends it.
	/// </summary>
	static void Count(BellaRio.Greatness greatness, BasicNote note) {
		float judged = 0;
		switch (greatness) {
			case BellaRio.Greatness.Perfect:
				perfectNumber++;
				judged = GameSceneConstants.PerfectScore;
				break;
			case BellaRio.Greatness.Great:
				greatNumber++;
				judged = GameSceneConstants.GreatScore;
				break;
			case BellaRio.Greatness.Good:
				goodNumber++;
				judged = GameSceneConstants.GoodScore;
				break;
			default:
				missNumber++;
				comboNumber = 0;
				return;
		}

		comboNumber++;
		if (comboNumber > maxCombo)
			maxCombo = comboNumber;
		rawScore += judged * GameManager.GetComboMultiplier(comboNumber);

		// maxScore is the truncated sum of a perfect run, so a perfect run reaches it or a fraction
		// above it and is capped at FullComboScore; one Great is already 300 below it.
		int maxScore = GlobalDataContainer.I.maxScore;
		score = maxScore > 0 ? (int)System.Math.Min(GameSceneConstants.FullComboScore, (double)rawScore * GameSceneConstants.FullComboScore / maxScore) : 0;
	}
}
