/*
 * Generation phases: data steps for the level, floor, enemy, trap, each platform kind and block
 * models, then the build phases; Random, value 0, is the default.
 */
using UnityEngine;

public enum PhaseGeneration
{
    Random,
    CalculateData_LevelData,
    CalculateData_FloorData,
    CalculateData_EnemyData,
    CalculateData_TrapData,
    CalculateData_PlatformData_Empty,
    CalculateData_PlatformData_Wall,
    CalculateData_PlatformData_Sol,
    CalculateData_PlatformData_Column,
    CalculateData_PlatformData_Specific,
    CalculateData_BlockModelData,
    Platform,
    Ennemy,
    Trap,
    Challenge,
    Global
}
