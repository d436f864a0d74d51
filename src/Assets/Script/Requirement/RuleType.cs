/*
 * Categories a rule can apply to; None, value 0, is the default.
 */
using UnityEngine;

public enum RuleType
{
    None,
    Level,
    Enemy,
    Trap,
    Platform,
    Loot,
    Challenge
}
