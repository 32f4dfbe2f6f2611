// Test helpers for the game scene: its objects built as the scene holds them (prefabs under an inactive
// holder), a player set up without the server, note patterns, and touches aimed at a lane in the judgement band.
using System.Globalization;
using System.Linq;
using BellaRio;
using BellaRio.DataModel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public static class GameSceneKit
{
	public static GameSceneManager Manager;
	public static GameSceneSkillUIController SkillUI;
	public static CalibrationButtons CalibrationButtons;
	public static LoadingSceneManager Loading;
	public static TutorTalkingSceneController Tutor;

	/// <summary>
	/// Builds LoadingScene, GameScene and TutorTalkingScene whenever they load (after Kit.Boot, which clears
	/// the builders).
	/// </summary>
	public static void Install()
	{
		Manager = null;
		EngineHost.SceneBuilders["LoadingScene"] = BuildLoadingScene;
		EngineHost.SceneBuilders["GameScene"] = Build;
		EngineHost.SceneBuilders["TutorTalkingScene"] = () => Tutor = Kit.Make<TutorTalkingSceneController>();
	}

	/// <summary>
	/// LoadingScene: its manager with the song description typed out (built first, so its typewriter
	/// starts first), the multi-track popup hidden, and the full-screen enter button calling EnterGame.
	/// </summary>
	public static void BuildLoadingScene()
	{
		Text description = new GameObject("songDescription").AddComponent<Text>();
		description.gameObject.AddComponent<UITextTypeWriter>();
		Loading = Kit.Make<LoadingSceneManager>(l => {
			l.songDescription = description;
			l.popupForMultiTrack.gameObject.SetActive(false);
			l.enterGame.onClick.AddListener(l.EnterGame);
		});
	}

	/// <summary>
	/// The scene's objects: main camera, note pools with their prefabs, note controller, synchronizer, tunnel,
	/// skill UI, calibration buttons, the manager with its canvases and effects, and the white overlay.
	/// </summary>
	public static void Build()
	{
		GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<GlobalCamera>();
		new GameObject("whiteOverlay").AddComponent<Image>();
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);

		Kit.Make<GameSceneObjectPools>(pools => {
			GameObject fragment = Prefab("HoldFragment", prefabs);
			fragment.AddComponent<MeshFilter>();
			HoldNoteMeshAdjustment mesh = fragment.AddComponent<HoldNoteMeshAdjustment>();
			mesh.theMeshRenderer = fragment.AddComponent<MeshRenderer>();
			pools.fragmentPrefab = fragment;
			pools.tapNotePrefab = Prefab<TapNote>("TapNote", prefabs).gameObject;
			HoldNote hold = Prefab<HoldNote>("HoldNote", prefabs);
			hold.transparentEffect.zs = new float[2];
			hold.transparentEffect.positions = new float[2];
			pools.holdNotePrefab = hold.gameObject;
			Greatness mark = Prefab<Greatness>("Greatness", prefabs);
			mark.GreatnessText.AddComponent<MeshRenderer>();
			pools.greatnessPrefab = mark.gameObject;
		});
		// The tunnel after the pools: leaving the scene, its OnDestroy finds the pools gone.
		Kit.Make<TunnelController>();
		Kit.Make<NoteController>();
		Kit.Make<AudioNoteSynchronizer>();
		Manager = Kit.Make<GameSceneManager>(m => {
			m.greatnessMaterial = Enumerable.Range(0, 4).Select(_ => new Material((Shader)null)).ToList();
			m.tunnelMaterial.AddComponent<MeshRenderer>();
			m.SpeedUpEffect = Prefab("SpeedUp", prefabs);
			m.SpeedDownEffect = Prefab("SpeedDown", prefabs);
			SkillUI = m.skillUIController;
			SkillUI.passiveSkillEffect.triangle.gameObject.AddComponent<RawImage>();
			SkillUI.passiveSkillEffectPrefab = Prefab("PassiveSkillEffect", prefabs);
			SkillUI.activateActiveSkillButton.onClick.AddListener(m.activateActiveSkill);
			CalibrationButtons = Kit.Make<CalibrationButtons>(null, m.calibrationCanvas.transform);
		});
	}

	static GameObject Prefab(string name, GameObject holder)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(holder.transform, false);
		return go;
	}

	static T Prefab<T>(string name, GameObject holder) where T : Component
	{
		T c = Prefab(name, holder).AddComponent<T>();
		Kit.Wire(c);
		return c;
	}

	/// <summary>
	/// A signed-in player past the tutorial, without the server: one song (id "1") holding the pattern for
	/// Easy, selected, its clip of the given length loaded as LoadingScene leaves it, the max score counted,
	/// and the character of the given type and level chosen.
	/// </summary>
	public static void SignedIn(string pattern, float seconds, string characterType = "1", string level = "1")
	{
		GameManager.I.user = new UserAccountModel();
		GameManager.I.user.songs.Add(new UserSongs { id = "1", name = "Test", pattern_easy = pattern });
		GameManager.I.user.characters.Add(new UserCharacter { id = "1", type = characterType, level = level });
		Select(0, Difficulty.Easy);
		GlobalDataContainer.I.loadedAudioClip = AudioClip.Create("song", (int)(seconds * 8000), 1, 8000, false);
		GlobalDataContainer.I.loadedAudioClipTracks = new AudioClip[3];
		GameManager.I.calculateMaxScore(pattern);
	}

	/// <summary>
	/// A new player signed up on the server stand-in, past the tutorial, with one of their songs selected at
	/// the difficulty and their first character chosen.
	/// </summary>
	public static void SignedUp(int songIndex, Difficulty difficulty)
	{
		GameManager.I.appSignUp("Ann", 1);
		Assert.True(Kit.WaitFor(() => GlobalDataContainer.I.gUserToken != null && !GameManager.I.apiLoading));
		Select(songIndex, difficulty);
	}

	static void Select(int songIndex, Difficulty difficulty)
	{
		GlobalDataContainer data = GlobalDataContainer.I;
		data.SelectedSongId = GameManager.I.user.songs[songIndex].id;
		data.SelectedSongIndex = songIndex;
		data.gDifficulty = difficulty;
		data.curCharacter = GameManager.I.user.characters[0];
		data.curCharacterIndex = 0;
		TutorialProgressManager.I.progressTutorialOverall = 5;
	}

	/// <summary>A note pattern of the given notes (see Tap, Hold).</summary>
	public static string Pattern(params string[] notes) =>
		"{\"difficulty\":\"Easy\",\"bpm\":120,\"notes\":[" + string.Join(",", notes) + "]}";

	/// <summary>A tap note (finish "SwipeUp"/"SwipeDown" for a flick).</summary>
	public static string Tap(float time, float pos, string finish = "None") => Note("Tap", time, pos, finish, 0, "");

	/// <summary>A hold note of the given length, judged at `division` evenly spaced ticks (ends included).</summary>
	public static string Hold(float time, float pos, int division, float length) =>
		Note("Hold", time, pos, "None", division, "{\"dt\":" + F(length) + ",\"pos\":" + F(pos) + "}");

	static string Note(string type, float time, float pos, string finish, int division, string waypoints) =>
		"{\"type\":\"" + type + "\",\"time\":" + F(time) + ",\"finish\":\"" + finish + "\",\"pos\":" + F(pos) +
		",\"width\":0.3,\"division\":" + division + ",\"effect\":{\"magnitude\":0},\"waypoints\":[" + waypoints + "]}";

	static string F(float v) => v.ToString(CultureInfo.InvariantCulture);

	/// <summary>Frame time while notes are judged.</summary>
	public const float Dt = 1f / 30f;

	/// <summary>
	/// Frames (of 0.1 s: the countdown) until the game is Playing, and one more, in which the song clock
	/// (a static the last game left) is set again.
	/// </summary>
	public static void RunUntilPlaying()
	{
		Assert.True(EngineHost.RunUntil(() => Manager != null && Manager.gameState == GameSceneManager.GameState.Playing, 100, 0.1f));
		EngineHost.Frame(Dt);
	}

	/// <summary>Frames of 0.1 s until the scene named is the active one; false after `frames`.</summary>
	public static bool SceneIs(string name, int frames = 300) =>
		EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name, frames, 0.1f);

	/// <summary>Frames until the song clock (GameSceneConstants.TimeNow) reaches time.</summary>
	public static void RunTo(float time, float dt = Dt) =>
		Assert.True(EngineHost.RunUntil(() => GameSceneConstants.TimeNow >= time - 0.001f, 3000, dt));

	/// <summary>
	/// A touch for the next frame on lane pos (x = 1.14 sin(35° pos), as the note bounds) at world y,
	/// by default in the judgement band (y &lt;= -0.8).
	/// </summary>
	public static void Touch(float pos, TouchPhase phase, float y = -1.2f, int finger = 1)
	{
		Vector2 px = EngineHost.WorldToScreen(1.14f * Mathf.Sin(35f * pos * Mathf.Deg2Rad), y);
		EngineHost.Touch(finger, phase, px.x, px.y);
	}

	/// <summary>Touches lane pos once (a tap) in the frame after the song clock reaches time.</summary>
	public static void TapAt(float time, float pos)
	{
		RunTo(time);
		Touch(pos, TouchPhase.Began);
		EngineHost.Frame(Dt);
	}

	/// <summary>Puts a finger on lane pos at song time `from`, keeps it there until `to`, then lifts it.</summary>
	public static void HoldAt(float from, float to, float pos)
	{
		TapAt(from, pos);
		while (GameSceneConstants.TimeNow < to) {
			Touch(pos, TouchPhase.Stationary);
			EngineHost.Frame(Dt);
		}
		Touch(pos, TouchPhase.Ended);
		EngineHost.Frame(Dt);
	}

	/// <summary>A flick on lane pos at song time `time`: down in the band, lifted 0.3 higher (up) or lower (down).</summary>
	public static void FlickAt(float time, float pos, bool up = true)
	{
		TapAt(time, pos);
		Touch(pos, TouchPhase.Ended, up ? -0.9f : -1.5f);
		EngineHost.Frame(Dt);
	}

	/// <summary>Judgement counts (Perfect, Great, Good, Miss) and combo, max combo of GameSceneResultCounter.</summary>
	public static (int, int, int, int, int, int) Counts() => (GameSceneResultCounter.perfectNumber, GameSceneResultCounter.greatNumber,
		GameSceneResultCounter.goodNumber, GameSceneResultCounter.missNumber, GameSceneResultCounter.comboNumber, GameSceneResultCounter.maxCombo);
}
