/*
 * A callback for a square object with its IntPosition and a debug color, plus the sprite kinds a
 * square can use.
 */
using UnityEngine;

public delegate void OnSquareTypeEvent(GameObject square, IntPosition position, Color colorDebug);

public enum Sprite_Dico
{
    Wall,
    Sol,
    OneWay,
    Specifics,
    None,
    Error
}
