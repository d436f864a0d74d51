/*
 * Four kinds of secret: plain square, plant, attack and breakable object.
 */
using UnityEngine;

public enum TypeSecretSquare
{
    SecretSquare,
    SecretPlant,
    SecretAttack,
    BreakableObject
}
