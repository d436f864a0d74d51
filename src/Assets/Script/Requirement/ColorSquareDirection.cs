/*
 * A serializable pair of a Direction and a color, with the direction marked ReadOnly.
 */
using UnityEngine;
using System;

[Serializable]
public struct ColorSquareDirection
{
    [ReadOnly]
    public Direction dir;
    public Color color;
}
