/*
 * Kinds of effect; Sticky, value 0, is the default.
 */
using UnityEngine;

public enum TypeEffect
{
    Sticky,
    Slide,
    Speed,
    Wind
}
