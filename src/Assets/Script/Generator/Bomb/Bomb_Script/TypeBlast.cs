/*
 * Names the blast kinds; NONE is value 0, so an unset TypeBlast reads as NONE.
 */
using UnityEngine;

public enum TypeBlast
{
    NONE,
    Normal,
    Poison,
    Stun,
    Chicken,
    SlowDown
}
