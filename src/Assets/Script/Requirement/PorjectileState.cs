/*
 * Three projectile states; START, value 0, is the default.
 */
using UnityEngine;

public enum PorjectileState
{
    START,
    IDLE,
    DIE
}
