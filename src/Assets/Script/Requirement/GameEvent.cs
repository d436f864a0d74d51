/*
 * Game-wide event values with two callback signatures: OnGameEvent passes a GameEvent and
 * OnLoadingEvent passes a LoadingEvent, each with untyped extra arguments. The events cover level
 * flow, room switches and arrivals, UI, purchases, power-ups, player death and rebirth, boss flow
 * and camera shake.
 */
using UnityEngine;

public delegate void OnGameEvent(GameEvent gameEvent, params object[] args);
public delegate void OnLoadingEvent(LoadingEvent cmd, params object[] args);

public enum GameEvent
{
    None,

    LevelStarting,
    LevelEnding,
    LaunchEndScreen,
    GoToNextLevel,
    RegenerateLevel,
    RestartGame,
    PlayerDie,
    PlayerGameOver,
    SwitchToLevel,
    SwitchToChallengeRoom,
    SwitchToSeller,
    ArriveToLevel,
    ArriveToChallengeRoom,
    ArriveToSeller,
    PortalUpdated,
    UIEvent,
    UILoading,
    ChallengeUpdated,
    SecretRoom_EndTimer,
    PauseEvent,
    AddInteractElement,
    AddSellerDoorEntrance,
    AddSellerDoorExit,

    BuySomething,
    ReturnToMainMenu,
    ChangeUIControl,
    SetParentObjectInLevel,
    PowerUpTaked,
    CreatePowerPlantPlatform,

    PlayerDying,
    RebirthPlayer,

    SwitchToBoss,
    ArriveToBoss,
    BossKilled,
    ResetFloorPowerJump,
    BossIntroEnded,

    StartShakeCamera,
    ShakeCamera,
    BossAppearEnded,

    SwitchToRoomBeforeBoss,


    LootPowerUp,

    PlayerDieScreen

}

/// <summary>
/// Says whether a loading step shows a full display or none.
/// </summary>
public enum LoadingEvent
{
    FullDisplay,
    NoDisplay,
}
