/*
 * Places enemies and power plants on a floor, then builds movement paths for the enemies that
 * move. GeneratePWJumpEnemies reserves super-block slots and spends them first on plants and then
 * on power-jump enemies. It then fills regular and parallel enemies through
 * ChoosePlaceForGeneration, which picks a free place, marks it invalid and hands it to PlaceEnemy.
 * PlaceEnemy registers each spawned object in the name and position dictionaries and blocks the
 * cells around it; enemies on row 0 go straight into the reachable set. InitializeData must run
 * first, and GenerateEnemyWay runs afterwards, with currentMoveProcess and OnProcessSpecificPlace
 * carrying state between the path helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemiesGenerator
{
    /// <summary>
    /// Keyed by the unique object name built in AddEnemiesFloor, so two enemies on the same
    /// position key still both appear here.
    /// </summary>
    public Dictionary<string, GameObject> enemiesDicoByName; // Set name for an enemy gameObject

    /// <summary>
    /// Keyed by position key, and holds only non-flying enemies; AddAsReachable removes an entry
    /// when it moves it into enemiesDicoReachable. When two enemies share a key, only the first one
    /// registered is kept.
    /// </summary>
    public Dictionary<string, GameObject> enemiesDicoNotReachable; // Enemies accessible by PowerJump
    /// <summary>
    /// Same role as enemiesDicoNotReachable but for enemies whose isFlyEntity is true; the two
    /// dictionaries never receive the same enemy.
    /// </summary>
    public Dictionary<string, GameObject> enemiesFlyingDicoNotReachable; // Enemies accessible by PowerJump that are flying
    /// <summary>
    /// Keyed by position key and filled only for enemies whose IsMovingEntity is true;
    /// GenerateEnemyWay reads this dictionary through floor.Enemies to build their paths.
    /// </summary>
    public Dictionary<string, GameObject> enemiesDicoMoveEntity; // Enemies accessible by PowerJump and able to move
    /// <summary>
    /// Filled only by AddAsReachable, from either not-reachable dictionary, and keyed by the same
    /// position key.
    /// </summary>
    public Dictionary<string, GameObject> enemiesDicoReachable; // Enemies accessible by player

    private Floor floor;

    /// <summary>
    /// Incremented by AddAsReachable for each power-jump enemy made reachable on row 0; nothing in
    /// this class resets it.
    /// </summary>
    public int currentAcessPowerJump;
    /// <summary>
    /// Passed by ref to every GenerateEnemy call so each spawn can read and advance it;
    /// GeneratePWJumpEnemies resets it to 1, but only after plants have been generated.
    /// </summary>
    public int currentIndexSortingLayer;

    private string ENEMY_NAME_PREFIX = "Enemy_";
    /// <summary>
    /// Shared stop flag: ChooseRandomPlace receives it by ref, and once it is false the placement
    /// loops stop adding enemies.
    /// </summary>
    private bool canContinueGen = true;

    /// <summary>
    /// Move behavior being processed by ProcessMove; the path helpers and the jump and climb
    /// callbacks read it instead of taking it as a parameter.
    /// </summary>
    private Move_Behavior1 currentMoveProcess;
    /// <summary>
    /// Per-place callback set by ProcessMoveJump or ProcessMoveClimb and cleared at the start of
    /// each ProcessMove, so it never carries over from one behavior to the next.
    /// </summary>
    private OnStateEvent OnProcessSpecificPlace;

    public delegate bool OnValidate(IntPosition newPosition, SquareType sqt);

    public EnemiesGenerator(Floor floor1)
    {
        this.floor = floor1;
    }

    #region Getters Setters
    public RuleEnemy CurrentRuleEnemy { get; set; }
    #endregion

    #region Initializations & Add Enemies
    /// <summary>
    /// Must run before AddEnemiesFloor, AddAsReachable or GetEnemyGoAtPosition, which index these
    /// dictionaries without null checks. Calling it again drops every registered enemy.
    /// </summary>
    public void InitializeData()
    {
        enemiesDicoByName = new Dictionary<string, GameObject>();
        enemiesDicoNotReachable = new Dictionary<string, GameObject>();
        enemiesFlyingDicoNotReachable = new Dictionary<string, GameObject>();
        enemiesDicoReachable = new Dictionary<string, GameObject>();
        enemiesDicoMoveEntity = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Registers a spawned enemy and reserves the space around it, returning the unique name it was
    /// given. The name is the prefix, the position key and a trailing underscore. On a clash a
    /// counter is inserted: if "Enemy_K_" is taken it tries "Enemy_K_1_", then "Enemy_K_2_",
    /// logging an error on each try.
    /// </summary>
    public string AddEnemiesFloor(GameObject enemyGo, IntPosition position)
    {
        string nameEnemy = ENEMY_NAME_PREFIX + position.keyPosition + "_";

        string secudeCheckKeyName = nameEnemy;
        int secureNameCheckID = 0;
        while (enemiesDicoByName.ContainsKey(secudeCheckKeyName))
        {
            secureNameCheckID++;
            secudeCheckKeyName = nameEnemy + secureNameCheckID + "_";
            Debug.LogError(secureNameCheckID + " fois la même position pour un enemi : " + secudeCheckKeyName);
        }
        enemyGo.name = secudeCheckKeyName;
        enemiesDicoByName.Add(secudeCheckKeyName, enemyGo);

        // The object must carry an Enemy component, since its fields are read without a null
        // check.
        Enemy enemyScript = enemyGo.GetComponent<Enemy>();
        if (!enemyScript.isFlyEntity)
        {
            if (!enemiesDicoNotReachable.ContainsKey(position.keyPosition))
            {
                enemiesDicoNotReachable.Add(position.keyPosition, enemyGo);
            }
        }
        else
        {
            if (!enemiesFlyingDicoNotReachable.ContainsKey(position.keyPosition))
            {
                enemiesFlyingDicoNotReachable.Add(position.keyPosition, enemyGo);
            }
        }

        // Cells locked on each side default to one. For a moving enemy with a bounded move this
        // becomes half its maximum move in integer division, so nbrMaxMove 5 gives 2 and
        // nbrMaxMove 1 gives 0, which locks no side cells at all.
        int pixelLockOnSide = 1; // En cas d'apparition d'ennemi, on bloque les cotés
        if (enemyScript.IsMovingEntity())
        {
            if (!enemiesDicoMoveEntity.ContainsKey(position.keyPosition))
            {
                enemiesDicoMoveEntity.Add(position.keyPosition, enemyGo);
            }
            // On considère que l'ennemi à le mouvement le plus grand possible
            Move_Behavior1 moveBehav = enemyScript.GetBehaviorByType<Move_Behavior1>();
            // A nbrMaxMove of -1 marks an unbounded move; in that case, or with no Move_Behavior1,
            // the default of one side cell is kept.
            if (moveBehav != null && moveBehav.nbrMaxMove != -1)
            {
                pixelLockOnSide = moveBehav.nbrMaxMove/2;
            }
        }
        // The lock is applied with the air or ground rule depending on isFlyEntity, which decides
        // which neighbour cells LockAroundEnemy invalidates.
        LockAroundEnemy (position, enemyScript.isFlyEntity ? RuleObject.EnemyAir : RuleObject.EnemySol, pixelLockOnSide);
        return secudeCheckKeyName;
    }

    /// <summary>
    /// Moves the enemy at a key from a not-reachable dictionary into enemiesDicoReachable, checking
    /// the ground dictionary before the flying one. Returns true only when the moved enemy is a
    /// power-jump enemy; an unknown key changes nothing and returns false.
    /// </summary>
    public bool AddAsReachable(string keyPosition)
    {
        bool isPossiblePowerJump = false;

        if (enemiesDicoNotReachable.ContainsKey(keyPosition))
        {
            if (!enemiesDicoReachable.ContainsKey(keyPosition))
            {
                if (enemiesDicoNotReachable[keyPosition].GetComponent<Enemy>().IsPowerJumpEnemy())
                {
                    isPossiblePowerJump = true;
                    // Only power-jump enemies on row 0 count toward currentAcessPowerJump; those
                    // on higher rows are made reachable without being counted.
                    if (IntPosition.GetYPositionFromKey(keyPosition) == 0)
                    {
                        currentAcessPowerJump++;
                    }
                }
                enemiesDicoReachable.Add(keyPosition, enemiesDicoNotReachable[keyPosition]);
                // Only the ground branch draws the debug square; flying enemies made reachable are
                // not shown.
                if (Logger.CanDebugLogGenerationGo(DebugLogGo.EnemyReachable))
                {
                    Logger.DisplayDebugColorSquare(DebugLogGo.EnemyReachable, floor, IntPosition.GetIntPositionFromKey(keyPosition), Color.white, 0.5f, 0.5f, String.Empty, 0.5f, 1, "DebugViewFront", false);
                }
            }
            else
            {
                Debug.LogError("Enemy already reachable : " + enemiesDicoNotReachable[keyPosition].name);
            }
            // The entry is removed even when the key was already reachable, so after this call the
            // key is never in both dictionaries.
            enemiesDicoNotReachable.Remove(keyPosition);
        }
        else if(enemiesFlyingDicoNotReachable.ContainsKey(keyPosition))
        {
            if (!enemiesDicoReachable.ContainsKey(keyPosition))
            {
                if (enemiesFlyingDicoNotReachable[keyPosition].GetComponent<Enemy>().IsPowerJumpEnemy())
                {
                    isPossiblePowerJump = true;
                    if (IntPosition.GetYPositionFromKey(keyPosition) == 0)
                    {
                        currentAcessPowerJump++;
                    }
                }
                enemiesDicoReachable.Add(keyPosition, enemiesFlyingDicoNotReachable[keyPosition]);
            }
            else
            {
                Debug.LogError("Enemy already reachable : " + enemiesFlyingDicoNotReachable[keyPosition].name, enemiesFlyingDicoNotReachable[keyPosition]);
            }
            enemiesFlyingDicoNotReachable.Remove(keyPosition);
        }
        return isPossiblePowerJump;
    }

    /// <summary>
    /// Unlike GetEnemyGoAtPosition, each dictionary is null-checked, so this can be called before
    /// InitializeData and then returns false.
    /// </summary>
    public bool IsThereEnemyPosition(string keyPosition)
    {
        if (enemiesDicoNotReachable != null && enemiesDicoNotReachable.ContainsKey(keyPosition))
            return true;
        if (enemiesFlyingDicoNotReachable != null && enemiesFlyingDicoNotReachable.ContainsKey(keyPosition))
            return true;
        return enemiesDicoReachable != null && enemiesDicoReachable.ContainsKey(keyPosition);
    }
    #endregion

    #region Generate Enemy
    /// <summary>
    /// Places one power-jump enemy at a fixed spot chosen by floor index, for floors 1 to 4. The
    /// difficulty limit is the floor maximum minus a fraction of it: a maximum of 10 with
    /// percentCoefMinDiffPowerJump 0.3 gives 7.
    /// </summary>
    public void GenerateTutorialEnemies()
    {
        float maxDifficultyFloor = CurrentRuleEnemy.GetMaxDiffciultyInFloor(floor.indexFloor);
        float diffLimit = maxDifficultyFloor - maxDifficultyFloor * CurrentRuleEnemy.percentCoefMinDiffPowerJump;
        string enemyName = CurrentRuleEnemy.GetRandomAllowedEnemy(floor.indexFloor, diffLimit);
        int posX = 0;
        int posY = 0;
        switch (floor.indexFloor)
        {
            case 1:
                posX = (floor.endX - floor.startX) / 2 + 1;
                posY = 2;
                break;
            case 2:
                posX = floor.endX - 2;
                posY = 3;
                break;
            case 3:
                // Floor 3 leaves posY at 0, so PlaceEnemy also makes this enemy reachable right
                // away.
                posX = (floor.endX - floor.startX) / 2 + 1;
                break;
            case 4:
                posX = (floor.endX - floor.startX) / 2 + 1;
                posY = 3;
                break;
            default:
                // Any other floor logs an error and falls through with posX and posY still 0, so
                // an enemy is still placed at (0,0).
                Debug.LogError("Tutorial Gen Enemy non traité à l'étage : " + floor.indexFloor);
                break;
        }
        IntPosition enemyPosition = IntPosition.GetIntPositionFromPosition(posX, posY);
        // The position is used directly, with no free-place check and without marking it invalid
        // first, unlike ChoosePlaceForGeneration.
        PlaceEnemy(enemyName, true, enemyPosition);
    }

    /// <summary>
    /// Looks up the ground not-reachable, then reachable, then flying not-reachable dictionaries
    /// and returns the first match, or null. The reachable dictionary is read without a null check.
    /// </summary>
    public GameObject GetEnemyGoAtPosition(IntPosition position)
    {
        GameObject enemyTo = null;
        if (enemiesDicoNotReachable != null && enemiesDicoNotReachable.ContainsKey(position.keyPosition))
            return enemiesDicoNotReachable[position.keyPosition];
        
        if (enemiesDicoReachable.ContainsKey(position.keyPosition))
            return enemiesDicoReachable[position.keyPosition];

        if (enemiesFlyingDicoNotReachable != null && enemiesFlyingDicoNotReachable.ContainsKey(position.keyPosition))
            return enemiesFlyingDicoNotReachable[position.keyPosition];
        return enemyTo;
    }

    /// <summary>
    /// Spawns floor.nbrPWPlant power plants. Each draws a random index from the reserved
    /// super-block list and removes it; the list is passed by ref so the caller only sees the slots
    /// left over. When the list runs out, a random ground place is chosen with weight 1.
    /// </summary>
    private void GeneratePlant(ref List<int> listPos)
    {
        if (floor.nbrPWPlant > 0)
        {
            int plantNbr = floor.nbrPWPlant;
            GameObject plantObj = floor.Level.CurrentRuleLevel.GetPlantObject(RuleLevel.PlantObject.PowerPlant);
            for (int i = 0; i < plantNbr; i++)
            {
                GameObject plantPrefab = floor.Level.CurrentRuleLevel.GetRandomPlantPrefabFromPriority();
                IntPosition pos = null;
                if(listPos.Count > 0)
                {
                    // The upper bound is exclusive, so rand is always a valid index into listPos.
                    int rand = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listPos.Count);
                    pos = floor.SuperBlocksManager.ChoosePositionFromIndexSB(listPos[rand], RuleObject.EnemySol);
                    listPos.RemoveAt(rand);
                }
                else
                {
                    pos = floor.SuperBlocksManager.ChooseRandomPlace(RuleObject.EnemySol, ref canContinueGen, 1f);
                }

                // canContinueGen can only turn false on the random-place branch; once it does,
                // later iterations skip placement instead of breaking out of the loop.
                if (canContinueGen)
                {
                    if(pos != null)
                    {
                        GameObject plant = CurrentRuleEnemy.GenerateEnemy(floor.indexFloor, plantPrefab, floor.enemyContainer, true, plantObj, pos, ref currentIndexSortingLayer);
                        if(plant != null)
                        {
                            // The place is marked invalid before AddEnemiesFloor also locks the
                            // cells around the plant, and the super-block data is refreshed only
                            // after both.
                            floor.SuperBlocksManager.SetPlaceNotValid(pos, RuleObject.EnemySol, true);
                            AddEnemiesFloor(plant, pos);
                            if (pos.yPosition == 0)
                            {
                                AddAsReachable(pos.keyPosition);
                            }
                            floor.SuperBlocksManager.UpdateDataSuperBlocks();
                        }
                    }
                    else
                    {
                        Debug.LogError("BIG ERROR - POWER PLANT NOT GENERATED !");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Generates every enemy of the floor in a fixed order: plants, then power-jump enemies, then
    /// per-floor enemy counts, then parallel ground enemies and parallel air enemies. Enough
    /// super-block slots are reserved up front for both plants and power-jump enemies.
    /// </summary>
    public void GeneratePWJumpEnemies()
    {
        List<int> reserveConsumeSB = floor.SuperBlocksManager.ProcessPowerKeyReparition(floor.nbrPWJump + floor.nbrPWPlant);
        GeneratePlant(ref reserveConsumeSB);

        int pwJumpNbr = floor.nbrPWJump;

        // Reset after GeneratePlant, so a full floor hit while placing plants does not stop the
        // power-jump pass.
        canContinueGen = true;
        currentIndexSortingLayer = 1;
        if (CurrentRuleEnemy.enemiesByFloor != null && CurrentRuleEnemy.enemiesByFloor.Count > 0)
        {
            float maxDifficultyFloor = CurrentRuleEnemy.GetMaxDiffciultyInFloor(floor.indexFloor);
            // Same limit formula as GenerateTutorialEnemies; the loop below drops it to 0 if no
            // enemy matches it.
            float diffLimit = maxDifficultyFloor - maxDifficultyFloor * CurrentRuleEnemy.percentCoefMinDiffPowerJump;
            // Version only diff
            for (int i = 0; i < pwJumpNbr; i++)
            {
                string enemyName = CurrentRuleEnemy.GetRandomAllowedEnemy(floor.indexFloor, diffLimit);
                if (!String.IsNullOrEmpty(enemyName))
                {
                    IntPosition ipos = null;
                    // A leftover reserved slot is turned into a concrete position using the air or
                    // ground rule of the chosen enemy. Once the reserve is used up, ipos stays
                    // null and ChoosePlaceForGeneration picks a random place.
                    if(reserveConsumeSB.Count > 0)
                    {
                        int rand = RandomToolUtil.GenBetweenTwoValueIntExclude(0, reserveConsumeSB.Count);
                        RuleObject ro = CurrentRuleEnemy.IsFlyingEnemy(enemyName) ? RuleObject.EnemyAir : RuleObject.EnemySol;
                        ipos = floor.SuperBlocksManager.ChoosePositionFromIndexSB(reserveConsumeSB[rand], ro);
                        reserveConsumeSB.RemoveAt(rand);
                    }
                    // havetoforce is true, so a null random place is retried instead of skipped.
                    ChoosePlaceForGeneration(enemyName, 1, true, true, ipos);
                }
                else
                {
                    // On the first failure the limit drops to 0 and i-- repeats the same
                    // iteration; a second failure at 0 logs an error and ends the pass, leaving
                    // the rest of the power-jump enemies unplaced.
                    if (diffLimit != 0)
                    {
                        diffLimit = 0;
                        i--;
                    }
                    else
                    {
                        Debug.LogError("PAS ASSER D'ENNEMI POUR LES POWERS JUMP !!! Floor : " + floor.indexFloor);
                        break;
                    }
                }
            }

            // Assumes enemiesByFloor has an entry for this floor index; each value is the number
            // of that enemy to place.
            foreach (string enemyName in CurrentRuleEnemy.enemiesByFloor[floor.indexFloor].Keys)
            {
                if (canContinueGen)
                {
                    ChoosePlaceForGeneration(enemyName, CurrentRuleEnemy.enemiesByFloor[floor.indexFloor][enemyName], false);
                }
                else
                {
                    Debug.LogWarning("END GENERATION : Floor Full ! ENEMY");
                    break;
                }
            }

            if (CurrentRuleEnemy.nbrParallelEnemySolByFloor != null && CurrentRuleEnemy.nbrParallelEnemySolByFloor.ContainsKey(floor.indexFloor))
            {
                int nbrByFloor = CurrentRuleEnemy.nbrParallelEnemySolByFloor[floor.indexFloor];
                string parallelName = CurrentRuleEnemy.parallelEnemySol.name;
                for (int i = 0; i < nbrByFloor; i++)
                {
                    // The prefab is passed explicitly, so PlaceEnemy spawns from it instead of
                    // looking the enemy up by name.
                    ChoosePlaceForGeneration(parallelName, 1, false, false, null, CurrentRuleEnemy.parallelEnemySol);
                }
            }

            if (CurrentRuleEnemy.nbrParallelEnemyAirByFloor != null && CurrentRuleEnemy.nbrParallelEnemyAirByFloor.ContainsKey(floor.indexFloor))
            {
                int nbrByFloor = CurrentRuleEnemy.nbrParallelEnemyAirByFloor[floor.indexFloor];
                string parallelName = CurrentRuleEnemy.parallelEnemyAir.name;
                for (int i = 0; i < nbrByFloor; i++)
                {
                    ChoosePlaceForGeneration(parallelName, 1, false, false, null, CurrentRuleEnemy.parallelEnemyAir);
                }
            }
        }
        else
        {
            Debug.LogError("Il n'y a pas de Type d'ennemies dans le Level !!!");
        }
    }

    /// <summary>
    /// Places nbrEnemy copies of an enemy. Each copy uses choosenPos when given, otherwise a random
    /// place weighted by the enemy's difficulty. A found place is marked invalid and the
    /// super-block data refreshed before PlaceEnemy runs. The loop stops as soon as canContinueGen
    /// turns false.
    /// </summary>
    public void ChoosePlaceForGeneration(string enemyName, int nbrEnemy, bool isPowerJumpEnemy, bool havetoforce = false, IntPosition choosenPos = null, GameObject prefabEnemy = null)
    {
        for (int i = 0; i < nbrEnemy; i++)
        {
            // When choosenPos is not null every iteration reuses it, so callers pass it only with
            // nbrEnemy 1.
            IntPosition enemyPosition = choosenPos;

            RuleObject ro = CurrentRuleEnemy.IsFlyingEnemy(enemyName) ? 
                RuleObject.EnemyAir : RuleObject.EnemySol;

            if(enemyPosition == null)
                enemyPosition = floor.SuperBlocksManager.ChooseRandomPlace(ro, ref canContinueGen, CurrentRuleEnemy.GetDiffcultyEnemy(enemyName));
            
            if (canContinueGen)
            {
                if (enemyPosition != null)
                {
                    floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition, ro, true);
                    floor.SuperBlocksManager.UpdateDataSuperBlocks();

                    PlaceEnemy(enemyName, isPowerJumpEnemy, enemyPosition, prefabEnemy);
                }
                else
                {
                    // With havetoforce, i-- repeats this copy, so the loop keeps drawing random
                    // places until one is found or canContinueGen turns false. Without it the copy
                    // is silently skipped.
                    if(havetoforce)
                    {
                        Debug.LogError("[PlaceEnemy] ENNEMY NON PLACER !!!!!!");
                        i--;
                    }
                }
                floor.SuperBlocksManager.UpdateDataSuperBlocks();
            }
            else
            {
                Debug.LogWarning("END GENERATION : Floor Full ! ENEMY");
                break;
            }
        }
    }

    /// <summary>
    /// Invalidates cells around an enemy for later placements: lockOnSide cells to the left and
    /// right on the same row, then the six diagonal and vertical neighbours. With lockOnSide 2,
    /// four side cells are blocked, plus the six neighbours.
    /// </summary>
    private void LockAroundEnemy(IntPosition enemyPosition, RuleObject typeEnemy, int lockOnSide)
    {
        // On bloque les cotés
        for (int x = 1; x <= lockOnSide; x++)
        {
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.Left, x, 1), typeEnemy, false);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.Right, x, 1), typeEnemy, false);
        }

        // Only ground enemies pass the extra EnemySol argument to SetPlaceNotValid; air enemies
        // use the shorter overload.
        if (typeEnemy == RuleObject.EnemySol)
        {
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.LeftTop, 1, 1), RuleObject.EnemySol, false, RuleObject.EnemySol);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.Top, 1, 1), RuleObject.EnemySol, false, RuleObject.EnemySol);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.TopRight, 1, 1), RuleObject.EnemySol, false, RuleObject.EnemySol);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.BottomLeft, 1, 1), RuleObject.EnemySol, false, RuleObject.EnemySol);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.Bottom, 1, 1), RuleObject.EnemySol, false, RuleObject.EnemySol);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.RightBottom, 1, 1), RuleObject.EnemySol, false, RuleObject.EnemySol);
        }
        else
        {
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.LeftTop, 1, 1), RuleObject.EnemyAir, false);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.Top, 1, 1), RuleObject.EnemyAir, false);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.TopRight, 1, 1), RuleObject.EnemyAir, false);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.BottomLeft, 1, 1), RuleObject.EnemyAir, false);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.Bottom, 1, 1), RuleObject.EnemyAir, false);
            floor.SuperBlocksManager.SetPlaceNotValid(enemyPosition.GetCopyFromDirection(Direction.RightBottom, 1, 1), RuleObject.EnemyAir, false);
        }
    }

    /// <summary>
    /// Spawns the enemy by name, or from prefabEnemy when one is given, and registers it. If
    /// GenerateEnemy returns null nothing is registered, but any place the caller already marked
    /// invalid stays invalid.
    /// </summary>
    public void PlaceEnemy(string enemyName, bool isPowerJumpEnemy, IntPosition enemyPosition, GameObject prefabEnemy = null)
    {
        GameObject enemy = null;
        if (prefabEnemy == null)
        {
            enemy = CurrentRuleEnemy.GenerateEnemy(floor.indexFloor, enemyName, floor.enemyContainer, isPowerJumpEnemy, enemyPosition, ref currentIndexSortingLayer);
        }
        else
        {
            enemy = CurrentRuleEnemy.GenerateEnemy(floor.indexFloor, prefabEnemy, floor.enemyContainer, isPowerJumpEnemy, (GameObject)null, enemyPosition, ref currentIndexSortingLayer);
        }
        if(enemy != null)
        {
            AddEnemiesFloor(enemy, enemyPosition);
            // Row 0 enemies are reachable from the start; enemies on other rows stay in the
            // not-reachable dictionaries until something calls AddAsReachable.
            if (enemyPosition.yPosition == 0)
            {
                AddAsReachable(enemyPosition.keyPosition);
            }
        }
    }
    #endregion

    #region Generate Move Enemy
    /// <summary>
    /// Builds a path for every moving enemy registered on the floor. The path list starts with the
    /// enemy's actual world position, then each of its move behaviors is processed in turn. The
    /// list is cleared only once per enemy, so a second behavior on the same enemy starts from
    /// whatever the first one left.
    /// </summary>
    public void GenerateEnemyWay()
    {
        List<IntPosition> posList = new List<IntPosition>();

        foreach (string key in floor.Enemies.enemiesDicoMoveEntity.Keys)
        {
            IntPosition originPos = IntPosition.GetIntPositionFromKey(key);
            GameObject enemyGo = floor.Enemies.enemiesDicoMoveEntity[key];

            posList.Clear();
            posList.Add(IntPosition.GetIntPositionFromVector2(enemyGo.transform.position));

            Enemy enemy = enemyGo.GetComponent<Enemy>();

            List<Move_Behavior1> listMoveBehav = enemy.GetBehaviorsByType<Move_Behavior1>();
            foreach (Move_Behavior1 move in listMoveBehav)
            {
                ProcessMove(move, originPos, ref posList, enemy.isFlyEntity);
            }
        }
    }

    /// <summary>
    /// Dispatches on the behavior's concrete type: jump and climb behaviors use their own
    /// processing, circular flyers get their default movement and no trajectory, and every other
    /// behavior walks left and right. The collected positions are then handed to CreateTrajectory.
    /// </summary>
    public void ProcessMove(Move_Behavior1 move, IntPosition originPos, ref List<IntPosition> posList, bool isFlying = false)
    {
        currentMoveProcess = move;
        OnProcessSpecificPlace = null;
        bool doCreateTrajectory = true;
        if (move is MoveJump_Behavior1)
        {
            ProcessMoveJump(ref posList, originPos);
        }
        else if(move is MoveStraightClimb_Behavior)
        {
            ProcessMoveClimb(ref posList, originPos);
        }
        else if(move is MoveFlyCircular_Behavior)
        {
            move.InitDefaultMovement();
            doCreateTrajectory = false;
        }
        else
        {
            ProcessMoveStraight(ref posList, originPos, isFlying);
        }
        if(doCreateTrajectory)
            move.CreateTrajectory(posList, null, true);
    }

    /// <summary>
    /// Resolves a cell to the world-snapped position of its square. With a square type it uses the
    /// origin square of that type, otherwise the platform square at nextKey. Returns false, leaving
    /// pos unchanged, when no platform square exists.
    /// </summary>
    public bool GetPosition(ref IntPosition pos, IntPosition nextKey, SquareType sqt = null)
    {
        if (sqt != null)
        {
            pos = IntPosition.GetIntPositionFromVector2(sqt.originSquare.transform.position);
        }
        else
        {
            GameObject sq = floor.Plaforms.GetSquarePlatform(nextKey.keyPosition, false);
            if (sq != null)
            {
                pos = IntPosition.GetIntPositionFromVector2(sq.transform.position);
            }
            else
            {
                Debug.LogError("Generate Move - GetPosition - NO SQUARE POSITION !!! key : " + pos.keyPosition, currentMoveProcess.gameObject);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Collects walkable cells to the left and right of originPos. With an unbounded move (-1) it
    /// scans all of the right side, then all of the left, until each is blocked. Otherwise it
    /// alternates left and right, and every attempt, even a blocked one, uses up one move.
    /// </summary>
    private void ProcessMoveStraight(ref List<IntPosition> posList, IntPosition originPos, bool isFlying = false)
    {
        if (currentMoveProcess.nbrMaxMove == -1)
        {
            if (!isFlying)
            {
                posList.AddRange(ParseSolMoveSquareInDirection(originPos, Direction.Right));
                posList.AddRange(ParseSolMoveSquareInDirection(originPos, Direction.Left));
            }
            else
            {
                posList.AddRange(ParseFlyMoveSquareInDirection(originPos, Direction.Right));
                posList.AddRange(ParseFlyMoveSquareInDirection(originPos, Direction.Left));
            }
        }
        else
        {
            // Example with nbrMaxMove 3 and both sides open: left 1 (budget 2), right 1 (budget
            // 1), left 2 (budget 0), so the list gains those three cells in that order.
            int newCurrentValue = currentMoveProcess.nbrMaxMove;
            int xLeft = 1;
            int xRight = 1;
            bool canPlaceLeft = true;
            bool canPlaceRight = true;
            if (!isFlying)
            {
                while (newCurrentValue > 0 && (canPlaceLeft || canPlaceRight))
                {
                    if (canPlaceLeft)
                    {
                        canPlaceLeft = GetPlaceSolMoveSquareInDirection(ref posList, originPos, Direction.Left, xLeft);
                        xLeft++;
                        newCurrentValue--;
                    }
                    if (canPlaceRight)
                    {
                        canPlaceRight = GetPlaceSolMoveSquareInDirection(ref posList, originPos, Direction.Right, xRight);
                        xRight++;
                        newCurrentValue--;
                    }
                }
            }
            else
            {
                while (newCurrentValue > 0 && (canPlaceLeft || canPlaceRight))
                {
                    if (canPlaceLeft)
                    {
                        canPlaceLeft = GetPlaceFlyMoveSquareInDirection(ref posList, originPos, Direction.Left, xLeft);
                        xLeft++;
                        newCurrentValue--;
                    }
                    if (canPlaceRight)
                    {
                        canPlaceRight = GetPlaceFlyMoveSquareInDirection(ref posList, originPos, Direction.Right, xRight);
                        xRight++;
                        newCurrentValue--;
                    }
                }
            }
        }
        // The count includes the start position added by GenerateEnemyWay, so this warns when not
        // one neighbour cell was found.
        if(currentMoveProcess.nbrMinMove != -1 && posList.Count < 2)
        {
            Debug.LogWarning("Enemy Move Need More Trajectory, count : " + posList.Count + " need " + currentMoveProcess.nbrMinMove, currentMoveProcess.gameObject);
        }
    }

    #region SOL SQUARES
    /// <summary>
    /// Scans outward one cell at a time until GetPlaceSolMoveSquareInDirection fails, so the result
    /// holds only the unbroken run of walkable cells next to originPos.
    /// </summary>
    private List<IntPosition> ParseSolMoveSquareInDirection(IntPosition originPos, Direction dir)
    {
        bool canContinue = true;
        List<IntPosition> posList = new List<IntPosition>();
        int x = 1;
        while(canContinue)
        {
            canContinue = GetPlaceSolMoveSquareInDirection(ref posList, originPos, dir, x);
            x++;
        }
        return posList;
    }

    /// <summary>
    /// Adds the cell value steps away in dir if a ground enemy can stand there, and returns whether
    /// it did. The cell must not hold a solid platform or be a Wall or Specifics square. The cell
    /// below must be a solid or one-way platform, an error square or a wall.
    /// </summary>
    private bool GetPlaceSolMoveSquareInDirection(ref List<IntPosition> posList, IntPosition originPos, Direction dir, int value)
    {
        bool canContinue = false;
        IntPosition tmpPos = originPos.GetCopyFromDirection(dir, value, 1);
        SquareType sqt = floor.SuperBlocksManager.GetSquareType(tmpPos.keyPosition);

        if (sqt == null || (sqt != null && (sqt.ruleObjectContains != RuleObject.PlatformSolid)))
        {
            if (floor.Plaforms.IsNotSquareType(tmpPos.keyPosition, Sprite_Dico.Wall, Sprite_Dico.Specifics))
            {
                IntPosition groundPos = tmpPos.GetCopyFromDirection(Direction.Bottom, 1, 1);
                SquareType groundSqt = floor.SuperBlocksManager.GetSquareType(groundPos.keyPosition);
                if ((groundSqt != null && (groundSqt.ruleObjectContains == RuleObject.PlatformSolid || groundSqt.ruleObjectContains == RuleObject.PlatformOneWay))
                    || (floor.Plaforms.IsError(groundPos.keyPosition) || floor.Plaforms.IsSquareType(Sprite_Dico.Error, groundPos.keyPosition) || floor.Plaforms.IsSquareType(Sprite_Dico.Wall, groundPos.keyPosition)))
                {
                    IntPosition pos = tmpPos;
                    if (GetPosition(ref pos, tmpPos, sqt))
                    {
                        if (OnProcessSpecificPlace != null)
                        {
                            // Lets jump processing record the free height above this cell, using
                            // the scanned cell and its snapped position.
                            OnProcessSpecificPlace(tmpPos, pos, sqt);
                        }
                        posList.Add(pos);
                        canContinue = true;
                    }
                    else
                    {
                        canContinue = false;
                    }
                }
            }
        }
        return canContinue;
    }
    #endregion

    #region FLY SQUARES
    /// <summary>
    /// Same outward scan as the ground version but without the ground check, so flying paths can
    /// cross gaps.
    /// </summary>
    private List<IntPosition> ParseFlyMoveSquareInDirection(IntPosition originPos, Direction dir)
    {
        bool canContinue = true;
        List<IntPosition> posList = new List<IntPosition>();
        int x = 1;
        while (canContinue)
        {
            canContinue = GetPlaceFlyMoveSquareInDirection(ref posList, originPos, dir, x);
            x++;
        }
        return posList;
    }

    /// <summary>
    /// Same cell test as GetPlaceSolMoveSquareInDirection minus the requirement for ground below.
    /// </summary>
    private bool GetPlaceFlyMoveSquareInDirection(ref List<IntPosition> posList, IntPosition originPos, Direction dir, int value)
    {
        bool canContinue = false;
        IntPosition tmpPos = originPos.GetCopyFromDirection(dir, value, 1);
        SquareType sqt = floor.SuperBlocksManager.GetSquareType(tmpPos.keyPosition);

        if (sqt == null || (sqt != null && (sqt.ruleObjectContains != RuleObject.PlatformSolid)))
        {
            if (floor.Plaforms.IsNotSquareType(tmpPos.keyPosition, Sprite_Dico.Wall, Sprite_Dico.Specifics))
            {
                IntPosition pos = tmpPos;
                if (GetPosition(ref pos, tmpPos, sqt))
                {
                    if (OnProcessSpecificPlace != null)
                    {
                        OnProcessSpecificPlace(tmpPos, pos, sqt);
                    }
                    posList.Add(pos);
                    canContinue = true;
                }
                else
                {
                    canContinue = false;
                }
            }
        }
        return canContinue;
    }
    #endregion

    /* LINEAR MOVE JUMP */
    private void ProcessMoveJump(ref List<IntPosition> posList, IntPosition originPos)
    {
        // The callback runs once for the start cell, with posList[0] as its snapped position,
        // before the straight walk calls it for every other cell. This relies on posList already
        // holding the start position.
        OnProcessSpecificPlace = ProcessSpecificPlaceMoveJump;
        OnProcessSpecificPlace(originPos, posList[0]);
        ProcessMoveStraight(ref posList, originPos);
    }

    /// <summary>
    /// Records for a path cell the first blocked offset above it, up to the jump height. With the
    /// cell at y 2 and jumpHeight 3, offsets 1, 2 and 3 are checked. A negative height checks
    /// downward. Nothing is recorded when every checked cell is free.
    /// </summary>
    private void ProcessSpecificPlaceMoveJump(params object[] args)
    {
        if (currentMoveProcess is MoveJump_Behavior1)
        {
            MoveJump_Behavior1 jumpMove = (MoveJump_Behavior1)currentMoveProcess;
            IntPosition prevPos = (IntPosition)args[0];
            IntPosition nextPosKey = (IntPosition)args[1];
            // The third argument is optional because the start-cell call passes only two.
            SquareType sqt = args.Length > 2 && args[2] != null ? (SquareType)args[2] : null;

            float moveHeight = jumpMove.jumpHeight;
            int sign = (int)Mathf.Sign(moveHeight);
            int maxYPosToReach = (int)(Math.Abs(prevPos.yPosition) + Math.Abs(moveHeight));
            int originPosY = prevPos.yPosition + 1;
            for (int i = originPosY; i <= maxYPosToReach; i++)
            {
                int y = sign * (i - (int)Math.Abs(prevPos.yPosition));
                string tmpKey = prevPos.GetKeyWithAdd(0, y);
                // The first offset that has a solid square type, or whose cell IsNotSquareType
                // rejects for Sol, Wall and Specifics, is stored and the scan stops.
                if ((sqt != null && sqt.ruleObjectContains == RuleObject.PlatformSolid) ||
                    !floor.Plaforms.IsNotSquareType(tmpKey, Sprite_Dico.Sol, Sprite_Dico.Wall, Sprite_Dico.Specifics))
                {
                    jumpMove.AddSpecificKeyProperties(nextPosKey.keyPosition, y);
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// If the cell below the enemy belongs to a set whose platform rule starts with a solid
    /// platform, the path is rebuilt around that block: the start position is dropped and the cells
    /// touching its top, bottom, left and right faces are collected in that order. Otherwise the
    /// behavior is flagged as not climbing and walks like a straight mover.
    /// </summary>
    private void ProcessMoveClimb(ref List<IntPosition> posList, IntPosition originPos)
    {
        IntPosition nextNode = originPos.GetCopyFromDirection(Direction.Bottom, 1, 1);
        SquareType nextNodeSqt = floor.SuperBlocksManager.GetSquareType(nextNode);
        SetSquareType nodeContent = nextNodeSqt != null ? nextNodeSqt.GetOwnedSet() : null;
        if (nodeContent != null && nodeContent.rulePlatform.IsStartRuleObject(RuleObject.PlatformSolid))
        {
            posList.Clear();
            OnProcessSpecificPlace = ProcessSpecificPlaceMoveClimb;
            RuleObject ro = RuleObject.PlatformSolid;

            ParseSquare(ref posList, nodeContent, Direction.Top, ro);
            ParseSquare(ref posList, nodeContent, Direction.Bottom, ro);
            ParseSquare(ref posList, nodeContent, Direction.Left, ro);
            ParseSquare(ref posList, nodeContent, Direction.Right, ro);
        }
        else
        {
            // The cast holds because ProcessMove sends only MoveStraightClimb_Behavior instances
            // here.
            MoveStraightClimb_Behavior isClimber = (MoveStraightClimb_Behavior)currentMoveProcess;
            isClimber.SetIsClimber(false);
            ProcessMoveStraight(ref posList, originPos);
        }
    }

    /// <summary>
    /// For each square of the set facing dir with the given rule, takes the cell one step outward
    /// and adds its snapped position. The callback receives the opposite direction, which points
    /// back toward the block.
    /// </summary>
    private void ParseSquare(ref List<IntPosition> posList, SetSquareType setSquare, Direction dir, RuleObject ruleObject)
    {
        Direction contraryDir = IntPosition.GetOppositeDirection(dir);
        List<SquareType> squaresList = setSquare.GetAllSquareWithDirAndRuleObject(dir, ruleObject);
        if (squaresList != null)
        {
            foreach (SquareType squareNode in squaresList)
            {
                IntPosition squarePos = squareNode.position.GetCopyFromDirection(dir, 1, 1);
                SquareType sqt = floor.SuperBlocksManager.GetSquareType(squarePos.keyPosition);

                IntPosition pos = squarePos;
                // Cells on row -1 are skipped and get no path entry.
                if (squarePos.yPosition != -1)
                {
                    if (GetPosition(ref pos, squarePos, sqt))
                    {
                        posList.Add(pos);
                        if (OnProcessSpecificPlace != null)
                        {
                            OnProcessSpecificPlace(pos, contraryDir);
                        }
                    }
                }
            }
        }
        else
        {
            Debug.LogError("ParseSquare - There is no direction square : " + dir, currentMoveProcess.gameObject);
        }
    }

    /// <summary>
    /// Stores, for a path cell, the direction pointing back toward the block that the climber holds
    /// on to.
    /// </summary>
    private void ProcessSpecificPlaceMoveClimb(params object[] args)
    {
        if (currentMoveProcess is MoveStraightClimb_Behavior)
        {
            MoveStraightClimb_Behavior climbMove = (MoveStraightClimb_Behavior)currentMoveProcess;
            IntPosition nextPos = (IntPosition)args[0];
            Direction contrDir = (Direction)args[1];
            climbMove.AddSpecificKeyProperties(nextPos.keyPosition, contrDir);
        }
    }
    #endregion
}
