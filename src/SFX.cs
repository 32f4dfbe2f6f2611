using System;
using UnityEngine;

/// <summary>
/// Named audio clip, serializable so lists of them can be filled in the Inspector.
/// </summary>
[Serializable]
public struct SFX
{
	public string Name;
	public AudioClip Effect;
}
