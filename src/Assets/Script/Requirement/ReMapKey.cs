/*
 * Actions that can be bound to a key; None, value 0, is the default.
 */
using UnityEngine;

public enum ReMapKey
{
    None,
    Power_Up_1,
    Power_Up_2,
    Power_Up_3,
    Run,
    PowerJump,
    Fire,
    Interact,
    PowerSeed,
    Jump_Plane_Down,
    Left,
    Right,
    Down

}
