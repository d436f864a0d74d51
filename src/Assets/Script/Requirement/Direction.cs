/*
 * Direction tags for sides, corners, up and down variants and other placement cases; None is value
 * 0, so an unset Direction reads as None.
 */
using UnityEngine;

public enum Direction
{
    None,
    Top,
    Right,
    Bottom,
    Left,
    TopRight,
    RightBottom,
    BottomLeft,
    LeftTop,
    Center,
    UpLeft,
    UpRight,
    Up,
    UpCenter,
    UpSize,
    Down,
    DownCenter,
    DownLeft,
    DownRight,
    DownSize,
    In,
    Back,
    Front,
    Move,
    All,
    Empty,
    Oneway
}
