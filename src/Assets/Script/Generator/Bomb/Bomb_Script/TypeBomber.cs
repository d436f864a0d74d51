/*
 * Names bomber behaviours by how they fall and when they blast; NONE, value 0, is the default.
 */
using UnityEngine;

public enum TypeBomber
{
    NONE,
    FallAndBlastWhenTimeUp,
    FallAndBlastWhenContact,
    OnPlace
}
