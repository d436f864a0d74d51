/*
 * Holds the inspector settings of one level rule and builds parts of its floors from them.
 * LoadResources must run first: it fills the prefab dictionaries, the plant weights and the
 * background list from Resources, and resets the tutorial cursors that the step getters then
 * advance. GenerateRealHeightFloor places one-way exits in a floor's exit column. The outline and
 * cloud generators tile prefabs in rectangles around a floor under a container object. Outline
 * squares go through a shared decoration step; its sprite list and slot count are set by
 * GenerateFloorOutlineDeco and reused by later calls.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class RuleLevel : Rule
{
    /// <summary>
    /// Used both by the skinBackground popup and by the background load path, so the listed names
    /// and the folder that is loaded come from one constant.
    /// </summary>
    private const string RESSOURCES_PATH_BACKGROUND = "Background";

    public const RuleType ruleType = RuleType.Level;

    #region INSPECTOR PROPERTIES
    public bool thereIsExitDoor = true;
    
    [RangeCustom(1, 30)]
    [Header("Grid properties")]
    public int nombreEtage;

    [RangeCustom(2, 50)]
    public int nbrBlockWidthByFloor;
    [RangeCustom(3, 70)]
    public int nbrSquareHeightByFloor;

    [RangeCustom(0, 3)]
    public float minRandomWidthAdd;
    [RangeCustom(0, 3)]
    public float maxRandomWidthAdd;
    [RangeCustom(0, 10)]
    public float minRandomHeightAdd;
    [RangeCustom(0, 10)]
    public float maxRandomHeightAdd;

    [RangeCustom(1, 3)]
    public float coefWidthGobalGrid;

    public float coefPower = 1.25f;

    [Header("POWER JUMP properties")]
    [RangeCustom(0, 100)]
    public int nombrePwJump;
    [RangeCustom(0, 5)]
    public int minPwJumpParEtage;
    [RangeCustom(0, 5)]
    public int maxPwJumpParEtage;

    [RangeCustom(0, 100)]
    [Header("POWER PLANT properties")]
    public int nombrePwPlante;

    [Header("POWER KEY GEN")]
    [RangeCustom(1, 10)]
    public int nbrPowerKeyBYLine = 1;

    [Header("LOCK LINE SB & B")]
    public bool lockUpSBWhenIsChoosen = false;

    [RangeCustom(1,5)]
    public int nbrUpSBY = 1;
    [RangeCustom(1, 5)]
    public int nbrBlockToLockUP = 1;


    [RangeCustom(0,5)]
    [Header("LOCK LINE SB & B ENEMY")]
    public int nbrLockLineSquareAroundEntrance;

    [RangeCustom(1, 5)]
    [Header("LOCK LINE SB & B ENEMY FLY")]
    public int nbrFlyLockLineSquareAroundEntrance = 2;
    [RangeCustom(0, 5)]
    public int nbrLockLineSideFloor;
    [RangeCustom(1, 5)]
    public int nbrFlyLockLineSideFloor = 2;
    [RangeCustom(0, 5)]
    public int nbrLockLineTopFloor;
    [RangeCustom(1, 5)]
    public int nbrFlyLockLineTopFloor = 1;

    [RangeCustom(1, 5)]
    [Header("ACESS BASE ZONE GEN")]
    public int minNbrAcessBadeZone = 1;
    [RangeCustom(1, 5)]
    public int maxNbrAcessBadeZone = 1;

    /// <summary>
    /// Relative weights for choosing the plant level. When all three are zero,
    /// GetRandomPlantPrefabFromPriority skips the weighted draw and returns the level 1 plant.
    /// </summary>
    [RangeCustom(0, 10)]
    public int priorityPlantlvl1;
    [RangeCustom(0, 10)]
    public int priorityPlantlvl2;
    [RangeCustom(0, 10)]
    public int priorityPlantlvl3;

    [Header("Tutorial Properties")]
    public List<string> tricksRocks;
    /// <summary>
    /// Cursor into tricksRocks, advanced by GetNextStepTrick and reset to zero by LoadResources.
    /// </summary>
    private int currentTricksIndex;

    public List<string> startStep;
    public List<string> stepsTutoriels;
    /// <summary>
    /// Cursor into stepsTutoriels, advanced by GetNextStepTutoriel and reset to zero by
    /// LoadResources.
    /// </summary>
    private int currentTutoIndex;

    [Header("Boss Properties")]
    public GameObject ruleBoss;

    [Header("Skin Level")]
    [PopupPath(RuleType.Level)]
    public string skinLevel = string.Empty;

    [PopupPathString(RESSOURCES_PATH_BACKGROUND)]
    public string skinBackground = "Bottom 1";

    [DefaultValue("50")]
    [RangeCustom(0, 100)]
    public float percentDecoOutline = 50;

    [Header("CLOUD properties")]
    public bool thereIsCloud = false;
    /// <summary>
    /// GenerateCloud creates nothing while this is null.
    /// </summary>
    public GameObject cloudPrefab;

    [Header("Final Scene properties")]
    public GameObject prefabSpecificDoor;
    #endregion

    #region ENUM
    public enum GlobalObject
    {
        Portal,
        TutorialRock
    }

    public enum LevelObject
    {
        Door,
        OneWayExit,
        Outline,
        OutlineDeco
    }

    public enum PlantObject
    {
        PowerPlant,
        Plant_lvl1,
        Plant_lvl2,
        Plant_lvl3
    }
    #endregion

    #region ATTRIBUTE
    public List<RulePlatformWall> rulePlatform;

    /// <summary>
    /// These are filled only by LoadResources. A key whose load failed stays absent, and the
    /// matching getter then returns null.
    /// </summary>
    protected Dictionary<GlobalObject, GameObject> globalObjectDico;
    protected Dictionary<LevelObject, List<GameObject>> levelObjectDico;
    protected Dictionary<PlantObject, List<GameObject>> plantObjectDico;
    private List<GameObject> backGroundPrefab;
    
    /// <summary>
    /// Sum of the three plant weights, passed together with priorityList to the weighted index
    /// draw.
    /// </summary>
    private float totalPriorityPlant;
    /// <summary>
    /// Weights in lvl1, lvl2, lvl3 order; each position matches a case index in
    /// GetRandomPlantPrefabFromPriority.
    /// </summary>
    private List<float> priorityList;

    /// <summary>
    /// Starts empty, so no decoration is added until GenerateFloorOutlineDeco finds an Outline
    /// component on the deco prefab.
    /// </summary>
    private List<Sprite> listDecoOutline = new List<Sprite>();
    /// <summary>
    /// Child count of the Outline prefab, used as the upper bound on how many decorations one
    /// square can get; zero disables decoration.
    /// </summary>
    private int nbrDummyDecoAvailable;
    #endregion

    #region METHOD
    public override void LoadResources()
    {
        base.LoadResources();

        // Every call rebuilds each dictionary, so a second load replaces entries instead of adding
        // duplicate keys.
        globalObjectDico = new Dictionary<GlobalObject, GameObject>();
        string ressourcesPath = string.Empty;
        foreach (GlobalObject globalLevelObject in Enum.GetValues(typeof(GlobalObject)))
        {
            // Paths are built from the enum names, such as Global/Portal and Global/TutorialRock.
            ressourcesPath = "Global/" + globalLevelObject.ToString();
            GameObject g = Resources.Load<GameObject>(ressourcesPath);
            if (g != null)
            {
                globalObjectDico.Add(globalLevelObject, g);
            }
            else
            {
                // A missing prefab is only logged; loading goes on with the next enum value.
                Debug.LogError("[RuleLevel] Impossible de charger l'élément : " + ressourcesPath);
            }
        }

        levelObjectDico = new Dictionary<LevelObject, List<GameObject>>();
        // Level prefabs are read per skin: the path is Level, then skinLevel, then the enum name.
        ressourcesPath = RuleType.Level.ToString() + "/";
        ressourcesPath += skinLevel.ToString() + "/";
        string extraRessourcesPath = string.Empty;
        foreach (LevelObject globalLevelObject in Enum.GetValues(typeof(LevelObject)))
        {
            extraRessourcesPath = ressourcesPath + globalLevelObject.ToString();
            List<GameObject> gList = (List<GameObject>)LoadData.LoadResources(extraRessourcesPath);
            if (gList != null)
            {
                levelObjectDico.Add(globalLevelObject, gList);
            }
            else
            {
                Debug.LogError("[RuleLevel] Impossible de charger l'élément : " + globalLevelObject.ToString());
            }
        }

        plantObjectDico = new Dictionary<PlantObject, List<GameObject>>();
        // Plant prefabs do not depend on the skin and are read from Plant plus the enum name.
        ressourcesPath = "Plant/";
        extraRessourcesPath = string.Empty;
        foreach (PlantObject plantObject in Enum.GetValues(typeof(PlantObject)))
        {
            extraRessourcesPath = ressourcesPath + plantObject.ToString();
            List<GameObject> gList = (List<GameObject>)LoadData.LoadResources(extraRessourcesPath);
            if (gList != null)
            {
                plantObjectDico.Add(plantObject, gList);
            }
            else
            {
                Debug.LogError("[RuleLevel - PlantObject] Impossible de charger l'élément : " + plantObject.ToString());
            }
        }

        //Power plant Lvl
        totalPriorityPlant = priorityPlantlvl1 + priorityPlantlvl2 + priorityPlantlvl3;
        // The order must stay lvl1, lvl2, lvl3 because the drawn index is mapped back through the
        // switch. Example: weights 2, 3, 5 give a total of 10, and index 2 selects the level 3
        // plant.
        priorityList = new List<float>();
        priorityList.Add(priorityPlantlvl1);
        priorityList.Add(priorityPlantlvl2);
        priorityList.Add(priorityPlantlvl3);

        // GetBackgroundPrefab only ever returns the first prefab of this list.
        backGroundPrefab = LoadData.LoadResources(RESSOURCES_PATH_BACKGROUND + "/" + skinBackground);

        // Resetting both cursors makes the trick and tutorial steps play again from their first
        // entry after each load.
        currentTricksIndex = 0;
        currentTutoIndex = 0;

        // A boss on a level without an exit door is reported as an error, but loading still
        // completes.
        if(!thereIsExitDoor && ThereIsBoss())
        {
            Debug.LogError("[RuleLevel] pas de floor de sortie & presence de Boss !");
        }
    }
    
    /// <summary>
    /// Donne un prefab/plant en fonction de sa proba de sortie
    /// </summary>
    public GameObject GetRandomPlantPrefabFromPriority()
    {
        // With every weight at zero the total would also be zero, so level 1 is returned directly.
        if(priorityPlantlvl1 == 0 && priorityPlantlvl2 == 0 && priorityPlantlvl3 == 0)
        {
            return GetPlantObject(PlantObject.Plant_lvl1);
        }

        // Index 0, 1 or 2 maps to plant level 1, 2 or 3; any other value falls back to level 1.
        int index = RandomToolUtil.CalculateIndexFromListWeight(priorityList, totalPriorityPlant);
        switch (index)
        {
            case 0:
                return GetPlantObject(PlantObject.Plant_lvl1);
            case 1:
                return GetPlantObject(PlantObject.Plant_lvl2);
            case 2:
                return GetPlantObject(PlantObject.Plant_lvl3);
            default:
                return GetPlantObject(PlantObject.Plant_lvl1);

        }
    }

    public GameObject GetGlobalObject(GlobalObject globalObject)
    {
        if(globalObjectDico.ContainsKey(globalObject))
        {
            return globalObjectDico[globalObject];
        }
        return null;
    }

    /// <summary>
    /// Only the first prefab of the loaded list is used.
    /// </summary>
    public GameObject GetLevelObject(LevelObject levelObject)
    {
        if (levelObjectDico.ContainsKey(levelObject))
        {
            return levelObjectDico[levelObject][0];
        }
        return null;
    }

    /// <summary>
    /// Only the first prefab of the loaded list is used.
    /// </summary>
    public GameObject GetPlantObject(PlantObject plantObject)
    {
        if (plantObjectDico.ContainsKey(plantObject))
        {
            return plantObjectDico[plantObject][0];
        }
        return null;
    }

    public GameObject GetBackgroundPrefab()
    {
        if(backGroundPrefab != null && backGroundPrefab.Count>0)
        {
            return backGroundPrefab[0];
        }
        return null;
    }

    /// <summary>
    /// Only the first entry is checked, so a list whose first string is empty counts as having no
    /// tricks even if later entries are filled.
    /// </summary>
    public bool ThereIsTrickRock()
    {
        return tricksRocks != null && tricksRocks.Count > 0 && !string.IsNullOrEmpty(tricksRocks[0]);
    }

    /// <summary>
    /// Returns the entries in order, one per call, and returns an empty string once the list is
    /// exhausted or null.
    /// </summary>
    public string GetNextStepTrick()
    {
        string result = string.Empty;
        if (tricksRocks != null && tricksRocks.Count > currentTricksIndex)
        {
            result = tricksRocks[currentTricksIndex];
            currentTricksIndex++;
        }
        return result;
    }

    public bool ThereIsStartTutoriel()
    {
        return startStep != null && startStep.Count > 0 && !string.IsNullOrEmpty(startStep[0]);
    }

    /// <summary>
    /// Returns the inspector list itself, so changes made by the caller affect this rule.
    /// </summary>
    public List<string> GetStartTutoriel()
    {
        return startStep;
    }

    public bool ThereIsTutorielStep()
    {
        return stepsTutoriels != null && stepsTutoriels.Count > 0 && !string.IsNullOrEmpty(stepsTutoriels[0]);
    }

    /// <summary>
    /// Same cursor logic as GetNextStepTrick, applied to stepsTutoriels.
    /// </summary>
    public string GetNextStepTutoriel()
    {
        string result = string.Empty;
        if (stepsTutoriels != null && stepsTutoriels.Count > currentTutoIndex)
        {
            result = stepsTutoriels[currentTutoIndex];
            currentTutoIndex++;
        }
        return result;
    }
    /// <summary>
    /// Number of tutorial steps handed out since the last LoadResources.
    /// </summary>
    public int GetCurrentStepTuto()
    {
        return currentTutoIndex;
    }

    /// <summary>
    /// Sets floor.oneWayToHelp and places one-way exits in the exit column. Example with
    /// HeightFloor 10: a regular floor with 2 power jumps, 1 power plant and no tutorial steps gets
    /// 10 - (2+1+1) = 6 and a single exit at row 5. With tutorial steps it gets 8 exits at rows 0
    /// to 7, and with neither it gets 9 exits at rows 0 to 8. The special start floor gets 6 exits
    /// at rows 0 to 5 without prefabSpecificDoor, and none when that prefab is set.
    /// </summary>
    public void GenerateRealHeightFloor(Floor floor)
    {
        //door position
        int xPosition = (floor.exitBlocPosRelative + floor.StartBlocPositionFloor) * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL + 1;
        // A floor is regular when it is not the level's startSpecialFloor. The flag is cleared
        // below whenever a full column of exits replaces the single exit.
        bool thereIsTutoAndHelpFloor = floor.indexFloor != floor.Level.startSpecialFloor;
        if (thereIsTutoAndHelpFloor)
        {
            // The single exit lands at HeightFloor minus the power-up count minus two.
            if(!ThereIsTutorielStep() && (floor.nbrPWJump > 0 || floor.nbrPWPlant > 0))
            {
                floor.oneWayToHelp = floor.HeightFloor - (floor.nbrPWJump + floor.nbrPWPlant + 1);
            }
            else
            {
                thereIsTutoAndHelpFloor = false;
                if(ThereIsTutorielStep())
                {
                    floor.oneWayToHelp = floor.HeightFloor - 2;
                }
                else
                {
                    floor.oneWayToHelp = floor.HeightFloor - 1;
                }
            }
        }
        else
        {
            if(prefabSpecificDoor == null)
            {
                floor.oneWayToHelp = floor.HeightFloor - 4;
            }
            else
            {
                floor.oneWayToHelp = 0;
            }
        }

        if(thereIsTutoAndHelpFloor)
        {
            // Row oneWayToHelp - 1 must be at least 0, so a floor too short for its power-ups gets
            // no exit and only a log line.
            if (floor.oneWayToHelp >= 1)
            {
                CreateOneWayExit(floor, xPosition, floor.oneWayToHelp - 1);
            }
            else
            {
                Debug.LogError("coucou ");
            }
        }
        else
        {
            // Stacks one exit in each row from 0 to oneWayToHelp - 1; a value of zero or below
            // places none.
            for (int i = 0; i < floor.oneWayToHelp; i++)
            {
                CreateOneWayExit(floor, xPosition, i);
            }
        }
    }

    /// <summary>
    /// Puts the OneWayExit prefab on the grid square at the given cell and records that square as
    /// Specifics in the platform phase. It then raises the exit half a unit and registers it with
    /// the floor. Nothing happens when the prefab failed to load.
    /// </summary>
    private void CreateOneWayExit(Floor floor, int xPosition, int yPosition)
    {
        GameObject square = floor.GetSquareFromFloorGrid(xPosition, yPosition, false);
        GameObject oneWayExit = GetLevelObject(RuleLevel.LevelObject.OneWayExit);
        if (oneWayExit != null)
        {
            oneWayExit = SquareUtil.SetObjectSquare(square, oneWayExit, "Default", 0, false);
            floor.Plaforms.AddSquareType(Sprite_Dico.Specifics, square, xPosition, yPosition, PhaseGeneration.Platform);
            Vector3 localPosition = Vector3.zero;
            localPosition.y += 0.5f;
            oneWayExit.transform.localPosition = localPosition;
            floor.AddOneWayExit(oneWayExit);
        }
    } 

    /// <summary>
    /// Frames the span from startX to endX with a 2.5 unit margin. It places a bottom row at -2.5,
    /// a top row at limitY + 0.5, side columns where x hits the left limit or the right limit minus
    /// one, and one extra column near the right edge. It does not reload the decoration data, so it
    /// uses whatever the last GenerateFloorOutlineDeco call left in listDecoOutline and
    /// nbrDummyDecoAvailable.
    /// </summary>
    public void GenerateFloorChallengeOutlineDeco(Floor floor, GameObject outlineContainer)
    {
        float radiusOutline = 2.5f;

        GameObject prefabOutline = GetLevelObject(RuleLevel.LevelObject.Outline);

        float leftXLimit = floor.startX - radiusOutline; 
        float rightXLimit = floor.endX + radiusOutline;

        float endOfDrawirignFloorY = floor.endX + radiusOutline - 1f; //simple retrait carré un peu pour le plug des sabord ou des goulottes

        float lowerYLimi = -radiusOutline;

        lowerYLimi += LevelConstant.SQUARE_UNIT_SIZE; //recale l'origine du contour en bas du premier floor (x = 0) avec le second tour (1 carré au dessus)

        float upperYLimit = floor.limitY + 0.5f;

        //BOTH BOTTOM AND TOP
        for (float xPosition = leftXLimit; xPosition < rightXLimit; xPosition += LevelConstant.SQUARE_UNIT_SIZE)
        {
            //SIDE
            if (xPosition == leftXLimit || xPosition == rightXLimit - 1f)
            {
                // Side columns run from one unit above the bottom row to just below the top row,
                // so the corner cells come only from those rows.
                for (float yPosition = lowerYLimi; yPosition < upperYLimit; yPosition += LevelConstant.SQUARE_UNIT_SIZE)
                {
                    CreateOutlineSquare(prefabOutline, xPosition, yPosition, outlineContainer);
                }
            }

            //BOTTOM
            CreateOutlineSquare(prefabOutline, xPosition, -radiusOutline, outlineContainer);

            //UPPER
            CreateOutlineSquare(prefabOutline, xPosition, upperYLimit, outlineContainer);
        }

        //ADDITION
        for (float yPosition = (lowerYLimi - LevelConstant.SQUARE_UNIT_SIZE * 1); yPosition < upperYLimit + LevelConstant.SQUARE_UNIT_SIZE; yPosition += LevelConstant.SQUARE_UNIT_SIZE)
        {
            // This extra column uses endOfDrawirignFloorY as its x coordinate and runs from the
            // bottom row through the top row.
            CreateOutlineSquare(prefabOutline, endOfDrawirignFloorY, yPosition, outlineContainer);
        }

    }

    /// <summary>
    /// Tiles outline squares around one floor of width limitX: three columns on each side, plus two
    /// rows above the last floor or one row below floor 1. Example: the side columns start at -5 +
    /// 3 = -2 on floor 1 and at -2 + 2.5 = 0.5 on other floors, and stop below limitY + 0.5. It
    /// also refreshes the decoration sprites and slot count that every later outline square draws
    /// from.
    /// </summary>
    public void GenerateFloorOutlineDeco(Floor floor, bool isLAst, GameObject outlineContainer)
    {
        float radiusOutline = LevelConstant.SQUARE_UNIT_SIZE / 2f;
        float extraSizeOutline = 2.5f;

        GameObject prefabOutline = GetLevelObject(RuleLevel.LevelObject.Outline);
        GameObject prefabOutlineDeco = GetLevelObject(RuleLevel.LevelObject.OutlineDeco);

        //calcul position des outline profondeur (Commun a outline & deco)
        float lowerYLimi = - extraSizeOutline * 2;
        lowerYLimi += 3;

        float upperYLimit = floor.limitY + 0.5f;

        float leftXLimit = -radiusOutline;
        float rightXLimit = floor.limitX + 0.5f;

        // This must come before any CreateOutlineSquare call, since GenerateOutlineDeco reads the
        // list. If the deco prefab has no Outline component, the previous list is kept.
        RetrieveAllDecoOutline(prefabOutlineDeco);

        // The bound comes from the Outline prefab's children, while the slots actually filled
        // later are the children of each square's DecoContainer.
        nbrDummyDecoAvailable = prefabOutline.transform.childCount;

        if (isLAst)
        {
           for(int y = 0; y < 2; y++)
            {
                for(float xPosition = leftXLimit; xPosition < rightXLimit; xPosition += LevelConstant.SQUARE_UNIT_SIZE)
                {
                    CreateOutlineSquare(prefabOutline, xPosition, upperYLimit+(y* LevelConstant.SQUARE_UNIT_SIZE), outlineContainer);
                }
            }
        }
        else if(floor.indexFloor == 1)
        {
            for (float xPosition = leftXLimit; xPosition < rightXLimit; xPosition += LevelConstant.SQUARE_UNIT_SIZE)
            {
                CreateOutlineSquare(prefabOutline, xPosition, -extraSizeOutline, outlineContainer);
            }
        }

        // On floors above floor 1, the side columns start 2.5 units higher.
        lowerYLimi = floor.indexFloor == 1? lowerYLimi : lowerYLimi + extraSizeOutline;

        for (int x  = 0; x < 3; x++)
        {
            for(float yPosition = lowerYLimi; yPosition < upperYLimit; yPosition += LevelConstant.SQUARE_UNIT_SIZE)
            {
                CreateOutlineSquare(prefabOutline, leftXLimit - (x * LevelConstant.SQUARE_UNIT_SIZE), yPosition, outlineContainer);
            }
        }
       
        for (int x = 0; x < 3; x++)
        {
            for (float yPosition = lowerYLimi; yPosition < upperYLimit; yPosition += LevelConstant.SQUARE_UNIT_SIZE)
            {
                CreateOutlineSquare(prefabOutline, rightXLimit + (x * LevelConstant.SQUARE_UNIT_SIZE), yPosition, outlineContainer);
            }
        }
    }

    /// <summary>
    /// Fills the whole rectangle from startX - 3.5 to endX + 3.5, and from one unit above -3.5 to
    /// below limitY + 0.5, with cloud instances. These get no decoration.
    /// </summary>
    public void GenerateCloud(Floor floor, GameObject outlineContainer)
    {
        if(cloudPrefab != null)
        {
            float radiusOutline = 3.5f;

            float leftXLimit = floor.startX - radiusOutline;
            float rightXLimit = floor.endX + radiusOutline;

            float downYLimit = -radiusOutline;
            downYLimit += LevelConstant.SQUARE_UNIT_SIZE;

            float upperYLimit = floor.limitY + 0.5f;

            for (float xPosition = leftXLimit; xPosition < rightXLimit; xPosition += LevelConstant.SQUARE_UNIT_SIZE)
            {

                for (float yPosition = downYLimit; yPosition < upperYLimit; yPosition += LevelConstant.SQUARE_UNIT_SIZE)
                {
                    InstantiatePrefab(cloudPrefab, xPosition, yPosition, outlineContainer);
                }
            }
        }
    }

    /// <summary>
    /// AddRange copies the sprites into a new list, so later edits to the component's own list do
    /// not change listDecoOutline.
    /// </summary>
    private void RetrieveAllDecoOutline(GameObject prefabOutline)
    {
        Outline outlineScript = prefabOutline.GetComponent<Outline>();
        if (outlineScript != null)
        {
            listDecoOutline = new List<Sprite>();
            listDecoOutline.AddRange(outlineScript.listDecoOutline);
        }
    }

    private void CreateOutlineSquare(GameObject prefabOutlineSquare, float xPosition, float yPosition, GameObject outlineContainer)
    {
        GameObject instantiated = InstantiatePrefab(prefabOutlineSquare, xPosition, yPosition, outlineContainer);
        GenerateOutlineDeco(instantiated);
    }

    /// <summary>
    /// Parents the new instance under the container and sets its local x and y. Assigning the
    /// Vector2 back to localPosition sets local z to 0. The instance name gets a suffix built from
    /// both coordinates.
    /// </summary>
    private GameObject InstantiatePrefab(GameObject prefabOutlineSquare, float xPosition, float yPosition, GameObject outlineContainer)
    {
        GameObject instantiateWall = GameObject.Instantiate(prefabOutlineSquare);
        instantiateWall.transform.parent = outlineContainer.transform;
        Vector2 currentPosition = instantiateWall.transform.localPosition;
        currentPosition.x = xPosition;
        currentPosition.y = yPosition;
        instantiateWall.transform.localPosition = currentPosition;

        instantiateWall.name += "_" + xPosition + "_" + yPosition;

        return instantiateWall;
    }

    /// <summary>
    /// With chance percentDecoOutline, picks a count between 1 and nbrDummyDecoAvailable and gives
    /// that many DecoContainer children random sprites. Sprite and slot indices are drawn without
    /// replacement, so neither repeats on one square. The loop stops early when either pool runs
    /// out: for example, 4 requested with only 3 sprites gives 3.
    /// </summary>
    private void GenerateOutlineDeco(GameObject instantiated)
    {
        if (listDecoOutline.Count > 0 && nbrDummyDecoAvailable > 0 && RandomToolUtil.CalculateRandFromPercent(percentDecoOutline))
        {
            int nbrDecoToAdd = RandomToolUtil.GenBetweenTwoValueInt(1, nbrDummyDecoAvailable);
            if(nbrDecoToAdd>0)
            {
                GameObject decoContainer = HelperGO.GetGOByNameRecursivlyFromParent("DecoContainer", instantiated, false);

                SpriteRenderer spriteWallRenderer = instantiated.GetComponentInChildren<SpriteRenderer>();

                List<int> decoAvailiableIndex = RandomToolUtil.GetListIndexList(listDecoOutline.Count);
                List<int> dummyDecoAvailiableIndex = RandomToolUtil.GetListIndexList(decoContainer.transform.childCount);

                for (int i = nbrDecoToAdd; i > 0; i--)
                {
                    if (decoAvailiableIndex.Count > 0 && dummyDecoAvailiableIndex.Count > 0)
                    {
                        int indexRngDecoSprite = decoAvailiableIndex[RandomToolUtil.GenBetweenTwoValueIntExclude(0, decoAvailiableIndex.Count)];
                        decoAvailiableIndex.Remove(indexRngDecoSprite);

                        int indexRngGameObjectDecoSprite = dummyDecoAvailiableIndex[RandomToolUtil.GenBetweenTwoValueIntExclude(0, dummyDecoAvailiableIndex.Count)];
                        dummyDecoAvailiableIndex.Remove(indexRngGameObjectDecoSprite);
                                
                        Transform dummyTransform = decoContainer.transform.GetChild(indexRngGameObjectDecoSprite);
                        // The added renderer sits two sorting orders above the wall sprite on the
                        // same layer, so it draws in front of the wall.
                        SpriteRenderer spriteDemoWall = dummyTransform.gameObject.AddComponent<SpriteRenderer>();

                        spriteDemoWall.sortingOrder = spriteWallRenderer.sortingOrder + 2;
                        spriteDemoWall.sortingLayerID = spriteWallRenderer.sortingLayerID;

                        spriteDemoWall.sprite = listDecoOutline[indexRngDecoSprite];

                        // Random tilt of -15 to 15 degrees around z.
                        dummyTransform.Rotate(0, 0, RandomToolUtil.GenBetweenTwoValueInt(-15, 15));
                    }
                    else
                    {
                        break;
                    }
                        
                }
            }
        }
    }
    
    /// <summary>
    /// Widths below 8 are replaced by 15. For example, 7 gives 15, while 8 and above pass through
    /// unchanged.
    /// </summary>
    public int ProcessMaxLargeurGrid(int maxNbrLargeurGrid)
    {
        if (maxNbrLargeurGrid < 8)
            return 15;
        else
            return maxNbrLargeurGrid;
    }

    /// <summary>
    /// LoadResources logs an error when this is true while thereIsExitDoor is false.
    /// </summary>
    public bool ThereIsBoss()
    {
        return ruleBoss != null;
    }

    public GameObject GetBossPrefab()
    {
        return ruleBoss;
    }

    #endregion
}
