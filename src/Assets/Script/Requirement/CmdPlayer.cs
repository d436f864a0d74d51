/*
 * Player commands, the type that OnUpdatePlayerStateEvent takes. Blank lines group them into doors
 * and interaction, movement, jumping, power jump, attacks and their results, hurt and death, sound
 * playback, power-up, power-plant, rebirth and invincibility. PlayerAnimationEventPrevious takes
 * one PlayerEventDetect.Anim_Event value.
 */
using UnityEngine;

public delegate void PlayerAnimationEventPrevious(PlayerEventDetect.Anim_Event animEvent);
/// <summary>
/// Values are implicit and sequential, so inserting a member shifts every later value and changes
/// any stored int form.
/// </summary>
public enum CmdPlayer
{
    Update_CandDoState,

    OnEnterExitDoor,
    OnLeaveExitDoor,
    OnEnterPortalDoor,
    OnLeavePortalDoor,
    UI_Feedback_Exit,
    UI_Feedback_Player,
    OnInputInteract,


    Grounded,

    Move_Horizontal,
    Move_Vertical,

    Flip,
    Run,
    Glide,
    Fall,

    JumpDetect,
    Jump,
    JumpView,

    PowerJumpDown,
    PowerJumpUp,
    PowerJumpEvent,

    Attack,
    AttackUp,
    AttackPress,
    EventPowerAttack,

    BulletDestroy,
    KillEnnemy,
    ApplyEffectOnEnemy,
    Loot,
    HurtSecretSquare,

    Hurted,
    Die,

    EndAttackEventAnimation,

    Pause,
    PlayBodySound,
    PlayPwASound,
    PlayPwJSound,
    PlayPwPSound,
    PlayPwASoundCon,
    PlayPwUpInvincibility,
    PlayPwUpInvincibilityActivate,
    PlayPWShield,
    PlayPWUI,
    PlayEffectSound,

    PowerUpDown,
    PowerUpIsPressed,
    PowerUpUp,
    PowerUpRemoveEvent,

    PowerPlantDown,
    PowerPlantUp,
    PowerPlantEvent,
    EndPowerPlantEventAnimation,
    PowerPlantCreated,

    EndRebirth,

    ApplyInvincibilityEffect,
}
