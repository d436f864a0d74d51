/*
 * Two states; CONCENTRATION, value 0, is the default.
 */
using UnityEngine;

public enum PowerAttackState
{
    CONCENTRATION,
    DIE
}
