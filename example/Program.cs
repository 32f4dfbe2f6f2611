// The start: does the engine's part for the boot scene (builds the boot object as the scene holds it and runs
// frames until the first scene has loaded), then prints what the game logged.
// Usage: dotnet run --project example -- [serverURL] [assetBundlePath] [persistentDataFolder]
using System;
using System.Collections.Generic;
using BellaRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Boot
{
	static readonly string[] Effects = { "TapToStart", "ActiveSkill", "CountDown", "TapNote", "FlickNote", "HoldNote" };
	static readonly string[] Music = { "Opening", "SongSelection", "ResultPage" };

	/// <summary>
	/// The boot scene's object: GameManager with what it requires, and the managers kept across scenes.
	/// Built inactive and wired first, since the engine sets serialized fields before Awake.
	/// </summary>
	public static GameObject BuildBootObject(string serverURL, string assetBundlePath)
	{
		GameObject boot = new GameObject("GameManager");
		boot.SetActive(false);

		GlobalDataContainer data = boot.AddComponent<GlobalDataContainer>();
		data.serverURL = serverURL;
		data.assetBundlePath = assetBundlePath;
		data.CharacterProfiles = new List<CharacterProfile> { Profile("Skillix"), Profile("Deilia") };

		boot.AddComponent<TutorialProgressManager>();

		AudioController audio = boot.AddComponent<AudioController>();
		audio.sfxSource = boot.AddComponent<AudioSource>();
		audio.answerSoundSource = boot.AddComponent<AudioSource>();
		audio.answerSoundSourceForHold = boot.AddComponent<AudioSource>();
		audio.bgSoundSource = boot.AddComponent<AudioSource>();
		for (int i = 0; i < audio.bgTrackSource.Length; i++)
			audio.bgTrackSource[i] = boot.AddComponent<AudioSource>();
		audio.effect = Clips(Effects);
		audio.bgm = Clips(Music);

		boot.AddComponent<LocalizationManager>();
		boot.AddComponent<FBManager>();
		boot.AddComponent<HeyzapWrapper>();

		GameManager game = boot.AddComponent<GameManager>();
		GameObject debug = new GameObject("debugText");
		debug.transform.SetParent(boot.transform);
		game.debugText = debug.AddComponent<Text>();

		boot.SetActive(true);
		return boot;
	}

	static CharacterProfile Profile(string name)
	{
		CharacterProfile p = new CharacterProfile();
		p.ClassName = name;
		p.Icon = p.Picture = Blank(name);
		p.ActiveSkill = Skill(name + "_Active", SkillType.ActiveSkill);
		p.PassiveSkill = Skill(name + "_Passive", SkillType.PassiveSkill);
		p.UltimateSkill = Skill(name + "_Ultimate", SkillType.UltimateSkill);
		return p;
	}

	static SkillProfile Skill(string key, SkillType type)
	{
		SkillProfile s = new SkillProfile();
		s.SkillNameKey = key;
		s.SkillDescriptionKey = key + "_Desc";
		s.SkillIcon = s.SkillEnabledIcon = Blank(key);
		s.skillType = type;
		return s;
	}

	// Missing art is a blank placeholder.
	static Sprite Blank(string name)
	{
		Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);
		sprite.name = name;
		return sprite;
	}

	// Blank one-second clips under the names the code plays.
	static List<SFX> Clips(string[] names)
	{
		List<SFX> list = new List<SFX>();
		foreach (string name in names)
			list.Add(new SFX { Name = name, Effect = AudioClip.Create(name, 44100, 1, 44100, false) });
		return list;
	}

	static int Main(string[] args)
	{
		string server = args.Length > 0 ? args[0] : "http://127.0.0.1:5000/api/";
		string bundles = args.Length > 1 ? args[1] : "http://127.0.0.1:5000/bundles/";
		if (args.Length > 2)
			EngineHost.PersistentDataPath = args[2];

		BuildBootObject(server, bundles);
		bool loaded = EngineHost.RunUntil(() => SceneManager.GetActiveScene().name != "");

		Console.WriteLine("token: " + (GlobalDataContainer.I.gIsNewUser ? "none (new player)" : GlobalDataContainer.I.gUserToken));
		Console.WriteLine("tutorial progress: " + TutorialProgressManager.I.progressTutorialOverall);
		Console.WriteLine("first scene: " + GameManager.I.currentScene);
		return loaded ? 0 : 1;
	}
}
