using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of components whose inactive objects are free for reuse.
/// </summary>
public class ComponentContainer<T> : List<T> where T : Component
{
	/// <summary>
	/// Activates and returns the first free item; when all are in use, a copy of the first item is
	/// made under the same parent and added.
	/// </summary>
	public T GetNextAndActivate()
	{
		foreach (T item in this) {
			if (!item.gameObject.activeSelf) {
				item.gameObject.SetActive(true);
				return item;
			}
		}
		T copy = Object.Instantiate(this[0], this[0].transform.parent);
		copy.gameObject.SetActive(true);
		Add(copy);
		return copy;
	}
}
