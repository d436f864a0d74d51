/*
 * Says whether a position indicator points at the portal or the player; Portal is the default.
 */
using UnityEngine;

public enum TypePositionIndicator
{
    Portal,
    Player
}
