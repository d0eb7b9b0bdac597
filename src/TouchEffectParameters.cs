/*
 * The press effect of a button widget: the scale while held (selectedScale) and the wobble after a
 * touch around extraScale, which dies out over duration seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class TouchEffectParameters
{
	public Vector3 selectedScale = new Vector3(0.9f, 0.9f, 1f);
	public Vector3 extraScale = new Vector3(1.15f, 1.15f, 1f);
	public float duration = 0.3f;
	public float amplitude = 0.1f;
	public float frequency = 2f;

	/// <summary>
	/// Scales the given peak scale by a damped wobble at t (0..1 of duration); false once t reaches 1.
	/// </summary>
	public bool WobbleReaction(float t, ref Vector3 scale)
	{
		if (t >= 1f || duration <= 0f) return false;
		float k = 1f + amplitude * Mathf.Sin(t * frequency * 2f * Mathf.PI) * (1f - Mathf.Max(t, 0f));
		scale = new Vector3(scale.x * k, scale.y * k, scale.z);
		return true;
	}
}
