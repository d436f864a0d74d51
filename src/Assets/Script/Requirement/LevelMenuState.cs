/*
 * Level menu states, including launch steps and pop-up confirmations; None is value 0, so an unset
 * state reads as None.
 */
using UnityEngine;

public enum LevelMenuState
{
    None,
    Free,
    Campaign,
    LaunchCampaign,
    ContinueCampaign,
    LaunchLevel,
    Galery,
    ChoosePlayer,
    PopUpLaunchCampaign,
    PopUpQuitCampaign,
    PopUpChooseDifficulty,
    PopUpLaunchTutorial,
    PopUpEraseCampaign,
    PopUpQuiteLevelMenu
}
