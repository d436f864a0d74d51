/*
 * Turns a pool of enemy prefabs and a difficulty budget into per-floor enemy counts for a
 * generated level, and spawns single enemies on request. LoadResources must run first. It fills
 * the prefab map keyed by name and the special objects for each EnemyObject value, and both
 * InitData and GenerateEnemy read these. GenerateRuleData then chains several steps. InitData
 * reads each prefab's Enemy difficulty and sorts the types into difficulty tiers. A per-floor
 * difficulty budget is split from totalDiffEnnemi, then turned into weight and percentage tables.
 * GenerateEnemyByFloor draws types until each floor's needs are met and stores enemiesByFloor. The
 * public getters then read those counts, and GetRandomAllowedEnemy consumes them one at a time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity serializes the public tuning fields of this class. It does not serialize the Dictionary
/// fields, so LoadResources and GenerateRuleData rebuild them at runtime.
/// </summary>
[System.Serializable]
public class RuleEnemy : Rule
{
    /// <summary>
    /// Each value's name is also a folder under Type/Enemy/Specific/ that LoadEnemySpecificObject
    /// loads, so renaming a value changes which resources are found.
    /// </summary>
    public enum EnemyObject
    {
        PowerJump,
        PowerPlant,
    }

    public const RuleType ruleType = RuleType.Enemy;

    ///////////////////
    [RangeCustom(0, 10000)]
    [Header("Enemies")]
    public int totalDiffEnnemi;

    /// <summary>
    /// GenerateRuleData draws one coefficient between these two bounds with
    /// RandomToolUtil.GenBetweenTwoValue and passes it to the per-floor budget split.
    /// </summary>
    [Header("Coefficent Function")]
    [RangeCustom(1, 3)]
    public float minCoefDiff;
    [RangeCustom(1, 3)]
    public float maxCoefDiff;

    /// <summary>
    /// Each entry's type is appended to Type/Enemy/ to load a prefab. The loaded prefab is stored
    /// under the object's own name, not under that type string.
    /// </summary>
    public List<TypeRuleObject> listEnemies;

    ///////////////////
    [Header("Debug : Affiche les ennemis au start")]
    public bool viewIsEnableAtStart;

    ///////////////////

    [Header("Difficulty Palier")]
    [RangeCustom(1, 10)]
    public int nbrPalier = 2;
    /// <summary>
    /// Lowest and highest Enemy.difficulty among the loaded prefabs, set in InitData. They set the
    /// tier width, the mid point used by the affine weights, and the per-floor progression step.
    /// </summary>
    float minDiff;
    float maxDiff;

    [Header("Parallel Enemy")]
    [RangeCustom(0, 50)]
    public int totalParallelDiffEnnemiSol;
    public GameObject parallelEnemySol;
    /// <summary>
    /// Used as the coefficient for both the ground and the air parallel split in
    /// CalculateParallelEnemyRepartition.
    /// </summary>
    [RangeCustom(1, 3)]
    public float coefDiffParrallelSol;

    [RangeCustom(0, 50)]
    public int totalParallelDiffEnnemiAir;
    /// <summary>
    /// InitData adds this object's name to the flying list, so IsFlyingEnemy returns true for it.
    /// </summary>
    public GameObject parallelEnemyAir;


    ///////////////////
    private Dictionary<string, GameObject> dicoEnemyPrefab = null;
    /// <summary>
    /// Maps type name to difficulty, built in InitData from each prefab's Enemy component. A name
    /// missing from it counts as 0 in GetDiffcultyEnemy and as 10 toward a floor budget in
    /// GenerateEnemyByFloor.
    /// </summary>
    private Dictionary<string, float> dicoTypeEnemiWithDiff = null;
    private List<string> listEnemiesFlying = null;
    /// <summary>
    /// Maps each tier index from 0 to nbrPalier-1 to the type names whose difficulty falls in that
    /// tier.
    /// </summary>
    private Dictionary<int, List<string>> dicoByPalier = null;
    /// <summary>
    /// Maps floor index to difficulty budget, produced by RandomToolUtil.GenerateRepartitionPW. Its
    /// keys decide which floors the weight and draw steps visit.
    /// </summary>
    private Dictionary<int, float> dicoDiffTotalByFloor = null;

    /// <summary>
    /// Maps floor index to type name to count. GetRandomAllowedEnemy decrements these counts, so
    /// once placement starts they hold what is left rather than what was generated.
    /// </summary>
    public Dictionary<int, Dictionary<string, int>> enemiesByFloor = null;
    public Dictionary<int, int> nbrParallelEnemySolByFloor = null;
    public Dictionary<int, int> nbrParallelEnemyAirByFloor = null;

    /// <summary>
    /// Maps each EnemyObject value to every object loaded from its Specific folder. GetEnemyObject
    /// hands out only the first entry of each list.
    /// </summary>
    protected Dictionary<EnemyObject, List<GameObject>> enemySpecifObject = null;

    [Header("SuperBlocks")]
    [RangeCustom(0f, 1f)]
    public float percentCoefMinDiffPowerJump = 0.5f;

    /// <summary>
    /// The order matters: the prefab map has to exist before InitData iterates it during
    /// GenerateRuleData.
    /// </summary>
    public override void LoadResources()
    {
        base.LoadResources();
        LoadPrefabEnemy();
        LoadEnemySpecificObject();
    }

    private void LoadEnemySpecificObject()
    {
        this.enemySpecifObject = new Dictionary<EnemyObject, List<GameObject>>();
        string path = "Type/" + RuleType.Enemy.ToString() + "/";
        path += "Specific/";

        string path_Prefab = string.Empty;
        // Every enum value is tried. A folder that fails to load is logged and left out of the
        // map, so GetEnemyObject later returns null for that value.
        foreach (RuleEnemy.EnemyObject enemyObject in System.Enum.GetValues(typeof(RuleEnemy.EnemyObject)))
        {
            path_Prefab = path + enemyObject.ToString();
            List<GameObject> list = LoadData.LoadResources(path_Prefab);
            if (list != null)
            {
                this.enemySpecifObject.Add(enemyObject, list);
            }
            else
            {
                Debug.LogError("[RuleLevel] Impossible de charger l'élément : " + enemyObject.ToString());
            }
        }
    }


    private void LoadPrefabEnemy()
    {
        this.dicoEnemyPrefab = new Dictionary<string, GameObject>();
        string path = "Type/" + RuleType.Enemy.ToString() + "/";
        string path_Prefab = string.Empty;
        foreach (TypeRuleObject m in this.listEnemies)
        {
            path_Prefab = path + m.type;
            GameObject obj = Resources.Load<GameObject>(path_Prefab);
            if (obj != null)
            {
                // When two list entries load prefabs with the same name, the first one is kept and
                // the later ones are ignored.
                if (!this.dicoEnemyPrefab.ContainsKey(obj.name))
                {
                    dicoEnemyPrefab.Add(obj.name, obj);
                }
            }
            else
            {
                Debug.LogError("Impossible de charger l'enemy : " + path_Prefab);
            }
        }
    }

    /// <summary>
    /// Returns null when the value failed to load.
    /// </summary>
    public GameObject GetEnemyObject(EnemyObject enemyObject)
    {
        if (this.enemySpecifObject.ContainsKey(enemyObject))
        {
            return enemySpecifObject[enemyObject][0];
        }
        return null;
    }

    /// <summary>
    /// Adds up every type count for the floor. Returns 0 if generation has not run or the floor has
    /// no entry. The total drops as GetRandomAllowedEnemy consumes enemies.
    /// </summary>
    public int GetFloorEnemyCount(int index)
    {
        int enemyCount = 0;
        if (this.enemiesByFloor != null && this.enemiesByFloor.ContainsKey(index))
        {
            foreach (string type in this.enemiesByFloor[index].Keys)
            {
                enemyCount += this.enemiesByFloor[index][type];
            }
        }
        return enemyCount;
    }


    #region GENERATION
    /// <summary>
    /// Entry point for generation. It needs LoadResources to have filled the prefab map first,
    /// because InitData iterates that map directly.
    /// </summary>
    public void GenerateRuleData(Level level)
    {
        //Init data
        this.InitData(level);

        //Generate Enemy
        if (this.dicoEnemyPrefab.Count > 0)
        {
            // A single coefficient is drawn per generation and shapes how totalDiffEnnemi is
            // spread over the level's floors. The top-up pass in GenerateEnemyByFloor expects the
            // resulting keys to cover floors 1 to endGeneratedFloor. When the prefab map is empty
            // this whole block is skipped and the earlier budget and enemiesByFloor stay as they
            // were.
            float coef = RandomToolUtil.GenBetweenTwoValue(this.minCoefDiff, this.maxCoefDiff);
            this.dicoDiffTotalByFloor = RandomToolUtil.GenerateRepartitionPW(this.totalDiffEnnemi, level.endGeneratedFloor, coef);

            this.GenerateEnemyData(level);
        }
    }

    /// <summary>
    /// Rebuilds the difficulty and flying lookups, then assigns each type to a tier by where its
    /// difficulty lies between minDiff and maxDiff.
    /// </summary>
    public void InitData(Level level)
    {
        this.dicoTypeEnemiWithDiff = new Dictionary<string, float>();
        this.listEnemiesFlying = new List<string>();

        //Calcul difference
        foreach (string enemyName in this.dicoEnemyPrefab.Keys)
        {
            Enemy enemy = this.dicoEnemyPrefab[enemyName].GetComponent<Enemy>();
            dicoTypeEnemiWithDiff.Add(enemyName, enemy.difficulty);
            // Zero serves as the unset marker, so the first enemy seeds both extremes.
            if (minDiff == 0 || (enemy.difficulty < minDiff))
            {
                minDiff = enemy.difficulty;
            }

            if (maxDiff == 0 || (enemy.difficulty > maxDiff))
            {
                maxDiff = enemy.difficulty;
            }

            // Flying status comes from the prefab's Enemy component and is later read through
            // IsFlyingEnemy.
            if (enemy.isFlyEntity)
            {
                this.listEnemiesFlying.Add(enemyName);
            }
        }

        //Ajout du parrallele comme etant enmy de vol
        if (this.parallelEnemyAir != null)
        {
            this.listEnemiesFlying.Add(parallelEnemyAir.name);
        }

        //Répartition en palier
        Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, "<<<<<<<[REPARTITION ENNEMY - REPARTITION DES TYPES DANS PALIER]>>>>>>>", TypeLog.NORMAL);

        // The clamp writes back to the serialized field, so a level with fewer floors than tiers
        // also lowers nbrPalier for later calls.
        if (nbrPalier > level.endGeneratedFloor)
        {
            this.nbrPalier = level.endGeneratedFloor;
        }

        Dictionary<int, List<string>> dicoByPalier = new Dictionary<int, List<string>>();
        for (int i = 0; i < nbrPalier; i++)
        {
            dicoByPalier.Add(i, new List<string>());
        }

        // Tiers split the difficulty range evenly. Example: with minDiff 10, maxDiff 50 and 2
        // tiers, coefPalier is 20. A difficulty of 10 gives (0/20)=0, a difficulty of 30 gives 1,
        // and a difficulty of 50 gives 2.
        float coefPalier = (maxDiff - minDiff) / nbrPalier;
        foreach (string enemyName in dicoTypeEnemiWithDiff.Keys)
        {
            float dificulty = dicoTypeEnemiWithDiff[enemyName];

            float calc = dificulty - minDiff;
            int indexPalier = (int)(calc / coefPalier);

            // This clamp is needed because the hardest enemy lands exactly on nbrPalier, as 50
            // does in the example above, and must go to the last tier.
            indexPalier = indexPalier >= nbrPalier ? nbrPalier - 1 : indexPalier;
            indexPalier = indexPalier < 0 ? 0 : indexPalier;

            dicoByPalier[indexPalier].Add(enemyName);
        }

        // DebugLogGeneration returns a bool, and the detailed listing is built only when it
        // returns true.
        if (Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, "RESULTAT CALCULE PALIER : ", TypeLog.NORMAL))
        {
            string log = string.Empty;
            foreach (int indexPalier in dicoByPalier.Keys)
            {
                for (int i = 0; i < dicoByPalier[indexPalier].Count; i++)
                {
                    log += "Palier  : " + indexPalier + " ennemi : " + dicoByPalier[indexPalier][i] + " de diff : " + dicoTypeEnemiWithDiff[dicoByPalier[indexPalier][i]] + "\n";
                }
            }
            Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, log, TypeLog.NORMAL);
        }

        // The local dictionary is assigned to the field only once it is fully built.
        this.dicoByPalier = dicoByPalier;
    }

    /// <summary>
    /// Covers prefabs flagged isFlyEntity as well as the air parallel enemy name.
    /// </summary>
    public bool IsFlyingEnemy(string enemyName)
    {
        return this.listEnemiesFlying.Contains(enemyName);
    }

    /// <summary>
    /// Builds per-floor weights, normalises them to percentages, draws the enemy counts, and then
    /// splits the parallel enemies if any are configured.
    /// </summary>
    public void GenerateEnemyData(Level level)
    {
        Dictionary<int, Dictionary<string, float>> doubleDicoPercentByTypeByFloor = null;
        Dictionary<int, float> totalWeightByFloor = new Dictionary<int, float>();
        // With a single tier there is no progression to interpolate, so every type gets an equal
        // weight.
        if (nbrPalier > 1)
        {
            doubleDicoPercentByTypeByFloor = this.CalculateWeightByPalierAffine(level, ref totalWeightByFloor);
        }
        else
        {
            doubleDicoPercentByTypeByFloor = this.CalculateWeightByDefault(level, ref totalWeightByFloor);
        }

        Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, "<<<<<<<[REPARTITION ENNEMY - CALCULE DES % DE CHAQUE DE TYPE DANS CHAQUE FLOOR]>>>>>>>", TypeLog.NORMAL);



        // Weights become percentages of the floor total. Example: weights 1, 1 and 2 give a total
        // of 4, which becomes 25, 25 and 50.
        Dictionary<int, Dictionary<string, float>> doubleDicoPercentByTypeByFloorPourcent = new Dictionary<int, Dictionary<string, float>>();
        foreach (int index in doubleDicoPercentByTypeByFloor.Keys)
        {
            doubleDicoPercentByTypeByFloorPourcent.Add(index, new Dictionary<string, float>());

            Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, "/////// ---- FLOOR : " + index + " ---- /////// : ", TypeLog.NORMAL);
            foreach (string enemyType in doubleDicoPercentByTypeByFloor[index].Keys)
            {
                // Only floors that received weights reach this division. Affine weighting leaves
                // zero-budget floors with an empty inner map, so their missing total is never
                // read.
                float pourcent = (doubleDicoPercentByTypeByFloor[index][enemyType] * 100) / totalWeightByFloor[index];
                doubleDicoPercentByTypeByFloorPourcent[index].Add(enemyType, pourcent);

                Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, this.dicoTypeEnemiWithDiff[enemyType] + " Type ennemy  : " + enemyType + " de pourcent : " + pourcent, TypeLog.NORMAL);
            }
        }

        this.GenerateEnemyByFloor(level, doubleDicoPercentByTypeByFloorPourcent);

        //Generate ParallelEnemy
        if ((this.totalParallelDiffEnnemiSol > 0) || (this.totalParallelDiffEnnemiAir > 0))
        {
            this.CalculateParallelEnemyRepartition(level);
        }
    }
    #endregion

    #region GENERATION_WEIGHT
    /// <summary>
    /// Gives every tier-0 type a weight of 1 on every floor. Since this runs only when there is one
    /// tier, all types are equally likely and each floor total equals the type count.
    /// </summary>
    private Dictionary<int, Dictionary<string, float>> CalculateWeightByDefault(Level level, ref Dictionary<int, float> totalWeightByFloor)
    {
        Dictionary<int, Dictionary<string, float>> doubleDicoWeightByTypeByFloor = new Dictionary<int, Dictionary<string, float>>();

        foreach (int index in this.dicoDiffTotalByFloor.Keys)
        {
            doubleDicoWeightByTypeByFloor.Add(index, new Dictionary<string, float>());
            totalWeightByFloor.Add(index, 0);
            foreach (string enemyType in dicoByPalier[0])
            {
                float weightEnemy = 1f;
                doubleDicoWeightByTypeByFloor[index].Add(enemyType, weightEnemy);
                totalWeightByFloor[index] += weightEnemy;
            }
        }
        return doubleDicoWeightByTypeByFloor;
    }

    /// <summary>
    /// Weights each type per floor through its AffineType as a current difficulty rises from
    /// minDiff. Each floor uses the types of every tier up to the one matching its position in the
    /// level.
    /// </summary>
    private Dictionary<int, Dictionary<string, float>> CalculateWeightByPalierAffine(Level level, ref Dictionary<int, float> totalWeightByFloor)
    {
        int nbrFloor = level.endGeneratedFloor;

        Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, "<<<<<<<[REPARTITION ENNEMY - CALCULE DES POIDS]>>>>>>>", TypeLog.NORMAL);
        Dictionary<string, AffineType> dicoEnemyAffineType = new Dictionary<string, AffineType>();

        // Halfway point of the difficulty range. Each enemy's AffineType is built from it together
        // with minDiff, maxDiff and the enemy's own difficulty.
        float midDiff = ((maxDiff - minDiff) / 2) + minDiff;

        foreach (string emenyType in this.dicoTypeEnemiWithDiff.Keys)
        {
            Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, "" + emenyType + " " + this.dicoTypeEnemiWithDiff[emenyType], TypeLog.NORMAL);
            AffineType af = new AffineType(midDiff, minDiff, this.dicoTypeEnemiWithDiff[emenyType], maxDiff);
            dicoEnemyAffineType.Add(emenyType, af);
        }

        Dictionary<int, Dictionary<string, float>> doubleDicoWeightByTypeByFloor = new Dictionary<int, Dictionary<string, float>>();
        // currentDiff advances by coefProgression only on floors with a positive budget, so floors
        // with a zero budget do not move the progression.
        float currentDiff = minDiff;

        // Floors are mapped to tiers by position. Example: with 6 floors and 2 tiers, nbrByPalier
        // is 3, so floors 1 to 3 give (0..2)/3 = 0 and floors 4 to 6 give 1. The (index - 1)
        // treats floor 1 as the first floor.
        float nbrByPalier = (float)this.dicoDiffTotalByFloor.Keys.Count / nbrPalier;
        float coefProgression = (maxDiff - minDiff) / nbrFloor;
        foreach (int index in this.dicoDiffTotalByFloor.Keys)
        {
            doubleDicoWeightByTypeByFloor.Add(index, new Dictionary<string, float>());
            if (this.dicoDiffTotalByFloor[index] > 0)
            {
                int indexPalier = (int)((index - 1) / nbrByPalier);
                // A result equal to nbrPalier is moved back one step so it indexes an existing
                // tier.
                indexPalier = indexPalier >= nbrPalier ? indexPalier - 1 : indexPalier;

                Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, "/////// ---- FLOOR : " + index + " ---- /////// : " + indexPalier, TypeLog.NORMAL);

                totalWeightByFloor.Add(index, 0f);
                // Tiers are cumulative: a floor in tier 1 also draws from the tier-0 types, so
                // easier enemies stay in the pool as difficulty rises.
                for (int i = 0; i <= indexPalier; i++)
                {
                    if (this.dicoByPalier.ContainsKey(i))
                    {
                        foreach (string enemyType in this.dicoByPalier[i])
                        {
                            float weightEnemy = dicoEnemyAffineType[enemyType].CalculatWeight(currentDiff);
                            doubleDicoWeightByTypeByFloor[index].Add(enemyType, weightEnemy);
                            totalWeightByFloor[index] += weightEnemy;

                            Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, currentDiff + " Type ennemy  : " + enemyType + " de poid : " + weightEnemy, TypeLog.NORMAL);
                        }
                    }
                    else
                    {
                        Debug.Log("Erreur key dicoByPalier : " + i);
                    }
                }
                currentDiff += coefProgression;
            }
        }
        return doubleDicoWeightByTypeByFloor;
    }

    /// <summary>
    /// Draws enemy types by percentage for each floor with a positive budget, then ensures each
    /// floor reaches its nbrPWJump count. The result replaces enemiesByFloor.
    /// </summary>
    private void GenerateEnemyByFloor(Level level, Dictionary<int, Dictionary<string, float>> doubleDicoPercentByTypeByFloor)
    {
        bool log = Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, "<<<<<<<[REPARTITION ENNEMY - RANDOM EN FONCTION DES POURCENT DE CHAQUE ENNEMI]>>>>>>>", TypeLog.NORMAL);

        string logTotal = string.Empty;
        Dictionary<int, Dictionary<string, int>> enemiesByFloor = new Dictionary<int, Dictionary<string, int>>();

        float totalDiffLevel = 0;
        float totalDiffLevelOri = 0;
        float currentDiff = 0;

        string nameEnemyObjectUsed = string.Empty;
        string lastEnemyName = string.Empty;
        float currentPourcent = 0f;
        float random = 0;

        // Holds the enemy count of the last floor that was drawn for, and is reset when a new
        // floor starts.
        int currentNbrPW = 0;
        foreach (int index in this.dicoDiffTotalByFloor.Keys)
        {
            enemiesByFloor.Add(index, new Dictionary<string, int>());
            if (this.dicoDiffTotalByFloor[index] > 0)
            {
                if (log)
                {
                    logTotal += "/////// ---- FLOOR : " + index + " ---- /////// : \n";
                }
                currentDiff = 0;
                totalDiffLevelOri += this.dicoDiffTotalByFloor[index];

                // Floors missing from level.floorDictionnary get an empty count map here and add
                // nothing to totalDiffLevel.
                if (level.floorDictionnary.ContainsKey(index))
                {
                    int nbrCanNoHaveAnEnemy = currentNbrPW - level.floorDictionnary[index].nbrPWJump;
                    currentNbrPW = 0;

                    // Drawing continues until the difficulty budget is reached and at least
                    // nbrPWJump enemies exist. Example: budget 25, every type at difficulty 10,
                    // nbrPWJump 4. After three draws the sum of 30 covers the budget, but 3 - 4 <
                    // 0, so a fourth draw gives 4 enemies and 40 difficulty. The loop runs at
                    // least once because currentDiff starts at 0 and the budget is positive.
                    while (currentDiff < this.dicoDiffTotalByFloor[index] || nbrCanNoHaveAnEnemy < 0)
                    {
                        random = UnityEngine.Random.Range(0f, 100f); ;
                        nameEnemyObjectUsed = string.Empty;
                        lastEnemyName = string.Empty;

                        currentPourcent = 0f;
                        // Roulette selection over cumulative percentages. With 10, 10 and 80, a
                        // roll of 15 passes the first type (10) and stops on the second (20).
                        foreach (string nameEnemyObject in doubleDicoPercentByTypeByFloor[index].Keys) // 10-10-80
                        {
                            currentPourcent += doubleDicoPercentByTypeByFloor[index][nameEnemyObject];
                            if (random <= currentPourcent)
                            {
                                nameEnemyObjectUsed = nameEnemyObject;
                                break;
                            }
                            lastEnemyName = nameEnemyObject;
                        }

                        // If the roll is above the final cumulative sum, no type matches and the
                        // last type visited is used instead.
                        if (nameEnemyObjectUsed == string.Empty)
                        {
                            nameEnemyObjectUsed = lastEnemyName;
                        }

                        // On ajoute la difficulté de l'enemi
                        if (this.dicoTypeEnemiWithDiff.ContainsKey(nameEnemyObjectUsed))
                        {
                            currentDiff += this.dicoTypeEnemiWithDiff[nameEnemyObjectUsed];
                        }
                        else
                        {
                            // A name missing from the difficulty map counts as 10 toward the
                            // budget.
                            currentDiff += 10f;
                        }

                        // On ajoute l'enemy au floor 
                        currentNbrPW++;
                        nbrCanNoHaveAnEnemy = currentNbrPW - level.floorDictionnary[index].nbrPWJump;

                        if (!enemiesByFloor[index].ContainsKey(nameEnemyObjectUsed))
                        {
                            enemiesByFloor[index].Add(nameEnemyObjectUsed, 1);
                        }
                        else
                        {
                            enemiesByFloor[index][nameEnemyObjectUsed]++;
                        }

                        if (log && this.dicoTypeEnemiWithDiff.ContainsKey(nameEnemyObjectUsed))
                        {
                            logTotal += "Type ennemy  : " + random + " à partir de random : " + nameEnemyObjectUsed + " de diff " + this.dicoTypeEnemiWithDiff[nameEnemyObjectUsed] + " \n";
                        }
                    }
                    if (log)
                    {
                        logTotal += " Totale diff : " + currentDiff + " Floor : " + index + " difficulté original : " + this.dicoDiffTotalByFloor[index] + " nbr ennemi : " + currentNbrPW + " \n";
                    }
                    totalDiffLevel += currentDiff;
                }
            }
        }

        if (log)
        {
            logTotal += " Totale diff Level : " + totalDiffLevel + " difficulté original : " + totalDiffLevelOri + " \n";
            logTotal = "RESULTAT => [REPARTITION ENNEMY - RANDOM EN FONCTION DES POURCENT DE CHAQUE ENNEMI] : \n" + logTotal;

            Logger.DebugLogGeneration(PhaseGeneration.CalculateData_EnemyData, logTotal, TypeLog.NORMAL);
        }

        // FORCE LES DERNIERS BLOCKS A AVOIR DES ENEMIS / BY LD
        for (int floorIndex = 1; floorIndex <= level.endGeneratedFloor; floorIndex++)
        {
            // Top-up pass over floors 1 to endGeneratedFloor. Any floor still below its nbrPWJump,
            // zero-budget floors included, gets the shortfall added to the last type enumerated. A
            // floor with no types only logs an error. Both enemiesByFloor and
            // level.floorDictionnary must hold every index in that range, or the Dictionary
            // indexers throw KeyNotFoundException.
            int nbrEnemy = 0;
            string lastEnemy = string.Empty;

            foreach (string e in enemiesByFloor[floorIndex].Keys)
            {
                nbrEnemy += enemiesByFloor[floorIndex][e];
                lastEnemy = e;
            }

            if (nbrEnemy < level.floorDictionnary[floorIndex].nbrPWJump)
            {
                if (!string.IsNullOrEmpty(lastEnemy))
                {
                    enemiesByFloor[floorIndex][lastEnemy] += level.floorDictionnary[floorIndex].nbrPWJump - nbrEnemy;
                }
                else
                {
                    Debug.LogError("NO ENOUGH ENEMY");
                }
            }
        }

        this.enemiesByFloor = enemiesByFloor;
    }

    /// <summary>
    /// Both splits use coefDiffParrallelSol and pass the integer average per floor as the last
    /// argument; for example, 20 over 6 floors gives 3. A map whose total is zero is not rebuilt
    /// and keeps its earlier value.
    /// </summary>
    private void CalculateParallelEnemyRepartition(Level level)
    {
        if (this.totalParallelDiffEnnemiSol > 0)
        {
            this.nbrParallelEnemySolByFloor = RandomToolUtil.GenerateRepartitionPWInt(this.totalParallelDiffEnnemiSol, level.endGeneratedFloor, this.coefDiffParrallelSol, this.totalParallelDiffEnnemiSol / level.endGeneratedFloor);
        }
        if (this.totalParallelDiffEnnemiAir > 0)
        {
            this.nbrParallelEnemyAirByFloor = RandomToolUtil.GenerateRepartitionPWInt(this.totalParallelDiffEnnemiAir, level.endGeneratedFloor, this.coefDiffParrallelSol, this.totalParallelDiffEnnemiAir / level.endGeneratedFloor);
        }
    }
    #endregion

    #region INSTIALIZE_TOOLS
    /// <summary>
    /// Returns null for names not in the prefab map. A power-jump enemy is given the first
    /// PowerJump specific object.
    /// </summary>
    public GameObject GenerateEnemy(int indexFloor, string enemyName, GameObject container, bool isPowerJumpEnemy, IntPosition enemyPosition, ref int currentIndexSortingLayer)
    {
        if (dicoEnemyPrefab.ContainsKey(enemyName))
        {
            return GenerateEnemy(indexFloor, dicoEnemyPrefab[enemyName], container, isPowerJumpEnemy, isPowerJumpEnemy ? this.GetEnemyObject(EnemyObject.PowerJump) : null, enemyPosition, ref currentIndexSortingLayer);
        }
        return null;
    }

    public GameObject GenerateEnemy(int indexFloor, GameObject enemyPrefab, GameObject container, bool isPowerJumpEnemy, GameObject powerPrefab, IntPosition enemyPosition, ref int currentIndexSortingLayer)
    {
        return RuleEnemy.GenerateEnemyStatic(indexFloor, enemyPrefab, container, isPowerJumpEnemy, powerPrefab, enemyPosition, ref currentIndexSortingLayer, this.viewIsEnableAtStart);
    }

    /// <summary>
    /// Being static, it needs no RuleEnemy instance; the caller supplies viewIsEnableAtStart.
    /// Initialisation runs in order: position, state, entity, enemy data, then sorting layer.
    /// </summary>
    public static GameObject GenerateEnemyStatic(int indexFloor, GameObject enemyPrefab, GameObject container, bool isPowerJumpEnemy, GameObject powerPrefab, IntPosition enemyPosition, ref int currentIndexSortingLayer, bool viewIsEnableAtStart, bool addCameraDetector = true)
    {
        GameObject obj = Object.Instantiate(enemyPrefab) as GameObject;
        // When there is no container, the instance stays at the scene root.
        if (container != null)
        {
            obj.transform.parent = container.transform;
        }
        Enemy enemy = obj.GetComponent<Enemy>();
        enemy.indexFloor = indexFloor;
        enemy.initStartByStart = false;
        enemy.SetPosition(enemyPosition); // Position
        enemy.InitStateEntity();
        enemy.InitEntity();
        enemy.InitEnemyData(isPowerJumpEnemy, powerPrefab);
        // SetOrderLayer returns the next sorting index, which is written back through the ref so
        // the next spawn continues from it.
        currentIndexSortingLayer = enemy.SetOrderLayer(currentIndexSortingLayer);
        // The detector is added only when the view is not enabled at start, so InitCameraDetect
        // receives false whenever it is called.
        if (addCameraDetector && !viewIsEnableAtStart)
        {
            enemy.InitCameraDetect(viewIsEnableAtStart);
        }

        return obj;
    }

    /// <summary>
    /// Returns 0 for names not in the difficulty map.
    /// </summary>
    public float GetDiffcultyEnemy(string enemyName)
    {
        if (this.dicoTypeEnemiWithDiff.ContainsKey(enemyName))
        {
            return dicoTypeEnemiWithDiff[enemyName];
        }

        return 0.0f;
    }

    /// <summary>
    /// Picks among the floor's types whose difficulty is at least maxThreshold and whose remaining
    /// count is positive, then consumes one. Example: with A at count 2 and difficulty 10, B at
    /// count 1 and difficulty 30, and a threshold of 20, only B qualifies. It is returned and its
    /// count drops to 0. Returns an empty string when nothing qualifies.
    /// </summary>
    public string GetRandomAllowedEnemy(int indexFloor, float maxThreshold)
    {
        List<string> listType = new List<string>();
        foreach (string type in this.enemiesByFloor[indexFloor].Keys)
        {
            if (this.dicoTypeEnemiWithDiff[type] >= maxThreshold && this.enemiesByFloor[indexFloor][type] > 0)
            {
                listType.Add(type);
            }
        }
        if (listType.Count > 0)
        {
            int index = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listType.Count);
            string typeEnemy = listType[index];

            this.enemiesByFloor[indexFloor][typeEnemy]--;
            return typeEnemy;
        }
        return string.Empty;
    }

    /// <summary>
    /// Highest difficulty among the types listed for the floor, counting types whose remaining
    /// count has reached 0. Returns 0 when the floor is absent.
    /// </summary>
    public float GetMaxDiffciultyInFloor(int indexFloor)
    {
        float maxDiff = 0f;
        if (this.enemiesByFloor.ContainsKey(indexFloor))
        {
            foreach (string type in this.enemiesByFloor[indexFloor].Keys)
            {
                if (this.dicoTypeEnemiWithDiff.ContainsKey(type))
                {
                    if (maxDiff < this.dicoTypeEnemiWithDiff[type])
                    {
                        maxDiff = this.dicoTypeEnemiWithDiff[type];
                    }
                }
            }
        }
        return maxDiff;
    }
    #endregion
}
