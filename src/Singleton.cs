using UnityEngine;

/// <summary>
/// One live instance per type: I returns it, finds one in the scene, or creates a GameObject with T.
/// Subclasses that override Awake/OnDestroy call the base so the instance is set and cleared.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T I {
		get {
			if (instance == null) {
				instance = Object.FindObjectOfType<T>();
				if (instance == null) {
					// Set from AddComponent too, since a subclass hiding Awake never reaches ours.
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}

	public static bool IsValid()
	{
		return instance != null;
	}

	protected virtual void Awake()
	{
		instance = this as T;
	}

	protected virtual void OnDestroy()
	{
		if (ReferenceEquals(instance, this)) {
			instance = null;
		}
	}
}
