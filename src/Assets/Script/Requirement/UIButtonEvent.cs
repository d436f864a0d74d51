/*
 * Menu button events: main menu choices such as start, save slots and options come first, then
 * in-game ones such as retry and key remapping.
 */
using UnityEngine;

public enum UIButtonEvent
{
    // Main Menu
    Start,
    StartCampaign,
    Options,
    Credits,
    Quit,
    SaveSlot1,
    SaveSlot2,
    SaveSlot3,
    Language,
    Sound,
    Music,
    Back,
    // In Game
    Continue,
    Retry,
    Restart,
    MainMenu,
    NextLevel,
    Command,
    ChangeCommand,
    EnableChrono,
    EnablePowerUpTips,
    ReMap,
    ToDefault,
    EndReMap
}
