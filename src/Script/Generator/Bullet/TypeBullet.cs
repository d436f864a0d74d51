/*
 * Bullet kinds; NONE, value 0, is the default.
 */
using UnityEngine;

public enum TypeBullet
{
    NONE,
    Normal,
    Shuriken,
    Laser,
    Wave
}
