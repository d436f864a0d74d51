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

    POWERJUMP,
    POWERATTACK,
    BALANCE,
    POWERPLANT
}
