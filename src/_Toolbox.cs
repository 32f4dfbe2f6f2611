using UnityEngine;

/// <summary>
/// Shared helpers on the GameManager object.
/// </summary>
public class _Toolbox : Singleton<_Toolbox>
{
	public T JsonDecode<T>(string json)
	{
		return JsonUtility.FromJson<T>(json);
	}
}
