/*
 * Serializable record pairing a grade's name with its sprite and glow sprite.
 */
using System;
using UnityEngine;

[Serializable]
public struct ResultGrade
{
	public string Name;
	public Sprite grade;
	public Sprite gradeGlow;
}
