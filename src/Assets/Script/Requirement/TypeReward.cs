/*
 * Kinds of reward: enemy kills, secrets found and each kind of loot, with None first.
 */
using UnityEngine;

public enum TypeReward
{
    None,
    KillEnemy,
    FindSecretSquare,
    SecretDoor,
    LootPieceOfLife,
    LootPowerJump,
    LootPowerPlant,
    LootPowerAttack,
    LootMysteryObject,
    LootMoney,
    LootBonusObject,
    LootEnergy,
    LootLife,
    LootSlotEnergy,
    LootPowerUp
}
