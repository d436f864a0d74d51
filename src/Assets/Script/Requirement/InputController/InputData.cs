/*
 * Body states running from idle and movement through jump, hurt, death, hit variants and power
 * states; IDLE is value 0 and so the default.
 */
using UnityEngine;

public enum BodyState
{
    IDLE,

    WALK,
    RUN,

    JUMP,
    FALL,
    GLIDE,

    CROUCH,

    HURT,
    DYING,
    DEAD,
    REBIRTH,

    HIT,
    HIT_ONLY_HEAD,
    HIT_CROUCH,
    HIT_GLIDE,
    HIT_GLIDE_UNDER,
    RUN_HIT,
    HIT_WALK,

    POWERJUMP,
    POWERATTACK,
    BALANCE,
    POWERPLANT
}
