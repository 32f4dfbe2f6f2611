using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// UI strings for the system language from Resources/Strings/&lt;Language&gt;.json (a flat JSON
/// object of key and text), English when the language has no file.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
	public SystemLanguage language;

	private Dictionary<string, string> strings;

	protected override void Awake()
	{
		base.Awake();
		Load();
	}

	/// <summary>
	/// The text for key, or the key itself when the strings file has none.
	/// </summary>
	public string getVal(string key)
	{
		if (strings == null) {
			Load();
		}
		string val;
		if (key != null && strings.TryGetValue(key, out val)) {
			return val;
		}
		return key;
	}

	void Load()
	{
		language = Application.systemLanguage;
		TextAsset file = Resources.Load<TextAsset>("Strings/" + language);
		if (file == null) {
			file = Resources.Load<TextAsset>("Strings/English");
		}
		strings = new Dictionary<string, string>();
		if (file != null) {
			JsonSerializerOptions options = new JsonSerializerOptions { AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
			strings = JsonSerializer.Deserialize<Dictionary<string, string>>(file.text, options);
		} else {
			Debug.LogError("No strings file for " + language);
		}
	}
}
