/*
 * Holds the challenge settings a level generator reads (seller, secret puzzles, loot and power-up
 * counts) and a prefab cache built from resources. InitContainer first lets the base class run
 * LoadResources on field objects, then fills challengeObjectDico here. GetChallengeObject and
 * GetRewardObject read that cache, so InitContainer or LoadResources must have run before them.
 * GenerateMysteryObjectChallengeData splits the floors into four bands and picks one floor per
 * band, while the static cost helpers and GetListIndexAvailableRandomly serve seller items.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
public class ChallengeDataContainer : DataContainer
{
    public const int MIN_HEIGHT_ROOM = 7;
    public const int MIN_WIDTH_ROOM = 5;

    public const int COST_ENERGY = 3;
    public const int COST_POWER_ATTACK = 5;
    public const int COST_LIFE = 20;

    public const RuleType ruleType = RuleType.Challenge;


    public int minChallengeParEtage;
    public int maxChallengeParEtage;

    [Header("Seller")]
    public bool sellerInLevel = false;
    public int indexFloorSeller = -1;

    #region PUZZLE SCRET SQUARE

    [Header("Secret Square")]
    public int nbrSecretSquare = 0;

    [Range(0, 100)]
    public float percentSecretSquareEmpty;

    #endregion

    #region PUZZLE SCRET PLANT
    [Header("Secret Plant")]
    public int nbrSecretPlant = 0;

    [Range(0, 100)]
    public float percentSecretPlantEmpty;
    #endregion

    #region PUZZLE BREAKABLE OBJECT

    [Header("Breakable Object")]

    public int nbrBreakableObject = 0;

    [Range(0, 100)]
    public float percentnbrBreakableObjectEmpty;
    #endregion

    #region PUZZLE SECRET ATTACK SALLE   
    [Header("Secret Attack")]
    public int nbrSecretAttack = 0;
    #endregion

    #region SALLE ATTACK SECRETE

    [Header("Secret Attack Room")]
    public List<TypePowerUp> typesPowerUpSecretAttackRoom;

    //Put true if minChallengeParEtage not == 0 or there is secret attack room
    public bool thereIsSercretSlot;

    [Header("Mystery Object")]
    public bool mysteryObjectInLevel = true;
    #endregion


    #region POWER UP

    [Header("Piece")]
    public int nbrPiece = 0;

    [Header("Coeur")]
    public int nbrHeart = 0;

    [Header("Power Attack")]
    public int nbrPowerAttack = 0;

    [Header("Objet Bonus")]
    public bool bonusObjectInLevel = true;

    public int nbrChallengeEnemyOB = 0;
    public int nbrChallengeLootOB = 0;
    public int nbrChallengeSecretSquareOB = 0;

    [Range(0, 30)]
    public int nbrLootInSecretAttackRoom = 3;

    [Range(0, 5)]
    public int nbrLootInSideLine = 3;

    [Range(1, 6)]
    public int nbrPowerUpByChallenge = 6;

    public bool generateInPyramide = true;
    public TypeReward typeLootInSecretAttackRoom = TypeReward.LootMoney;

    [Header("Secret Door")]
    public bool forceFirstsFloorSecretDoorOB = false;

    public int nbrChallengeSecretDoorOB = 0;
    [Range(10, 50)]
    public int nbrLootInSecretDoor = 20;
  
    public List<RuleLoot> ruleLootSecretDoor;

    [Range(1, 6)]
    public int nbrPowerUpForAccessibility = 3;
    #endregion


    #region POWER UP OBJECT
    public int nbrPowerAttackAvailable = 5;

    [SerializeField]
    [EnumFlag("Prefab Reward Loaded")]
    public TypeReward currentReward = (TypeReward)(int.Parse("-1"));

    /// <summary>
    /// Rewards decoded from currentReward by LoadResources, with None removed.
    /// </summary>
    List<TypeReward> listTypeRewards;

    [Header("Power Up")]
    public List<PowerUpObject> powerUpObject = new List<PowerUpObject>();
    #endregion

    //////////////////////////////
    // EXECUTION
    //////////////////////////////

    protected Dictionary<string, List<GameObject>> challengeObjectDico;

    public override void InitContainer()
    {
        // The base call runs LoadResources on the field objects; the call after it fills this
        // container's own cache.
        base.InitContainer();
        LoadResources();
    }



    public RuleLoot GetRandomRuleByPriority()
    {
        // Returns the first secret-door loot rule, or null when the list is null or empty; no
        // weighting is applied here.
        if (ruleLootSecretDoor != null && ruleLootSecretDoor.Count > 0)
        {
            return ruleLootSecretDoor[0];
        }
        return null;
    }

    public void LoadResources()
    {
        // Recreated on each call, so calling again replaces the cache instead of failing on
        // duplicate keys.
        challengeObjectDico = new Dictionary<string, List<GameObject>>();
        string challengeDirectory = RuleType.Challenge.ToString() + "/";
        string dataPath = string.Empty;
        // Keys are the enum names. Each ChallengeObject loads from "Challenge/<name>", and one
        // whose load returns null is logged and left out of the cache.
        foreach (ChallengeObject challengeObject in (ChallengeObject[])Enum.GetValues(typeof(ChallengeObject)))
        {
            dataPath = challengeDirectory + challengeObject.ToString();
            List<GameObject> models = LoadData.LoadResources(dataPath);
            if (models != null)
                challengeObjectDico.Add(challengeObject.ToString(), models);
            else
                Debug.LogError("[RuleLevel] Impossible de charger l'élément : " + challengeObject.ToString());
        }

        // Turns the flag mask into individual rewards; None is dropped so it is not treated as a
        // loadable reward.
        listTypeRewards = EnumFlagAttribute.CreateListFromMask<TypeReward>((int)currentReward);
        listTypeRewards.Remove(TypeReward.None);

        challengeDirectory = RuleType.Loot.ToString() + "/";

        foreach (TypeReward typeReward in listTypeRewards)
        {
            // Only rewards whose name contains "Loot" are loaded, from "Loot/<name>". They share
            // the dictionary with challenge objects, so a reward name equal to a challenge object
            // name would make Add throw.
            if (typeReward.ToString().Contains(RuleType.Loot.ToString()))
            {
                dataPath = challengeDirectory + typeReward.ToString();
                List<GameObject> models = LoadData.LoadResources(dataPath);
                if (models != null)
                    challengeObjectDico.Add(typeReward.ToString(), models);
                else
                    Debug.LogError("[RuleLevel] Impossible de charger l'élément : " + typeReward.ToString());
            }

        }
    }

    /// <summary>
    /// Returns the first prefab loaded for the object, or null if it failed to load; throws if the
    /// cache was never built.
    /// </summary>
    public GameObject GetChallengeObject(ChallengeObject challengeObject)
    {
        if (challengeObjectDico.ContainsKey(challengeObject.ToString()))
            return challengeObjectDico[challengeObject.ToString()][0];
        return null;
    }

    /// <summary>
    /// Same lookup as GetChallengeObject, but only loot rewards selected in currentReward are ever
    /// cached.
    /// </summary>
    public GameObject GetRewardObject(TypeReward reward)
    {
        if (challengeObjectDico.ContainsKey(reward.ToString()))
            return challengeObjectDico[reward.ToString()][0];
        return null;
    }

    /// <summary>
    ///  Retourne un dictionnaire contenant le Num de l'étage associé a l'index du palier
    /// </summary>
    public Dictionary<int, int> GenerateMysteryObjectChallengeData(int nbrFloor)
    {
        Dictionary<int, List<int>> dicoPalier = new Dictionary<int, List<int>>();
        // Floors 1 to nbrFloor - 1 are split into four bands of this width; with nbrFloor 9 the
        // width is 2, giving bands {1,2}, {3,4}, {5,6} and {7,8}.
        float palierSize = (nbrFloor - 1) / (float)4;
        float i = palierSize;
        int palierIdx = 0;
        // With nbrFloor 1 or less no floor is visited and an empty dictionary is returned.
        for (int nFloor = 1; nFloor < nbrFloor; nFloor++)
        {
            // A floor past the current threshold raises the threshold by one band width and starts
            // the next band. With a width under 1 some low bands get no floors: nbrFloor 3 (width
            // 0.5) puts floor 1 in band 1 and floor 2 in band 2.
            if (nFloor <= i)
            {
                if (!dicoPalier.ContainsKey(palierIdx))
                {
                    dicoPalier.Add(palierIdx, new List<int>());
                }
                dicoPalier[palierIdx].Add(nFloor);
            }
            else
            {
                i += palierSize;
                palierIdx++;

                if (!dicoPalier.ContainsKey(palierIdx))
                {
                    dicoPalier.Add(palierIdx, new List<int>());
                }
                dicoPalier[palierIdx].Add(nFloor);
            }
        }

        Dictionary<int, int> dicoChallengeFloor = new Dictionary<int, int>();
        int nbrPalier = 0;
        foreach (int palier in dicoPalier.Keys)
        {
            if (dicoPalier[palier].Count > 0)
            {
                // Picks the middle floor of each band, the upper one for an even count; in the
                // nbrFloor 9 example this gives floors 2, 4, 6 and 8.
                int indexCenterFloor = dicoPalier[palier].Count / 2;
                int nFloorMiddle = dicoPalier[palier][indexCenterFloor];
                dicoChallengeFloor.Add(palier, nFloorMiddle);
                nbrPalier++;
            }
            else
            {
                Debug.LogError("IMPOSSIBLE : " + "Palier Vide !!!");
            }
        }

        // Any of bands 0 to 3 left without a floor borrows a random floor already chosen, so once
        // one band exists the result has keys 0 through 3. In the nbrFloor 3 example, bands 0 and
        // 3 copy floor 1 or 2.
        if (dicoChallengeFloor.Count > 0 && !dicoChallengeFloor.ContainsKey(0))
        {
            List<int> listFloor = dicoChallengeFloor.Values.ToList();
            int indexRandom = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listFloor.Count);

            dicoChallengeFloor.Add(0, listFloor[indexRandom]);
            nbrPalier++;
        }

        if (dicoChallengeFloor.Count > 0 && !dicoChallengeFloor.ContainsKey(1))
        {
            List<int> listFloor = dicoChallengeFloor.Values.ToList();
            int indexRandom = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listFloor.Count);

            dicoChallengeFloor.Add(1, listFloor[indexRandom]);
            nbrPalier++;
        }

        if (dicoChallengeFloor.Count > 0 && !dicoChallengeFloor.ContainsKey(2))
        {
            List<int> listFloor = dicoChallengeFloor.Values.ToList();
            int indexRandom = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listFloor.Count);

            dicoChallengeFloor.Add(2, listFloor[indexRandom]);
            nbrPalier++;
        }

        if (dicoChallengeFloor.Count > 0 && !dicoChallengeFloor.ContainsKey(3))
        {
            List<int> listFloor = dicoChallengeFloor.Values.ToList();
            int indexRandom = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listFloor.Count);

            dicoChallengeFloor.Add(3, listFloor[indexRandom]);
            nbrPalier++;
        }

        return dicoChallengeFloor;
    }

    public static int GetCostObject(InteractElement tagType)
    {
        // Seller hearts cost COST_ENERGY (3) and power-attack items cost COST_POWER_ATTACK (5);
        // any other element costs 0.
        switch (tagType)
        {
            case InteractElement.SellerItemHearth:
                return COST_ENERGY;

            case InteractElement.SellerItemPWA:
                return COST_POWER_ATTACK;

            default:
                break;
        }
        return 0;

    }

    public static int GetCostObjectPowerUp(GameObject goSellerPowerUp)
    {
        // Searches children including inactive ones. The cost comes from the power-up type named
        // by the skeleton's skin, and an object without a skeleton costs 0.
        Spine.Unity.SkeletonAnimation skeletonSpine = goSellerPowerUp.GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true);

        if (skeletonSpine != null)
        {
            TypePowerUp typePowerUp = PlayerPowerUp.GetTypePowerUpFromString(skeletonSpine.skeleton.skin.name);

            return PlayerPowerUp.GetNumberCostByType(typePowerUp);
        }

        return 0;
    }

    /// <summary>
    /// Build a list of random power up with nbrPowerUpIndex, can't exceed power 
    /// </summary>
    /// <param name="nbrPowerUpIndex"></param>
    /// <returns> retourne une liste d'index </returns>
    public List<int> GetListIndexAvailableRandomly(int nbrPowerUpIndex)
    {
        // Draws distinct indexes into powerUpObject without replacement, in random order.
        List<int> listPowerUpRandomly = new List<int>();

        if (powerUpObject != null && powerUpObject.Count > 0)
        {
            if (powerUpObject.Count < nbrPowerUpIndex)
                Debug.LogWarning("Moins de power up que les nbrPowerUpIndex : " + nbrPowerUpIndex);

            List<int> listIndex = new List<int>();

            for (int i = 0; i < powerUpObject.Count; i++)
            {
                listIndex.Add(i);
            }

            // Stops when enough indexes are drawn or the pool runs out, so the result has
            // min(nbrPowerUpIndex, powerUpObject.Count) entries. With 4 power-ups and a request of
            // 6 it returns all 4 shuffled, after the warning above; a request of 0 or less returns
            // an empty list.
            while (listIndex.Count > 0 && listPowerUpRandomly.Count < nbrPowerUpIndex)
            {
                int randomVal = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listIndex.Count);

                listPowerUpRandomly.Add(listIndex[randomVal]);
                listIndex.RemoveAt(randomVal);
            }
        }
        else
        {
            // With no power-ups the error is logged and an empty list is returned.
            Debug.LogError("Pas de Power Up pour choisir ceux  à mettre dans le marchand !");
        }
        return listPowerUpRandomly;
    }


}
