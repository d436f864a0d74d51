using UnityEngine;


/// <summary>
/// NONE is 0, so a mode never chosen reads as NONE.
/// </summary>
public enum DifficultyMode
{
    NONE,  //activé au début du jeu
    NORMAL, // la difficulté sera normale
    HARDCORE // la difficulté sera plus hard (modif des dégats et de l'obscurité)
}
