/*
 * Serializable holder for a single boss prefab reference, editable in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class RuleBoss
{
    public GameObject prefabBoss;
}
