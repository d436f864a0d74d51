/*
 * Serializable inspector data holding a global trap chance and three trap-type percentages, each
 * limited to 0–100.
 */
using UnityEngine;

[System.Serializable]
public class PlatformTrapData
{

	[Range(0, 100)]
	public float percentTrapGlobal = 0;
	[Range(0, 100)]
	public float percentWind = 0;
	[Range(0, 100)]
	public float percentPike = 0;
	[Range(0, 100)]
	public float percentPoison = 0;
}
