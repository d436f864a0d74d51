/*
 * Log severities from NORMAL to EXCEPTION plus TITLE, and DebugLogGo, the debug categories grouped
 * by floor, super block, block kinds, enemy access and platform placement.
 */
using UnityEngine;

public enum TypeLog
{
    NORMAL,
    INFO,
    WARNING,
    ERROR,
    EXCEPTION,
    TITLE
}
/// <summary>
/// Values follow declaration order, and the group comments add no gaps; Floor is 0.
/// </summary>
public enum DebugLogGo
{
    // Floor Part
    Floor,
    // Super block Part
    SuperBlock,
    SuperBlockKey,
    // Platform Part
    BlockEnemy,
    BlockEnemyAir,
    BlockPlatform,
    BlockPlatformOneWay,
    BlockPlatformMove,
    BlockLoot,
    // Enemy Access
    EnemyReachable,
    SetSquareReacheable,
    SetSquareReached,
    SetSquareInRule,
    SetSquareRandom,
    SetSquareEnemyReach,
    SetSquareEnemyReachOneWay,
    SetSquareAccessibility,
    // Platform
    Platform,
    PlatformStartValidPlace,
    PlatformCreateSquareNotValid,
    PlatformValidPlace,
    PlatformNotValidPlace,
    PlatformSetSquare,

    PlatformValidType,
    PlatformSetPlaceNotValid,
    PlatformAccessibleType,
    ClosePlatform,
};
