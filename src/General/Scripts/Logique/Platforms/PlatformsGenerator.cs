/*
 * Builds the platforms of one floor and tracks which category (empty, wall, specific, normal
 * "Sol", one-way) each grid square belongs to, using five dictionaries keyed by "x_y" strings.
 * GeneratePlatformesFloors runs the generation phases in a fixed order: base-zone access sets,
 * enemy reach sets, random fill up to a target percentage, accessibility and exit access, then
 * flying-enemy access. Every accepted set goes through AddSquareSet, which marks its squares as
 * taken in the floor's SuperBlocksManager, locks the squares around it, counts it toward the fill
 * ratio and saves it in listAllSetSquare. GeneratePhysicsAndSkinPlatformesFloors later decorates
 * and processes those saved sets. The accessibility pass also fills allSquareByDirection, which
 * the secret-place and power-attack queries read. SetDataContainer must be called before any
 * generation method, because they all dereference platformDataContainer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlatformsGenerator
{
    #region variables
    private Floor floor;
    private PlatformDataContainer platformDataContainer;

    /// <summary>
    /// AddSquareType keeps each "x_y" key in at most one of these five dictionaries by removing it
    /// from the other four before adding it to the target one.
    /// </summary>
    private Dictionary<string, GameObject> empty = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> wallDico = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> normalDico = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> oneWayDico = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> specific = new Dictionary<string, GameObject>();

    /// <summary>
    /// Maps an index to a category dictionary: 0 empty, 1 wall, 2 specific, 3 normal, 4 one-way.
    /// GetTypeFromIndexAllDico must use the same order, because AddSquareType logs removals by
    /// converting this index back to a Sprite_Dico.
    /// </summary>
    private Dictionary<int, Dictionary<string, GameObject>> allDictionnaryDico = new Dictionary<int, Dictionary<string, GameObject>>();

    /// <summary>
    /// Holds every Sprite_Dico value, including ones such as Error that have no dictionary. Loops
    /// over this array must therefore handle the null returned by GetDictionnarySpriteType.
    /// </summary>
    private Sprite_Dico[] arraySpriteDico;

    /// <summary>
    /// OnNotValidType is raised by IsNotSquareType and ListPositionIsNotSquareType when a key is
    /// found in a forbidden category. OnValidType is raised by IsOneOfSquareType when none of the
    /// wanted categories match. The debug handlers are attached only when the matching logger
    /// category is enabled.
    /// </summary>
    public OnSquareTypeEvent OnNotValidType;
    public OnSquareTypeEvent OnValidType;

    /// <summary>
    /// Total number of squares added through AddSquareSet on this floor. It is the numerator of the
    /// fill percentage, and nothing in this class resets it.
    /// </summary>
    private int currentFullFilled = 0;
    /// <summary>
    /// Set by GenerateAcessBaseZone. It selects the per-height branch in GenerateFullAccessibility
    /// instead of the progressive one, and it is what lets ProcessSetPowerReach assign power values
    /// at all.
    /// </summary>
    private bool isNewPowerKeyRepartition = false; // to know if super blocks contains Base Zone or not 

    /// <summary>
    /// ChooseRandomPlace receives this by ref; when it comes back false, the random fill loop
    /// stops.
    /// </summary>
    private bool canContinueGen = true;
    /// <summary>
    /// Counts failed random placements, whether no position was found or no set was built. It is
    /// reset only when random generation starts, not after a success, so the fill stops after 20
    /// failures in total rather than 20 in a row.
    /// </summary>
    private int currentNbrAllowGenerationNotFoundPlace = 0;

    /// <summary>
    /// Colour passed to OnValidType. GenerateFullAccessibility picks a new random colour per set
    /// while that event is hooked, so each set's failures show in their own colour.
    /// </summary>
    private Color currentDebug = Color.red;
    /// <summary>
    /// Every set added through AddSquareSet. CalculateIndexSet removes the base-zone access sets
    /// while indexing and appends them again at the end, so the later skin pass still sees them.
    /// </summary>
    private List<SetSquareType> listAllSetSquare = new List<SetSquareType>();
    /// <summary>
    /// Rebuilt by CalculateIndexSet and keyed by the y of each set's positionToReach. The
    /// progressive branch empties it as it goes by removing the lowest height each round.
    /// </summary>
    private Dictionary<int, List<SetSquareType>> dicoSetSquareByHeightIndex = new Dictionary<int, List<SetSquareType>>(); // used by new Power Key Reparition
    private int nbrAllowGenerationNotFoundPlace = 20;
    /// <summary>
    /// Created on first use in ProcessDirectionSet and null until a solid or one-way set has been
    /// processed. The secret-place and power-attack getters check for null before reading it.
    /// </summary>
    private Dictionary<Direction, List<SquareType>> allSquareByDirection;
    #endregion

    /// <summary>
    /// Registers the five dictionaries under the indices 0 to 4 that GetTypeFromIndexAllDico
    /// decodes, and caches the Sprite_Dico values for the type-by-type lookups.
    /// </summary>
    public PlatformsGenerator(Floor floor)
    {
        this.floor = floor;
        allDictionnaryDico = new Dictionary<int, Dictionary<string, GameObject>>();
        int index = 0;
        allDictionnaryDico.Add(index++, empty);
        allDictionnaryDico.Add(index++, wallDico);
        allDictionnaryDico.Add(index++, specific);
        allDictionnaryDico.Add(index++, normalDico);
        allDictionnaryDico.Add(index++, oneWayDico);
        arraySpriteDico = (Sprite_Dico[])Enum.GetValues(typeof(Sprite_Dico));
    }

    #region INIT
    /// <summary>
    /// Builds the same "x_y" key used everywhere in this class, e.g. (3, -1) gives "3_-1".
    /// </summary>
    public Sprite_Dico GetTypeFromPosition(int x, int y)
    {
        string key = x + "_" + y;
        return GetTypeFromKey(key);
    }

    /// <summary>
    /// Checks the dictionaries in a fixed order (empty, wall, normal, one-way, specific), and the
    /// first one holding the key decides the type. Error means the key is in none of them.
    /// </summary>
    public Sprite_Dico GetTypeFromKey(string key)
    {
        if (empty.ContainsKey(key)) { return Sprite_Dico.None; }
        else if (wallDico.ContainsKey(key)) { return Sprite_Dico.Wall; }
        else if (normalDico.ContainsKey(key)) { return Sprite_Dico.Sol; }
        else if (oneWayDico.ContainsKey(key)) { return Sprite_Dico.OneWay; }
        else if (specific.ContainsKey(key)) { return Sprite_Dico.Specifics; }
        else { return Sprite_Dico.Error; }
    }

    /// <summary>
    /// Reverse of the index order set up in the constructor. Note that index 2 is Specifics and 3
    /// is Sol, which is not the order the fields are declared in.
    /// </summary>
    private Sprite_Dico GetTypeFromIndexAllDico(int index)
    {
        switch (index)
        {
            case 0:
                return Sprite_Dico.None;
            case 1:
                return Sprite_Dico.Wall;
            case 2:
                return Sprite_Dico.Specifics;
            case 3:
                return Sprite_Dico.Sol;
            case 4:
                return Sprite_Dico.OneWay;
            default:
                return Sprite_Dico.Error;
        }
    }

    /// <summary>
    /// Returns null for Error and for any other value not listed here. Callers that use the result
    /// without a null check need one of the five listed types.
    /// </summary>
    public Dictionary<string, GameObject> GetDictionnarySpriteType(Sprite_Dico typeElement)
    {
        switch (typeElement)
        {
            case Sprite_Dico.Wall:
                return wallDico;
            case Sprite_Dico.None:
                return empty;
            case Sprite_Dico.Sol:
                return normalDico;
            case Sprite_Dico.OneWay:
                return oneWayDico;
            case Sprite_Dico.Specifics:
                return specific;
        }
        return null;
    }

    /// <summary>
    /// Returns false as soon as one of the given categories contains the key, raising
    /// OnNotValidType in red for that square. It returns true when no category matches, and also
    /// when no types are passed.
    /// </summary>
    public bool IsNotSquareType(string key, params Sprite_Dico[] sprite_Dico)
    {
        foreach (Sprite_Dico item in sprite_Dico)
        {
            Dictionary<string, GameObject> dico = GetDictionnarySpriteType(item);
            if (dico.ContainsKey(key))
            {
                if (OnNotValidType != null) OnNotValidType(dico[key], IntPosition.GetIntPositionFromKey(key), Color.red);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The outer loop runs over types and the inner loop over keys. The square reported to
    /// OnNotValidType is therefore the first listed key found in the first matching type, and the
    /// method stops there with false.
    /// </summary>
    public bool ListPositionIsNotSquareType(List<string> keys, params Sprite_Dico[] sprite_Dico)
    {
        foreach (Sprite_Dico item in sprite_Dico)
        {
            Dictionary<string, GameObject> dico = GetDictionnarySpriteType(item);
            foreach (string key in keys)
            {
                if (dico.ContainsKey(key))
                {
                    if (OnNotValidType != null) OnNotValidType(dico[key], IntPosition.GetIntPositionFromKey(key), Color.red);
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// True when the key belongs to no category dictionary at all. Enum values without a dictionary
    /// are skipped.
    /// </summary>
    public bool IsError(string key)
    {
        foreach (Sprite_Dico item in arraySpriteDico)
        {
            Dictionary<string, GameObject> dico = GetDictionnarySpriteType(item);
            if (dico != null)
            {
                if (dico.ContainsKey(key))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Null-safe: a type without a dictionary simply yields false.
    /// </summary>
    public bool IsSquareType(Sprite_Dico sprite_Dico, string key)
    {
        Dictionary<string, GameObject> dico = GetDictionnarySpriteType(sprite_Dico);
        return (dico != null) ? dico.ContainsKey(key) : false;
    }

    /// <summary>
    /// Returns true on the first matching category. On a miss, it looks the square up in any
    /// category and raises OnValidType with currentDebug, but only if such a square exists.
    /// </summary>
    public bool IsOneOfSquareType(string key, params Sprite_Dico[] sprite_Dicos)
    {
        foreach (Sprite_Dico item in sprite_Dicos)
        {
            if (IsSquareType(item, key))
            {
                return true;
            }
        }

        if (OnValidType != null)
        {
            GameObject badSqT = GetSquarePlatform(key);
            if (badSqT != null) OnValidType(badSqT, IntPosition.GetIntPositionFromKey(key), currentDebug);
        }
        return false;
    }

    /// <summary>
    /// Compares the GameObject by reference against every value of the category, so the cost grows
    /// with the size of the dictionary. The dictionary is used without a null check, so only the
    /// five listed types work here.
    /// </summary>
    public bool IsSquareType(Sprite_Dico sprite_Dico, GameObject square)
    {
        Dictionary<string, GameObject> dico = GetDictionnarySpriteType(sprite_Dico);
        foreach (string item in dico.Keys)
        {
            if (square == dico[item]) { return true; }
        }
        return false;
    }

    /// <summary>
    /// The int cast truncates toward zero: 2.7 becomes 2 and -0.5 becomes 0, so negative fractions
    /// land on the column or row 0 side.
    /// </summary>
    public bool IsSquareType(Sprite_Dico sprite_Dico, float x, float y)
    {
        return IsSquareType(sprite_Dico, (int)x, (int)y);
    }
    #endregion
    #region GetSquare
    public bool IsSquareType(Sprite_Dico sprite_Dico, int x, int y)
    {
        string key = x + "_" + y;
        return IsSquareType(sprite_Dico, key);
    }

    /// <summary>
    /// Returns the live list filled by the progressive accessibility pass, not a copy. It stays
    /// empty when the base-zone branch was used instead.
    /// </summary>
    public List<SetSquareType> GetAllProccessedFloor()
    {
        return processed;
    }

    /// <summary>
    /// Tries every category in arraySpriteDico order and stops at the first hit. isRequired is
    /// passed to each typed lookup as well, so when it is true, every category checked before the
    /// matching one also logs its own error.
    /// </summary>
    public GameObject GetSquarePlatform(int x, int y, bool isRequired = false)
    {
        GameObject square = null;
        foreach (Sprite_Dico item in arraySpriteDico)
        {
            square = GetSquarePlatformFromType(item, x, y, isRequired);
            if (square != null) { break; }
        }

        if (square == null && isRequired)
        {
            string key = x + "_" + y;
            Debug.LogError("impossible de trouver à l'étage : " + floor.indexFloor + " le square : " + key + " sans type précis");
        }
        return square;
    }

    /// <summary>
    /// Same search by key, but without the final error log when nothing is found.
    /// </summary>
    public GameObject GetSquarePlatform(string key, bool isRequired = false)
    {
        GameObject square = null;
        foreach (Sprite_Dico item in arraySpriteDico)
        {
            square = GetSquarePlatformFromType(item, key, isRequired);
            if (square != null) { break; }
        }
        return square;
    }

    public GameObject GetSquarePlatformFromType(Sprite_Dico typeElement, int x, int y, bool isRequired = true)
    {
        string key = x + "_" + y;
        return GetSquarePlatformFromType(typeElement, key, isRequired);
    }

    /// <summary>
    /// When a required square is missing, the log shows both the requested type and the type
    /// GetTypeFromKey actually finds for the key, which helps spot squares filed under the wrong
    /// category.
    /// </summary>
    public GameObject GetSquarePlatformFromType(Sprite_Dico typeElement, string key, bool isRequired = true)
    {
        GameObject square = null;
        Dictionary<string, GameObject> dico = GetDictionnarySpriteType(typeElement);
        if (dico != null)
        {
            if (dico.ContainsKey(key))
            {
                square = dico[key];
            }
        }
        if (square == null && isRequired)
        {
            Sprite_Dico realType = GetTypeFromKey(key);
            Debug.LogError("impossible de trouver à l'étage : " + floor.indexFloor + " le square : " + key + ", de type : " + typeElement + " suqre demandé de type : " + realType);
        }
        return square;
    }
    #endregion
    #region Add & Remove Square Type

    /// <summary>
    /// Coordinate overload that builds the "x_y" key and forwards to the key version.
    /// </summary>
    public bool AddSquareType(Sprite_Dico type, GameObject square, int x, int y, PhaseGeneration phase = PhaseGeneration.Platform)
    {
        string key = x + "_" + y;
        return AddSquareType(type, square, key, phase);
    }

    // AJOUTER UNE PAIRE CLEF, VALEURS DANS LE BON DICO
    public bool AddSquareType(Sprite_Dico type, GameObject square, string key, PhaseGeneration phase = PhaseGeneration.Platform)
    {
        // First removes the key from every other category, logging each removal, so that a square
        // changes category instead of being listed twice. The method returns false on every path,
        // so its result tells nothing about whether the add happened.
        Dictionary<string, GameObject> dicoToUse = GetDictionnarySpriteType(type);
        foreach (int item in allDictionnaryDico.Keys)
        {
            Dictionary<string, GameObject> currentDico = allDictionnaryDico[item];
            if (currentDico != dicoToUse)
            {
                if (currentDico.ContainsKey(key))
                {
                    currentDico.Remove(key);
                    Logger.DebugLogGeneration(phase, "Square : " + key + " REMOVE dans : " + GetTypeFromIndexAllDico(item), TypeLog.NORMAL, square);
                }
            }
        }
        // If the target already holds the key, the stored GameObject is kept and the new one is
        // dropped. If the type has no dictionary, the key has already been removed everywhere
        // above, so GetTypeFromKey will report Error for it.
        if (dicoToUse != null && !dicoToUse.ContainsKey(key))
        {
            dicoToUse.Add(key, square);
            Logger.DebugLogGeneration(phase, "Square : " + key + " ADD dans : " + type, TypeLog.NORMAL, square);
        }
        else
        {
            Logger.DebugLogGeneration(phase, "Dico " + type + " contenant déjà le square " + key + " ou square inexistant", TypeLog.ERROR, square);
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Appends without checking for duplicates; saving the same set twice makes it decorated and
    /// processed twice later.
    /// </summary>
    public void SaveSetSquareType(SetSquareType setToSave)
    {
        listAllSetSquare.Add(setToSave);
    }

    #region GeneratePlatformes

    /// <summary>
    /// Must be called before any generation method, which all use this container for rules and
    /// switches.
    /// </summary>
    public void SetDataContainer(PlatformDataContainer platformData)
    {
        platformDataContainer = platformData;
    }

    /// <summary>
    /// The phase order matters: base-zone sets and enemy reach sets claim places first, random fill
    /// takes what is left, and the accessibility passes then work on the complete set list.
    /// </summary>
    public void GeneratePlatformesFloors()
    {
        Logger.DebugLogGeneration(PhaseGeneration.Global, "// ** ================ GeneratePlatformesFloors => " + this.floor.indexFloor, TypeLog.NORMAL, null);
        canContinueGen = true;
        // Prepares the container's rules for this floor before any of them is asked for a set.
        platformDataContainer.InitRulesToGenerate(floor, false);

        GenerateAcessBaseZone();

        // Once assigned, this debug handler is never removed here, so it stays active for later
        // calls on this generator.
        if (Logger.CanDebugLogGenerationGo(DebugLogGo.PlatformValidType))
        {
            OnNotValidType = DebugLogNotValidType;
        }

        // Two passes over the same unreachable enemies: first a rule chosen per enemy, then a
        // forced one-way set where the square below an enemy is still empty.
        if (platformDataContainer.canGenererateEnemyAccess)
        {
            if (Logger.CanDebugLogGenerationGo(DebugLogGo.SetSquareEnemyReach))
            {
                platformDataContainer.ChangeColorDebug();
            }
            Logger.DebugLogGeneration(PhaseGeneration.Global, "// ** ================ GenerateEnemyReachPlatform => " + this.floor.indexFloor, TypeLog.NORMAL, null);
            GenerateEnemyReachPlatform();
            Logger.DebugLogGeneration(PhaseGeneration.Global, "// ** ================ GenerateEnemyReachPlatformForceOneWayRule => " + this.floor.indexFloor, TypeLog.NORMAL, null);
            GenerateEnemyReachPlatformForceOneWayRule();
            if (Logger.CanDebugLogGenerationGo(DebugLogGo.SetSquareEnemyReach))
            {
                platformDataContainer.ResetColorDebug();
            }
        }


        Logger.DebugLogGeneration(PhaseGeneration.Global, "// ** ================ GeneratePlatformsRandomly => " + this.floor.indexFloor, TypeLog.NORMAL, null);
        // Random filling runs only when the container enables it, and stops at the fill percentage
        // or after the failure limit.
        if (platformDataContainer.canGenererateRandom)
        {
            GeneratePlatformsRandomly();
        }

        Logger.DebugLogGeneration(PhaseGeneration.Global, "// ** ================ GenerateFullAccessibility => " + this.floor.indexFloor, TypeLog.NORMAL, null);
        // Exit access runs only together with full accessibility.
        if (platformDataContainer.canGenererateAccess)
        {
            GenerateFullAccessibility();
            GenerateExitAcess();
        }

        // Flying enemies are handled after accessibility, once all other sets exist.
        if (platformDataContainer.canGenererateEnemyAccess)
        {
            GenerateFlyEnemyReachPlatform();
        }

        // A last check: any enemy still listed as unreachable at this point is reported as an
        // error.
        if (floor.Enemies.enemiesDicoNotReachable != null && floor.Enemies.enemiesDicoNotReachable.Count > 0)
        {
            Debug.LogError("ERROORRRRRRRRRRRRRR");
        }


        Logger.DebugLogGeneration(PhaseGeneration.Global, "// ** ================ End GeneratePlatformesFloors => " + this.floor.indexFloor, TypeLog.NORMAL, null);
    }

    /// <summary>
    /// For each access block of each base zone, tries a 1 by 1 limited set one column right and one
    /// row below the block, e.g. block (4, 7) gives (5, 6). A set that is built is marked as a
    /// base-zone set, registered, given its power reach and attached to its zone, where
    /// ProcessBaseZoneAccessibility will find it later.
    /// </summary>
    private void GenerateAcessBaseZone()
    {
        isNewPowerKeyRepartition = floor.SuperBlocksManager.ThereIsAccessBaseZone();
        if (isNewPowerKeyRepartition)
        {
            Dictionary<int, BaseZone> allBaseZone = floor.SuperBlocksManager.GetAccessBaseZone();
            RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();

            if (rule != null)
            {
                foreach (int item in allBaseZone.Keys)
                {
                    foreach (Block b in allBaseZone[item].GetAccessZoneBlock())
                    {
                        // TOP RIGHT
                        IntPosition pos = IntPosition.GetIntPositionFromPosition(b.floorBlockIndexX + 1, b.floorBlockIndexY - 1);
                        // A missing position is skipped, so that block simply gets no access set.
                        if (pos != null)
                        {
                            SetSquareType setSqT = rule.GenerateSquareSetWithLimit(pos, 1, 1, 0, 0, false);
                            if (setSqT != null)
                            {
                                setSqT.isBaseZoneSet = true;
                                AddSquareSet(setSqT);
                                ProcessSetPowerReach(setSqT, pos);
                                allBaseZone[item].AddAccessSetSquare(setSqT);
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("AccessBaseZone - No Rule available to gen Acess Base Zone !");
            }
        }
    }

    /// <summary>
    /// Used only when the floor has access base zones. It copies the total power key of the base
    /// zone covering the given row into the set. If no zone covers the row, an error is logged, but
    /// only when the set has a center square to point at.
    /// </summary>
    private void ProcessSetPowerReach(SetSquareType setSqT, IntPosition position)
    {
        if (isNewPowerKeyRepartition)
        {
            BaseZone baseZone = floor.SuperBlocksManager.GetCorrespondingBaseZoneFromYFloor(position.yPosition);
            if (baseZone != null)
            {
                setSqT.powerAccessReach = baseZone.GetTotalPowerKey();
            }
            else if (setSqT.centerSqT != null) { Debug.LogError("Find Corresponding Base Zone - No Base Zone for : " + position.keyPosition, setSqT.centerSqT.originSquare); }
            // No Base Zone Below
        }
    }


    /// <summary>
    /// Loops while the fill percentage is at or below the target, so one more set can still be
    /// added when the fill sits exactly on the target, e.g. 30.0 against 30. It also stops when
    /// ChooseRandomPlace clears canContinueGen, when no rule is available, or after the failure
    /// limit.
    /// </summary>
    private void GeneratePlatformsRandomly()
    {
        currentNbrAllowGenerationNotFoundPlace = 0;
        while (CalculateFloorPlatformFulled() <= platformDataContainer.percentFullFilled)
        {
            RulePlatformFloor rule = platformDataContainer.GetRandomRuleByPriority();

            if (rule != null)
            {
                rule.SetRandomStartRuleObject();
                // The start rule object is randomised before the place is searched, so the chosen
                // place fits the object the set will begin with.
                IntPosition position = floor.SuperBlocksManager.ChooseRandomPlace(rule.GetStartRuleObject(), ref canContinueGen, 1f);
                if (canContinueGen)
                {
                    if (position != null)
                    {
                        SetSquareType setSqT = rule.GenerateSquareSet(position, false);
                        if (setSqT != null)
                        {
                            AddSquareSet(setSqT);
                            ProcessSetPowerReach(setSqT, position);
                            if (Logger.CanDebugLogGenerationGo(DebugLogGo.SetSquareRandom))
                            {
                                setSqT.DebugDisplay(DebugLogGo.SetSquareRandom, floor);
                            }
                        }
                        else
                        {
                            currentNbrAllowGenerationNotFoundPlace++;
                            if (currentNbrAllowGenerationNotFoundPlace >= nbrAllowGenerationNotFoundPlace)
                            {
                                Debug.Log("setSqT END GENERATION : Floor Full ! PLATFORMS");
                                break;
                            }
                        }
                    }
                    else
                    {
                        currentNbrAllowGenerationNotFoundPlace++;
                        if (currentNbrAllowGenerationNotFoundPlace >= nbrAllowGenerationNotFoundPlace)
                        {
                            Debug.Log("position END GENERATION : Floor Full ! PLATFORMS");
                            break;
                        }

                    }
                }
                else
                {
                    Debug.Log("END GENERATION : Floor Full ! PLATFORMS");
                    break;
                }
            }
            else
            {
                Debug.LogError("END GENERATION : No Rule Available ! PLATFORMS");
                break;
            }
        }
    }


    /// <summary>
    /// Returns fill as a percentage, e.g. 45 squares out of 300 available gives 15. With zero
    /// available squares it returns 0, so unless the target is negative, the random loop then ends
    /// only through its other exits.
    /// </summary>
    private float CalculateFloorPlatformFulled()
    {
        float nbrSquare = 0;
        if (floor.SuperBlocksManager.nbrTotalSquareAvailableStart > 0)
        {
            nbrSquare = ((float)currentFullFilled / (float)floor.SuperBlocksManager.nbrTotalSquareAvailableStart);
        }
        return (nbrSquare * 100);
    }

    /// <summary>
    /// Works on a snapshot of the unreachable enemy keys and re-checks each key before use, so
    /// entries removed from the dictionary during the loop are skipped. The rule is the enemy's
    /// required rule object when it has one, otherwise the access rule by priority.
    /// </summary>
    private void GenerateEnemyReachPlatform()
    {
        if (floor.Enemies.enemiesDicoNotReachable != null)
        {
            List<string> allKeys = floor.Enemies.enemiesDicoNotReachable.Keys.ToList();
            foreach (var item in allKeys)
            {
                RulePlatformFloor rule = null;
                if (floor.Enemies.enemiesDicoNotReachable.ContainsKey(item))
                {
                    GameObject currentEnemyGO = floor.Enemies.enemiesDicoNotReachable[item];
                    if (currentEnemyGO != null)
                    {
                        Enemy currentEnemy = currentEnemyGO.GetComponent<Enemy>();
                        // Assumes the unreachable enemy object carries an Enemy component.
                        if (currentEnemy.needRuleObject != RuleObject.Empty)
                        {
                            rule = platformDataContainer.GetRuleByRuleObjectRandom(currentEnemy.needRuleObject);
                        }

                        if (rule == null)
                        {
                            rule = platformDataContainer.GetAccessRuleByPriority();
                        }


                        if (rule != null)
                        {
                            // The rule's minimum width is overwritten per enemy by
                            // SetNbrForceToGenerate, so the original value is saved here and
                            // restored after the attempt. Without the restore, one enemy's width
                            // would carry over into later sets from the same rule.
                            int baseMinValue = rule.GetNbrSquareMinimumHori();
                            SetNbrForceToGenerate(ref rule, item);

                            IntPosition posToTestFromForSolRule = IntPosition.GetIntPositionFromKey(item);
                            // The set is tried one row below the enemy, and only if the place is
                            // free for the rule's start object.
                            posToTestFromForSolRule.AddYPos(-1);

                            rule.SetRandomStartRuleObject();
                            if (floor.SuperBlocksManager.IsPlaceAvailable(rule.GetStartRuleObject(), posToTestFromForSolRule, true))
                            {
                                SetSquareType setSqT = rule.GenerateSquareSet(posToTestFromForSolRule, false);
                                if (setSqT != null)
                                {
                                    AddSquareSet(setSqT);
                                    // The power reach is looked up from the enemy's row, not from
                                    // the row of the generated set.
                                    ProcessSetPowerReach(setSqT, IntPosition.GetIntPositionFromKey(item));
                                    if (Logger.CanDebugLogGenerationGo(DebugLogGo.SetSquareEnemyReach))
                                    {
                                        setSqT.DebugDisplay(DebugLogGo.SetSquareEnemyReach, floor);
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("Destroy Set Created", currentEnemyGO);
                                }
                            }
                            rule.SetNbrSquareMinimumHori(baseMinValue);
                        }
                        else
                        {
                            Debug.Log("END GENERATION : No Rule Available ! PLATFORMS - EnemyNotReach");
                            // Without any rule, the remaining enemies are not processed at all.
                            break;
                        }
                    }
                    else
                    {
                        Debug.LogError("GenerateEnemyReachPlatform - BIG ERROR - Enemy Go Empty ! ");
                    }
                }
            }
        }
    }

    /// <summary>
    /// For a moving enemy with a set minimum move, the width becomes half of it with integer
    /// division, e.g. 5 gives 2 and 1 gives 0. A moving enemy with -1 leaves the rule's current
    /// value untouched, and a non-moving enemy gets 1.
    /// </summary>
    private void SetNbrForceToGenerate(ref RulePlatformFloor rule, string keyEnemies)
    {
        if (floor.Enemies.enemiesDicoMoveEntity.ContainsKey(keyEnemies))
        {
            Move_Behavior1 move = floor.Enemies.enemiesDicoMoveEntity[keyEnemies].GetComponent<Move_Behavior1>();

            if (move.nbrMinMove != -1)
            {
                rule.SetNbrSquareMinimumHori(move.nbrMinMove / 2);
            }
        }
        else
        {
            rule.SetNbrSquareMinimumHori(1);
        }

    }

    /// <summary>
    /// Uses one shared one-way access rule for all unreachable enemies and forces its start object
    /// to one-way on each iteration. It only builds where the square below the enemy exists and
    /// holds no rule object yet, so places already filled by earlier sets are left alone.
    /// </summary>
    private void GenerateEnemyReachPlatformForceOneWayRule()
    {
        if (floor.Enemies.enemiesDicoNotReachable != null)
        {
            List<string> allKeys = floor.Enemies.enemiesDicoNotReachable.Keys.ToList();
            RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();

            if (rule != null)
            {
                // As in GenerateEnemyReachPlatform, the minimum width is saved once and restored
                // after each enemy, so every enemy starts from the rule's base width.
                int baseMinValue = rule.GetNbrSquareMinimumHori();
                foreach (var item in allKeys)
                {
                    SetNbrForceToGenerate(ref rule, item);

                    IntPosition pos = IntPosition.GetIntPositionFromKey(item);
                    pos.AddYPos(-1);
                    rule.SetStartRuleObject(RuleObject.PlatformOneWay);

                    SquareType squareEnnemie = floor.SuperBlocksManager.GetOrCreateSquareType(pos, false);
                    if (squareEnnemie != null && squareEnnemie.ruleObjectContains == RuleObject.Empty)
                    {
                        SetSquareType setSqT = rule.GenerateSquareSet(pos, true);
                        if (setSqT != null)
                        {
                            AddSquareSet(setSqT);
                            ProcessSetPowerReach(setSqT, IntPosition.GetIntPositionFromKey(item));

                            if (Logger.CanDebugLogGenerationGo(DebugLogGo.SetSquareEnemyReachOneWay))
                            {
                                setSqT.DebugDisplay(DebugLogGo.SetSquareEnemyReachOneWay, floor);
                            }
                        }
                        else
                        {
                            Debug.LogError("GenerateEnemyReachPlatformForceOneWayRule ERROR 2");
                        }
                    }
                    else if (squareEnnemie == null)
                    {
                        Debug.LogError("GenerateEnemyReachPlatformForceOneWayRule ERRO1 " + rule.GetStartRuleObject(), GetSquarePlatform(pos.xPosition, pos.yPosition));
                    }
                    rule.SetNbrSquareMinimumHori(baseMinValue);
                }
            }
            else
            {
                Debug.LogError("ENEMY ACCESS : No Rule OneWay !!!!!");
            }
        }
    }

    /// <summary>
    /// For each flying enemy, the power key comes from the base zone covering its row, or 0 without
    /// one. An access set is built only when TestIfFlyEnemyIsAccessible returns a start position,
    /// which means the enemy is too high to reach.
    /// </summary>
    private void GenerateFlyEnemyReachPlatform()
    {
        if (floor.Enemies.enemiesFlyingDicoNotReachable != null)
        {
            List<string> allKeys = floor.Enemies.enemiesFlyingDicoNotReachable.Keys.ToList();
            RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();

            if (rule != null)
            {
                foreach (var item in allKeys)
                {
                    IntPosition pos = IntPosition.GetIntPositionFromKey(item);

                    int heightNeededToBeReachUnderEnemy = 0;
                    BaseZone baseZone = floor.SuperBlocksManager.GetCorrespondingBaseZoneFromYFloor(pos.yPosition);
                    int powerKey = (baseZone != null) ? baseZone.GetTotalPowerKey() : 0;
                    GameObject go = floor.Enemies.GetEnemyGoAtPosition(pos);
                    IntPosition positionToStart = TestIfFlyEnemyIsAccessible(ref rule, ref heightNeededToBeReachUnderEnemy, pos, go, powerKey);
                    if (positionToStart != null)
                    {
                        SetSquareType setSqT = CreateAccessSet(rule, positionToStart, heightNeededToBeReachUnderEnemy, powerKey, go);
                    }
                }
            }
            else
            {
                Debug.LogError("ENEMY ACCESS : No Rule OneWay !!!!!");
            }
        }
    }

    /// <summary>
    /// Builds a 1 by 1 limited set, registers it, and runs GenerateAccessUnder2 on it.
    /// SetCurrentSetSquare and CleanCurrentSetSquare bracket that call so the rule works on this
    /// set only. The reach target is the set's center, or the requested position when there is no
    /// center. Returns null when no set could be built.
    /// </summary>
    private SetSquareType CreateAccessSet(RulePlatformFloor ruleReach, IntPosition position, int heighNeeded, int PwKey, GameObject debugGo = null)
    {
        SetSquareType setSqT = ruleReach.GenerateSquareSetWithLimit(position, 1, 1, 0, 0, false);
        if (setSqT != null)
        {
            AddSquareSet(setSqT);
            setSqT.rulePlatform.SetCurrentSetSquare(setSqT);
            setSqT.heightNeededToBeReach = heighNeeded;
            if (setSqT.centerSqT != null) { setSqT.positionToReach = setSqT.centerSqT.position.GetCopy(); }
            else
            {
                Debug.LogWarning("ERROR NOT Created SET To Acess Enemy : ", debugGo);
                setSqT.positionToReach = position.GetCopy();
            }
            setSqT.powerAccessReach = PwKey;
            setSqT.rulePlatform.GenerateAccessUnder2(setSqT);
            setSqT.rulePlatform.CleanCurrentSetSquare();
        }
        else
        {
            Debug.LogWarning("WARNING Set Not Created To Acess Enemy : ", debugGo);
        }
        return setSqT;
    }


    /// <summary>
    /// The power key is the floor's jump power plus 1, or for a secret plant the plant power minus
    /// 1 (never below 0) with no extra margin. An access set is created only when that power is
    /// below the blocked height. The created set is registered through CreateAccessSet, but the
    /// method returns null on every path.
    /// </summary>
    public SetSquareType CreateAccess(IntPosition posToReach, TypeSecretSquare type)
    {
        RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();
        if (rule != null)
        {
            rule.InitRuleToProcessFloor(floor, false);
            int pwKey = floor.nbrPWPlant;
            int pwKeyDiff = 0;
            int pwKeyDiff2 = 0;

            int maxMore = 1;
            if (type != TypeSecretSquare.SecretPlant)
            {
                pwKey = floor.nbrPWJump + 1;
            }
            else
            {
                maxMore = 0;
                pwKey--;
                if (pwKey < 0) { pwKey = 0; }
            }

            // Both height adjustments passed here are 0.
            int heightNeededToBeReachUnderEnemy = rule.GetHeightNotAccessibleUnder(posToReach, pwKey, pwKeyDiff, pwKeyDiff2, false);
            if (pwKey < heightNeededToBeReachUnderEnemy)
            {
                // The start argument is pwKey + maxMore, e.g. jump power 2 with a non-plant type
                // gives pwKey 3 and passes 4.
                IntPosition position = posToReach.GetCopyFromDirection(Direction.Bottom, 1, pwKey + maxMore);
                SetSquareType setSqT = CreateAccessSet(rule, position, heightNeededToBeReachUnderEnemy, pwKey, null);
            }
            else
            {
                return null;
            }

        }

        return null;
    }


    /// <summary>
    /// maxMore is 1 plus the power key. The two height adjustments are 2 and 3, or both 0 when
    /// there is no power key. A start position is returned only when the blocked height exceeds
    /// maxMore, e.g. power key 2 gives maxMore 3, and a height of 5 returns a copy toward the
    /// bottom with argument 4. Otherwise null means no access set is needed.
    /// </summary>
    private IntPosition TestIfFlyEnemyIsAccessible(ref RulePlatformFloor rule, ref int heightNeededToBeReachUnder, IntPosition originPos, GameObject enemyGo, int powerKey)
    {
        if (enemyGo != null)
        {
            int maxMore = 1 + powerKey;
            int minus1Height = 2;
            int minus2Height = 3;
            if (powerKey == 0)
            {
                minus1Height = 0;
                minus2Height = 0;
            }

            heightNeededToBeReachUnder = rule.GetHeightNotAccessibleUnder(originPos, powerKey, minus1Height, minus2Height, true);
            if (maxMore < heightNeededToBeReachUnder)
            {
                return originPos.GetCopyFromDirection(Direction.Bottom, 1, maxMore + 1);
            }
        }
        return null;
    }



    /// <summary>
    /// Works only when oneWayToHelp is at least 1, starting from the square at (exitX, oneWayToHelp
    /// - 1). A side counts as open when the place two columns out is free for a one-way platform.
    /// Its blocked height is then measured from the square one column out.
    /// </summary>
    private void GenerateExitAcess()
    {
        if (floor.oneWayToHelp >= 1)
        {
            string key = IntPosition.GetKeyFromPosition(floor.exitX, floor.oneWayToHelp - 1);
            SquareType exit = floor.SuperBlocksManager.GetOrCreateSquareType(key, false);
            if (exit != null)
            {
                RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();
                if (rule != null)
                {

                    string right = string.Empty;
                    string left = string.Empty;
                    bool isInListRightLeft = false;
                    IntPosition one = IntPosition.GetIntPositionFromKey(key);
                    IntPosition secondOneWayR = one.GetCopyFromDirection(Direction.Right, 1, 1);
                    IntPosition secondOneWayL = one.GetCopyFromDirection(Direction.Left, 1, 1);
                    bool atRight = floor.SuperBlocksManager.IsPlaceAvailable(RuleObject.PlatformOneWay, secondOneWayR.GetCopyFromDirection(Direction.Right, 1, 1), false);
                    bool atLeft = floor.SuperBlocksManager.IsPlaceAvailable(RuleObject.PlatformOneWay, secondOneWayL.GetCopyFromDirection(Direction.Left, 1, 1), false);
                    int nonAccessHeightR = -1;
                    bool accessFoundR = false;
                    if (atRight)
                    {
                        nonAccessHeightR = rule.GetHeightNotAccessibleRightAndLeft(secondOneWayR, true, ref isInListRightLeft, ref right);
                    }
                    int nonAccessHeightL = -1;
                    if (atLeft)
                    {
                        nonAccessHeightL = rule.GetHeightNotAccessibleRightAndLeft(secondOneWayL, false, ref isInListRightLeft, ref left);
                    }

                    bool isRight = false;
                    // With both sides open, access is needed only if both heights are positive,
                    // and the lower one wins, with ties going left. With no side open, the final
                    // branch sees the left height still at -1, so no access is made.
                    if (atLeft && atRight)
                    {
                        accessFoundR = (nonAccessHeightL > 0 && nonAccessHeightR > 0);
                        isRight = (nonAccessHeightR < nonAccessHeightL);
                    }
                    else if (atRight)
                    {
                        accessFoundR = (nonAccessHeightR > 0);
                        isRight = true;
                    }
                    else
                    {
                        accessFoundR = (nonAccessHeightL > 0);
                        isRight = false;
                    }
                    if (accessFoundR)
                    {
                        // A set is built only when the floor's combined jump and plant power
                        // cannot cover the chosen height, e.g. power 2 against height 4 builds
                        // one, while power 4 against height 4 does not.
                        int maxPowerBoost = floor.nbrPWJump + floor.nbrPWPlant;

                        if (maxPowerBoost < (isRight ? nonAccessHeightR : nonAccessHeightL))
                        {
                            SetSquareType setSqT = rule.CreateAccessibilitySet(isRight ? secondOneWayR : secondOneWayL, isRight ? nonAccessHeightR : nonAccessHeightL, maxPowerBoost);
                            if (setSqT != null)
                            {
                                AddSquareSet(setSqT);
                                if (setSqT.centerSqT != null) { ProcessSetPowerReach(setSqT, setSqT.centerSqT.position); }
                                else { ProcessSetPowerReach(setSqT, (isRight ? secondOneWayR : secondOneWayL)); }
                            }
                        }

                    }
                }
            }
        }
    }


    /// <summary>
    /// Counts the set toward the fill ratio and marks each of its squares as taken with its own
    /// rule object. Each of those keys is also removed from the set's locked keys first, so the
    /// lock pass below never overwrites the set's own squares. Then it locks the surrounding keys
    /// when the rule asks for a margin, refreshes the super-block data and saves the set.
    /// </summary>
    private void AddSquareSet(SetSquareType setSqT)
    {
        RulePlatformFloor rule = setSqT.rulePlatform;
        currentFullFilled += setSqT.squareTypeSetDico.Count;
        foreach (string item in setSqT.squareTypeSetDico.Keys)
        {
            SquareType squareTypeToAdd = setSqT.squareTypeSetDico[item];

            floor.SuperBlocksManager.SetPlaceNotValid(squareTypeToAdd, squareTypeToAdd.ruleObjectContains);

            setSqT.RemoveKeyLocked(item);
        }
        if (rule.GetNbrSquareToLockAroundSquareSet() > 0)
        {
            foreach (string keysToLocked in setSqT.keyLocked)
            {
                SquareType squareTypeToAdd = floor.SuperBlocksManager.GetOrCreateSquareType(keysToLocked, true);
                // Each remaining locked key is created if needed and marked not valid as a solid
                // platform, passing EnemySol to the call.
                floor.SuperBlocksManager.SetPlaceNotValid(squareTypeToAdd, RuleObject.PlatformSolid, false, RuleObject.EnemySol);
            }
            rule.ValidateAllLineSideEnemy(setSqT);
        }
        floor.SuperBlocksManager.UpdateDataSuperBlocks();
        SaveSetSquareType(setSqT);
    }



    /// <summary>
    /// Indexes all sets by the height they must be reached at, then either handles each height
    /// group with power 0 (floors with access base zones) or chains power upward from the lowest
    /// group.
    /// </summary>
    private void GenerateFullAccessibility()
    {
        if (Logger.CanDebugLogGenerationGo(DebugLogGo.PlatformAccessibleType))
        {
            OnValidType = DebugLogIsType;
        }

        CalculateIndexSet();


        if (isNewPowerKeyRepartition)
        {
            // Height groups are visited in the dictionary's enumeration order, which is not sorted
            // by height, and every set is given starting power 0.
            foreach (int item in dicoSetSquareByHeightIndex.Keys)
            {
                foreach (var item1 in dicoSetSquareByHeightIndex[item])
                {
                    if (OnValidType != null) { currentDebug = RandomToolUtil.GetRandomColor(1); }
                    item1.rulePlatform.ProcessAccessNeeded(item1, 0, null, true);
                    ProcessDirectionSet(item1);
                    DebugAccessiblesSetSquare(item1);
                }
            }
        }
        else
        {
            ProcessAllSetToProgressivePowerKeyAccessibility();
        }
    }

    /// <summary>
    /// Rebuilds the height index from scratch. On floors with base zones, the base-zone access sets
    /// are handled first and taken out of listAllSetSquare so they are not indexed, then appended
    /// again at the end. Sets with no side access get their accessibility built right away instead
    /// of being indexed.
    /// </summary>
    private void CalculateIndexSet()
    {
        dicoSetSquareByHeightIndex = new Dictionary<int, List<SetSquareType>>();
        List<SetSquareType> actualAcessSetInBaseZone = null;
        if (isNewPowerKeyRepartition)
        {
            actualAcessSetInBaseZone = ProcessBaseZoneAccessibility();
        }

        int currentId = 0;
        foreach (var item in listAllSetSquare)
        {
            bool leftAccess = false;
            bool rightAccess = false;
            if (item.rulePlatform.TestSideSquareSetAccessibility(item, ref leftAccess, ref rightAccess))
            {
                bool sideToReach = false;
                // When both sides are reachable, the lower side is chosen, e.g. left y 2 against
                // right y 5 picks left (false). Equal heights are broken at random.
                if (leftAccess && rightAccess)
                {
                    if (item.minBottomLeftReachable.position.yPosition < item.maxRightBottomReachable.position.yPosition) { sideToReach = false; }
                    else if (item.minBottomLeftReachable.position.yPosition > item.maxRightBottomReachable.position.yPosition) { sideToReach = true; }
                    else
                    {
                        sideToReach = RandomToolUtil.GenRandBool();
                    }
                }
                else
                {
                    // With only one side reachable, rightAccess alone decides: false means the
                    // left side.
                    sideToReach = rightAccess;
                }
                item.SetPositionToReach(sideToReach, rightAccess && leftAccess);
                // Ids are numbered only among indexed sets, in list order.
                item.id = "Set : " + currentId;
                currentId++;
                int yIndex = item.positionToReach.yPosition;
                if (!dicoSetSquareByHeightIndex.ContainsKey(yIndex))
                {
                    dicoSetSquareByHeightIndex.Add(yIndex, new List<SetSquareType>());
                }
                dicoSetSquareByHeightIndex[yIndex].Add(item);
            }
            else
            {
                item.rulePlatform.CreateAccessiblityOnSet(item);
                ProcessDirectionSet(item);
            }
        }
        if (isNewPowerKeyRepartition)
        {
            foreach (SetSquareType item in actualAcessSetInBaseZone)
            {
                listAllSetSquare.Add(item);
            }
        }
    }

    /// <summary>
    /// Clones the square as a child of itself, centred and at half scale, with a "debug" sprite
    /// from Resources tinted with the given colour on the DebugViewFront layer. The sprite is set
    /// only if AddComponent returns a renderer.
    /// </summary>
    public static void DebugAccessProcessed(GameObject squareOrigin, Color color)
    {
        GameObject go = GameObject.Instantiate(squareOrigin);
        go.name = "debug rep";
        go.transform.SetParent(squareOrigin.transform);
        go.transform.localPosition = Vector3.zero;
        SpriteRenderer sR = go.AddComponent<SpriteRenderer>();
        if (sR != null)
        {
            sR.sprite = Resources.Load<Sprite>("debug");
            sR.color = color;
            sR.sortingLayerName = "DebugViewFront";
        }
        go.transform.localScale = go.transform.localScale / 2f;
    }

    /// <summary>
    /// Walks the base zones in dictionary order. Each access set of a zone after the first gets a
    /// required height equal to the row gap from the previous zone, e.g. y 8 after y 3 gives 5, and
    /// the total power key of its own zone. Sets in the first zone only log an error. Removing from
    /// listAllSetSquare is fine here because the loop iterates the zones, not that list.
    /// </summary>
    private List<SetSquareType> ProcessBaseZoneAccessibility()
    {
        List<SetSquareType> newSet = new List<SetSquareType>();
        Dictionary<int, BaseZone> allBaseZone = floor.SuperBlocksManager.GetAccessBaseZone();
        int previousIndex = -1;
        foreach (int item in allBaseZone.Keys)
        {
            foreach (SetSquareType setAccess in allBaseZone[item].GetSquareSetAcess())
            {
                if (previousIndex != -1)
                {
                    setAccess.rulePlatform.SetCurrentSetSquare(setAccess);
                    setAccess.heightNeededToBeReach = allBaseZone[item].GetIndexYFloor() - allBaseZone[previousIndex].GetIndexYFloor();
                    setAccess.positionToReach = setAccess.centerSqT.position.GetCopy();
                    setAccess.powerAccessReach = allBaseZone[item].GetTotalPowerKey();
                    setAccess.rulePlatform.GenAccessibilityOnReachSet(setAccess, true, false, false);
                    setAccess.rulePlatform.CleanCurrentSetSquare();
                    newSet.Add(setAccess);
                    listAllSetSquare.Remove(setAccess);
                }
                else { Debug.LogError("Error Acess - Set In First Line Block"); }
            }
            previousIndex = item;
        }
        return newSet;
    }

    private List<SetSquareType> processed = new List<SetSquareType>();
    /// <summary>
    /// Sets at height 0 are processed first with no prior power, and the power they return is
    /// summed and added to the floor's jump power. Those sets get that total as their in-set power.
    /// Each higher group, lowest first, then receives the running power and returns the new value,
    /// e.g. ground sets returning 1 and 2 with jump power 1 start the next group at 4.
    /// </summary>
    private void ProcessAllSetToProgressivePowerKeyAccessibility()
    {
        if (dicoSetSquareByHeightIndex.Count > 0)
        {
            processed = new List<SetSquareType>();
            int maxPowerNeeded = 0;
            int currentMax = dicoSetSquareByHeightIndex.Keys.Min();
            if (currentMax == 0)
            {
                foreach (var item1 in dicoSetSquareByHeightIndex[currentMax])
                {
                    maxPowerNeeded += item1.rulePlatform.ProcessAccessNeeded(item1, 0, null, false);
                    AddProcessedSet(item1);
                }
                dicoSetSquareByHeightIndex.Remove(currentMax);
            }
            int maxPowerNow = floor.Enemies.currentAcessPowerJump;
            maxPowerNow += maxPowerNeeded;
            foreach (var item in processed)
            {
                item.powerAccessInSet = maxPowerNow;
            }

            // The count is taken before the loop because each round removes the lowest height,
            // which shrinks the dictionary until it is empty.
            int nbrLine = dicoSetSquareByHeightIndex.Count;

            for (int i = 0; i < nbrLine; i++)
            {
                currentMax = dicoSetSquareByHeightIndex.Keys.Min();
                foreach (var item1 in dicoSetSquareByHeightIndex[currentMax])
                {
                    maxPowerNow = item1.rulePlatform.ProcessAccessNeeded(item1, maxPowerNow, processed, false);
                    AddProcessedSet(item1);
                }
                dicoSetSquareByHeightIndex.Remove(currentMax);
            }
            DebugAccessiblesSetSquare(processed);
        }
    }

    private void AddProcessedSet(SetSquareType setSqT)
    {
        processed.Add(setSqT);
        ProcessDirectionSet(setSqT);

    }

    /// <summary>
    /// Only sets starting with a solid or one-way platform contribute. Their top squares of every
    /// rule object are recorded, and solid sets also record their solid squares facing bottom, left
    /// and right, which the secret and power-attack getters later read.
    /// </summary>
    private void ProcessDirectionSet(SetSquareType setSqT)
    {
        RuleObject ruleObject = setSqT.rulePlatform.GetStartRuleObject();
        if (ruleObject == RuleObject.PlatformSolid || ruleObject == RuleObject.PlatformOneWay)
        {
            if (allSquareByDirection == null) { allSquareByDirection = new Dictionary<Direction, List<SquareType>>(); }
            Dictionary<Direction, Dictionary<RuleObject, List<SquareType>>> dico = setSqT.GetDicoAllSquare();
            if (dico != null)
            {
                AddMultiple(dico, Direction.Top);
                if (ruleObject == RuleObject.PlatformSolid)
                {
                    AddOnce(dico, Direction.Bottom, RuleObject.PlatformSolid);
                    AddOnce(dico, Direction.Left, RuleObject.PlatformSolid);
                    AddOnce(dico, Direction.Right, RuleObject.PlatformSolid);
                }
            }
        }
    }

    /// <summary>
    /// Creates the direction's list even when the set has no squares of the given rule object in
    /// that direction.
    /// </summary>
    private void AddOnce(Dictionary<Direction, Dictionary<RuleObject, List<SquareType>>> dico, Direction dir, RuleObject ruleObj)
    {
        if (dico.ContainsKey(dir))
        {
            if (!allSquareByDirection.ContainsKey(dir))
            {
                allSquareByDirection.Add(dir, new List<SquareType>());
            }
            if (dico[dir].ContainsKey(ruleObj))
            {
                allSquareByDirection[dir].AddRange(dico[dir][ruleObj]);
            }
        }
    }

    /// <summary>
    /// Appends the squares of every rule object the set has in that direction.
    /// </summary>
    private void AddMultiple(Dictionary<Direction, Dictionary<RuleObject, List<SquareType>>> dico, Direction dir)
    {
        if (dico.ContainsKey(dir))
        {
            if (!allSquareByDirection.ContainsKey(dir))
            {
                allSquareByDirection.Add(dir, new List<SquareType>());
            }
            foreach (RuleObject item in dico[dir].Keys)
            {
                allSquareByDirection[dir].AddRange(dico[dir][item]);
            }
        }
    }



    /// <summary>
    /// All sets are decorated before any set is processed, so ProcessSet always runs on fully
    /// decorated neighbours.
    /// </summary>
    public void GeneratePhysicsAndSkinPlatformesFloors(bool deconnectTrap)
    {
        Logger.DebugLogGeneration(PhaseGeneration.CalculateData_PlatformData_Empty, "/// ****************** Generate Skin Platform Floor : " + floor.indexFloor + " ****************** ///", TypeLog.NORMAL, null);

        platformDataContainer.InitRulesToGenerate(floor, deconnectTrap);
        if (platformDataContainer.canGenerateSkin)
        {
            foreach (SetSquareType item in listAllSetSquare)
            {
                item.rulePlatform.GenerateDecoration(item);
            }

            foreach (SetSquareType item in listAllSetSquare)
            {
                item.rulePlatform.ProcessSet(item);
            }
        }
    }

    /// <summary>
    /// Returns a new filtered list of bottom-facing squares that excludes row 0, or an empty list
    /// before any bottom square was recorded.
    /// </summary>
    public List<SquareType> GetSecretSquarePlace()
    {
        List<SquareType> bottomSquares = new List<SquareType>();

        if (allSquareByDirection != null)
        {
            if (allSquareByDirection.ContainsKey(Direction.Bottom))
            {
                bottomSquares = allSquareByDirection[Direction.Bottom];

                bottomSquares = bottomSquares.FindAll((sqt) => sqt.position.yPosition != 0);
            }
        }

        return bottomSquares;
    }

    public List<SquareType> GetSecretSquarePlaceByDir(Direction dir)
    {
        List<SquareType> secretSquare = new List<SquareType>();
        if (allSquareByDirection != null)
        {
            if (allSquareByDirection.ContainsKey(dir))
            {
                secretSquare = allSquareByDirection[dir];
            }
        }

        // ToList returns a copy, so callers can change it without touching the stored lists.
        return secretSquare.ToList();
    }


    /// <summary>
    /// Unlike GetSecretSquarePlaceByDir, the lists placed in the result are the stored ones, so
    /// changing them changes allSquareByDirection.
    /// </summary>
    public Dictionary<Direction, List<SquareType>> GetPowerAttackPlace()
    {
        Dictionary<Direction, List<SquareType>> pickablePlace = new Dictionary<Direction, List<SquareType>>();
        if (allSquareByDirection != null)
        {
            if (allSquareByDirection.ContainsKey(Direction.Right))
            {
                pickablePlace.Add(Direction.Right, allSquareByDirection[Direction.Right]);
            }
            if (allSquareByDirection.ContainsKey(Direction.Left))
            {
                pickablePlace.Add(Direction.Left, allSquareByDirection[Direction.Left]);
            }
        }
        return pickablePlace;
    }

    /// <summary>
    /// Picks an empty square on row indexLine by key suffix, e.g. row 2 matches "5_2" but not
    /// "5_12". When traps are enabled, squares whose upper neighbour has a trap facing down are
    /// excluded. Returns string.Empty when the row is outside 0 to limitY or no square qualifies.
    /// </summary>
    public string GetRamdomEmptyPlaceInLine(int indexLine)
    {
        string keyChoosen = string.Empty;
        List<string> validKeys = new List<string>();
        bool trapAvailable = platformDataContainer.trapAvailable.percentTrapGlobal > 0f;

        if (indexLine >= 0 && indexLine <= floor.limitY)
        {
            // The "_" prefix in the suffix is what keeps row 2 from matching row 12.
            IEnumerable<KeyValuePair<string, GameObject>> emptySquareInLine = empty.Where(dico => dico.Key.EndsWith("_" + indexLine));
            if (emptySquareInLine != null)
            {
                List<string> allKeys = emptySquareInLine.Select(a => a.Key).ToList();
                foreach (string key in allKeys)
                {
                    bool isValid = true;
                    if (trapAvailable)
                    {
                        IntPosition pos = IntPosition.GetIntPositionFromKey(key);
                        pos.AddYPos(1);
                        SquareType sqTAbove = floor.SuperBlocksManager.GetSquareType(pos);
                        if (sqTAbove != null && sqTAbove.IsTrapExistInDirection(Direction.Bottom))
                        {
                            isValid = false;
                        }
                    }
                    if (isValid)
                    {
                        validKeys.Add(key);
                    }
                }
            }
            if (validKeys.Count > 0)
            {
                keyChoosen = validKeys[RandomToolUtil.GenBetweenTwoValueIntExclude(0, validKeys.Count)];
            }
        }

        return keyChoosen;
    }

    #endregion

    public void GenerateSecretAttackRoomPlatforms(int nbrLootInSideLine, bool generateInPyramide)
    {
        platformDataContainer.InitRulesToGenerate(floor, false);

        RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();
        if (rule != null)
        {
            // Center column is the midpoint of startX and endX, e.g. 2 and 12 give 7, at row 0.
            IntPosition top = IntPosition.GetIntPositionFromPosition((floor.endX - floor.startX) / 2 + floor.startX, 0);
            int nbrSideLine = nbrLootInSideLine;
            // Three sets are built with offsets 0, 2 and 4, each with nbrSideLine squares on both
            // sides. In pyramid mode the width drops by one per step, e.g. 3, 2, 1.
            for (int i = 0; i <= 4; i += 2)
            {
                SetSquareType setSqT = rule.GenerateSquareSetWithLimit(top.GetCopyFromDirection(Direction.Top, 0, i), nbrSideLine, nbrSideLine, 0, 0, true);
                if (setSqT != null)
                {
                    AddSquareSet(setSqT);
                    ProcessDirectionSet(setSqT);
                }
                if (generateInPyramide)
                {
                    nbrSideLine--;
                }
            }
        }
    }


    #region TUTORIAL

    /// <summary>
    /// Each tutorial floor from 1 to 4 gets its own hand-placed layout; any other floor index gets
    /// nothing.
    /// </summary>
    public void GenerateTutorialPlatforms()
    {
        platformDataContainer.InitRulesToGenerate(floor, false);
        switch (floor.indexFloor)
        {
            case 1:
                GenTutorialStepHitAndPowerJump();
                break;
            case 2:
                GenTutorialStepGlide();
                break;
            case 3:
                GenTurotialStepCrouchAndDown();
                break;
            case 4:
                GenTurotialStepUsePowerUp();
                break;
        }
    }

    /// <summary>
    /// Needs exactly one unreachable enemy. It places a center square under it with two squares on
    /// each side, registers the set, and then adds two access squares at the lower outer corners.
    /// The set is built square by square through SetElement, with the direction set before each
    /// placement.
    /// </summary>
    private void GenTutorialStepHitAndPowerJump()
    {
        RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();
        rule.SetStartRuleObject(RuleObject.PlatformOneWay);
        SetSquareType setSqT = new SetSquareType(rule);
        rule.SetSquareSet(setSqT);
        rule.SetSquareSetSkinAccess(setSqT);
        rule.SetRandomStartRuleObject();
        List<string> allKeys = floor.Enemies.enemiesDicoNotReachable.Keys.ToList();
        if (allKeys.Count == 1)
        {
            IntPosition posEnemie = IntPosition.GetIntPositionFromKey(allKeys[0]);
            // generate center
            IntPosition center = posEnemie.GetCopyFromDirection(Direction.Bottom, 1, 1);
            rule.SetCurrentGenDirection(Direction.Center);
            rule.SetElement(center, RulePlatformFloor.CENTER_debugColor, false);

            // generate sides
            IntPosition centerX1 = center.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetCurrentGenDirection(Direction.Left);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_CENTER_debugColor, false);
            centerX1 = centerX1.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            IntPosition centerX2 = center.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetCurrentGenDirection(Direction.Right);
            rule.SetElement(centerX2, RulePlatformFloor.SIDE_CENTER_debugColor, false);
            centerX2 = centerX2.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetElement(centerX2, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            AddSquareSet(setSqT);

            rule.SetCurrentGenDirection(Direction.None);
            IntPosition oneWay = centerX1.GetCopyFromDirection(Direction.BottomLeft, 1, 1);
            rule.SetElement(oneWay, RulePlatformFloor.ACCESS_debugColor, true);
            oneWay = centerX2.GetCopyFromDirection(Direction.RightBottom, 1, 1);
            rule.SetElement(oneWay, RulePlatformFloor.ACCESS_debugColor, true);
        }
        else { Debug.LogError("Erreur sur le nombre d'enemy dans le tutoriel"); }

    }

    /// <summary>
    /// The first part needs exactly one unreachable enemy and extends three squares to the left
    /// only. The second set always runs, at the fixed spot (4, 2), with one square left, one below,
    /// and an access square under that.
    /// </summary>
    private void GenTutorialStepGlide()
    {
        // FLOOR 1
        RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();
        rule.SetStartRuleObject(RuleObject.PlatformOneWay);
        SetSquareType setSqT = new SetSquareType(rule);
        rule.SetSquareSet(setSqT);
        rule.SetSquareSetSkinAccess(setSqT);
        rule.SetRandomStartRuleObject();
        List<string> allKeys = floor.Enemies.enemiesDicoNotReachable.Keys.ToList();
        if (allKeys.Count == 1)
        {
            IntPosition posEnemie = IntPosition.GetIntPositionFromKey(allKeys[0]);
            // generate center
            IntPosition center = posEnemie.GetCopyFromDirection(Direction.Bottom, 1, 1);
            rule.SetCurrentGenDirection(Direction.Center);
            rule.SetElement(center, RulePlatformFloor.CENTER_debugColor, false);

            // generate sides
            IntPosition centerX1 = center.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetCurrentGenDirection(Direction.Left);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_CENTER_debugColor, false);
            centerX1 = centerX1.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_CENTER_debugColor, false);
            centerX1 = centerX1.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            AddSquareSet(setSqT);
        }
        else { Debug.LogError("Erreur sur le nombre d'enemy dans le tutoriel"); }

        // FLOOR 2
        setSqT = new SetSquareType(rule);
        rule.SetSquareSet(setSqT);
        rule.SetSquareSetSkinAccess(setSqT);
        rule.SetRandomStartRuleObject();

        IntPosition secondCenter = IntPosition.GetIntPositionFromPosition(4, 2);
        rule.SetCurrentGenDirection(Direction.Center);
        rule.SetElement(secondCenter, RulePlatformFloor.CENTER_debugColor, false);
        IntPosition secondSide = secondCenter.GetCopyFromDirection(Direction.Left, 1, 1);
        rule.SetCurrentGenDirection(Direction.Left);
        rule.SetElement(secondSide, RulePlatformFloor.SIDE_CENTER_debugColor, false);
        secondSide = secondCenter.GetCopyFromDirection(Direction.Bottom, 1, 1);
        rule.SetCurrentGenDirection(Direction.Bottom);
        rule.SetElement(secondSide, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);

        rule.SetCurrentGenDirection(Direction.None);
        secondSide = secondSide.GetCopyFromDirection(Direction.Bottom, 1, 1);
        rule.SetElement(secondSide, RulePlatformFloor.ACCESS_debugColor, true);
        AddSquareSet(setSqT);

    }

    /// <summary>
    /// Uses the solid/one-way rule fetched by its type and lays out a symmetric step on row 1. The
    /// center column is (endX - startX) / 2 + 1, e.g. 0 and 10 give 6, unlike the secret-room
    /// center, which adds startX. The rule object is switched between one-way and solid before each
    /// placement to alternate the surfaces.
    /// </summary>
    private void GenTurotialStepCrouchAndDown()
    {
        // get Rule Justify Way
        RulePlatformSolOneWay rule = (RulePlatformSolOneWay)platformDataContainer.GetRuleByType(typeof(RulePlatformSolOneWay));
        if (rule != null)
        {
            rule.SetStartRuleObject(RuleObject.PlatformOneWay);
            SetSquareType setSqT = new SetSquareType(rule);
            rule.SetSquareSet(setSqT);
            rule.SetSquareSetSkins(setSqT);
            rule.SetRandomStartRuleObject();
            int map = 0;
            int firstLine = 1;
            map = (floor.endX - floor.startX) / 2 + 1;


            IntPosition center = IntPosition.GetIntPositionFromPosition(map, firstLine);
            rule.SetCurrentRuleObject(RuleObject.PlatformOneWay);
            rule.SetCurrentGenDirection(Direction.Center);
            rule.SetElement(center, RulePlatformFloor.CENTER_debugColor, false);

            // 1ere Ligne Left

            IntPosition posLeft = center.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetCurrentRuleObject(RuleObject.PlatformOneWay);
            rule.SetCurrentGenDirection(Direction.Left);
            rule.SetElement(posLeft, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            posLeft = posLeft.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetCurrentGenDirection(Direction.Left);
            rule.SetCurrentRuleObject(RuleObject.PlatformSolid);
            rule.SetElement(posLeft, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            // 2eme Ligne Left

            posLeft = posLeft.GetCopyFromDirection(Direction.Bottom, 1, 1);
            rule.SetCurrentGenDirection(Direction.Bottom);
            rule.SetCurrentRuleObject(RuleObject.PlatformSolid);
            rule.SetElement(posLeft, RulePlatformFloor.VERTICAL_debugColor, false);

            posLeft = posLeft.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetCurrentGenDirection(Direction.Left);
            rule.SetCurrentRuleObject(RuleObject.PlatformOneWay);
            rule.SetElement(posLeft, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);


            // 1ere Ligne Right
            IntPosition posRight = center.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetCurrentRuleObject(RuleObject.PlatformOneWay);
            rule.SetCurrentGenDirection(Direction.Right);
            rule.SetElement(posRight, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            posRight = posRight.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetCurrentGenDirection(Direction.Right);
            rule.SetCurrentRuleObject(RuleObject.PlatformSolid);
            rule.SetElement(posRight, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            // 2eme Ligne Right
            posRight = posRight.GetCopyFromDirection(Direction.Bottom, 1, 1);
            rule.SetCurrentGenDirection(Direction.Bottom);
            rule.SetCurrentRuleObject(RuleObject.PlatformSolid);
            rule.SetElement(posRight, RulePlatformFloor.VERTICAL_debugColor, false);

            posRight = posRight.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetCurrentGenDirection(Direction.Right);
            rule.SetCurrentRuleObject(RuleObject.PlatformOneWay);
            rule.SetElement(posRight, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);

            AddSquareSet(setSqT);
        }

    }
    /// <summary>
    /// Needs exactly one unreachable enemy. It builds a platform three squares wide on each side
    /// under it, then two vertical steps with side squares. Between the steps it spawns a power-up
    /// loot object near the floor's middle column and registers it with the challenges as an
    /// interactable loot element.
    /// </summary>
    private void GenTurotialStepUsePowerUp()
    {
        // FLOOR 1
        RulePlatformFloor rule = platformDataContainer.GetAccessRuleAllowOneWayRandom();
        rule.SetStartRuleObject(RuleObject.PlatformOneWay);
        SetSquareType setSqT = new SetSquareType(rule);
        rule.SetSquareSet(setSqT);
        rule.SetSquareSetSkinAccess(setSqT);
        rule.SetRandomStartRuleObject();
        List<string> allKeys = floor.Enemies.enemiesDicoNotReachable.Keys.ToList();
        if (allKeys.Count == 1)
        {
            IntPosition posEnemie = IntPosition.GetIntPositionFromKey(allKeys[0]);
            // generate center
            IntPosition center = posEnemie.GetCopyFromDirection(Direction.Bottom, 1, 1);
            rule.SetCurrentGenDirection(Direction.Center);
            rule.SetElement(center, RulePlatformFloor.CENTER_debugColor, false);

            // generate sides
            IntPosition centerX1 = center.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetCurrentGenDirection(Direction.Left);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_CENTER_debugColor, false);
            centerX1 = centerX1.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_CENTER_debugColor, false);
            centerX1 = centerX1.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            IntPosition centerX2 = center.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetCurrentGenDirection(Direction.Right);
            rule.SetElement(centerX2, RulePlatformFloor.SIDE_CENTER_debugColor, false);
            centerX2 = centerX2.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetElement(centerX2, RulePlatformFloor.SIDE_CENTER_debugColor, false);
            centerX2 = centerX2.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetElement(centerX2, RulePlatformFloor.SIDE_CENTER_debugColor, false);

            // vertical
            center = center.GetCopyFromDirection(Direction.Bottom, 1, 1);
            rule.SetCurrentGenDirection(Direction.Bottom);
            rule.SetElement(center, RulePlatformFloor.VERTICAL_debugColor, false);

            // vertical sides
            centerX2 = center.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetCurrentGenDirection(Direction.RightBottom);
            rule.SetElement(centerX2, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);
            centerX2 = centerX2.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetElement(centerX2, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);
            centerX1 = center.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetCurrentGenDirection(Direction.BottomLeft);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);
            centerX1 = centerX1.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);

            center = center.GetCopyFromDirection(Direction.Bottom, 1, 1);
            rule.SetCurrentGenDirection(Direction.Bottom);
            rule.SetElement(center, RulePlatformFloor.VERTICAL_debugColor, false);

            GameObject go = ChallengesGenerator.GenerateChallengeGO(floor.Level.challenges.GetChallengeData().GetRewardObject(TypeReward.LootPowerUp), floor, (floor.endX - floor.startX) / 2 + 1, 1f, true, false);


            PowerUpData pw = new PowerUpData(TypePowerUp.C_Blast_Normal, 1);
            PlayerPowerUp.InitPowerUpGo(go, pw, false);

            floor.Level.challenges.OnGameEvent(GameEvent.AddInteractElement, InteractElement.LootPowerUp, false, go);

            centerX2 = center.GetCopyFromDirection(Direction.Right, 1, 1);
            rule.SetCurrentGenDirection(Direction.RightBottom);
            rule.SetElement(centerX2, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);
            centerX1 = center.GetCopyFromDirection(Direction.Left, 1, 1);
            rule.SetCurrentGenDirection(Direction.BottomLeft);
            rule.SetElement(centerX1, RulePlatformFloor.SIDE_VERTICAL_debugColor, false);

            AddSquareSet(setSqT);
        }
        else { Debug.LogError("Erreur sur le nombre d'enemy dans le tutoriel"); }

    }
    #endregion

    #region DEBUG

    /// <summary>
    /// Logs the square and draws a red marker on it. Hooked to OnNotValidType when the
    /// PlatformValidType category is enabled.
    /// </summary>
    private void DebugLogNotValidType(GameObject square, IntPosition position, Color colorDebug)
    {
        Debug.LogError("Type Invalide : " + position.keyPosition, square);
        Logger.DisplayDebugColorSquare(DebugLogGo.PlatformValidType, floor, position, colorDebug, 1, 1, string.Empty, 1, 10, "DebugView", false);
    }

    /// <summary>
    /// Draws the colour-coded marker used while checking accessibility types.
    /// </summary>
    private void DebugLogIsType(GameObject square, IntPosition position, Color colorDebug)
    {
        Logger.DisplayDebugColorSquare(DebugLogGo.PlatformAccessibleType, floor, position, colorDebug, 1f, 1f, string.Empty, 1, 10, "DebugView", true);
    }

    /// <summary>
    /// With val true, shows the square type's own debug view. With val false, logs and marks the
    /// position in red, pointing the log at the square type or, if there is none, at the platform
    /// GameObject at that key.
    /// </summary>
    public void DebugDisplay(DebugLogGo cat, IntPosition position, bool val = true)
    {
        if (Logger.CanDebugLogGenerationGo(cat))
        {
            SquareType sqT = floor.SuperBlocksManager.GetSquareType(position);
            if (sqT != null)
            {
                if (val)
                {
                    sqT.DebugDisplay(cat, floor);
                }
                else
                {
                    Debug.LogError("SquareType2 Place Invalide : " + position.keyPosition, sqT.originSquare);
                    Logger.DisplayDebugColorSquare(cat, floor, position, Color.red, 1f, 1f, string.Empty, 1, 10, "DebugView", false);
                }
            }
            else
            {
                if (!val)
                {
                    Debug.LogError("GO Place Invalide : " + position.keyPosition, floor.Plaforms.GetSquarePlatform(position.keyPosition, false));
                    Logger.DisplayDebugColorSquare(cat, floor, position, Color.red, 1f, 1f, string.Empty, 1, 10, "DebugView", false);
                }
            }
        }
    }

    /// <summary>
    /// Draws every stored square in its category colour; Error and None (the empty squares) are
    /// skipped.
    /// </summary>
    public void DebugDisplay()
    {
        if (Logger.CanDebugLogGenerationGo(DebugLogGo.Platform))
        {

            foreach (Sprite_Dico item in System.Enum.GetValues(typeof(Sprite_Dico)))
            {
                if (item != Sprite_Dico.Error && item != Sprite_Dico.None)
                {
                    Color color = Logger.GetCurrentColor(item);
                    Dictionary<string, GameObject> dico = GetDictionnarySpriteType(item);
                    foreach (string key in dico.Keys)
                    {
                        IntPosition pos = IntPosition.GetIntPositionFromKey(key);
                        Logger.DisplayDebugColorSquare(DebugLogGo.Platform, floor, dico[key], pos, color, 1, 1, string.Empty, 1, 1, "DebugView", null, false);
                    }
                }
            }
        }
    }

    private void DebugAccessiblesSetSquare(List<SetSquareType> processed)
    {
        if (Logger.CanDebugLogGenerationGo(DebugLogGo.SetSquareReacheable))
        {
            foreach (SetSquareType item in processed)
            {
                DebugAccessiblesSetSquare(item);
            }
        }
    }

    private void DebugAccessiblesSetSquare(SetSquareType setSqT)
    {
        if (Logger.CanDebugLogGenerationGo(DebugLogGo.SetSquareReacheable))
        {
            // Sets that need no access are shown green, others white, at half alpha, labelled with
            // their id, required height and power values.
            Color colorPos = setSqT.notNeedAccess ? Color.green : Color.white;
            colorPos.a = colorPos.a * 0.5f;
            string txt = setSqT.id + "\nHNToR : " + setSqT.heightNeededToBeReach + "\nPWAcc : " + setSqT.powerAccessInSet + "\nPWRea : " + setSqT.powerAccessReach;
            Logger.DisplayDebugColorSquare(DebugLogGo.SetSquareReacheable, floor, setSqT.positionToReach, colorPos, 2, 2, txt, 0.2f, 10, "DebugViewFront", false);
            string key = setSqT.keyToReach;

            // The reached marker is red when keyToReach is set. Otherwise it falls back to
            // keyToReachChelou and is drawn in white.
            if (!string.IsNullOrEmpty(key)) { colorPos = Color.red; }
            else { colorPos = Color.white; key = setSqT.keyToReachChelou; }
            colorPos.a = colorPos.a * 0.75f;
            Logger.DisplayDebugColorSquare(DebugLogGo.SetSquareReached, floor, IntPosition.GetIntPositionFromKey(key), colorPos, 0.5f, 0.5f, txt, 0.05f, 9, "DebugViewFront", false);

        }
    }


    #endregion
}
