using UnityEngine;

public enum TypeTrap
{
    Wind,
    Pike,
    Poison
}
