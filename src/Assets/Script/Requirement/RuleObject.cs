/*
 * Kinds of object that a generation rule can place.
 */
using UnityEngine;

public enum RuleObject
{
    Empty,
    EnemySol,
    EnemyAir,
    PlatformSolid,
    PlatformOneWay,
    PlatformMove,
    Loot,
    None,
    /// <summary>
    /// Both aliases share PlatformOneWay's value, so a switch cannot use more than one of the three
    /// names as case labels.
    /// </summary>
    PlatformAccessibility = PlatformOneWay,
    PlatformOneWayAccessibility = PlatformOneWay
}
