/*
 * Builds a level as a vertical stack of floors, then controls which floors are shown during play.
 * Generation runs in a fixed order. GenerateFloors creates the floors and shares out jump and
 * plant power-ups. GenerateHeightAndWidthFloors sizes each floor in squares and blocs and records
 * the widest row. GenerateGridLevel then creates the floor GameObjects and their grids from those
 * sizes. Counters mark floor 0 at the base, generated floors 1 to endGeneratedFloor, a special
 * floor at startSpecialFloor and hidden challenge floors from startChallenge.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    public Grid globalGrid;
    [HideInInspector]
    public GameObject roofColliderContainer { get; set; }
    public RuleLevel CurrentRuleLevel { get; set; }
    public RuleEnemy CurrentRuleEnemy { get; set; }

    /// <summary>
    /// The keys run from 0 to floor count minus 1, and the floors are also chained through
    /// previousFloor and nextFloor. Several loops index 0 to Count-1, so the keys must stay
    /// contiguous.
    /// </summary>
    public Dictionary<int, Floor> floorDictionnary = new Dictionary<int, Floor>();

    public ChallengesGenerator challenges { get; private set; }

    public Boss Boss { get; set; }

    //Nombre d'etage de la grille
    public int nbrFloorHeigthGrid = 3;

    //Valeurs min ou max de l'étage
    private int minNrLargeurFloor = 3;
    /// <summary>
    /// GenerateHeightAndWidthFloors resets this to 0 and recomputes it as the widest floor scaled
    /// by coefWidthGobalGrid. GenerateGridLevel creates this many bloc columns on every floor.
    /// </summary>
    private int maxNbrLargeurGrid = 6;

    private int minValueHeightFloor = 4;
    private int maxHeightFloor = 6;

    //Nombre de case total : correspond à chacune des cases présente dans les étages de la grille
    private int LEVEL_NBR_TOTAL_SQUARE_HORIZONTAL;
    /// <summary>
    /// This is 1 plus the HeightFloor of every floor from 1 upward; floor 0's height is not added.
    /// </summary>
    private int LEVEL_NBR_TOTAL_SQUARE_VERTICAL;

    public int startSpecialFloor;

    public int endGeneratedFloor;

    public int startChallenge;
    public int nbrFloorChallengeProcessed;

    //Nombre d'etage, pas d'etage generé
    public int nbrFloorChallenge;

    //Etage Actuellement processé
    public int currentFloorChallengeProcessed;

    /// <summary>
    /// When false, UpdateFloorDisplay keeps every floor enabled and varies only the other two
    /// EnableFloor flags.
    /// </summary>
    public bool canUndisplay = true;

    /// <summary>
    /// Scratch sets of floor indexes rebuilt on each display update: the first lists floors to
    /// enable, the second floors whose elements are enabled. AddToActivate and AddToActivateElement
    /// keep them free of duplicates.
    /// </summary>
    private List<int> listToActivate = new List<int>();
    private List<int> listToActivateElement = new List<int>();

    public Level()
    {
    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Writes to the Unity log instead of returning a string, then has each floor log itself.
    /// </summary>
    public void ToString()
    {
        Debug.Log("Level - nombre d'etage : " + nbrFloorHeigthGrid + " minNrLargeurFloor : " + minNrLargeurFloor + " maxNbrLargeurGrid : " + maxNbrLargeurGrid +
            " minValueHeightFloor : " + minValueHeightFloor + " maxHeightFloor : "+ maxHeightFloor + " LEVEL_NBR_TOTAL_SQUARE_HORIZONTAL : " + LEVEL_NBR_TOTAL_SQUARE_HORIZONTAL +
            " LEVEL_NBR_TOTAL_SQUARE_VERTICAL : "+ LEVEL_NBR_TOTAL_SQUARE_VERTICAL);
        foreach (int numFloor in floorDictionnary.Keys)
        {
            floorDictionnary[numFloor].ToString();
        }
    }

    /// <summary>
    /// Clear World / Destroy game object in hierarchy level
    /// </summary>
    public void ClearWorld()
    {

        // Children named Bloc or Square are kept. Unity's Destroy takes effect at the end of the
        // frame, so childCount and the child indexes stay stable during this loop.
        for (int i = 0; i < this.transform.childCount; i++)
        {
            if (this.transform.GetChild(i).name != "Bloc" && this.transform.GetChild(i).name != "Square")
            {
                Destroy(this.transform.GetChild(i).gameObject);
            }
        }

        // Only the dictionary is emptied; counters such as startSpecialFloor keep their values
        // until the next GenerateFloors.
        floorDictionnary.Clear();
    }

    public void GenerateLevelChallenge()
    {
        Logger.DebugLogGeneration(PhaseGeneration.Global, "// ** ================ PHASE DE GENERATION : cmd => Challenge ");
        // SetChallengeDataContainer must be called first; otherwise challenges is null and this
        // call throws.
        challenges.GenerateChallenges();
    }


    /// <summary>
    /// Generate floors
    /// </summary>
    public void GenerateFloors(RuleLevel ruleLevel)
    {
        CurrentRuleLevel = ruleLevel;
        // Worked example with nombreEtage 3. The grid starts at 4 floors (floor 0 plus three
        // generated), with startSpecialFloor 4 and endGeneratedFloor 3. A boss raises these to
        // grid 5 and special floor 5. An exit adds one more floor and sets startChallenge to 6.
        // Two hidden challenges then make 8 floors, indexes 0 to 7.
        nbrFloorHeigthGrid = CurrentRuleLevel.nombreEtage + 1;

        startSpecialFloor = nbrFloorHeigthGrid;
        endGeneratedFloor = startSpecialFloor - 1;

        if (ruleLevel.ThereIsBoss())
        {
            nbrFloorHeigthGrid++;
            //Start Special floor is the Boss Floor
            startSpecialFloor++;
        }

        //If exit : start challenge floor is after
        if (ruleLevel.thereIsExitDoor)
        {
            nbrFloorHeigthGrid++;
            this.currentFloorChallengeProcessed = this.startChallenge = startSpecialFloor + 1;
        }
        //Else start relative to start special floor
        else
        {
            this.currentFloorChallengeProcessed = this.startChallenge = startSpecialFloor;
        }

        // Challenge floors are counted only if a generator was set before this call. The fixed
        // count and the working counter start equal.
        this.nbrFloorChallenge = this.nbrFloorChallengeProcessed = (challenges == null) ? 0 : challenges.GetNbrHiddenChallenge();
        nbrFloorHeigthGrid += this.nbrFloorChallengeProcessed;

        int valuePowerSet = CurrentRuleLevel.nombrePwJump;
        int valuePowerPlantSet = CurrentRuleLevel.nombrePwPlante;

        // Tracks the largest random jump draw on any floor, which is passed to the redistribution
        // step.
        int maxValuePowerAleatoireSet = 0;

        // Floor 0 gets no power-ups and starts the chain; each later floor is linked to the one
        // before it.
        Floor firstFloor = new Floor(0, this);
        floorDictionnary.Add(0, firstFloor);

        Floor currentFloor = firstFloor;
        // True when the jump settings cannot drive a random draw: no jumps, no per-floor maximum,
        // or a minimum above the maximum. True selects the even split below.
        bool isValuesSettedInLevel = CurrentRuleLevel.nombrePwJump <= 0 || CurrentRuleLevel.maxPwJumpParEtage <= 0 || CurrentRuleLevel.minPwJumpParEtage > CurrentRuleLevel.maxPwJumpParEtage;
        for (int numFloor = 1; numFloor < this.nbrFloorHeigthGrid; numFloor++)
        {
            int nbrPWJumpToSet = 0;
            int nbrPWPlantToSet = 0;
            // Only generated floors receive power-ups; floors above endGeneratedFloor keep zero.
            if (numFloor <= endGeneratedFloor)
            {
                if (isValuesSettedInLevel)
                {
                    // The even split is truncated and capped: 10 jumps over 3 floors gives 3 each,
                    // while 20 over 3 gives 6, capped to 5.
                    nbrPWJumpToSet = (int)((float)valuePowerSet / (float)ruleLevel.nombreEtage);
                    //At couldron we got 5 maximum value by floor
                    if (nbrPWJumpToSet > 5)
                    {
                        nbrPWJumpToSet = 5;
                    }
                }
                else
                {
                    // Unity's integer Random.Range excludes the maximum, so draws run from min to
                    // max minus 1. Each draw is taken off the remaining total.
                    nbrPWJumpToSet = UnityEngine.Random.Range(CurrentRuleLevel.minPwJumpParEtage, CurrentRuleLevel.maxPwJumpParEtage);
                    valuePowerSet -= nbrPWJumpToSet;
                }

                if (maxValuePowerAleatoireSet < nbrPWJumpToSet)
                {
                    maxValuePowerAleatoireSet = nbrPWJumpToSet;
                }

                // Plants always use the even split: 12 plants over 3 floors gives 4 per floor, and
                // any result over 5 is capped.
                nbrPWPlantToSet = (int)((float)valuePowerPlantSet / (float)ruleLevel.nombreEtage);

                if (nbrPWPlantToSet > 5)
                {
                    nbrPWPlantToSet = 5;
                }
            }
            Floor floor = new Floor(numFloor, this);
            floor.nbrPWJump = nbrPWJumpToSet;
            floor.nbrPWPlant = nbrPWPlantToSet;

            //LIST
            currentFloor.nextFloor = floor;
            floor.previousFloor = currentFloor;
            currentFloor = floor;
            floorDictionnary.Add(numFloor, floor);
        }

        if (!isValuesSettedInLevel)
        {
            // Only after random draws, the remaining jump total, the largest draw and the top
            // floor index go to RandomToolUtil for the NbrPWJump property.
            RandomToolUtil.RedistriuteProperties(Floor.Floor_Properties.NbrPWJump, valuePowerSet, maxValuePowerAleatoireSet, floorDictionnary, floorDictionnary.Count - 1);
        }

        // Each call creates a new container under the level, placed at its local origin.
        roofColliderContainer = new GameObject("RoofColliderContainer");
        roofColliderContainer.transform.parent = transform;
        roofColliderContainer.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Generate height and width level
    /// </summary>
    /// <param name="ruleEnemy"></param>
    public void GenerateHeightAndWidthFloors(RuleEnemy ruleEnemy)
    {
        CurrentRuleEnemy = ruleEnemy;
        maxNbrLargeurGrid = 0;
        //1 corresponds to the last floor
        LEVEL_NBR_TOTAL_SQUARE_VERTICAL = 1;

        // Floor 0 is not sized here. A floor that is neither generated nor at or above
        // startSpecialFloor keeps the defaults of 7 squares high and 5 blocs wide. Such a floor
        // exists at endGeneratedFloor + 1 when there is a boss.
        for (int numFloor = 1; numFloor < nbrFloorHeigthGrid; numFloor++)
        {
            int nbrSquareHeight = 7;
            int nbrBloc = 5;
            Floor floor = floorDictionnary[numFloor];
            //Calculate nbr bloc pour power widthFloor
            if (numFloor <= endGeneratedFloor)
            {
                // The height is at least the power-up count and at least nbrSquareHeightByFloor.
                // It then grows by height times a random draw, truncated: a draw of 0.25 turns 8
                // into 10.
                nbrSquareHeight = floor.nbrPWJump + floor.nbrPWPlant;
                if (nbrSquareHeight < CurrentRuleLevel.nbrSquareHeightByFloor)
                {
                    nbrSquareHeight = CurrentRuleLevel.nbrSquareHeightByFloor;
                }

                if (CurrentRuleLevel.maxRandomHeightAdd > 0 && CurrentRuleLevel.minRandomHeightAdd < CurrentRuleLevel.maxRandomHeightAdd)
                {
                    nbrSquareHeight += (int)(nbrSquareHeight * UnityEngine.Random.Range(CurrentRuleLevel.minRandomHeightAdd, CurrentRuleLevel.maxRandomHeightAdd));
                }
            }
            else if (numFloor == startSpecialFloor)
            {
                if (CurrentRuleLevel.ThereIsBoss())
                {
                    nbrSquareHeight = 9;
                }
                else
                {
                    nbrSquareHeight = 7;
                }
            }
            else if (numFloor > startSpecialFloor)
            {
                nbrSquareHeight = 9;
            }

            int nbrTotalSquareSpriteInResulteHeight = floor.nbrPWJump + floor.nbrPWPlant;
            // Keeps the height strictly above the power-up count: 9 power-ups at height 9 gives 9
            // + (9 - 9 + 1) = 10.
            if (nbrTotalSquareSpriteInResulteHeight >= nbrSquareHeight)
            {
                nbrSquareHeight += nbrTotalSquareSpriteInResulteHeight - nbrSquareHeight + 1;
            }

            // Counts the blocs needed for the height minus one row, rounded up. If
            // LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL were 3, height 10 gives 9 / 3 = 3 blocs, and
            // height 8 gives 2.33, rounded up to 3.
            float nbrBlocHeightByFloatApproximationInBlocHeight = ((float)nbrSquareHeight - 1) / LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
            int nbrBlocHeightByIntApproximationInBLocHeight = (int)nbrBlocHeightByFloatApproximationInBlocHeight;

            if (nbrBlocHeightByFloatApproximationInBlocHeight - nbrBlocHeightByIntApproximationInBLocHeight > 0)
            {
                nbrBlocHeightByIntApproximationInBLocHeight++;
            }

            //Super Blocks Part ---------------------------------------------------
            //useful to know if the last Super block is refer to the first or second square line
            floor.SuperBlocksManager.heightLastSuperBlock = 2;

            // Super blocks pair the blocs and use the unrounded bloc count. 2.33 blocs gives 1.17,
            // so 2 super blocks with fraction 0.17. 3 blocs gives 1.5, so 2 with fraction 0.5.
            // Both cases set heightLastSuperBlock to 1, while 4 blocs gives exactly 2 and leaves
            // it at 2.
            float nbrSuperBlockHeightByFloatApproximation = nbrBlocHeightByFloatApproximationInBlocHeight / 2f;
            int nbrSuperBlockHeightByIntApproximation = (int)nbrSuperBlockHeightByFloatApproximation;

            float modultoSuperBlock = nbrSuperBlockHeightByFloatApproximation - nbrSuperBlockHeightByIntApproximation;
            //Super Block not complete
            if (modultoSuperBlock > 0)
            {
                nbrSuperBlockHeightByIntApproximation++;
                //Si il y a au dessus de 0.5 (moitié) manquant, on utilise juste une ligne de 3 carré dans ce super bloc
                if (modultoSuperBlock <= 0.5f)
                {
                    floor.SuperBlocksManager.heightLastSuperBlock = 1;
                }
            }
            //-------------------------------------------------------------------

            //Generate nbr width floor
            if (numFloor <= endGeneratedFloor)
            {
                // Width starts from the rule value plus an enemy bonus, using integer division: 9
                // enemies give 9 / 2 = 4. Split over 2 super blocks of height, that adds 2 blocs.
                nbrBloc = CurrentRuleLevel.nbrBlockWidthByFloor;

                int nbrEnemy = 0;
                if (ruleEnemy != null)
                {
                    nbrEnemy = ruleEnemy.GetFloorEnemyCount(numFloor);
                    int bonusWidth = (nbrEnemy / 2);
                    bonusWidth = bonusWidth / nbrSuperBlockHeightByIntApproximation;
                    nbrBloc += bonusWidth;
                }

                // Random growth works as for height: width times the draw, truncated.
                if (CurrentRuleLevel.maxRandomWidthAdd > 0 && CurrentRuleLevel.minRandomWidthAdd < CurrentRuleLevel.maxRandomWidthAdd)
                {
                    nbrBloc += (int)(nbrBloc * (UnityEngine.Random.Range(CurrentRuleLevel.minRandomWidthAdd, CurrentRuleLevel.maxRandomWidthAdd)));
                }

                Logger.DebugLogGeneration(PhaseGeneration.CalculateData_FloorData, " Floor : "+numFloor+ " nbrSuperBlockHeight : " + nbrSuperBlockHeightByIntApproximation
                    + " nbrBlockHeight : " + nbrBlocHeightByIntApproximationInBLocHeight
                + " widthFloor : " + nbrBloc +
                " widthFloor : " + nbrEnemy);

                //Max values grid
                if (nbrBloc > maxNbrLargeurGrid)
                {
                    maxNbrLargeurGrid = nbrBloc;
                }
            }
            else if (numFloor >= startSpecialFloor)
            {
                //Boss
                if (numFloor == startSpecialFloor && CurrentRuleLevel.ThereIsBoss())
                {
                    nbrBloc = 6;
                }
                else
                {
                    nbrBloc = 5;
                }
            }


            //Super Blocks Part ---------------------------------------------------
            floor.SuperBlocksManager.nbrSuperBlocksY = nbrSuperBlockHeightByIntApproximation;

            // Rows covered by every bloc except the top one, at 3 squares each. heightLastBlock is
            // what remains for the top bloc, minus one: height 10 with 3 blocs gives 10 - 6 - 1 =
            // 3.
            int valueSquereBlockInLastHeightLine = (nbrBlocHeightByIntApproximationInBLocHeight - 1) * 3;

            floor.SuperBlocksManager.heightLastBlock = nbrSquareHeight - valueSquereBlockInLastHeightLine - 1;


            //-------------------------------------------------------------------

            //Max values grid
            if (nbrBloc > maxNbrLargeurGrid)
            {
                maxNbrLargeurGrid = nbrBloc;
            }

            floor.NnbrBlocLargeur = nbrBloc;
            floor.HeightFloor = nbrSquareHeight;
            // Running total of rows for the global grid.
            LEVEL_NBR_TOTAL_SQUARE_VERTICAL += floor.HeightFloor;
        }

        // Scaled once, after every floor is sized. The truncated result becomes the static bloc
        // column count used by the grid and by GetLevelTopRightCorner.
        maxNbrLargeurGrid = (int)(maxNbrLargeurGrid * CurrentRuleLevel.coefWidthGobalGrid);

        //Values for grid
        LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL = maxNbrLargeurGrid;
        LEVEL_NBR_TOTAL_SQUARE_HORIZONTAL = LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL * LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL;

        this.ToString();
    }

    /// <summary>
    /// Get free floor index from starting floor 
    /// Used for the start of the proceudral generation : Challenge Room On Foot
    /// </summary>
    /// <returns></returns>
    public List<int> GetIndexAvailableForSecretRoom()
    {
        List<int> listIndexAvailableFloor = new List<int>();
        // Consecutive indexes, one per remaining hidden challenge: start 6 with count 2 gives [6,
        // 7], and a count of 0 gives an empty list.
        for (int i = currentFloorChallengeProcessed; i < currentFloorChallengeProcessed + nbrFloorChallengeProcessed; i++)
        {
            listIndexAvailableFloor.Add(i);
        }
        return listIndexAvailableFloor;
    }

    /// <summary>
    /// Generate grid level
    /// </summary>
    /// <param name="globalGrid"></param>
    public void GenerateGridLevel(Grid globalGrid)
    {
        // Needs GenerateHeightAndWidthFloors first, because widths, heights and the vertical total
        // come from it.
        this.globalGrid = globalGrid;
        //Create BlocGridLevel GO+ SquareGridLevel with number new blocGrid by number of floor
        globalGrid.widthBloc = LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL;
        globalGrid.heightBloc = nbrFloorHeigthGrid;

        globalGrid.widthSquare = LEVEL_NBR_TOTAL_SQUARE_HORIZONTAL;
        globalGrid.heigtInSquare = LEVEL_NBR_TOTAL_SQUARE_VERTICAL;

        globalGrid.listPositionFloorInGrid.Clear();

        GameObject blocGridLevel;
        // positionInGrid is each floor's bottom row. Heights add up in the order the floors are
        // enumerated, so heights 5, 10 and 8 put the floors at rows 0, 5 and 15.
        // GetYFloorPositionInGrid computes the same value by index.
        int positionInGrid = 0;
        //Creation of Floor
        foreach (int indexFloor in floorDictionnary.Keys)
        {
            string nameFloorGo = "Floor_" + indexFloor;

            Floor floor = floorDictionnary[indexFloor];
            floor.floorGO = new GameObject(nameFloorGo);
            floor.floorGO.transform.parent = transform;

            floor.globalGridFloorPosY = positionInGrid;

            floor.grid = this.globalGrid;

            globalGrid.listPositionFloorInGrid.Add(indexFloor, positionInGrid);

            floor.InitContainers(positionInGrid);

            //Now the name square
            positionInGrid += floor.HeightFloor;

            //Creation of the bloc  in std scene
            //one for each column, for each line
            for (int numBlocX = 0; numBlocX < maxNbrLargeurGrid; numBlocX++)
            {
                blocGridLevel = globalGrid.CreateBlocByNameGlobalPosition(numBlocX, indexFloor, GetYFloorPositionInGrid(indexFloor));
                blocGridLevel.transform.parent = floor.floorGO.transform;
                for (int numSquareY = 0; numSquareY < floor.HeightFloor; numSquareY++)
                {
                    for (int numSquareX = 0; numSquareX < LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL; numSquareX++)
                    {
                        globalGrid.CreateSquareInBlocByGO(blocGridLevel, numSquareX, numSquareY, true);
                    }
                }
            }
        }
    }

    public void ParseAllGrid(Floor.CmdFloor cmdFloor, params object[] args)
    {
        Debug.Log("// ** ================ PHASE DE GENERATION : cmd => " + cmdFloor);
        // Reads indexes 0 to Count-1, so the keys must be contiguous from 0. The same args go to
        // every floor.
        for (int i = 0; i < floorDictionnary.Count; i++)
            floorDictionnary[i].ExecuteCmd(cmdFloor, args);
    }


    /// <summary>
    /// return global Yposition in Grid
    /// </summary>
    /// <param name="floorIndex"></param>
    /// <returns></returns>
    public int GetYFloorPositionInGrid(int floorIndex)
    {
        int YPositionInGrid = 0;
        // Adds the heights of all floors below floorIndex. An index past the last floor adds
        // nothing more, so it returns the height of the full stack.
        for (int i = 0; i < floorIndex; i++)
        {
            if (floorDictionnary.Count > i)
                YPositionInGrid += floorDictionnary[i].HeightFloor;
        }
        return YPositionInGrid;
    }

    public Vector2 GetLimitsXFloorInGrid(int currentFloorP1)
    {
        Vector2 limitVector = Vector2.zero;
        // Puts the floor's startX in x and its endX in y. A missing floor logs an error and
        // returns (0, 0).
        if (floorDictionnary.ContainsKey(currentFloorP1))
        {
            limitVector.x = floorDictionnary[currentFloorP1].startX;
            limitVector.y = floorDictionnary[currentFloorP1].endX;
        }
        else
        {
            Debug.LogError("Level Doesn't contain floor : " + currentFloorP1);
        }

        return limitVector;
    }

    private int GetFloorPositionFromY(int y)
    {
        // Maps a global row to a floor index, starting at row 1 with floor 1 and skipping floor 0.
        // With floor 1 at height 10 and floor 2 at height 8, y 5 gives floor 1 and y 12 gives
        // floor 2 (rows 11 to 18). Any y past the others gives the last floor, and at most one
        // floor gives 1.
        int maxY = 1;
        int i = 0;
        for (i = 1; i < floorDictionnary.Count; i++)
        {
            if (i + 1 < floorDictionnary.Count && maxY + floorDictionnary[i].HeightFloor - 1 < y)
            {
                maxY += floorDictionnary[i].HeightFloor;
            }
            else
            {
                return i;
            }
        }
        return i;
    }

    public Vector2 GetLevelTopRightCorner()
    {
        Vector2 v2 = new Vector2();
        // x is the full square width less half a square. y is the bottom row of the first
        // challenge floor, so challenge floors start at this corner's height.
        v2.x = (LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL) - 0.5f;
        v2.y = GetYFloorPositionInGrid(startChallenge);
        return v2;
    }

    /// <summary>
    /// Return if level contain some challenge
    /// </summary>
    /// <returns></returns>
    public bool IsContainChallenges()
    {
        return challenges != null;
    }

    public void SetChallengeDataContainer(ChallengeDataContainer challengeDataContainer)
    {
        // Must run before GenerateFloors, or hidden challenge floors are counted as zero.
        challenges = new ChallengesGenerator(challengeDataContainer, this);
    }

    //--------------- LEVEL DATA --------------------
    public int GetNbrFloorsInLevel()
    {
        // startChallenge equals the number of floors below the challenge floors, counting floor 0.
        return startChallenge;
    }

    public int GetNbrStartChallengeRoom()
    {
        // The first index after the hidden challenge floors.
        return startChallenge + nbrFloorChallenge;
    }

    public GameObject GetEntrance(int indexEntrance = 1)
    {
        // The default of 1 is the first generated floor; a missing index returns null.
        if (floorDictionnary.ContainsKey(indexEntrance))
        {
            return floorDictionnary[indexEntrance].entrance;
        }
        return null;
    }

    public GameObject GetExit()
    {
        if (floorDictionnary.ContainsKey(startSpecialFloor))
        {
            return floorDictionnary[startSpecialFloor].exit;
        }
        return null;
    }

    /// <summary>
    /// Get GO for tutorial Collider activation
    /// </summary>
    /// <returns></returns>
    public List<GameObject> GetStepTutorial()
    {
        List<GameObject> gameObjectsTutorial = new List<GameObject>();

        // Covers floors 1 through startSpecialFloor inclusive. Each must exist, or the lookup
        // throws KeyNotFoundException. Floors with no step object are skipped.
        for (int i = 1; i <= startSpecialFloor; i++)
        {
            GameObject goToAdd = floorDictionnary[i].GetTrickRockGoStep();

            if (goToAdd != null)
            {
                gameObjectsTutorial.Add(goToAdd);
            }
        }

        return gameObjectsTutorial;
    }

    //--------------- LEVEL UI ----------------------
    private void AddToActivate(int indexFloor)
    {
        if (!listToActivate.Contains(indexFloor))
            listToActivate.Add(indexFloor);
    }

    private void AddToActivateElement(int indexFloor)
    {
        if (!listToActivateElement.Contains(indexFloor))
            listToActivateElement.Add(indexFloor);
    }

    private void SwitchToLevelUpdateDisplay(int currentFloor, int currentFloorPlayer2)
    {
        // Accepts only floors 1 to startSpecialFloor; any other floor is logged and every floor is
        // left as it was.
        if (currentFloor <= startSpecialFloor && currentFloor > 0)
        {
            bool local2PlayersPlayDifferentlyInLevel = (currentFloor != currentFloorPlayer2);

            // Enables each player's floor with its elements, the floor below, and the floor above
            // unless at the special floor. With players on floors 2 and 4 and special floor 5,
            // floors 1 to 5 are enabled, with elements on 2 and 4.
            AddToActivate(currentFloor);
            AddToActivateElement(currentFloor);

            //If current floor is not the boss floor
            if (currentFloor < this.startSpecialFloor)
            {
                AddToActivate(currentFloor + 1);
            }
            AddToActivate(currentFloor - 1);

            if (local2PlayersPlayDifferentlyInLevel)
            {
                AddToActivate(currentFloorPlayer2);
                AddToActivateElement(currentFloorPlayer2);
                if (currentFloorPlayer2 < this.startSpecialFloor)
                {
                    AddToActivate(currentFloorPlayer2 + 1);
                }
                AddToActivate(currentFloorPlayer2 - 1);
            }

            for (int i = 0; i < floorDictionnary.Count; i++)
            {
                bool floorActivated = listToActivate.Contains(i);
                bool floorElementActivated = listToActivateElement.Contains(i);
                // Every floor is updated, so unlisted floors are switched off. The activation flag
                // fills both of the first two arguments.
                floorDictionnary[i].EnableFloor(floorActivated, floorActivated, floorElementActivated);
            }
        }
        else
        {
            Debug.LogError("Error UpdateFloorDisplay : " + currentFloor);
        }
    }

    public void UpdateFloorDisplay(GameEvent eventswitch, int currentFloor, int currentFloorPlayer2)
    {
        if (canUndisplay)
        {
            // Both lists are cleared on each call, so only the current event decides what is
            // shown.
            listToActivate.Clear();
            listToActivateElement.Clear();
            switch (eventswitch)
            {
                case GameEvent.SwitchToLevel:
                    this.SwitchToLevelUpdateDisplay(currentFloor, currentFloorPlayer2);
                    break;
                case GameEvent.SwitchToChallengeRoom:
                    // Enables the challenge floor and the one below it; only the current floor
                    // gets the second and third flags.
                    AddToActivate(currentFloor);
                    AddToActivate(currentFloor - 1);
                    for (int i = 0; i < floorDictionnary.Count; i++)
                    {
                        bool floorActivated = listToActivate.Contains(i);
                        floorDictionnary[i].EnableFloor(floorActivated, (currentFloor == i), (currentFloor == i));
                    }
                    break;
                case GameEvent.SwitchToSeller:
                    // The seller event leaves all floors unchanged.
                    break;
                case GameEvent.SwitchToBoss:
                    // Like the challenge room, but the middle flag is always false. After the
                    // loop, the boss floor's outline is turned on and the floor below loses its
                    // bloc elements, so currentFloor - 1 must exist.
                    AddToActivate(currentFloor);
                    AddToActivate(currentFloor - 1);
                    for (int i = 0; i < floorDictionnary.Count; i++)
                    {
                        bool floorActivated = listToActivate.Contains(i);
                        floorDictionnary[i].EnableFloor(floorActivated, false, (currentFloor == i));
                    }

                    floorDictionnary[currentFloor].EnableOtlineBossFloor(true);
                    floorDictionnary[currentFloor - 1].DisableAllFloorElementByBloc();
                    break;
                case GameEvent.SwitchToRoomBeforeBoss:
                    // Rebuilds the normal display, then turns off the outline on
                    // startSpecialFloor. Elements are enabled on the floor below it and disabled
                    // on endGeneratedFloor.
                    this.SwitchToLevelUpdateDisplay(currentFloor, currentFloorPlayer2);
                    floorDictionnary[this.startSpecialFloor].EnableOtlineBossFloor(false);
                    floorDictionnary[this.startSpecialFloor - 1].EnableAllFloorElementByBloc();
                    floorDictionnary[this.endGeneratedFloor].DisableAllFloorElementByBloc();
                    break;
            }
        }
        else
        {
            // With undisplay off, every floor stays enabled. SwitchToBoss and
            // SwitchToRoomBeforeBoss have no case here and change nothing.
            listToActivate.Clear();
            switch (eventswitch)
            {
                case GameEvent.SwitchToLevel:

                    if (currentFloor <= startSpecialFloor && currentFloor > 0)
                    {
                        bool local2PlayersPlayDifferentlyInLevel = (currentFloor != currentFloorPlayer2);

                        AddToActivate(currentFloor);
                        //If current floor is not the boss floor
                        if (currentFloor < this.startSpecialFloor)
                        {
                            AddToActivate(currentFloor + 1);
                        }
                        AddToActivate(currentFloor - 1);

                        if (local2PlayersPlayDifferentlyInLevel)
                        {
                            AddToActivate(currentFloorPlayer2);
                            if (currentFloorPlayer2 < this.startSpecialFloor)
                            {
                                AddToActivate(currentFloorPlayer2 + 1);
                            }
                            AddToActivate(currentFloorPlayer2 - 1);
                        }

                        for (int i = 0; i < floorDictionnary.Count; i++)
                        {
                            bool floorActivated = listToActivate.Contains(i);
                            // The activation list sets only the middle flag; the first and last
                            // are always true.
                            floorDictionnary[i].EnableFloor(true, floorActivated, true);
                        }
                    }
                    else
                    {
                        Debug.LogError("Error");
                    }

                    break;
                case GameEvent.SwitchToChallengeRoom:
                    AddToActivate(currentFloor);
                    AddToActivate(currentFloor - 1);
                    for (int i = 0; i < floorDictionnary.Count; i++)
                    {
                        // Only the current floor gets the middle flag; all floors stay enabled
                        // with elements on.
                        floorDictionnary[i].EnableFloor(true, (currentFloor == i), true);
                    }
                    break;
                case GameEvent.SwitchToSeller:
                    break;
            }
        }
    }

    void Update()
    {
    }
}
