using UnityEngine;

/// <summary>
/// Lock is 0, so a default LevelState is locked.
/// </summary>
public enum LevelState
{
    Lock, // not possible
    Unlock, // possible
    Done // win
}
