using UnityEngine;


/// <summary>
/// None is 0 and the default value here.
/// </summary>
public enum ChallengePlace
{
    None,
    Level,
    Floor,
    ChallengeRoom,
}

/// <summary>
/// None is last here, so default(TypeChallenge) is Cupidité, not None.
/// </summary>
public enum TypeChallenge
{
    Cupidité,// ramasser tous les loots
    Rapidité,// comptre à rebour
    Permis_de_tuer,// tuer tous les ennemies
    Chasseur_de_prime, // tuer un ennemi precis
    Chasseur_de_tresor, // ramasser un loot precis
    Secret_Power_Attack,// trouvé un block avec power attack
    Jardinier,// trouvé la plante
    Bonus_Object,// trouver 5 cristeaux
    Mystery_Object,// trouver un objet
    None
}

/// <summary>
/// HiddenObject is 0, the value of any unset field.
/// </summary>
public enum ChallengeObject
{
    HiddenObject,
    SecretDoor,
    SellerDoor,
    SellerRoom,
    SecretPlant,
    SecretAttack,
    BreakableObject
}
