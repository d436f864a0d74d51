using UnityEngine;
using System;

[Serializable]
public class PowerUpObject
{
    public TypePowerUp type;
    public int number;
}
