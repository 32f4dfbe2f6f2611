using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localized text of key in the Text beside it.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizeText : MonoBehaviour
{
	[SerializeField]
	private string _key;

	public string key {
		get { return _key; }
		set {
			_key = value;
			GetComponent<Text>().text = LocalizationManager.I.getVal(_key);
		}
	}

	void Awake()
	{
		if (!string.IsNullOrEmpty(_key)) {
			key = _key;
		}
	}
}
