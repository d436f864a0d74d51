/*
 * Serializable element and skin names identifying one platform skin type.
 */
using System;
using UnityEngine;

[Serializable]
public class TypeRulePlatformObject : TypeRuleObject
{
	[ReadOnly]
	public string element;

	public string skin;
}
