/*
 * Four save states; Win, value 0, is the default.
 */
using UnityEngine;

public enum SaveState
{
    Win,
    Die,
    GameOver,
    Continue
}
