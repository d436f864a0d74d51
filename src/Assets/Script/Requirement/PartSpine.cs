/*
 * Names the animated parts: body, the three powers, the flying attack and the bullet; BODY is the
 * default.
 */
using UnityEngine;

public enum PartSpine
{
    BODY,
    POWER_ATTACK,
    POWER_JUMP,
    ATTACK_FLY,
    BULLET,
    POWER_PLANT
}
