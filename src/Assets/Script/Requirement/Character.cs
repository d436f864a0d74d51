/*
 * Names the four characters; Bob, value 0, is the default.
 */
using UnityEngine;

public enum Character
{
    Bob,
    Lola,
    Ralph,
    Tank
}
