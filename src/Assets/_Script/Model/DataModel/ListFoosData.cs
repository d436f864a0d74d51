/*
 * Serializable holder pairing a GameObject list with a list of secondary Abstract_Behavior
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ListFoosData {

	[SerializeField]
	public List<GameObject> listFoos;

	[SerializeField]
	public List<Abstract_Behavior> secondaryActivated;
}
