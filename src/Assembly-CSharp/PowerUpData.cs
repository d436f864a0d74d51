/*
 * Holds a power-up's type, level and activation flag, with isActivated left false by both
 * constructors.
 */
using UnityEngine;

public class PowerUpData
{
    public TypePowerUp type;
    public int level;
    public bool isActivated;
    
    public PowerUpData()
    {
    }

    public PowerUpData(TypePowerUp powerUp_Type, int v)
    {
        this.type = powerUp_Type;
        this.level = v;
    }
}
