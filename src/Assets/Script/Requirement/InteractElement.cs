/*
 * Kinds of interactable element, such as doors, seller items, loot and inventory slots; EnterDoor
 * is value 0, the default.
 */
using UnityEngine;

public enum InteractElement
{
    EnterDoor,
    ExitDoor,
    SecretDoor,
    SellerDoor,
    Untagged,
    GoToLevelDoor,

    SellerItemHearth,
    SellerItemPWA,
    SellerItemLife,
    TutorialRock,

    LootPowerUp,
    PlayerDead,
    Mercant,
    SellerItemPowerUp,
    InventorySlot

}
