/*
 * Portal states with explicit values 0 to 6, so casts to and from int keep a fixed meaning.
 */
using UnityEngine;

public enum PORTAL_STATE
{
    NONE = 0,
    IDLE = 1,
    ACTIVATED = 2,
    LOOSE_TOP = 3,
    FULL = 4,
    LOOSE_UNDER = 5,
    APPEAR_DISAPPEAR = 6
}
