/*
 * The names match InteractElement members, but their int values and order differ, so a cast
 * between the two does not map name to name.
 */
using UnityEngine;

public enum SellerItem
{
    SellerItemHearth,
    SellerItemLife,
    SellerItemPWA
}
