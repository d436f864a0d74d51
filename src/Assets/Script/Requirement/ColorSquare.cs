/*
 * A serializable pair of a Sprite_Dico kind and a color, with the kind marked ReadOnly.
 */
using UnityEngine;
using System;

[Serializable]
public struct ColorSquare
{
    [ReadOnly]
    public Sprite_Dico sd;
    public Color color;
}
