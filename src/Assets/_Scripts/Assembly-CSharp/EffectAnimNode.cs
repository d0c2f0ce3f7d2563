/*
 * One animation step: how long it lasts and the per-second position and scale changes applied
 * during it.
 */
using System;
using UnityEngine;

[Serializable]
public class EffectAnimNode
{
	public float duration;

	public Vector3 posChange;

	public Vector3 scaleChange;
}
