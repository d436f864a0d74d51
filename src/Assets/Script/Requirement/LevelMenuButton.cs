/*
 * The buttons of the level menu grid; None, value 0, is the default.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public enum LevelMenuButton
{
    None,
    Campaign,
    Bottom_1,
    Bottom_2,
    Bottom_3,
    Middle_1,
    Middle_2,
    Middle_3,
    Top_1,
    Top_2,
    Top_3,
    Top_Hidden,
    Galery
}
