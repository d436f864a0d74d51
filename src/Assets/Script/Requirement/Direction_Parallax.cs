/*
 * The four parallax sides; Top is value 0, so an unset field reads as Top.
 */
using UnityEngine;

public enum Direction_Parallax
{
    Top,
    Left,
    Right,
    Bottom
}
