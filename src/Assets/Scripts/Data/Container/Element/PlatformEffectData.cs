/*
 * Serializable inspector data holding a global platform-effect chance and three effect-type
 * percentages, each limited to 0–100.
 */
using UnityEngine;

[System.Serializable]
public class PlatformEffectData
{
	[Range(0, 100)]
	public float percentEffectGlobal = 0;
	[Range(0, 100)]
	public float percentSticky = 0;
	[Range(0, 100)]
	public float percentSlide = 0;
	[Range(0, 100)]
	public float percentSpeed = 0;
}
