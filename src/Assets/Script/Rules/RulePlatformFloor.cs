/*
 * Builds platform square sets on a floor grid for a rule whose defaults are one-way platforms,
 * adds accessibility steps below the sets, and then applies colliders, traps, skins and decoration
 * to them. InitRuleToProcessFloor must run first, because generation reads the floor, its platform
 * grid and its SuperBlocksManager. GenerateSquareSet checks a start cell and places a center
 * square. It grows that row sideways, then grows narrowing rows above and below it, and each
 * accepted cell locks neighbour keys in the working set. ProcessAccessNeeded measures how far
 * below a set reachable ground lies and places accessibility squares there, while tracking a power
 * counter. ProcessSet then merges one-way rows into colliders, fires the trap and effect
 * callbacks, and assigns skins. The field currentSquareSet is the shared working set; each entry
 * point assigns it and resets it to null before returning.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.ComponentModel;
using System.Linq;
using System;

/// <summary>
/// Serializable lets Unity store the public tuning fields (CanGenVar, nbrForceSide, rulesDeco,
/// listOneWaySkinReach and the flags) as part of the object that holds the rule.
/// </summary>
[System.Serializable]
public class RulePlatformFloor : RulePlatform
{
    /// <summary>
    /// Fills the defaults. The start list and the current list each hold only PlatformOneWay, so
    /// with these values the random pickers can only return PlatformOneWay.
    /// </summary>
    public RulePlatformFloor()
    {
        this.isActivated = true;
        
        this.startRuleObject = RuleObject.PlatformOneWay;
        this.startRuleObjects = new RuleObject[] { RuleObject.PlatformOneWay };
        this.currentRuleObject  = RuleObject.PlatformOneWay;
        this.ruleObjects = new RuleObject[] { RuleObject.PlatformOneWay };

        // GenerateSquareSet keeps a set only when it holds at least nbrSquareMinimum squares, so a
        // value of 1 keeps any set whose center square was added.
        this.nbrSquareToLockAroundSquareSet = 1;
        this.nbrSquareMinimum = 1;

        // This base list of the four straight directions is copied in SetElementSkinAccessibility,
        // which removes one side from the copy depending on currentGenDirection.
        this.aDirection_CurrenToAdd = new List<Direction>() { Direction.Top, Direction.Right, Direction.Left, Direction.Bottom };
        this.currentGenDirection = Direction.Center;

        // Sprite types that must not sit in the tested neighbour cells. Base_X applies to side and
        // diagonal cells, StartTop to the cell above (or to the next row when growing vertically),
        // and StartBottom to the cell below.
        this.aConstraint_Base_X = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.Specifics};
        this.aConstraint_StartTop = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.Specifics, Sprite_Dico.Wall};
        this.aConstraint_StartBottom = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.Specifics, Sprite_Dico.OneWay};

        // The six neighbours checked when a set starts. The straight up and straight down cells
        // are tested separately, each with its own constraint array.
        this.aDirection_Start_X = new Direction[] 
        { 
            Direction.TopRight,
            Direction.LeftTop,
            Direction.Left,
            Direction.Right,
            Direction.RightBottom,
            Direction.BottomLeft
        };

        // When a row grows right, the new cell's right column (top-right, right, bottom-right)
        // must be free. The left array mirrors this for leftward growth.
        this.aDirection_GenSideRight = new Direction[] 
        { 
            Direction.TopRight,
            Direction.Right,
            Direction.RightBottom
        };
        this.aDirection_GenSideLeft = new Direction[] 
        {
            Direction.BottomLeft,
            Direction.Left,
            Direction.LeftTop
        };
        // When a new row is added above, only its two upper diagonals are checked beside the cell
        // above. The bottom array does the same for rows added below.
        this.aDirection_GenVertical_Top = new Direction[] 
        {
            Direction.TopRight,
            Direction.LeftTop
        };
        this.aDirection_GenVertical_Bottom = new Direction[] 
        {
            Direction.RightBottom,
            Direction.BottomLeft
        };

        // These arrays are used by the accessibility tests. HaveToBeOnBottom lists types that
        // count as a landing cell. HaveToBeOnSide lists side types that count only when the cell
        // above them is one of HaveToBeOnTop (None or OneWay). HaveNotToBeOnSide stops sideways
        // scans.
        this.aHaveToBeOnBottom = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.OneWay, Sprite_Dico.Wall};
        this.aHaveToBeOnSide = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.OneWay};
        this.aHaveNotToBeOnSide = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.Wall};
        this.aHaveToBeOnTop = new Sprite_Dico[] { Sprite_Dico.None, Sprite_Dico.OneWay };
    }

    [DefaultValue("true")]
    public bool isActivated;
    /// <summary>
    /// Caps the number of columns scanned sideways when measuring reach height. It is the default
    /// width for the inner side in GetHeightNotAccessibleRightAndLeft and the loop bound in
    /// CalculateNbrMaxWidthAccessibility.
    /// </summary>
    public const int NBR_WIDTH_MAX_ACCESSIBILITY = 4;
    [SerializeField]
    public CanGenVar CanGenVar;
    protected RuleObject startRuleObject;
    protected RuleObject[] startRuleObjects;

    protected RuleObject currentRuleObject;
    protected RuleObject[] ruleObjects;
    protected int nbrSquareToLockAroundSquareSet;
    protected int nbrSquareMinimum;
    /// <summary>
    /// Passed by ProcessAccessNeeded as skipNeedUnder. When true, GenAccessibilityOnReachSet
    /// neither returns early nor adds the extra square under the first step.
    /// </summary>
    protected bool globalSkipUnder;
    
    [Header("FORCE NBR SQUARE"), Range(0, 100), DefaultValue("0")]
    public int nbrForceSide;

    /// <summary>
    /// Assigned by InitRuleToProcessFloor. Every placement test and SetElement reads these fields,
    /// so generation before that call has no grid to work on.
    /// </summary>
    protected Floor floor;
    protected PlatformsGenerator platforms;

    [Header("PLATFORM PART")]
    public List<RulePlatformFloorDeco> rulesDeco;
    /// <summary>
    /// Pool from which skinAccess is drawn at random each time a set is created or adopted. An
    /// empty list gives a null skin.
    /// </summary>
    public List<TypeRulePlatformObject> listOneWaySkinReach;
    /// <summary>
    /// Working set shared by all generation steps. SetElement and the lock methods write into it
    /// without a null check, so it must be assigned before they run. Public entry points set it and
    /// clear it again.
    /// </summary>
    protected SetSquareType currentSquareSet;
    
    public bool canBeUsedInEnemyAccess;

    protected TypeRulePlatformObject currentTypeRulePlatformObject;
    /// <summary>
    /// OnProcessEffect receives {origin square, run width} for each merged collider. OnProcessTrap
    /// receives {square, direction, trap container} when a trap position passes ProceesTrap.
    /// LoadResources clears the effect callback, and InitRuleToProcessFloor can clear both.
    /// </summary>
    public OnStateEvent OnProcessEffect;
    public OnStateEvent OnProcessTrap;
    [Header("Debug Set Color Random")]
    public bool genRandomColorSet;

    /// <summary>
    /// These colours are static, so they are shared by every rule instance. The debug setters below
    /// change them for all rules at once.
    /// </summary>
    public static Color CENTER_debugColor = Color.black;
    public static Color SIDE_CENTER_debugColor = Color.yellow;
    public static Color VERTICAL_debugColor = Color.magenta;
    public static Color SIDE_VERTICAL_debugColor = Color.blue;

    public static Color ACCESS_debugColor = Color.cyan;
    public static Color ACCESS_START_ADDED_debugColor = Color.green;
    public static Color ACCESS_UNDER_ADDED_debugColor = Color.blue;
    public static Color ACCESS_IN_SET_debugColor = Color.red;

    protected List<Direction> aDirection_CurrenToAdd;
    /// <summary>
    /// Records which growth phase is placing squares (Center, Right, Left, Top, Bottom or a
    /// diagonal). SetElementSkinAccessibility reads it to choose the skin directions.
    /// </summary>
    protected Direction currentGenDirection;

    protected Sprite_Dico[] aConstraint_Base_X;
    protected Sprite_Dico[] aConstraint_StartTop;
    protected Sprite_Dico[] aConstraint_StartBottom;

    private Direction[] aDirection_Start_X;
    protected Direction[] aDirection_GenSideRight;
    protected Direction[] aDirection_GenSideLeft;
    protected Direction[] aDirection_GenVertical_Top;
    protected Direction[] aDirection_GenVertical_Bottom;

    private Sprite_Dico[] aHaveToBeOnBottom;
    private Sprite_Dico[] aHaveToBeOnSide;
    private Sprite_Dico[] aHaveNotToBeOnSide;
    private Sprite_Dico[] aHaveToBeOnTop;

    public int GetNbrSquareToLockAroundSquareSet()
    {
        return this.nbrSquareToLockAroundSquareSet;
    }
    public int GetNbrSquareMinimum()
    {
        return this.nbrSquareMinimum;
    }
    public void SetNbrSquareMinimum(int value)
    {
        this.nbrSquareMinimum = value;
    }
    /// <summary>
    /// The "Hori" getter and setter read and write nbrForceSide, the forced number of cells on each
    /// side.
    /// </summary>
    public int GetNbrSquareMinimumHori()
    {
        return this.nbrForceSide;
    }
    public void SetNbrSquareMinimumHori(int value)
    {
        this.nbrForceSide = value;
    }

    /// <summary>
    /// The order matters. The effect callback is cleared first, the base resources load, OnValidate
    /// guarantees CanGenVar exists, then the subclass hook runs and the sorting layer is set last.
    /// </summary>
    public override void LoadResources()
    {
        this.OnProcessEffect = null;
        base.LoadResources();
        this.OnValidate();
        this.OnInitRuleObject();
        this.sortingLayerId = "Platform";
       
    }
    /// <summary>
    /// Empty hook that subclasses override to set their own rule-object lists or skins after
    /// resources are loaded.
    /// </summary>
    public virtual void OnInitRuleObject()
    {

    }
    /// <summary>
    /// Creates CanGenVar when it is missing, so the dependency check that follows always runs on a
    /// non-null object.
    /// </summary>
    public override void OnValidate()
    {
        if(this.CanGenVar == null)
        {
            this.CanGenVar = new CanGenVar();
        }

        if (this.CanGenVar != null)
        {
            this.CanGenVar.ValidateCanGenDependency();
        }
    }
    /// <summary>
    /// Binds the rule and its decoration rules to one floor. Passing deconnectTrapAndEffect as true
    /// drops both callbacks, so processing that floor places no traps or effects.
    /// </summary>
    public void InitRuleToProcessFloor(Floor floor, bool deconnectTrapAndEffect = false)
    {
        this.floor = floor;
        this.platforms = floor.Plaforms;

        if(deconnectTrapAndEffect)
        {
            this.OnProcessEffect = null;
            this.OnProcessTrap = null;
        }

        foreach(RulePlatformFloorDeco deco in this.rulesDeco)
        {
            deco.InitRuleToProcessFloor(floor);
        }
    }

    #region Rule Object and Square set GLOBAL

    /// <summary>
    /// Linear membership test over startRuleObjects. The result is false when the list has no
    /// match.
    /// </summary>
    public bool IsStartRuleObject(RuleObject ruleObject)
    {
        foreach(var rule in this.startRuleObjects)
        {
            if (rule == ruleObject)
            {
                return true;
            }
        }
        return false;

    }
    public RuleObject GetStartRuleObject()
    {
        return startRuleObject;
    }
    /// <summary>
    /// Picks a random entry when there are several and index 0 when there is one. It expects at
    /// least one entry, and it stores the pick as the start object.
    /// </summary>
    public RuleObject SetRandomStartRuleObject()
    {
        if (this.startRuleObjects.Length > 1)
        {
            this.startRuleObject = this.startRuleObjects[RandomToolUtil.GenBetweenTwoValueIntExclude(0, this.startRuleObjects.Length)];
        }
        else
        {
            this.startRuleObject = this.startRuleObjects[0];
        }
        return startRuleObject;
    }
    /// <summary>
    /// Accepts only values already present in startRuleObjects. Any other value is logged as an
    /// error and leaves startRuleObject unchanged.
    /// </summary>
    public void SetStartRuleObject(RuleObject ruleObject)
    {
        foreach (var rule in this.startRuleObjects)
        {
            if (rule == ruleObject)
            {
                this.startRuleObject = rule;
                return;
            }
        }
        Debug.LogError("[SetStartRuleObject] Impossible de setter ce type de rule Object sur la regle : " + this.GetType().Name);
    }

    public RuleObject GetCurrentRuleObject()
    {
        return currentRuleObject;
    }
    public RuleObject SetRandomCurrentRuleObject()
    {
        if (this.ruleObjects.Length > 1)
        {
            this.currentRuleObject = this.ruleObjects[RandomToolUtil.GenBetweenTwoValueIntExclude(0, this.ruleObjects.Length)];
        }
        else
        {
            this.currentRuleObject = this.ruleObjects[0];
        }
        return this.currentRuleObject;
    }
    /// <summary>
    /// Ignored when only one rule object is configured. With more than one, the given value is
    /// stored as is, without a membership check.
    /// </summary>
    public void SetCurrentRuleObject(RuleObject ruleO)
    {
        if (this.ruleObjects.Length > 1)
        {
            this.currentRuleObject = ruleO;
        }
    }

    public void SetCurrentSetSquare(SetSquareType setSqt)
    {
        this.currentSquareSet = setSqt;
    }
    public void CleanCurrentSetSquare()
    {
        this.currentSquareSet = null;
    }

    public void SetCurrentGenDirection(Direction dir)
    {
        this.currentGenDirection = dir;
    }
    #endregion

    #region Generate Set

    /// <summary>
    /// Starts a fresh working set owned by this rule and gives it a random access skin. CanStartSet
    /// calls this on success, and forced limit generation calls it before placing anything.
    /// </summary>
    protected virtual void CreateCurrentSetProcessed()
    {
        this.currentSquareSet = new SetSquareType(this);
        this.currentSquareSet.skinAccess = GetRandomSolSkin(this.listOneWaySkinReach);
    }

    /// <summary>
    /// Adopts an existing set as the working set and re-rolls its access skin, replacing any skin
    /// it had.
    /// </summary>
    public virtual void SetSquareSet(SetSquareType setSqt)
    {
        this.currentSquareSet = setSqt;
        this.currentSquareSet.skinAccess = GetRandomSolSkin(this.listOneWaySkinReach);
    }
    public virtual void SetSquareSetSkinAccess(SetSquareType setSqt)
    {
        setSqt.skinAccess = GetRandomSolSkin(this.listOneWaySkinReach);
    }

    /// <summary>
    /// GenerateSet fills currentSquareSet. With nbrSquareMinimum 3, a set that got 2 squares is
    /// emptied through DestroySetCreated and null is returned. The working set is always reset, so
    /// the caller owns the returned set and the next call starts clean.
    /// </summary>
    public virtual SetSquareType GenerateSquareSet(IntPosition position, bool isRequired = false)
    {
        SetSquareType result = null;
        this.GenerateSet(position, isRequired);
        if(this.currentSquareSet != null && this.currentSquareSet.squareTypeSetDico != null && this.currentSquareSet.squareTypeSetDico.Count >= this.nbrSquareMinimum)
        {
            result = this.currentSquareSet;
        }
        else
        {
            this.DestroySetCreated();
        }
        this.currentSquareSet = null;
        return result;
    }
    /// <summary>
    /// Empties every square of the working set. The set object itself is then dropped by
    /// GenerateSquareSet setting currentSquareSet to null.
    /// </summary>
    public virtual void DestroySetCreated()
    {
        if(this.currentSquareSet != null)
        {
            foreach (var key in this.currentSquareSet.squareTypeSetDico.Keys)
            {
                this.currentSquareSet.squareTypeSetDico[key].SetToEmpty();
                Debug.LogError("coucou " + key);
            }
        }
    }


    /// <summary>
    /// Growth order: start check, center square, forced sides, random sides, then vertical rows.
    /// The side extents indexLeft and indexRight stay 0 when no side growth runs, and GenOnVertical
    /// treats that as having no side width.
    /// </summary>
    protected void GenerateSet(IntPosition position, bool isRequired = false)
    {
        int debug = 0;
        IntPosition newPosition = position;
        if (this.CanStartSet(newPosition, ref debug))
        {
            // Marks the center phase before the first placement, so skin code sees Center for the
            // starting square.
            this.currentGenDirection = Direction.Center;
            if (this.SetElement(newPosition, RulePlatformFloor.CENTER_debugColor))
            {
                int indexRight = 0;
                     
                int indexLeft = 0;
                
                IntPosition left = newPosition.GetCopy();
                IntPosition right = newPosition.GetCopy();
                
                bool canRandLeft = true;
                bool canRandRight = true;
                
                // Forced side growth. For example, with nbrForceSide 3 and only 2 cells placed to
                // the right, valueX is 2. The rightmost x becomes center+2, random growth on that
                // side is disabled, and the missing cell is filled with accessibility squares
                // starting from the last placed cell.
                if (this.nbrForceSide != 0)
                {
                    int valueX = this.GenOnSide(newPosition, true, this.nbrForceSide, false);

                    indexRight = newPosition.xPosition + valueX;
                    // The variable named left is moved to the rightmost forced cell, and
                    // GenOnSideRandomly later continues rightwards from it.
                    left.AddXPos(valueX);
                    
                    if (valueX < this.nbrForceSide)
                    {
                        canRandLeft = false;
                        this.GenOnSide(newPosition.GetCopyWithAdd(valueX, 0), true, this.nbrForceSide - valueX, true);
                    }

                    // Leftwards the returned offset is negative (for example -3). right moves to
                    // the leftmost cell, and the shortfall test uses the absolute value.
                    valueX = this.GenOnSide(newPosition, false, this.nbrForceSide, false);

                    right.AddXPos(valueX);

                    indexLeft = newPosition.xPosition + valueX;

                    if (Mathf.Abs(valueX) < this.nbrForceSide)
                    {
                        canRandRight = false;
                        this.GenOnSide(newPosition.GetCopyWithAdd(valueX, 0), false, this.nbrForceSide - Mathf.Abs(valueX), true);
                    }
                }

                // Random growth continues from where forced growth stopped. With nbrForceSide 0,
                // it starts from the center, because left and right are still copies of it.
                if (canRandLeft && this.CanGenVar.SideCenterRight)
                {
                    indexRight = this.GenOnSideRandomly(left, true);
                }
                if (canRandRight && this.CanGenVar.SideCenterLeft)
                {
                    indexLeft = this.GenOnSideRandomly(right, false);
                }
                
                // The two vertical passes share the same side extents. Each pass narrows its own
                // local copies row by row.
                if (this.CanGenVar.VerticalTop)
                {
                    this.GenOnVertical(newPosition, indexLeft, indexRight, true);
                }
                if (this.CanGenVar.VerticalBottom)
                {
                    this.GenOnVertical(newPosition, indexLeft, indexRight, false);
                }
            }
        }
        else
        {
            // Only required generations report a failure. debug holds how many start checks passed
            // (0 to 2), which shows the stage that rejected the cell.
            if (isRequired)
            {
                GameObject currentPlatform = platforms.GetSquarePlatform(position.keyPosition);
                Debug.LogError("RulePlatformBlock Can't produce Block => pos : " + position.keyPosition + " : " + debug, currentPlatform);
            }
        }
    }
    /// <summary>
    /// Unlike GenerateSquareSet, no minimum size is applied and nothing is emptied on a short
    /// result. With force, the set is created up front and the start check and side checks are
    /// skipped. Without force, a failed start returns the working set as it was, normally null.
    /// </summary>
    public virtual SetSquareType GenerateSquareSetWithLimit(IntPosition position, int nbrLeft = 0, int nbrRight = 0, int nbrTop = 0, int nbrBottom = 0, bool force = false)
    {
        int debug = 0;
        SetSquareType result = null;
        IntPosition newPosition = position;
        if (force)
        {
            this.CreateCurrentSetProcessed();
        }
        if (force || this.CanStartSet(newPosition, ref debug))
        {
            this.currentGenDirection = Direction.Center;
            if (this.SetElement(newPosition, RulePlatformFloor.CENTER_debugColor))
            {
                this.GenOnside(position, nbrLeft, false, force);
                this.GenOnside(position, nbrRight, true, force);
            }
        }
        result = this.currentSquareSet;
        this.currentSquareSet = null;

        return result;
    }
    /// <summary>
    /// Places up to nbrGen cells in one direction. For example, nbrGen 2 to the right of x=5 tries
    /// x=6 then x=7. It stops early when a side check fails or SetElement rejects a cell; force
    /// bypasses only the side check.
    /// </summary>
    private void GenOnside(IntPosition position, int nbrGen, bool isRight, bool force = false)
    {
        bool canRandom = true;
        this.currentGenDirection = isRight ? Direction.Right : Direction.Left;
        int sign = isRight ? 1 : -1;

        while (nbrGen > 0 && canRandom)
        {
            IntPosition newPostion = position.GetCopyWithAdd(sign, 0);
            canRandom = force || this.CanGenOnSide(newPostion, isRight, false);

            if (canRandom)
            {
                canRandom = this.SetElement(newPostion, RulePlatformFloor.SIDE_CENTER_debugColor);
                sign += isRight ? 1 : -1;
            }

            --nbrGen;
        }
    }

    #region Generate Accessibility Gen on Descend

    #endregion

    #region Generate Set Private CENTER CENTER CENTER CENTER ENTER CENTER ENTER CENTER ENTER CENTER ENTER CENTER ENTER CENTER ENTER CENTER ENTER CENTER ENTER CENTER ENTER CENTER
    /// <summary>
    /// Three checks run in order: the cell above, the six side and diagonal cells, then the cell
    /// below. Each check passed increments debug. Only after all three does it create the working
    /// set and lock all eight neighbour keys, so a failed start leaves no set behind.
    /// </summary>
    private bool CanStartSet(IntPosition position, ref int debug)
    {
        this.floor.Plaforms.DebugDisplay(DebugLogGo.PlatformStartValidPlace, position, true);

        string keyTop = position.GetKeyFromDirection(Direction.Top, 1);

        if (this.platforms.IsNotSquareType(keyTop, this.aConstraint_StartTop))
        {
            ++debug;
            List<string> aKeyFounder = position.GetListKeyFromDirection(this.aDirection_Start_X);

            if (this.platforms.ListPositionIsNotSquareType(aKeyFounder, this.aConstraint_Base_X))
            {
                ++debug;
                string keyBottom = position.GetKeyFromDirection(Direction.Bottom, 1);
                if (this.platforms.IsNotSquareType(keyBottom, this.aConstraint_StartBottom))
                {
                    ++debug;

                    this.CreateCurrentSetProcessed();

                    aKeyFounder.Add(keyTop);
                    aKeyFounder.Add(keyBottom);
                    this.AddKeyToLockStartSet(aKeyFounder);

                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Virtual so subclasses can lock a different neighbourhood when a set starts.
    /// </summary>
    protected virtual void AddKeyToLockStartSet(List<string> positionToLock)
    {
        this.currentSquareSet.AddKeysToLock(positionToLock);
    }
    /// <summary>
    /// Extends one row outward while the percent roll and the placement test both pass. It returns
    /// the absolute x of the last placed cell. For example, from x=10 going right with x=11 placed
    /// and x=12 refused, it returns 11; with nothing placed, it returns 10.
    /// </summary>
    protected int GenOnSideRandomly(IntPosition position, bool isRight, bool isAccessibility = false)
    {
        this.currentGenDirection = isRight ? Direction.Right : Direction.Left;
        int sign = isRight ? 1 : -1;

        IntPosition copyIntPos = position.GetCopyWithAdd(sign, 0);

        while (this.CanGenOnSideRandomly(copyIntPos, isRight, isAccessibility))
        {
            bool sideTest = this.SetElement(copyIntPos, RulePlatformFloor.SIDE_CENTER_debugColor, isAccessibility);
            sign += isRight ? 1 : -1;

            copyIntPos = position.GetCopyWithAdd(sign, 0);

            if (!sideTest)
            {
                break;
            }
        }
        // sign already points one past the last placed cell, so it is stepped back before the
        // result is built.
        sign += isRight ? -1 : 1;
        return position.xPosition + sign;
    }
    /// <summary>
    /// Returns a signed offset rather than an x. With nbrGen 3 and every cell accepted, sign
    /// reaches 4, the loop stops, and 3 is returned; with nothing placed, 0 is returned. Leftward
    /// results are negative.
    /// </summary>
    protected int GenOnSide(IntPosition position, bool isRight, int nbrGen, bool isAccessibility)
    {
        this.currentGenDirection = isRight ? Direction.Right : Direction.Left;
        int sign = isRight ? 1 : -1;

        IntPosition copyIntPos = position.GetCopyWithAdd(sign, 0);

        while (Math.Abs(sign) <= nbrGen && this.CanGenOnSide(copyIntPos, isRight, isAccessibility))
        {
            bool sideTest = this.SetElement(copyIntPos, RulePlatformFloor.SIDE_CENTER_debugColor, isAccessibility);
            sign += isRight ? 1 : -1;

            copyIntPos = position.GetCopyWithAdd(sign, 0);

            if (!sideTest)
            {
                break;
            }
        }
        sign += isRight ? -1 : 1;
        return sign;
    }

    /// <summary>
    /// The random roll comes first, because CanGenOnSide adds lock keys as a side effect. A failed
    /// roll therefore locks nothing.
    /// </summary>
    protected virtual bool CanGenOnSideRandomly(IntPosition position, bool isRight, bool isAccessibility)
    {
        if(this.CanRandStartGenOnSide(isRight, isAccessibility))
        {
            return this.CanGenOnSide(position, isRight, isAccessibility);
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Normal cells must be valid for the current rule object. Their top and bottom must avoid the
    /// start constraints, and the outward column must be free; on success, the lock keys are added.
    /// Accessibility cells only need a valid one-way place and a clear top, and they lock nothing.
    /// </summary>
    protected bool CanGenOnSide(IntPosition position, bool isRight, bool isAccessibility)
    {
        if(!isAccessibility)
        {
            if (this.IsValidPlace(this.currentRuleObject, position))
            {
                string keyTop = position.GetKeyFromDirection(Direction.Top, 1);

                if (this.platforms.IsNotSquareType(keyTop, this.aConstraint_StartTop))
                {
                    string keyBottom = position.GetKeyFromDirection(Direction.Bottom, 1);

                    if (this.platforms.IsNotSquareType(keyBottom, this.aConstraint_StartBottom))
                    {
                        List<string> aKeyFounder = position.GetListKeyFromDirection(isRight ? this.aDirection_GenSideRight : this.aDirection_GenSideLeft);

                        if (this.platforms.ListPositionIsNotSquareType(aKeyFounder, this.aConstraint_Base_X))
                        {
                            this.AddKeyToLockGenOnSide(keyTop, keyBottom, aKeyFounder);
                            return true;
                        }
                    }
                }
            }
        }
        else
        {
            if(this.IsValidPlace(RuleObject.PlatformOneWay, position))
            {
                string keyTop = position.GetKeyFromDirection(Direction.Top, 1);

                if (this.platforms.IsNotSquareType(keyTop, this.aConstraint_StartTop))
                {
                    return true;
                }
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// One percent roll per step, using the accessibility continue chances or the plain center
    /// ones. A 50 means each further cell has a one in two chance.
    /// </summary>
    private bool CanRandStartGenOnSide(bool isRight, bool isAccessibility)
    {
        if(isAccessibility)
        {
            return RandomToolUtil.CalculateRandFromPercent(isRight ? this.CanGenVar.ContinueCenterRightAccessibility : this.CanGenVar.ContinueCenterLeftAccessibility);
        }
        return RandomToolUtil.CalculateRandFromPercent(isRight ? this.CanGenVar.ContinueCenterRight : this.CanGenVar.ContinueCenterLeft);
    }
    private bool CanRandStartGenOnSideAccessibility(bool isRight)
    {
        return RandomToolUtil.CalculateRandFromPercent(isRight ? this.CanGenVar.ContinueCenterRight : this.CanGenVar.ContinueCenterLeft);
    }
    /// <summary>
    /// The cell above is always locked. Solid platforms also lock the cell below and the tested
    /// side column, while one-way platforms lock only the top.
    /// </summary>
    protected virtual void AddKeyToLockGenOnSide(string keyTop, string keyBottom, List<string> positionToTest)
    {
        this.currentSquareSet.AddKeyToLock(keyTop);
        if (this.currentRuleObject == RuleObject.PlatformSolid)
        {
            this.currentSquareSet.AddKeyToLock(keyBottom);
            this.currentSquareSet.AddKeysToLock(positionToTest);
        }
    }
    /// <summary>
    /// Builds rows away from the center row. Each new row is centered on a column chosen between
    /// the previous row's extents when the random-center switch is on, and its width can only stay
    /// or shrink. The returned y is the last placed row, or the start row when nothing was placed.
    /// </summary>
    private int GenOnVertical(IntPosition position, int indexLeftMax, int indexRightMax, bool isTop)
    {
        int sign = isTop ? 1 : -1;

        // For example, with extents 8 and 12, diffWidth is 4, and the next row's center column is
        // 8 plus a random offset up to 4.
        int diffWidth = indexRightMax - indexLeftMax;
        
        if(diffWidth > 0)
        {
            if ((isTop ? this.CanGenVar.CanRandomTopCenterPosition : this.CanGenVar.CanRandomBottomCenterPosition))
            {
                int index = RandomToolUtil.GenBetweenTwoValueInt(0, diffWidth);
                position = IntPosition.GetIntPositionFromPosition(indexLeftMax + index, position.yPosition);
            }
        }

        IntPosition newPos = position.GetCopyWithAdd(0, sign);
        
        // Unless vertical growth is allowed without side width, it needs at least one nonzero
        // extent. The 0 defaults from GenerateSet therefore block it when no side growth ran.
        bool canRand = this.CanGenVar.CanGenVerticalIfNoSide? true : indexLeftMax > 0 || indexRightMax > 0;

        while (canRand && this.CanRandStartGenVertical(isTop) && this.CanStartGenVertical(newPos, isTop))
        {
            this.currentGenDirection = isTop ? Direction.Top : Direction.Bottom;
            bool sideTest = this.SetElement(newPos, RulePlatformFloor.VERTICAL_debugColor);

            // With the side switch off, the extent collapses to the new row's column, so rows
            // further out have no width on that side.
            if (isTop? this.CanGenVar.VerticalSideTopRight : this.CanGenVar.VerticalSideBottomRight) //Right
            {
                indexRightMax = this.GenOnSideVertical(newPos, indexRightMax, isTop, true);
            }
            else
            {
                indexRightMax = newPos.xPosition;
            }
            
            if (isTop ? this.CanGenVar.VerticalSideTopLeft : this.CanGenVar.VerticalSideBottomLeft) //Left
            {
                indexLeftMax = this.GenOnSideVertical(newPos, indexLeftMax, isTop, false);
            }
            else
            {
                indexLeftMax = newPos.xPosition;
            }
           
            sign += isTop ? 1 : -1;
            diffWidth = indexRightMax - indexLeftMax;

            if (diffWidth > 0)
            {
                if ((isTop ? this.CanGenVar.CanRandomTopCenterPosition : this.CanGenVar.CanRandomBottomCenterPosition))
                {
                    int index = RandomToolUtil.GenBetweenTwoValueInt(0, diffWidth);
                    position = IntPosition.GetIntPositionFromPosition(indexLeftMax + index, position.yPosition);
                }
            }

            newPos = position.GetCopyWithAdd(0, sign);

            // A refused center cell ends the pass. Otherwise the next row continues only if the
            // new column still has width to at least one side, or if the no-side switch allows it
            // anyway.
            if (sideTest) //Center
            {
                canRand = this.CanGenVar.CanGenVerticalIfNoSide ? true : newPos.xPosition - indexLeftMax > 0 || indexRightMax - newPos.xPosition > 0;
            }
            else
            {
                canRand = false;
            }
        }
        return position.yPosition + sign + (isTop ? -1 : 1);
    }
    private bool CanRandStartGenVertical(bool isTop)
    {
        return RandomToolUtil.CalculateRandFromPercent(isTop ? this.CanGenVar.ContinueTop : this.CanGenVar.ContinueBottom);
    }
    /// <summary>
    /// keyTop is the next cell in the growth direction: above for upward rows, below for downward
    /// ones. Downward growth also stops on a cell the grid reports as an error.
    /// </summary>
    protected virtual bool CanStartGenVertical(IntPosition position, bool isTop)
    {
        if (this.IsValidPlace(this.currentRuleObject, position))
        {
            string keyTop = position.GetKeyFromDirection(isTop ? Direction.Top : Direction.Bottom, 1);

            if (!isTop && this.platforms.IsError(keyTop))
            {
                return false;
            }

            if (this.platforms.IsNotSquareType(keyTop, isTop ? this.aConstraint_StartTop : this.aConstraint_StartBottom))
            {
                List<string> aKeyFounder = position.GetListKeyFromDirection(isTop ? this.aDirection_GenVertical_Top : this.aDirection_GenVertical_Bottom);

                if (this.platforms.ListPositionIsNotSquareType(aKeyFounder, this.aConstraint_Base_X))
                {
                    this.AddKeyToLockGenVertical(keyTop, aKeyFounder, isTop);
                    return true;
                }
            }
        }
        return false;
    }
   
    /// <summary>
    /// The next-row key is locked for solid platforms, and for one-way platforms only when growing
    /// up. The diagonals are locked only for solid platforms.
    /// </summary>
    protected virtual void AddKeyToLockGenVertical(string key, List<string> positionToTest, bool isTop)
    {
        if (this.currentRuleObject == RuleObject.PlatformSolid || (this.currentRuleObject == RuleObject.PlatformOneWay && isTop))
        {
            this.currentSquareSet.AddKeyToLock(key);
        }

        if (this.currentRuleObject == RuleObject.PlatformSolid)
        {
            this.currentSquareSet.AddKeysToLock(positionToTest);
        }
    }
    /// <summary>
    /// Grows a vertical row sideways without passing maxIndex, the previous row's extent. For
    /// example, from x=10 with maxIndex 12, it places x=11 and x=12, stops before 13, and returns
    /// 12.
    /// </summary>
    private int GenOnSideVertical(IntPosition position, int maxIndex, bool isTop, bool isRight)
    {
        this.currentGenDirection = isTop ? (isRight ? Direction.TopRight : Direction.LeftTop) : (isRight ? Direction.RightBottom : Direction.BottomLeft);
        int sign = isRight ? 1 : -1;

        IntPosition copyIntPos = position.GetCopyWithAdd(sign, 0);

        bool canRand = isRight ? copyIntPos.xPosition <= maxIndex : copyIntPos.xPosition >= maxIndex;
        
        while (canRand && this.CanRandStartGenVerticalSide(isTop, isRight) && this.CanGenVerticalSide(copyIntPos, isTop, isRight))
        {
            bool sideTest = this.SetElement(copyIntPos, RulePlatformFloor.SIDE_VERTICAL_debugColor);

            sign += isRight ? 1 : -1;
            copyIntPos = position.GetCopyWithAdd(sign, 0);

            if (sideTest)
            {
                canRand = isRight ? copyIntPos.xPosition <= maxIndex : copyIntPos.xPosition >= maxIndex;
            }
            else
            {
                canRand = false;
            }
        }
        return position.xPosition + sign + (isRight ? -1 : 1); ;
    }
    private bool CanRandStartGenVerticalSide(bool isTop, bool isRight)
    {
        return RandomToolUtil.CalculateRandFromPercent(isTop ? (isRight ? this.CanGenVar.ContinueTopRight : this.CanGenVar.ContinueTopLeft) : (isRight ? this.CanGenVar.ContinueBottomRight : this.CanGenVar.ContinueBottomLeft));
    }
    /// <summary>
    /// Checks the next-row cell and the single diagonal in the growth direction, then locks them
    /// through AddKeyToLockGenVerticalSide.
    /// </summary>
    protected virtual bool CanGenVerticalSide(IntPosition position, bool isTop, bool isRight)
    {
        if (this.IsValidPlace(this.currentRuleObject, position))
        {
            string keyTop = position.GetKeyFromDirection(isTop ? Direction.Top : Direction.Bottom, 1);

            if (this.platforms.IsNotSquareType(keyTop, isTop ? this.aConstraint_StartTop : this.aConstraint_StartBottom))
            {
                Direction dir = isTop ? (isRight ? Direction.TopRight : Direction.LeftTop) : (isRight ? Direction.RightBottom : Direction.BottomLeft);
                string keyTest = position.GetKeyFromDirection(dir, 1);

                if (this.platforms.IsNotSquareType(keyTest, this.aConstraint_Base_X))
                {
                    this.AddKeyToLockGenVerticalSide(keyTop, keyTest, isTop);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Follows the same locking rule as AddKeyToLockGenVertical, applied to the next-row key and
    /// the one diagonal key.
    /// </summary>
    protected virtual void AddKeyToLockGenVerticalSide(string key, string key2, bool isTop)
    {
        if(this.currentRuleObject == RuleObject.PlatformSolid || (this.currentRuleObject == RuleObject.PlatformOneWay && isTop))
        {
            this.currentSquareSet.AddKeyToLock(key);
        }
        if (this.currentRuleObject == RuleObject.PlatformSolid)
        {
            this.currentSquareSet.AddKeyToLock(key2);
        }
    }
    /// <summary>
    /// Asks SuperBlocksManager whether the rule object may occupy the cell, and shows the result in
    /// the platform debug display.
    /// </summary>
    protected bool IsValidPlace(RuleObject ruleObject, IntPosition position)
    {
        bool valid = this.floor.SuperBlocksManager.IsPlaceAvailable(ruleObject, position, false);
        this.floor.Plaforms.DebugDisplay(valid ? DebugLogGo.PlatformValidPlace : DebugLogGo.PlatformNotValidPlace, position, valid);
        return valid;
    }
    /// <summary>
    /// Returns false only when no square exists or it already belongs to a set, and the growth
    /// loops stop on that. It returns true even when AddSquareType declines the square, so the
    /// square is then skipped without ending growth.
    /// </summary>
    public virtual bool SetElement(IntPosition position, Color colorDebug, bool isAccessibility = false)
    {
        SquareType sqT = isAccessibility ? this.floor.SuperBlocksManager.GetOrCreateSquareType(position, false) : this.floor.SuperBlocksManager.GetOrCreateSquareType(position, false);

        if (sqT != null && !sqT.IsInSet())
        {
            RuleObject ruleObj = isAccessibility ? RuleObject.PlatformAccessibility  : this.currentRuleObject;

            if(this.currentSquareSet.AddSquareType(sqT, isAccessibility, ruleObj))
            {

                if(isAccessibility)
                {
                    // Accessibility squares are marked as no longer valid places for their rule
                    // object, so later placement checks skip them.
                    this.floor.SuperBlocksManager.SetPlaceNotValid(sqT, ruleObj, false);
                    this.SetElementSkinAccessibility(sqT);
                }
                else
                {
                    this.SetElementSkin(sqT);
                }

                // A one-way or accessibility square is registered as OneWay in the platform grid,
                // and any other square as Sol. The accessibility tests read these sprite types
                // back.
                Sprite_Dico typeRuleObject = ((ruleObj == RuleObject.PlatformOneWay || isAccessibility) ? Sprite_Dico.OneWay : Sprite_Dico.Sol);

                this.platforms.AddSquareType(typeRuleObject, sqT.originSquare, position.keyPosition, PhaseGeneration.Platform);

                // An enemy on the cell directly above the new square now stands on this platform.
                // It is marked reachable and recorded on the set.
                string keyTop = sqT.position.GetKeyWithAdd(0, 1);

                if(this.floor.Enemies.IsThereEnemyPosition(keyTop))
                {
                    bool accessible = this.floor.Enemies.AddAsReachable(keyTop);
                    this.currentSquareSet.AddEnemy(keyTop, accessible);
                }

                if(Logger.CanDebugLogGenerationGo(DebugLogGo.SetSquareInRule))
                {
                    UnityEngine.Object defaultObject = GetDefault(ruleObj, Direction.None);
                    Logger.DisplayDebugColorSquare(DebugLogGo.SetSquareInRule , this.floor, sqT.originSquare, position, colorDebug, 1, 1, string.Empty, 1, 1, "DebugViewFront", defaultObject);
                }
            }

            return true;
        }
        return false;
    }
    /// <summary>
    /// Uniform pick when the list has several entries, the single entry when it has one, and null
    /// when it is empty.
    /// </summary>
    protected TypeRulePlatformObject GetRandomSolSkin(List<TypeRulePlatformObject> listTypeRule)
    {
        if(listTypeRule.Count > 1)
        {
            return listTypeRule[RandomToolUtil.GenBetweenTwoValueIntExclude(0, listTypeRule.Count)];
        }
        else if(listTypeRule.Count == 1)
        {
            return listTypeRule[0];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// The base rule only logs an error here. Subclasses must override it to skin normal platform
    /// squares.
    /// </summary>
    protected virtual void SetElementSkin(SquareType sqT)
    {
        Debug.LogError(this.GetType().Name + " SetElementSkin NOT PROCESSED");
    }
    /// <summary>
    /// Works on a copy so the shared base list is not altered. A square placed while growing right
    /// drops Left, and one placed while growing left drops Right; any other phase keeps all four
    /// directions.
    /// </summary>
    protected virtual void SetElementSkinAccessibility(SquareType sqT)
    {
        List<Direction> aDirForSkin = this.aDirection_CurrenToAdd.ToList();

        switch (this.currentGenDirection)
        {
            case Direction.Center:
                break;
            case Direction.Right:
                aDirForSkin.Remove(Direction.Left);
                break;
            case Direction.Left:
                aDirForSkin.Remove(Direction.Right);
                break;
        };

        this.currentSquareSet.SetDirectionSquare(sqT, aDirForSkin);
    }
    /// <summary>
    /// Tests the cell just left of the lowest-left reachable square and the cell just right of the
    /// lowest-right one. It returns false only when neither side can take a one-way platform.
    /// </summary>
    public virtual bool TestSideSquareSetAccessibility(SetSquareType setSqT, ref bool canLeft, ref bool canRight)
    {
        IntPosition leftPos = setSqT.minBottomLeftReachable.position.GetCopyWithAdd(-1, 0);
        IntPosition rightPos = setSqT.maxRightBottomReachable.position.GetCopyWithAdd(+1, 0);

        canLeft = this.IsValidPlace(RuleObject.PlatformOneWay, leftPos);
        canRight = this.IsValidPlace(RuleObject.PlatformOneWay, rightPos);

        if (!canLeft && !canRight)
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Makes setSqT the working set and measures the reach height on its current side. It may
    /// switch to the other side, then builds access steps. The repartition path returns start
    /// unchanged, while the progressive path returns start increased by this set's enemy key count.
    /// </summary>
    public virtual int ProcessAccessNeeded(SetSquareType setSqT, int start, List<SetSquareType> processed = null, bool isNewRepartition = false)
    {
        this.currentSquareSet = setSqT;

        string strKeyFounded = string.Empty;
        
        IntPosition newPosition = setSqT.positionToReach.GetCopy();

        bool needOneUnder = false;

        setSqT.heightNeededToBeReach = this.GetHeightNotAccessibleRightAndLeft(newPosition, setSqT.isRight, ref needOneUnder, ref strKeyFounded);
        
        this.VerifyIsLeftOrRightLessAcess(setSqT, newPosition, ref needOneUnder, ref strKeyFounded);
        
        if(isNewRepartition)
        {
            this.CreateAccessiblityNewRepartition(setSqT, strKeyFounded, needOneUnder, this.globalSkipUnder);
        }
        else
        {
             start = this.CreateAccessiblityProgressivePowerKey(setSqT, strKeyFounded, needOneUnder, start, processed, this.globalSkipUnder);
        }

        this.currentSquareSet = null;

        return start;
    }
    /// <summary>
    /// Compares both sides. If the first side needs height 3 and the other 2, the set switches to
    /// the other side and its position. If the first needs 2 and the other 3, the first side's
    /// height, key and flag are restored. A tie is settled by a coin flip.
    /// </summary>
    private void VerifyIsLeftOrRightLessAcess(SetSquareType setSqT, IntPosition newPosition, ref bool needOneUnder, ref string keyFounded)
    {
        if(setSqT.canChooseLeftOrRight)
        {
            string keyFoundedBase = keyFounded;
            bool needOneUnderBase = needOneUnder;
            int height = setSqT.heightNeededToBeReach;
            IntPosition newPosBase = newPosition; 

            newPosition = setSqT.GetPositionToReach(!setSqT.isRight);

            setSqT.heightNeededToBeReach = this.GetHeightNotAccessibleRightAndLeft(newPosition, !setSqT.isRight, ref needOneUnder, ref keyFounded);
            
            
            if(height < setSqT.heightNeededToBeReach || (height == setSqT.heightNeededToBeReach  && RandomToolUtil.GenRandBool()))
            {
                keyFounded = keyFoundedBase;
                needOneUnder = needOneUnderBase;
                newPosition = newPosBase;
                setSqT.heightNeededToBeReach = height;
            }
            else
            {
                setSqT.isRight = !setSqT.isRight;
                setSqT.positionToReach = newPosition;
            }
        }
    }
    /// <summary>
    /// Nothing is generated when no landing key was found. A key on an owned set calls the
    /// ProcessAccessSpecific hook. A key on free ground at y 0 or below is clamped to row 0, and a
    /// key higher up is stored in keyToReachChelou with generation skipped.
    /// </summary>
    private void CreateAccessiblityNewRepartition(SetSquareType setSqT, string keyFounded, bool needOneUnder, bool skipNeedUnder = false)
    {
        bool generate = true;

        if (!string.IsNullOrEmpty(keyFounded))
        {
            SquareType sqTFounded = this.floor.SuperBlocksManager.GetSquareType(keyFounded);

            SetSquareType setFounded = sqTFounded != null ? sqTFounded.GetOwnedSet() : null;

            setSqT.keyToReach = keyFounded;

            if (setFounded != null)
            {
                this.ProcessAccessSpecific(setSqT, setFounded, keyFounded);
            }
            else
            {
                IntPosition posKeyReached = IntPosition.GetIntPositionFromKey(keyFounded);

                if(posKeyReached.yPosition <= 0)
                {
                    posKeyReached.SetYPos(0);
                    setSqT.keyToReach = posKeyReached.keyPosition;
                }
                else
                {
                    setSqT.keyToReachChelou = posKeyReached.keyPosition;
                    generate = false;
                }
            }
            if (generate)
            {
                this.GenAccessibilityOnReachSet(setSqT, needOneUnder, skipNeedUnder, true);
                this.GenAccessibilityOnSet(setSqT, true);
                this.GenAccessibilityOnSet(setSqT, false);
            }
        }
    }
    /// <summary>
    /// Runs the right and left in-set access hooks with setSqT as the working set, then clears it.
    /// </summary>
    public void CreateAccessiblityOnSet(SetSquareType setSqT)
    {
        this.currentSquareSet = setSqT;
        this.GenAccessibilityOnSet(setSqT, true);
        this.GenAccessibilityOnSet(setSqT, false);
        this.currentSquareSet = null;
    }
    /// <summary>
    /// Power accounting. For example, with start 2, free ground reached and one enemy key in the
    /// set, powerAccessReach is 2 and powerAccessInSet is 3. Each set in processed gains 1, and 3
    /// is returned. Reaching an owned set uses that set's powerAccessInSet instead of start.
    /// </summary>
    public int CreateAccessiblityProgressivePowerKey(SetSquareType setSqT, string keyFounded, bool needOneUnder, int start, List<SetSquareType> processed = null, bool skipNeedUnder = false)
    {
        bool generate = true;
        if (!string.IsNullOrEmpty(keyFounded))
        {            
            SquareType sqTFounded = this.floor.SuperBlocksManager.GetSquareType(keyFounded);
            
            SetSquareType setFounded = sqTFounded != null ? sqTFounded.GetOwnedSet() : null;

            if (setFounded != null)
            {
                setSqT.keyToReach = keyFounded;
                setSqT.powerAccessInSet = setFounded.powerAccessInSet + setSqT.enemiesPWKey.Count;
                setSqT.powerAccessReach = setFounded.powerAccessInSet;
                
                this.ProcessAccessSpecific(setSqT, setFounded, keyFounded);                
            }
            else
            {
                IntPosition posKeyReached = IntPosition.GetIntPositionFromKey(keyFounded);

                if(posKeyReached.yPosition <= 0)
                {
                    posKeyReached.SetYPos(0);
                    setSqT.keyToReach = posKeyReached.keyPosition;
                    setSqT.powerAccessInSet = start + setSqT.enemiesPWKey.Count;
                    setSqT.powerAccessReach = start;
                }
                else
                {
                    setSqT.keyToReachChelou = posKeyReached.keyPosition;
                    generate = false;
                }
            }

            if(generate)
            {
                this.GenAccessibilityOnReachSet(setSqT, needOneUnder, skipNeedUnder, true);
                this.GenAccessibilityOnSet(setSqT, true);
                this.GenAccessibilityOnSet(setSqT, false);

                if(setSqT.enemiesPWKey.Count > 0 )
                {
                    if (processed != null)
                    {
                        foreach(SetSquareType setProc in processed)
                        {
                            setProc.powerAccessInSet += setSqT.enemiesPWKey.Count;
                        }
                    }
                    
                    start += setSqT.enemiesPWKey.Count;
                    
                }            
            }
        }
        return start;
    }
    /// <summary>
    /// Empty hook for subclasses to link a set to the set it reaches.
    /// </summary>
    public virtual void ProcessAccessSpecific(SetSquareType setSqT, SetSquareType setReached, string keyFounded)
    {
    }
    /// <summary>
    /// nbrBloc is the height still missing beyond the reach power, and step is power+1. For
    /// example, with height 4 and power 1 on an already reachable position, nbrBloc is 3 and step
    /// is 2, so steps are placed 3 and 1 rows below positionToReach. With power 0, they go at 4, 3,
    /// 2 and 1.
    /// </summary>
    public void GenAccessibilityOnReachSet(SetSquareType setSqT, bool needOneUnder, bool skipNeedUnder = false, bool addSideToReach = true)
    {
        IntPosition pos = null;

        int nbrBloc = setSqT.heightNeededToBeReach - setSqT.powerAccessReach;
        int step = setSqT.powerAccessReach + 1;
        bool onlyReachAccess = nbrBloc == 0;

        this.currentGenDirection = Direction.Center;

        if(!setSqT.IsReachablePos(setSqT.positionToReach.keyPosition))
        {
            // Early exit for a shallow reach: no extra square is needed underneath, the cell above
            // is not in the set, and one step covers the height. notNeedAccess is then true only
            // when nbrBloc was 0.
            if(!skipNeedUnder && !needOneUnder && !setSqT.squareTypeSetDico.ContainsKey(setSqT.positionToReach.GetKeyFromDirection(Direction.Top, 1)) && step > setSqT.heightNeededToBeReach)
            {
                setSqT.notNeedAccess = onlyReachAccess;
                return;
            }
            
            // The first step goes one row down, shifted one column toward the chosen side unless
            // addSideToReach is false. When needOneUnder is set, a second step goes one row under
            // it.
            if(addSideToReach)
            {
                pos = setSqT.positionToReach.GetCopyWithAdd(setSqT.isRight ? 1 : -1, -1);
            }
            else
            {
                pos = setSqT.positionToReach.GetCopyWithAdd(0, -1);
            }

            this.CreateAccessPlatform(pos, RulePlatformFloor.ACCESS_START_ADDED_debugColor);
            --nbrBloc;

            if(!skipNeedUnder && needOneUnder)
            {
                pos = pos.GetCopyWithAdd(0, -1);
                this.CreateAccessPlatform(pos, RulePlatformFloor.ACCESS_UNDER_ADDED_debugColor);
                --nbrBloc;
            }
        }
        
        if (nbrBloc > 0)
        {
            int index = nbrBloc;

            while(index > 0)
            {
                if(addSideToReach)
                {
                    pos = setSqT.positionToReach.GetCopyWithAdd(setSqT.isRight ? 1 : -1, - index);
                }
                else
                {
                    pos = setSqT.positionToReach.GetCopyWithAdd(0, -index);
                }
                this.CreateAccessPlatform(pos, RulePlatformFloor.ACCESS_debugColor);
                index -= step;
            }
        }
        setSqT.notNeedAccess = onlyReachAccess;
    }
    /// <summary>
    /// Places stacked steps straight below positionToReach with the same spacing as
    /// GenAccessibilityOnReachSet. It stops at the first step whose cell above is Sol, and it
    /// always marks the set as needing no further access.
    /// </summary>
    public void GenerateAccessUnder2(SetSquareType setSqT)
    {
        IntPosition pos = null;

        int nbrBloc = setSqT.heightNeededToBeReach - setSqT.powerAccessReach;
        int step = setSqT.powerAccessReach + 1;

        if (nbrBloc > 0)
        {
            int index = nbrBloc;

            while(index > 0)
            {
                pos = setSqT.positionToReach.GetCopyWithAdd(0, -index);

                if(!this.platforms.IsSquareType(Sprite_Dico.Sol, pos.GetCopyFromDirection(Direction.Top, 1, 1).keyPosition))
                {
                    this.CreateAccessPlatform(pos, RulePlatformFloor.ACCESS_debugColor);
                }
                else
                {
                    break;
                }
                
                index -= step;
            }
        }
        setSqT.notNeedAccess = true;
    }
    /// <summary>
    /// A step is placed only when the cell above it avoids the start-top constraint. Each side then
    /// has a coin-flip chance to widen the step by one cell, if that side cell passes
    /// CanGenAccessSide.
    /// </summary>
    private void CreateAccessPlatform(IntPosition newPosition, Color debugColor)
    {
        string keyTop = newPosition.GetKeyFromDirection(Direction.Top, 1);
        if(this.platforms.IsNotSquareType(keyTop, this.aConstraint_StartTop))
        {
            this.SetElement(newPosition, debugColor,  true);
            
            if(RandomToolUtil.GenRandBool())
            {
                IntPosition rightPos = newPosition.GetCopyFromDirection(Direction.Right, 1, 1);
                
                if(this.CanGenAccessSide(rightPos))
                {
                    this.SetElement(rightPos, RulePlatformFloor.ACCESS_debugColor, true);
                }
            }
            
            if(RandomToolUtil.GenRandBool())
            {
                IntPosition leftPos = newPosition.GetCopyFromDirection(Direction.Left, 1, 1);

                if(this.CanGenAccessSide(leftPos))
                {
                    this.SetElement(leftPos, RulePlatformFloor.ACCESS_debugColor, true);
                }
            }
        }
    }   
    /// <summary>
    /// Lighter than CanGenOnSide: only a valid place for the current rule object and a clear top
    /// are needed, and no keys are locked.
    /// </summary>
    private bool CanGenAccessSide(IntPosition position)
    {
        if (this.IsValidPlace(this.currentRuleObject, position))
        {
            string keyTop = position.GetKeyFromDirection(Direction.Top, 1);
            if (this.platforms.IsNotSquareType(keyTop, this.aConstraint_StartTop))
            {
                return true;
            }
        }
        return false;
    }
    protected virtual void GenAccessibilityOnSet(SetSquareType setSqT, bool processRight)
    {

    }

    /// <summary>
    /// Counts rows down from the cell diagonally below startposition on the chosen side until a row
    /// finds a landing. It returns 0 when that first cell already lands. The row that lands is
    /// counted, and positionkey receives the landing cell.
    /// </summary>
    public int GetHeightNotAccessibleRightAndLeft(IntPosition startposition, bool isRight, ref bool needOneUnder, ref string positionkey)
    {
        int nbrGet = 0;
        int indexPos = -1;
        int indexDir = isRight ? 1 : -1;

        IntPosition position = startposition.GetCopyWithAdd(indexDir, indexPos);

        // The outward side gets a width measured from the terrain, and the inward side gets the
        // fixed maximum. TestIsNotAccessibleSquare shrinks both through ref when walls or blocked
        // platforms are met, so lower rows never scan past them.
        int currMax = this.CalculateNbrMaxWidthAccessibility(startposition, isRight);

        if (!this.TestIsNotAccessibleSquare(position, isRight, ref currMax, ref positionkey))
        {
            return nbrGet;
        }
        ++nbrGet;
        indexPos--;
        position = startposition.GetCopyWithAdd(indexDir, indexPos);
        int currMRight = isRight ? currMax : NBR_WIDTH_MAX_ACCESSIBILITY;
        int currMLeft = isRight ? NBR_WIDTH_MAX_ACCESSIBILITY : currMax;
       
        bool isTop = true;
        while (isTop)
        {
            bool isTNotAccessR = this.TestIsNotAccessibleSquare(position, true, ref currMRight, ref positionkey);
            bool isTNotAccessL = this.TestIsNotAccessibleSquare(position, false, ref currMLeft, ref positionkey);
            isTop = isTNotAccessR && isTNotAccessL;

            if(isTop)
            {
                ++nbrGet;
                indexPos--;
                position = startposition.GetCopyWithAdd(indexDir, indexPos);
            }
            else
            {
                // needOneUnder is set when the landing appears only on the side named by isRight,
                // while the opposite side is still empty.
                if(!isRight && isTNotAccessR)
                {
                    needOneUnder = true;
                }
                else if(isRight && isTNotAccessL)
                {
                    needOneUnder = true;
                }
                ++nbrGet;
            }
        }
        return nbrGet;
    }
    /// <summary>
    /// The first loop scans the row above outward. It stops at the first Wall or Sol, and a Sol
    /// counts as one more column. The second loop caps that width at the first Wall or Sol in the
    /// same row. For example, an empty row above gives 4, then a Wall at column 2 of the same row
    /// gives 1.
    /// </summary>
    private int CalculateNbrMaxWidthAccessibility(IntPosition position, bool isRight)
    {
        int maxIdx = 1;

        for (int i = 1; i <= NBR_WIDTH_MAX_ACCESSIBILITY; i++)
        {
            IntPosition newPosition = position.GetCopyWithAdd(isRight ? i : -i, 1);
            
            if(this.platforms.IsOneOfSquareType(newPosition.keyPosition, new Sprite_Dico[]{ Sprite_Dico.Wall, Sprite_Dico.Sol }))
            {
                if (this.platforms.IsSquareType(Sprite_Dico.Sol, newPosition.keyPosition))
                {
                    maxIdx++;
                }
                break;
            }
            else
            {
                maxIdx = i;
            }
        }

        for (int i = 1; i <= maxIdx; i++)
        {
            IntPosition newPosition = position.GetCopyWithAdd(isRight ? i : -i, 0);
            
            if(this.platforms.IsOneOfSquareType(newPosition.keyPosition, new Sprite_Dico[]{ Sprite_Dico.Wall, Sprite_Dico.Sol }))
            {
                maxIdx = i - 1;
                if (this.platforms.IsSquareType(Sprite_Dico.Sol, newPosition.keyPosition))
                {
                    maxIdx++;
                }
                break;
            }
        }

        return maxIdx;
    }
    /// <summary>
    /// Returns false when a landing is found, and stores its key. A landing is the cell itself
    /// being ground or an error, or a side cell that is Sol or OneWay with an open top. A blocked
    /// side platform or a Wall instead narrows currentSideMax and ends the scan. The scan covers
    /// columns 1 to currentSideMax-1.
    /// </summary>
    protected bool TestIsNotAccessibleSquare(IntPosition position, bool isRight, ref int currentSideMax, ref string positionkey)
    {
        if(this.platforms.IsOneOfSquareType(position.keyPosition, this.aHaveToBeOnBottom) || this.platforms.IsError(position.keyPosition))
        {
            positionkey = position.keyPosition;
            return false;
        }
        
        for (int i = 1; i < currentSideMax; i++)
        {
            IntPosition newPosition = position.GetCopyWithAdd(isRight ? i : -i, 0);

            if (this.platforms.IsOneOfSquareType(newPosition.keyPosition, this.aHaveToBeOnSide))
            {
                IntPosition topPosition = newPosition.GetCopyWithAdd(0, 1);
                
                if(this.platforms.IsOneOfSquareType(topPosition.keyPosition, this.aHaveToBeOnTop))
                {
                    positionkey = newPosition.keyPosition;
                    return false;
                }
                currentSideMax = i;
                break;
            }
            else if(this.platforms.IsSquareType(Sprite_Dico.Wall, newPosition.keyPosition))
            {
                currentSideMax = i;
                break;
            }
        }
        return true;
    }
    /// <summary>
    /// Builds a standalone set of steps below positionToReach, using skipNeedUnder so no extra
    /// under-step is added. The entry at index 0 of the key enumeration is then re-added as a plain
    /// one-way square instead of an accessibility one.
    /// </summary>
    public SetSquareType CreateAccessibilitySet(IntPosition positionToReach, int heightNeededToBeReach, int powerAccess)
    {
        SetSquareType result = new SetSquareType(this);
        result.positionToReach = positionToReach;
        result.heightNeededToBeReach = heightNeededToBeReach;
        result.powerAccessReach = powerAccess;

        this.SetSquareSet(result);
        this.SetSquareSetSkinAccess(result);


        this.GenAccessibilityOnReachSet(result, false, true, true);

        if(result.squareTypeSetDico.Count > 0)
        {
            string key = result.squareTypeSetDico.Keys.ElementAt(0);
            SquareType sqTForceReach = result.squareTypeSetDico[key];
            result.squareTypeSetDico.Remove(key);
            bool resultB = result.AddSquareType(sqTForceReach, false, RuleObject.PlatformOneWay);
        }

        return result;
    }
    #endregion

    #endregion

    #region Generate Set Private ACCESSIBILITY

    /// <summary>
    /// Returns 0 when a one-way platform with acceptable power is at or beside the start, or when
    /// the cell below is ground. Otherwise it counts open columns on each side of that row, up to
    /// testMaxSide, and descends. Each further row adds 1, and the search ends on a landing or once
    /// the tested row reaches y 0.
    /// </summary>
    public int GetHeightNotAccessibleUnder(IntPosition startposition, int currentPower, int testAroudnSide = 2, int testMaxSide = 3, bool testIfGooPowerKey = true)
    {
        IntPosition pos = null;
        int nbrGet = 0;

        if(this.TestIsAccessibleAroundPosition(startposition, currentPower, testAroudnSide))
        {
            return nbrGet;
        }
        
        pos = startposition.GetCopyFromDirection(Direction.Bottom, 1, 1);
        
        if(this.TestIsValidateForAccesssiblity(pos.keyPosition))
        {
            if(testIfGooPowerKey)
            {
                if(this.TestIfKeyFoundedIsGoodNbrPowerKey(pos.keyPosition, currentPower))
                {
                    return nbrGet;
                }
            }
            else
            {
                return nbrGet;
            }
        }

        int nbrLeft = 0;
        int nbrRight = 0;
        bool canLeft = true;
        bool canRight = true;

        for (int i = 1; i <= testMaxSide; i++)
        {
            IntPosition newPosition = null;

            if (canLeft)
            {
                newPosition = pos.GetCopyFromDirection(Direction.Left, i, 1);

                // A side cell that lands with an open top ends the search at 0. A Sol or Wall cell
                // stops widening on that side, so lower rows test only the open columns counted
                // here.
                if(this.TestIfAccessibleFirstOnSide(newPosition, currentPower, true))
                {
                    return nbrGet;
                }

                if(!this.platforms.IsOneOfSquareType(newPosition.keyPosition, this.aHaveNotToBeOnSide))
                {
                    ++nbrLeft;
                }
                else
                {
                    canLeft = false;
                }
            }
            if (canRight)
            {
                newPosition = pos.GetCopyFromDirection(Direction.Right, i, 1);
                if(this.TestIfAccessibleFirstOnSide(newPosition, currentPower, true))
                {
                    return nbrGet;
                }
                if(!this.platforms.IsOneOfSquareType(newPosition.keyPosition, this.aHaveNotToBeOnSide))
                {
                    ++nbrRight;
                }
                else
                {
                    canRight = false;
                }
            }
        }

        bool isTop = true;
        int nbrUnder = 2;
        while (isTop)
        {
            ++nbrGet;
        
            pos = startposition.GetCopyFromDirection(Direction.Bottom, 1, nbrUnder);
            
            if(this.TestIfAccessibleUnder(pos, currentPower, testIfGooPowerKey))
            {
                return nbrGet;
            }
            
            for (int i = 1; i <= nbrLeft; i++)
            {
                if(this.TestIfAccessibleUnder(pos.GetCopyFromDirection(Direction.Left, i, 1), currentPower, testIfGooPowerKey))
                {
                    return nbrGet;
                }
            }
            for (int i = 1; i <= nbrRight; i++)
            {
                if(this.TestIfAccessibleUnder(pos.GetCopyFromDirection(Direction.Right, i, 1), currentPower, testIfGooPowerKey))
                {
                    return nbrGet;
                }
            }
            isTop = pos.yPosition > 0;
            nbrUnder++;
        }

        return nbrGet;
    }
    /// <summary>
    /// Checks the position, then one cell to each side when testAroudnSide is above 0, then two
    /// cells to each side when it is above 1, through a neighbour that is not Sol or Wall. Each
    /// one-way hit must also pass the power check.
    /// </summary>
    private bool TestIsAccessibleAroundPosition(IntPosition position, int currentPower, int testAroudnSide = 2)
    {
        if(this.platforms.IsSquareType(Sprite_Dico.OneWay, position.keyPosition) && this.TestIfKeyFoundedIsGoodNbrPowerKey(position.keyPosition, currentPower))
        {
            return true;
        }

        string keyLeft = position.GetKeyFromDirection(Direction.Left, 1);

        string keyRight = position.GetKeyFromDirection(Direction.Right, 1);

        if(testAroudnSide > 0)
        {
            if(this.platforms.IsSquareType(Sprite_Dico.OneWay, keyLeft) && this.TestIfKeyFoundedIsGoodNbrPowerKey(keyLeft, currentPower))
            {
                return true;
            }

            if(this.platforms.IsSquareType(Sprite_Dico.OneWay, keyRight) &&  this.TestIfKeyFoundedIsGoodNbrPowerKey(keyRight, currentPower))
            {
                return true;
            }
        }

        if(testAroudnSide > 1)
        {
            string keyLeftLeft = position.GetKeyFromDirection(Direction.Left, 2);
            
            if(this.platforms.IsNotSquareType(keyLeft, this.aHaveNotToBeOnSide) && this.platforms.IsSquareType(Sprite_Dico.OneWay, keyLeftLeft))
            {
                if(this.TestIfKeyFoundedIsGoodNbrPowerKey(keyLeftLeft, currentPower))
                {
                    return true;
                }
            }

            
            string keyRightRight = position.GetKeyFromDirection(Direction.Right, 2);

            if(this.platforms.IsNotSquareType(keyRight, this.aHaveNotToBeOnSide) && this.platforms.IsSquareType(Sprite_Dico.OneWay, keyRightRight))
            {
                if(this.TestIfKeyFoundedIsGoodNbrPowerKey(keyRightRight, currentPower))
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// True when the cell is ground or an error and, unless testIfGooPowerKey is false, its owning
    /// set's reach power is within currentPower.
    /// </summary>
    private bool TestIfAccessibleUnder(IntPosition position, int currentPower, bool testIfGooPowerKey = true)
    {
        if(this.TestIsValidateForAccesssiblity(position.keyPosition))
        {
            if(testIfGooPowerKey)
            {
                if(this.TestIfKeyFoundedIsGoodNbrPowerKey(position.keyPosition, currentPower))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Same as TestIfAccessibleUnder, but the cell above must also be empty or one-way, so a
    /// covered platform does not count.
    /// </summary>
    private bool TestIfAccessibleFirstOnSide(IntPosition position, int currentPower, bool testIfGooPowerKey = true)
    {
        if(this.TestIsValidateForAccesssiblity(position.keyPosition) && this.TestIsUpValidateForAccesssiblity(position))
        {
            if(testIfGooPowerKey)
            {
                if(this.TestIfKeyFoundedIsGoodNbrPowerKey(position.keyPosition, currentPower))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// A cell with no square or no owning set passes. For example, with currentPower 2, a set whose
    /// powerAccessReach is 3 fails and one with 2 passes.
    /// </summary>
    private bool TestIfKeyFoundedIsGoodNbrPowerKey(string keyFounded, int currentPower)
    {
        SquareType sqT = this.floor.SuperBlocksManager.GetSquareType(keyFounded);

        if (sqT != null)
        {
            SetSquareType setFounded = sqT.GetOwnedSet();

            if (setFounded != null)
            {
                if(setFounded.powerAccessReach <= currentPower)
                {
                    return true;
                }

                return false;
            }
        }
        return true;
    }
    private bool TestIsUpValidateForAccesssiblity(IntPosition position)
    {
        IntPosition posUp = position.GetCopyFromDirection(Direction.Top, 1, 1);
        return this.platforms.IsOneOfSquareType(posUp.keyPosition, this.aHaveToBeOnTop);
    }
    private bool TestIsValidateForAccesssiblity(string keyPosition)
    {
        if (this.platforms.IsOneOfSquareType(keyPosition, this.aHaveToBeOnBottom) || this.platforms.IsError(keyPosition))
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Generate processDecoration

    /// <summary>
    /// Only the first decoration rule generates. Other entries in rulesDeco are initialised but not
    /// called here.
    /// </summary>
    public virtual void GenerateDecoration(SetSquareType setSqT)
    {
        if(this.rulesDeco != null && this.rulesDeco.Count > 0)
        {
            this.rulesDeco[0].GenerateDecoration(setSqT);
        }
    }
    #endregion

    #region Process Set

    /// <summary>
    /// Colliders and traps are processed before skins and decoration. With genRandomColorSet on, a
    /// random debug colour is picked first, and ProcessSkin tints squares with it.
    /// </summary>
    public virtual void ProcessSet(SetSquareType setSqT)
    {
        if(this.genRandomColorSet)
        {
            setSqT.colorSetDebug = RandomToolUtil.GetRandomColor();
        }
        this.ProcessPhysicsOneWay(setSqT);
        this.ProcessSetSkinAndDeco(setSqT);
    }

    /// <summary>
    /// Walks each row from the lowest y to the highest and splits it into runs of consecutive x.
    /// For example, squares at x 3, 4, 5 and 8 give a collider of width 3 on x=3 and one of width 1
    /// on x=8, and each run fires OnProcessEffect.
    /// </summary>
    private void ProcessPhysicsOneWay(SetSquareType setSqT)
    {
        List<SquareType> sqTSolidsTop = setSqT.GetAllSquareWithDirAndRuleObjectCopy(Direction.Top, RuleObject.PlatformOneWay);
        
        if(sqTSolidsTop != null && sqTSolidsTop.Count > 0)
        {
            int minGroupY = sqTSolidsTop.Min(sqT => sqT.position.yPosition);
            int maxGroupY = sqTSolidsTop.Max(sqT => sqT.position.yPosition);

            for (int i = minGroupY; i <=  maxGroupY; i++)
            {
                List<SquareType> sqTSolidsWithY = sqTSolidsTop.FindAll(sqT => sqT.position.yPosition == i);

                while(sqTSolidsWithY.Count > 0)
                {
                    float width = 0;
                    SquareType sqTOrigin = this.ProcessPhysicsDir(Direction.Top, setSqT, ref sqTSolidsWithY, ref width, true);

                    SquareUtil.SetBasePlatformCollider(sqTOrigin.originSquare, true, width, 1, true, false, true, false);

                    if(this.OnProcessEffect != null)
                    {
                        this.OnProcessEffect(new object[] { sqTOrigin, width });
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Takes the lowest coordinate as the run start, removes it, and then absorbs squares whose
    /// coordinate is exactly previous+1. Every absorbed square is removed from the caller's list
    /// through ref and widens the run by 1. The trap test for the start square is skipped on base
    /// zone sets.
    /// </summary>
    protected SquareType ProcessPhysicsDir(Direction dir,SetSquareType setSqT, ref List<SquareType> sqTSolidsDir, ref float width, bool isHorizontal)
    {
        float topMin = sqTSolidsDir.Min(sqT => isHorizontal ? sqT.position.xPosition : sqT.position.yPosition);
        SquareType sqTSolidsStart = sqTSolidsDir.Find(sqT => (isHorizontal ? sqT.position.xPosition : sqT.position.yPosition) == topMin);

        width = 1;
        sqTSolidsDir.Remove(sqTSolidsStart);

        if(this.OnProcessTrap != null)
        {
            if(!setSqT.isBaseZoneSet)
            {
                this.ProceesTrap(dir, setSqT, sqTSolidsStart, isHorizontal);
            }
        }
        
        List<SquareType> sqTSolidsDirY = sqTSolidsDir.FindAll(sqT => (isHorizontal ? sqT.position.yPosition : sqT.position.xPosition) == (isHorizontal ? sqTSolidsStart.position.yPosition : sqTSolidsStart.position.xPosition));
        
        if (sqTSolidsDirY.Count > 0)
        {
            SquareType sqTPrevious = sqTSolidsStart;

            bool isNext = true;
            while(isNext && sqTSolidsDirY.Count > 0)
            {
                topMin = sqTSolidsDirY.Min(sqT => isHorizontal ? sqT.position.xPosition : sqT.position.yPosition);
                
                SquareType sqTSolidsCurrent = sqTSolidsDirY.Find(sqT => (isHorizontal ? sqT.position.xPosition : sqT.position.yPosition) == topMin);

                if((isHorizontal ? sqTSolidsCurrent.position.xPosition : sqTSolidsCurrent.position.yPosition) == (isHorizontal ? sqTPrevious.position.xPosition : sqTPrevious.position.yPosition) + 1)
                {
                    sqTSolidsDirY.Remove(sqTSolidsCurrent);
                    sqTSolidsDir.Remove(sqTSolidsCurrent);
                    
                    width = width + 1;

                    sqTPrevious = sqTSolidsCurrent;

                    if(this.OnProcessTrap != null)
                    {
                        this.ProceesTrap(dir, setSqT, sqTSolidsCurrent, isHorizontal);
                    }
                }
                else
                {
                    isNext = false;
                }
            }
        }
        return sqTSolidsStart;
    }

    /// <summary>
    /// A trap is offered only when the square has no side traps and its neighbours hold no
    /// conflicting traps. Bottom traps also need y of at least 1 and no moving platform two cells
    /// below. Other directions need a platform beside the square.
    /// </summary>
    private void ProceesTrap(Direction dir, SetSquareType setSqT, SquareType previous, bool isHorizontal)
    {
        bool canValid = false;
        

        if(!previous.IsTrapExistInDirection(Direction.Left) && !previous.IsTrapExistInDirection(Direction.Right))
        {
            canValid = this.TestIfNoTrap(dir, Direction.Right, setSqT, previous) && this.TestIfNoTrap(dir, Direction.Left, setSqT, previous);
        
            if(canValid)
            {
                if(dir == Direction.Bottom)
                {
                    canValid = previous.position.yPosition >= 1 &&
                    this.TestIfNoPlatformMove(dir, setSqT, previous, 2) &&

                    this.TestIfNoTrap(dir, Direction.RightBottom, setSqT, previous) &&
                    this.TestIfNoTrap(dir, Direction.BottomLeft, setSqT, previous) &&

                    this.TestIfNoTrap(Direction.Top, dir, setSqT, previous, 2) &&
                    this.TestIfNoTrap(Direction.Top, previous, -1, -2) &&
                    this.TestIfNoTrap(Direction.Top, previous, 1, -2) &&

                    this.TestIfNoTrap(dir, Direction.Top, setSqT, previous) &&
                    this.TestIfNoTrap(dir, Direction.TopRight, setSqT, previous) &&
                    this.TestIfNoTrap(dir, Direction.LeftTop, setSqT, previous);
                }
                else
                {
                    canValid = this.TestIfTwoPlatform(setSqT, previous) &&

                    this.TestIfNoTrap(dir, Direction.TopRight, setSqT, previous) &&
                    this.TestIfNoTrap(dir, Direction.LeftTop, setSqT, previous) &&

                    this.TestIfNoTrap(dir, dir, setSqT, previous) &&
                    this.TestIfNoTrap(Direction.Bottom, dir, setSqT, previous, 2) &&
                    this.TestIfNoTrap(Direction.Bottom, previous, -1, 2) &&
                    this.TestIfNoTrap(Direction.Bottom, previous, 1, 2) &&

                    this.TestIfNoTrap(dir, Direction.Bottom, setSqT, previous) &&
                    this.TestIfNoTrap(dir, Direction.BottomLeft, setSqT, previous) &&
                    this.TestIfNoTrap(dir, Direction.RightBottom, setSqT, previous);
                }
            }
        }

        if(canValid)
        {
            this.OnProcessTrap(new object[] { previous, dir, this.floor.trapContainer });
        }
    }

    private bool TestIfNoPlatformMove(Direction dirTestSquare, SetSquareType setSqT, SquareType origin, int value = 1)
    {
        SquareType sqT = this.GetSquareFromSet(dirTestSquare, setSqT, origin, value);
        return sqT == null || (sqT != null && sqT.ruleObjectContains != RuleObject.PlatformMove);
    }
    /// <summary>
    /// A missing square counts as having no trap. The lookup prefers the set's decoration squares
    /// over the global grid.
    /// </summary>
    private bool TestIfNoTrap(Direction dirTrap, Direction dirTestSquare, SetSquareType setSqT, SquareType origin, int value = 1)
    {
        SquareType sqT = this.GetSquareFromSet(dirTestSquare, setSqT, origin, value);
        return sqT == null || (sqT != null && !sqT.IsTrapExistInDirection(dirTrap));
    }
    /// <summary>
    /// This overload checks a cell at an x/y offset and looks only in the global grid, not in the
    /// set's decoration squares.
    /// </summary>
    private bool TestIfNoTrap(Direction dirTrap, SquareType origin, int valueX, int valueY)
    {
        string dir = origin.position.GetKeyWithAdd(valueX, valueY);
        SquareType sqT = this.floor.SuperBlocksManager.GetSquareType(dir);
        return sqT == null || (sqT != null && !sqT.IsTrapExistInDirection(dirTrap));
    }
    /// <summary>
    /// True when the right or the left neighbour is a one-way platform, or a solid platform whose
    /// top is empty.
    /// </summary>
    private bool TestIfTwoPlatform(SetSquareType setSqT, SquareType origin)
    {
        SquareType sqT = this.GetSquareFromSet(Direction.Right, setSqT, origin, 1);

        if(sqT == null || (sqT.ruleObjectContains != RuleObject.PlatformOneWay && (sqT.ruleObjectContains != RuleObject.PlatformSolid || !sqT.directionIsEmpty.Contains(Direction.Top))))
        {
            sqT = this.GetSquareFromSet(Direction.Left, setSqT, origin, 1);

            return sqT != null && (sqT.ruleObjectContains == RuleObject.PlatformOneWay || (sqT.ruleObjectContains == RuleObject.PlatformSolid && sqT.directionIsEmpty.Contains(Direction.Top)));
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// Decoration squares belonging to the set take precedence over the global grid, because they
    /// may not be registered there.
    /// </summary>
    private SquareType GetSquareFromSet(Direction dirTestSquare, SetSquareType setSqT, SquareType origin, int value = 1)
    {
         string dir = origin.position.GetKeyFromDirection(dirTestSquare, value);
           
        SquareType sqT = null;

        if(setSqT.squareDecoTypeSetDico.ContainsKey(dir))
        {
            sqT = setSqT.squareDecoTypeSetDico[dir];
        }
        else
        {
            sqT = this.floor.SuperBlocksManager.GetSquareType(dir);
        }

        return sqT;
    }

    /// <summary>
    /// Normal squares get a platform skin and then their decoration, while decoration-only squares
    /// get decoration alone.
    /// </summary>
    public virtual void ProcessSetSkinAndDeco(SetSquareType setSqT)
    {
        foreach(string key in setSqT.squareTypeSetDico.Keys)
        {
            SquareType sqT = setSqT.squareTypeSetDico[key];

            this.ProcessSkin(setSqT, sqT);
            sqT.ProcessSkinDeco(this.floor.decoContainer);
        }

        foreach(string key in setSqT.squareDecoTypeSetDico.Keys)
        {
            SquareType sqT = setSqT.squareDecoTypeSetDico[key];
            sqT.ProcessSkinDeco(this.floor.decoContainer);
        }
    }

    /// <summary>
    /// Accessibility squares use skinAccess, solid squares skinSol and other squares skinOneWay. A
    /// square without direction data falls back to the default object. The negated y is passed when
    /// the object is set on the square.
    /// </summary>
    protected void ProcessSkin(SetSquareType setSqT, SquareType sqT)
    {
        UnityEngine.Object result = null;

        if(sqT.directionIsEmpty != null)
        {
            if(!sqT.isAccessibility)
            {
                TypeRulePlatformObject typeSkin = sqT.ruleObjectContains == RuleObject.PlatformSolid ?  setSqT.skinSol : setSqT.skinOneWay;

                result = GetObjectRulePlatform(typeSkin, sqT.directionIsEmpty, sqT.ruleObjectContains);
            }
            else
            {
                result = GetObjectRulePlatform(setSqT.skinAccess, sqT.directionIsEmpty, sqT.ruleObjectContains);
            }
        }
        else
        {
            Debug.LogError("GetDefault coucou");
            result = GetDefault(sqT.ruleObjectContains);
        }
       
        if(result != null)
        {
            SquareUtil.SetObjectSquare(sqT.originSquare, result, "Platform", - sqT.position.yPosition);
        }

        if(this.genRandomColorSet)
        {
            SquareUtil.SetChildSpriteSquareColor(sqT.originSquare, setSqT.colorSetDebug);
        }
    }

    /// <summary>
    /// Needs a center line. The center line is handled first, then any top lines and bottom lines.
    /// </summary>
    public void ValidateAllLineSideEnemy(SetSquareType setSqT)
    {
        if(setSqT.lineCenter != null)
        {
            this.ValidateSideEnemy(setSqT.lineCenter);

            if(setSqT.linesSetTop != null)
            {
                foreach (LineSquareType line in setSqT.linesSetTop)
                {
                    this.ValidateSideEnemy(line);
                }
            }
            if(setSqT.linesSetBottom != null)
            {
                foreach (LineSquareType line in setSqT.linesSetBottom)
                {
                    this.ValidateSideEnemy(line);
                }
            }

        }
        else
        {
            Debug.LogError("Erreur Set Invalide");
        }
        
    }
    /// <summary>
    /// For each solid line end, looks at the three cells beyond it. An enemy there blocks solid
    /// platforms from chosen cells around it. On the left, finding an enemy straight beside the end
    /// reduces the diagonal checks to blocking only their Left neighbour.
    /// </summary>
    private void ValidateSideEnemy(LineSquareType line)
    {
        RuleObject ruleObjectValid = RuleObject.PlatformSolid;

        if(line.startLeft.ruleObjectContains == ruleObjectValid)
        {
            string keyLeft = line.startLeft.position.GetKeyFromDirection(Direction.Left, 1);
            
            bool enemyFounded = this.ValidateSideEnemyByDirection(ruleObjectValid, keyLeft, Direction.LeftTop, Direction.Left, Direction.BottomLeft);

            keyLeft = line.startLeft.position.GetKeyFromDirection(Direction.LeftTop, 1);

            if(enemyFounded)
            {
                this.ValidateSideEnemyByDirection(ruleObjectValid, keyLeft, Direction.Left);
            }
            else
            {
                this.ValidateSideEnemyByDirection(ruleObjectValid, keyLeft, Direction.Left, Direction.BottomLeft);
            }

            keyLeft = line.startLeft.position.GetKeyFromDirection(Direction.BottomLeft, 1);

            if(enemyFounded)
            {
                this.ValidateSideEnemyByDirection(ruleObjectValid, keyLeft, Direction.Left);
            }
            else
            {
                this.ValidateSideEnemyByDirection(ruleObjectValid, keyLeft, Direction.LeftTop, Direction.Left);
            }
        }
        if(line.endRight.ruleObjectContains == RuleObject.PlatformSolid)
        {
            string keyRight = line.endRight.position.GetKeyFromDirection(Direction.Right, 1);
            
            this.ValidateSideEnemyByDirection(ruleObjectValid, keyRight, Direction.TopRight, Direction.Right, Direction.RightBottom);

            keyRight = line.endRight.position.GetKeyFromDirection(Direction.TopRight, 1);
            this.ValidateSideEnemyByDirection(ruleObjectValid, keyRight, Direction.Right, Direction.RightBottom);

            
            keyRight = line.endRight.position.GetKeyFromDirection(Direction.RightBottom, 1);
            this.ValidateSideEnemyByDirection(ruleObjectValid, keyRight, Direction.TopRight, Direction.Right);
        }
    }
    /// <summary>
    /// Returns whether an enemy stands on the tested cell. If one does, each listed direction from
    /// that cell is marked not valid for PlatformSolid, creating its square if needed.
    /// </summary>
    private bool ValidateSideEnemyByDirection(RuleObject ruleObject, string tested, params Direction[] ruleObjectsOther)
    {
        bool result = false;
        if(this.floor.Enemies.IsThereEnemyPosition(tested))
        {
            result = true;
            IntPosition his = IntPosition.GetIntPositionFromKey(tested);
            foreach (Direction dir in ruleObjectsOther)
            {
                tested = his.GetKeyFromDirection(dir, 1);
                SquareType sqTT = floor.SuperBlocksManager.GetOrCreateSquareType(tested, false);
                floor.SuperBlocksManager.SetPlaceNotValid(sqTT, ruleObject, false, RuleObject.PlatformSolid);
            }
        }
        return result;
    }
    #endregion

    #region Debug purpose
    /// <summary>
    /// Because the colours are static, this recolours every rule instance at once, including the
    /// four access colours.
    /// </summary>
    public void SetAllDebugColor(Color color)
    {
        RulePlatformFloor.CENTER_debugColor = color;
        RulePlatformFloor.SIDE_CENTER_debugColor = color;
        RulePlatformFloor.VERTICAL_debugColor = color;
        RulePlatformFloor.SIDE_VERTICAL_debugColor = color;
        RulePlatformFloor.ACCESS_debugColor = color;
        RulePlatformFloor.ACCESS_START_ADDED_debugColor = color;
        RulePlatformFloor.ACCESS_UNDER_ADDED_debugColor = color;
        RulePlatformFloor.ACCESS_IN_SET_debugColor = color;
    }
    /// <summary>
    /// Changes only the four generation colours. The access colours keep their current values.
    /// </summary>
    public void ChangeColorDebug()
    {
        RulePlatformFloor.CENTER_debugColor = Color.blue;
        RulePlatformFloor.SIDE_CENTER_debugColor = Color.yellow;
        RulePlatformFloor.VERTICAL_debugColor = Color.magenta;
        RulePlatformFloor.SIDE_VERTICAL_debugColor = Color.black;
    }
    /// <summary>
    /// Restores the four generation colours to their initial values. The access colours are left as
    /// they are.
    /// </summary>
    public void ResetColorDebug()
    {
        RulePlatformFloor.CENTER_debugColor = Color.black;
        RulePlatformFloor.SIDE_CENTER_debugColor = Color.yellow;
        RulePlatformFloor.VERTICAL_debugColor = Color.magenta;
        RulePlatformFloor.SIDE_VERTICAL_debugColor = Color.blue;
    }
    #endregion
}
