/*
 * Serializable GameObject list plus a fly-phase flag that defaults to true.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class PhaseFlyData {
	[SerializeField]
	public List<GameObject> listFoos;
	public bool thereIsFlyPhase = true;
}
