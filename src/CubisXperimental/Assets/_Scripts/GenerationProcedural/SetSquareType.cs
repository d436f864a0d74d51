/*
 * Groups the grid cells of one generated platform set, keyed by position, and keeps three derived
 * views of them: horizontal rows built around the first non-accessibility cell, the lowest-left
 * and lowest-right reachable cells, and an index of cells by open side and rule object. Callers
 * add cells with AddSquareType (or AddSquareTypeDeco for decoration), then register open sides
 * through SetDirectionSquare and prune them with ParseSideSquareInSet, which keeps each
 * SquareType's direction list and the set's index in step. LineSquareType tracks one row's first,
 * leftmost and rightmost cells, SquareType holds per-cell state, decorations and traps, and
 * SkinDeco picks a skin object from a list of directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The set is built incrementally; the row queries (GetMinLeftTop, GetMaxY, GetAllLine and the
/// like) read lineCenter, which exists only once a non-accessibility cell has been added.
/// </summary>
public class SetSquareType : AbstractSet
{
    public string id = string.Empty;
    public RulePlatformFloor rulePlatform;
    public TypeRulePlatformObject typeRulePlatformObject;

    /// <summary>
    /// Every cell of the set keyed by its position key; a key appears at most once here.
    /// </summary>
    public Dictionary<string, SquareType> squareTypeSetDico = new Dictionary<string, SquareType>();
    /// <summary>
    /// Decoration cells, accepted only for keys absent from both dictionaries.
    /// </summary>
    public Dictionary<string, SquareType> squareDecoTypeSetDico = new Dictionary<string, SquareType>();
    /// <summary>
    /// First non-accessibility cell added; its row becomes lineCenter, and rows above or below it
    /// go to linesSetTop or linesSetBottom.
    /// </summary>
    public SquareType centerSqT;

    public LineSquareType lineCenter;
    /// <summary>
    /// Rows are kept in the order their first cell arrived, not sorted by y; GetMaxY, GetMinY and
    /// the GetCenter methods read the last entry of these lists.
    /// </summary>
    public List<LineSquareType> linesSetTop;
    public List<LineSquareType> linesSetBottom;

    public IntPosition positionToReach;
    public bool isRight;
    public bool canChooseLeftOrRight;

    public int heightNeededToBeReach;
    public int powerAccessInSet;
    public int powerAccessReach;

    /// <summary>
    /// Lowest-left and lowest-right cells among lineCenter and the bottom rows, kept by
    /// UpdateMinMaxReachable; cells in top rows never change them.
    /// </summary>
    public SquareType minBottomLeftReachable;
    public SquareType maxRightBottomReachable;

    public string keyToReach;
    public string keyToReachChelou;

    public IntPosition notFound = null;
    public bool notNeedAccess;

    /// <summary>
    /// Filled by GetAllLine on its first call and never rebuilt.
    /// </summary>
    private List<LineSquareType> allList;

    public TypeRulePlatformObject skinSol;
    public TypeRulePlatformObject skinOneWay;
    public TypeRulePlatformObject skinAccess;

    public List<string> enemies = new List<string>();
    public List<string> enemiesPWKey = new List<string>();

    internal Color colorSetDebug;

    /// <summary>
    /// Index of open side, then rule object, then the cells whose directionIsEmpty holds that side;
    /// filled by ProcessSquareDirection and pruned by RemoveDirectionFromProcessedSquare.
    /// </summary>
    private Dictionary<Direction, Dictionary<RuleObject, List<SquareType>>> squareByDirection;

    public bool isBaseZoneSet;

    public SetSquareType(RulePlatformFloor rule)
    {
        rulePlatform = rule;
        typeRulePlatformObject = rulePlatform.GetRandomTypeRulePlatformObject();

        this.squareByDirection = new Dictionary<Direction, Dictionary<RuleObject, List<SquareType>>>();
    }

    /// <summary>
    /// Returns false without storing when the key is already present, yet the rule object and
    /// accessibility flag are written onto the square before that check, so a rejected square still
    /// carries them. A square already owned by another set is still stored here but keeps its first
    /// owner. Accessibility cells enter the dictionary but not the rows, so they never become
    /// centerSqT or move the reachable bounds.
    /// </summary>
    public bool AddSquareType(SquareType squareType, bool isAccessibility, RuleObject ruleObject)
    {
        squareType.ruleObjectContains = ruleObject;
        squareType.isAccessibility = isAccessibility;

        if (!squareTypeSetDico.ContainsKey(squareType.position.keyPosition))
        {
            squareType.SetOwnedSet(this);
            squareTypeSetDico.Add(squareType.position.keyPosition, squareType);
            if (!isAccessibility)
            {
                AddInLines(squareType);
            }

            return true;
        }

        Debug.LogError("SetSquareType Already contain : " + squareType.position.keyPosition + ", is Access : " + isAccessibility + ", ruleObject : " + ruleObject,
            squareType.originSquare);
        return false;
    }

    /// <summary>
    /// Silently ignores a key already held as a regular or decoration cell.
    /// </summary>
    public void AddSquareTypeDeco(SquareType squareType)
    {
        if (!squareTypeSetDico.ContainsKey(squareType.position.keyPosition)
            && !squareDecoTypeSetDico.ContainsKey(squareType.position.keyPosition))
        {
            squareDecoTypeSetDico.Add(squareType.position.keyPosition, squareType);
        }
    }

    /// <summary>
    /// Starts from the center row's left end and walks linesSetTop in stored order, stopping at the
    /// first row whose left end lies right of the running minimum. Example: center left x = 3 and
    /// top rows with left x 2, 4, 1 give x = 2, because the walk stops at 4 and never reaches 1. A
    /// tie moves the result to the later row.
    /// </summary>
    public SquareType GetMinLeftTop()
    {
        SquareType minLeft = lineCenter.startLeft;
        if (linesSetTop != null)
        {
            foreach (LineSquareType lineSqT in linesSetTop)
            {
                if (lineSqT.startLeft.position.xPosition <= minLeft.position.xPosition)
                {
                    minLeft = lineSqT.startLeft;
                }
                else
                {
                    break;
                }
            }
        }

        return minLeft;
    }

    /// <summary>
    /// Mirror of GetMinLeftTop for right ends: keeps each row whose right end is at or right of the
    /// running maximum and stops at the first that falls short.
    /// </summary>
    public SquareType GetMaxRightTop()
    {
        SquareType maxRight = lineCenter.endRight;
        if (linesSetTop != null)
        {
            foreach (LineSquareType lineSqT in linesSetTop)
            {
                if (lineSqT.endRight.position.xPosition >= maxRight.position.xPosition)
                {
                    maxRight = lineSqT.endRight;
                }
                else
                {
                    break;
                }
            }
        }

        return maxRight;
    }

    /// <summary>
    /// Same walk as GetMinLeftTop, over linesSetBottom.
    /// </summary>
    public SquareType GetMinLeftBottom()
    {
        SquareType minLeft = lineCenter.startLeft;
        if (linesSetBottom != null)
        {
            foreach (LineSquareType lineSqT in linesSetBottom)
            {
                if (lineSqT.startLeft.position.xPosition <= minLeft.position.xPosition)
                {
                    minLeft = lineSqT.startLeft;
                }
                else
                {
                    break;
                }
            }
        }

        return minLeft;
    }

    /// <summary>
    /// Same walk as GetMaxRightTop, over linesSetBottom.
    /// </summary>
    public SquareType GetMaxRightBottom()
    {
        SquareType maxRight = lineCenter.endRight;
        if (linesSetBottom != null)
        {
            foreach (LineSquareType lineSqT in linesSetBottom)
            {
                if (lineSqT.endRight.position.xPosition >= maxRight.position.xPosition)
                {
                    maxRight = lineSqT.endRight;
                }
                else
                {
                    break;
                }
            }
        }

        return maxRight;
    }

    /// <summary>
    /// Returns the y of the last row appended to linesSetTop, or the center row's y when there is
    /// none; it is the highest row only if rows were appended moving away from the center.
    /// </summary>
    public int GetMaxY()
    {
        int maxY = lineCenter.center.position.yPosition;
        if (linesSetTop != null && linesSetTop.Count > 0)
        {
            maxY = linesSetTop[linesSetTop.Count - 1].center.position.yPosition;
        }

        return maxY;
    }

    /// <summary>
    /// Same rule as GetMaxY, over linesSetBottom.
    /// </summary>
    public int GetMinY()
    {
        int minY = lineCenter.center.position.yPosition;
        if (linesSetBottom != null && linesSetBottom.Count > 0)
        {
            minY = linesSetBottom[linesSetBottom.Count - 1].center.position.yPosition;
        }

        return minY;
    }

    /// <summary>
    /// The first cell to arrive fixes centerSqT and seeds both reachable bounds with itself. Cells
    /// on its row and cells below it then update the bounds; cells above do not.
    /// </summary>
    private void AddInLines(SquareType squareType)
    {
        if (centerSqT == null)
        {
            centerSqT = squareType;
            minBottomLeftReachable = centerSqT;
            maxRightBottomReachable = centerSqT;
        }

        if (centerSqT.position.yPosition == squareType.position.yPosition)
        {
            if (lineCenter == null)
            {
                lineCenter = new LineSquareType();
            }

            lineCenter.AddSquareType(squareType);
            UpdateMinMaxReachable(squareType);
        }
        else
        {
            if (centerSqT.position.yPosition < squareType.position.yPosition)
            {
                AddInSetLine(squareType, ref linesSetTop);
            }
            else
            {
                AddInSetLine(squareType, ref linesSetBottom);
                UpdateMinMaxReachable(squareType);
            }
        }
    }

    /// <summary>
    /// ref lets the first call create linesSetTop or linesSetBottom in place. Rows are matched by
    /// indexYLine, so each y gets one LineSquareType, and a list once created always holds at least
    /// one row, which GetCenterTop and GetCenterBottom rely on.
    /// </summary>
    private void AddInSetLine(SquareType squareType, ref List<LineSquareType> setLine)
    {
        if (setLine == null)
        {
            setLine = new List<LineSquareType>();
        }

        LineSquareType lineSqT = setLine.Find(l => l.indexYLine == squareType.position.yPosition);
        if (lineSqT == null)
        {
            lineSqT = new LineSquareType();
            setLine.Add(lineSqT);
        }

        lineSqT.AddSquareType(squareType);
    }

    /// <summary>
    /// A solid cell replaces a bound only if it is at or beyond it on x and at or below it on y
    /// together; any other cell wins by lower y, with x breaking ties. Example: both bounds at
    /// (2,0); a solid cell at (1,1) changes neither, while a one-way cell at (5,-1) becomes both
    /// bounds because its y is lower.
    /// </summary>
    private void UpdateMinMaxReachable(SquareType squareType)
    {
        if (squareType.ruleObjectContains == RuleObject.PlatformSolid)
        {    // is solid rule

            //min max for reachable point
            if (minBottomLeftReachable.position.xPosition >= squareType.position.xPosition && minBottomLeftReachable.position.yPosition >= squareType.position.yPosition)
            {
                minBottomLeftReachable = squareType;
            }

            if (maxRightBottomReachable.position.xPosition <= squareType.position.xPosition && maxRightBottomReachable.position.yPosition >= squareType.position.yPosition)
            {
                maxRightBottomReachable = squareType;
            }

        }
        else
        {
            if (squareType.position.yPosition < minBottomLeftReachable.position.yPosition 
                || (squareType.position.yPosition == minBottomLeftReachable.position.yPosition 
                && squareType.position.xPosition < minBottomLeftReachable.position.xPosition))
            {
                minBottomLeftReachable = squareType;
            }

            if (squareType.position.yPosition < maxRightBottomReachable.position.yPosition 
                || (squareType.position.yPosition == maxRightBottomReachable.position.yPosition 
                && squareType.position.xPosition > maxRightBottomReachable.position.xPosition))
            {
                maxRightBottomReachable = squareType;
            }
        }
    }

    /// <summary>
    /// Center of the last row appended to linesSetTop, falling back to centerSqT; a non-null list
    /// is never empty, so the index is in range.
    /// </summary>
    public SquareType GetCenterTop()
    {
        if (linesSetTop != null)
        {
            return linesSetTop[linesSetTop.Count - 1].center;
        }

        return centerSqT;
    }

    /// <summary>
    /// Same rule as GetCenterTop, over linesSetBottom.
    /// </summary>
    public SquareType GetCenterBottom()
    {
        if (linesSetBottom != null)
        {
            return linesSetBottom[linesSetBottom.Count - 1].center;
        }

        return centerSqT;
    }

    /// <summary>
    /// Order is bottom rows as stored, then lineCenter, then top rows as stored. Rows added after
    /// the first call are missing from the cached list, and lineCenter goes in as null if no
    /// non-accessibility cell existed yet.
    /// </summary>
    public List<LineSquareType> GetAllLine()
    {
        if (allList == null)
        {
            allList = new List<LineSquareType>();

            if (linesSetBottom != null)
            {
                allList.AddRange(linesSetBottom);
            }
            allList.Add(lineCenter);
            if (linesSetTop != null)
            {
                allList.AddRange(linesSetTop);
            }
        }

        return allList;
    }

    /// <summary>
    /// Built fresh on each call, so unlike GetAllLine it reflects later additions: top rows in
    /// reverse stored order, lineCenter, then bottom rows in stored order. The local list shadows
    /// the allList field.
    /// </summary>
    public List<LineSquareType> GetAllLineTopToBottom()
    {
        List<LineSquareType> allList = new List<LineSquareType>();
        if (linesSetTop != null)
        {
            for (int i = linesSetTop.Count - 1; i >= 0; i--)
            {
                allList.Add(linesSetTop[i]);
            }
        }
        allList.Add(lineCenter);
        if (linesSetBottom != null)
        {
            for (int i = 0; i < linesSetBottom.Count; i++)
            {
                allList.Add(linesSetBottom[i]);
            }
        }

        return allList;
    }

    /// <summary>
    /// The power-jump key is recorded only when an enemy is first added; a later call with
    /// isPowerJump true for a known enemy adds nothing.
    /// </summary>
    public void AddEnemy(string keyEnemy, bool isPowerJump)
    {
        if (!enemies.Contains(keyEnemy))
        {
            enemies.Add(keyEnemy);
            if (isPowerJump && !enemiesPWKey.Contains(keyEnemy))
            {
                enemiesPWKey.Add(keyEnemy);
            }
        }
    }

    /// <summary>
    /// True only for a key in the main dictionary whose cell is a one-way platform; decoration
    /// cells and solid platforms give false.
    /// </summary>
    public bool IsReachablePos(string key)
    {
        if (squareTypeSetDico.ContainsKey(key) && squareTypeSetDico[key].ruleObjectContains == RuleObject.PlatformOneWay)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Takes the lowest-right bound when isRight, else the lowest-left one, as they stand at this
    /// call; cells added afterwards do not update positionToReach.
    /// </summary>
    public void SetPositionToReach(bool isRight, bool canChooseLeftOrRight)
    {

        this.positionToReach = isRight ? maxRightBottomReachable.position : minBottomLeftReachable.position;
        this.isRight = isRight;
        this.canChooseLeftOrRight = canChooseLeftOrRight;
    }

    public IntPosition GetPositionToReach(bool isRight)
    {
        return isRight ? maxRightBottomReachable.position : minBottomLeftReachable.position;
    }

    /// <summary>
    /// Looks the neighbour key up in the main dictionary only; null when that cell is outside the
    /// set or only a decoration.
    /// </summary>
    public SquareType GetSquareTypeFromeDirection(SquareType origin, Direction direction)
    {
        string key = origin.position.GetKeyFromDirection(direction);
        if (squareTypeSetDico.ContainsKey(key))
        {
            return squareTypeSetDico[key];
        }
        return null;
    }

    /// <summary>
    /// For each side, a neighbour in the set with the same rule object loses every listed direction
    /// from its open sides, and each removal that succeeds is mirrored in the index so the two stay
    /// in step. Neighbours with a different rule object are left alone.
    /// </summary>
    public void ParseSideSquareInSet(SquareType sqT, List<Direction> sideToTest, List<Direction> directionToRemove)
    {
        foreach (Direction dirSideToTest in sideToTest)
        {
            string key = sqT.position.GetKeyFromDirection(dirSideToTest);
            if (squareTypeSetDico.ContainsKey(key))
            {
                SquareType sideSqT = squareTypeSetDico[key];

                if (sideSqT.ruleObjectContains == sqT.ruleObjectContains)
                {
                    foreach (Direction dirToRemove in directionToRemove)
                    {
                        if (sideSqT.RemoveDirection(dirToRemove))
                        {
                            RemoveDirectionFromProcessedSquare(sideSqT, dirToRemove);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Single-direction form; returns true whenever a same-rule neighbour exists, whether or not it
    /// still had that direction open.
    /// </summary>
    public bool ParseSideSquareInSet(SquareType sqT, Direction sideToTest, Direction directionToRemove)
    {
        string key = sqT.position.GetKeyFromDirection(sideToTest);
        if (squareTypeSetDico.ContainsKey(key))
        {
            SquareType sideSqT = squareTypeSetDico[key];

            if (sideSqT.ruleObjectContains == sqT.ruleObjectContains)
            {
                if (sideSqT.RemoveDirection(directionToRemove))
                {
                    RemoveDirectionFromProcessedSquare(sideSqT, directionToRemove);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the live inner dictionary for the direction, so changes to it change the index; null
    /// if no cell was ever indexed under that direction.
    /// </summary>
    public Dictionary<RuleObject, List<SquareType>> GetAllSquareWithDir(Direction dir, RuleObject ruleObject)
    {
        if (this.squareByDirection != null && this.squareByDirection.ContainsKey(dir))
        {
            return this.squareByDirection[dir];
        }

        return null;
    }

    /// <summary>
    /// Returns the live list, not a copy; iterating it while the index is being pruned throws,
    /// which the Copy variant avoids.
    /// </summary>
    public List<SquareType> GetAllSquareWithDirAndRuleObject(Direction dir, RuleObject ruleObject)
    {
        if (this.squareByDirection != null && this.squareByDirection.ContainsKey(dir) && this.squareByDirection[dir].ContainsKey(ruleObject))
        {
            return this.squareByDirection[dir][ruleObject];
        }

        return null;
    }

    public List<SquareType> GetAllSquareWithDirAndRuleObjectCopy(Direction dir, RuleObject ruleObject)
    {
        if (this.squareByDirection != null && this.squareByDirection.ContainsKey(dir) && this.squareByDirection[dir].ContainsKey(ruleObject))
        {
            return this.squareByDirection[dir][ruleObject].ToList();
        }

        return null;
    }

    /// <summary>
    /// Flattens the cells of every rule object for the direction into a new list, in the inner
    /// dictionary's enumeration order; the cells themselves are the same objects.
    /// </summary>
    public List<SquareType> GetAllSquareWithDirCopy(Direction dir)
    {
        if (this.squareByDirection != null && this.squareByDirection.ContainsKey(dir))
        {
            List<SquareType> squareList = new List<SquareType>();
            foreach (RuleObject key in this.squareByDirection[dir].Keys)
            {
                squareList.AddRange(this.squareByDirection[dir][key]);
            }

            return squareList;
        }

        return null;
    }

    /// <summary>
    /// Stores the caller's list itself as directionIsEmpty, so later RemoveDirection calls edit
    /// that list too. Only Top, Right, Bottom and Left are indexed; other entries stay on the
    /// square but are not indexed.
    /// </summary>
    public void SetDirectionSquare(SquareType sqt, List<Direction> dirs)
    {
        sqt.directionIsEmpty = dirs;
        ProcessSquareDirection(sqt, Direction.Top);
        ProcessSquareDirection(sqt, Direction.Right);
        ProcessSquareDirection(sqt, Direction.Bottom);
        ProcessSquareDirection(sqt, Direction.Left);
    }

    /// <summary>
    /// Needs sqt.directionIsEmpty to be set. Creates the direction and rule-object levels on
    /// demand; a cell already listed is not added twice, and the repeat is logged as an error.
    /// </summary>
    public void ProcessSquareDirection(SquareType sqt, Direction dir)
    {
        if (sqt.directionIsEmpty.Contains(dir))
        {
            if (!this.squareByDirection.ContainsKey(dir))
            {
                this.squareByDirection.Add(dir, new Dictionary<RuleObject, List<SquareType>>());
            }

            if (!this.squareByDirection[dir].ContainsKey(sqt.ruleObjectContains))
            {
                this.squareByDirection[dir].Add(sqt.ruleObjectContains, new List<SquareType>());
            }

            if (!this.squareByDirection[dir][sqt.ruleObjectContains].Contains(sqt))
            {
                this.squareByDirection[dir][sqt.ruleObjectContains].Add(sqt);
            }
            else
            {
                Debug.LogError("Already contain : " + dir, sqt.originSquare);
            }
        }
    }

    /// <summary>
    /// Looks the cell up under its current ruleObjectContains, so it only finds an entry made under
    /// that same rule object; a missing entry is not an error.
    /// </summary>
    public void RemoveDirectionFromProcessedSquare(SquareType sqt, Direction dir)
    {
        if (this.squareByDirection.ContainsKey(dir) && this.squareByDirection[dir].ContainsKey(sqt.ruleObjectContains) && this.squareByDirection[dir][sqt.ruleObjectContains].Contains(sqt))
        {
            this.squareByDirection[dir][sqt.ruleObjectContains].Remove(sqt);
        }
    }

    /// <summary>
    /// The live index, not a copy.
    /// </summary>
    public Dictionary<Direction, Dictionary<RuleObject, List<SquareType>>> GetDicoAllSquare()
    {
        return this.squareByDirection;
    }

    /// <summary>
    /// Only row cells are drawn, so accessibility cells never appear. Each row's first-added cell
    /// gets the center color of its kind, the other cells the side color.
    /// </summary>
    public void DebugDisplay(DebugLogGo debugLogGo, Floor floor)
    {
        if (lineCenter != null)
        {
            foreach (SquareType sqT in lineCenter.lineSquares)
            {
                Color c = RulePlatformFloor.SIDE_CENTER_debugColor;
                if (sqT != lineCenter.center)
                {
                    DebugDisplaySquareType(debugLogGo, floor, sqT, c);
                }
                else
                {
                    DebugDisplaySquareType(debugLogGo, floor, sqT, RulePlatformFloor.CENTER_debugColor);
                }

            }
        }

        if (linesSetBottom != null)
        {
            foreach (LineSquareType lineSetBot in linesSetBottom)
            {
                foreach (SquareType sqT in lineSetBot.lineSquares)
                {
                    Color c = RulePlatformFloor.SIDE_VERTICAL_debugColor;
                    if (sqT != lineSetBot.center)
                    {
                        DebugDisplaySquareType(debugLogGo, floor, sqT, c);
                    }
                    else
                    {
                        DebugDisplaySquareType(debugLogGo, floor, sqT, RulePlatformFloor.VERTICAL_debugColor);
                    }
                }
            }
        }
        if (linesSetTop != null)
        {
            foreach (LineSquareType lineSetTop in linesSetTop)
            {
                foreach (SquareType sqT in lineSetTop.lineSquares)
                {
                    Color c = RulePlatformFloor.SIDE_VERTICAL_debugColor;
                    if (sqT != lineSetTop.center)
                    {
                        DebugDisplaySquareType(debugLogGo, floor, sqT, c);
                    }
                    else
                    {
                        DebugDisplaySquareType(debugLogGo, floor, sqT, RulePlatformFloor.VERTICAL_debugColor);
                    }
                }
            }
        }

    }

    /// <summary>
    /// The drawn object is the default that rulePlatform gives for the cell's rule object.
    /// </summary>
    public void DebugDisplaySquareType(DebugLogGo debugLogGo, Floor floor, SquareType sq, Color color)
    {
        UnityEngine.Object obj = rulePlatform.GetDefault(sq.ruleObjectContains);
        Logger.DisplayDebugColorSquare(debugLogGo, floor, sq.originSquare, sq.position, color, 1f, 1f,
            string.Empty, 1f, 4, "DebugViewFront", obj);
    }

    /// <summary>
    /// Filters the main dictionary only, so decoration cells are never returned; the result is a
    /// new list.
    /// </summary>
    public List<SquareType> GetListSquareByRuleObject(RuleObject typeRuleObject)
    {
        return squareTypeSetDico.Values.ToList().FindAll(pair => pair.ruleObjectContains == typeRuleObject);
    }

    public List<SquareType> GetListSquareAccess()
    {
        return squareTypeSetDico.Values.ToList().FindAll(pair => pair.isAccessibility);
    }
}

/// <summary>
/// One horizontal row of a set; center is the first cell added, not the middle one, while startLeft
/// and endRight follow the extreme x values.
/// </summary>
public class LineSquareType
{
    public int indexYLine;

    public int nbrSquare;
    public SquareType center;
    public SquareType startLeft;
    public SquareType endRight;
    public List<SquareType> lineSquares;

    public LineSquareType() { }

    /// <summary>
    /// The first cell fixes indexYLine and all three markers; the row takes later cells as given,
    /// without checking their y. A cell whose x equals a current end replaces neither end.
    /// </summary>
    public void AddSquareType(SquareType squareType)
    {
        if (lineSquares == null)
        {
            lineSquares = new List<SquareType>();
            indexYLine = squareType.position.yPosition;
            center = squareType;
            startLeft = squareType;
            endRight = squareType;
        }
        else
        {
            if (squareType.position.xPosition < startLeft.position.xPosition)
            {
                startLeft = squareType;
            }
            else if (squareType.position.xPosition > endRight.position.xPosition)
            {
                endRight = squareType;
            }
        }

        lineSquares.Add(squareType);
    }
}

/// <summary>
/// Per-cell state: position, rule object, owning set, open sides, decoration skins keyed by mask
/// and traps keyed by direction.
/// </summary>
public class SquareType
{
    public bool isAccessibility;

    public int indexPosBlock = -1;

    public SuperBlock superBlock;

    public Block block;

    public IntPosition position;

    public GameObject originSquare;

    /// <summary>
    /// Open sides of the cell; RemoveDirection leaves Direction.None as the only entry instead of
    /// emptying it.
    /// </summary>
    public List<Direction> directionIsEmpty;

    public RuleObject ruleObjectContains;

    SetSquareType setOwnSquare;

    Dictionary<int, SkinDeco> dicoSkinDeco;

    public Dictionary<Direction, GameObject> dicoTraps;

    /// <summary>
    /// Darker cyans for debug drawing: with cyan at (0,1,1,1), green drops to 0.5, 0.33 and 0.25
    /// while blue stays at 1.
    /// </summary>
    private Color sbCol = new Color(Color.cyan.r / 2, Color.cyan.g / 2, Color.cyan.b, Color.cyan.a);
    private Color bCol = new Color(Color.cyan.r / 3, Color.cyan.g / 3, Color.cyan.b, Color.cyan.a);
    private Color Col = new Color(Color.cyan.r / 4, Color.cyan.g / 4, Color.cyan.b, Color.cyan.a);

    public SquareType() { }

    /// <summary>
    /// Only the first set assigned sticks; SetToEmpty clears it so the cell can join another set.
    /// </summary>
    public void SetOwnedSet(SetSquareType set)
    {
        if (setOwnSquare == null)
        {
            setOwnSquare = set;
        }
        else
        {
            Debug.LogWarning("set alreadySetted");
        }
    }

    /// <summary>
    /// Returns true only when the direction was present and removed. When the last side goes,
    /// Direction.None is added, so after a removal the list is never empty and Count alone cannot
    /// tell whether a real side is still open.
    /// </summary>
    public bool RemoveDirection(Direction direction)
    {
        if (directionIsEmpty != null && directionIsEmpty.Contains(direction))
        {
            directionIsEmpty.Remove(direction);

            if (directionIsEmpty.Count == 0)
            {
                directionIsEmpty.Add(Direction.None);
            }

            return true;
        }

        return false;
    }

    public bool IsInSet()
    {
        return setOwnSquare != null;
    }

    public SetSquareType GetOwnedSet()
    {
        return setOwnSquare;
    }

    /// <summary>
    /// Resets the cell to Empty and detaches it from its set; lists are cleared rather than
    /// dropped, so a direction list shared with a caller is emptied too. Traps, position and block
    /// references stay, and the set's dictionaries and index still hold the cell.
    /// </summary>
    public void SetToEmpty()
    {
        ruleObjectContains = RuleObject.Empty;
        setOwnSquare = null;
        if (directionIsEmpty != null)
        {
            directionIsEmpty.Clear();
        }
        if (dicoSkinDeco != null)
        {
            dicoSkinDeco.Clear();
        }
    }

    /// <summary>
    /// One decoration per mask; a second call with the same mask is ignored, keeping the first
    /// skin, directions and flags. dirs is stored as given, not copied.
    /// </summary>
    public void AddDecoSkin(int mask, PlatformSkin platformSkin, List<Direction> dirs, string sortingLayer = "Platform", bool canFlip = true)
    {
        if (dicoSkinDeco == null)
        {
            dicoSkinDeco = new Dictionary<int, SkinDeco>();
        }
        if (!dicoSkinDeco.ContainsKey(mask))
        {
            SkinDeco skinDeco = new SkinDeco(platformSkin, dirs, sortingLayer);
            skinDeco.canFlip = canFlip;
            dicoSkinDeco.Add(mask, skinDeco);
            if (dicoSkinDeco.Count < 1)
            {
                Debug.LogWarning("More One Deco " + dicoSkinDeco.Count, originSquare);
            }
        }
    }

    /// <summary>
    /// Needs an earlier AddDecoSkin call to have created the dictionary; a mask never added is
    /// ignored.
    /// </summary>
    public void AddDirectionInDecoSkin(int mask, Direction direction)
    {
        if (dicoSkinDeco.ContainsKey(mask) && dicoSkinDeco[mask] != null
            && !dicoSkinDeco[mask].directions.Contains(direction))
        {
            dicoSkinDeco[mask].directions.Add(direction);
        }
    }

    /// <summary>
    /// Same precondition as AddDirectionInDecoSkin; removing the last direction leaves
    /// Direction.None, as RemoveDirection does for open sides.
    /// </summary>
    public void RemoveDecoSkin(int mask, Direction direction)
    {
        if (dicoSkinDeco.ContainsKey(mask) && dicoSkinDeco[mask] != null
            && dicoSkinDeco[mask].directions.Contains(direction))
        {
            dicoSkinDeco[mask].directions.Remove(direction);
            if (dicoSkinDeco[mask].directions.Count == 0)
            {
                dicoSkinDeco[mask].directions.Add(Direction.None);
            }
        }
    }

    /// <summary>
    /// Same precondition; marks the mask so ProcessSkinDeco also places its front variant.
    /// </summary>
    public void SetDecoNeedFront(int mask)
    {
        if (dicoSkinDeco.ContainsKey(mask))
        {
            dicoSkinDeco[mask].isNeedFront = true;
        }
    }

    /// <summary>
    /// For each mask, asks the skin for an object matching its directions and places it through
    /// SquareUtil.SetObjectSquareAsChild. Flippable decorations get a random horizontal mirror and
    /// are moved under container keeping their world position; non-flippable ones stay where
    /// placed. A front variant, when requested and found, always uses the Platform layer and goes
    /// under container. A mask whose skin yields no object gets no front either.
    /// </summary>
    public void ProcessSkinDeco(GameObject container)
    {
        if (dicoSkinDeco != null)
        {
            foreach (int key in dicoSkinDeco.Keys)
            {
                UnityEngine.Object o = dicoSkinDeco[key].GetObject();
                if (o != null)
                {
                    GameObject go = SquareUtil.SetObjectSquareAsChild(originSquare, o, dicoSkinDeco[key].sortingLayer, 1);

                    if (go != null && dicoSkinDeco[key].canFlip)
                    {
                        Vector3 newScale = go.transform.localScale;
                        newScale.x *= (RandomToolUtil.GenRandBool() ? 1 : -1);
                        go.transform.localScale = newScale;
                        go.transform.SetParent(container.transform, true);
                    }
                    if (dicoSkinDeco[key].isNeedFront)
                    {
                        UnityEngine.Object oFront = dicoSkinDeco[key].GetObjectFront();
                        if (oFront != null)
                        {
                            go = SquareUtil.SetObjectSquareAsChild(originSquare, oFront, "Platform");

                            if (go != null)
                            {
                                go.transform.SetParent(container.transform, true);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One trap per direction; a duplicate is logged and the first trap kept.
    /// </summary>
    public void AddTrap(Direction dir, GameObject trapGo)
    {
        if (dicoTraps == null)
        {
            dicoTraps = new Dictionary<Direction, GameObject>();
        }
        if (!dicoTraps.ContainsKey(dir))
        {
            dicoTraps.Add(dir, trapGo);
        }
        else
        {
            Debug.LogError("Trap Already Exist");
        }
    }

    public bool IsTrapExistInDirection(Direction dir)
    {
        return dicoTraps != null && dicoTraps.ContainsKey(dir);
    }

    /// <summary>
    /// In PlatformStartValidPlace mode, draws the cell, its super block and its block on layers 1
    /// to 3, which needs superBlock and block set; the mode is tested first, so superBlock is read
    /// only then. In every mode the cell's own position is drawn on layer 4 when its key is
    /// non-empty.
    /// </summary>
    public void DebugDisplay(DebugLogGo debugLogGo, Floor floor)
    {
        if (debugLogGo == DebugLogGo.PlatformStartValidPlace && !string.IsNullOrEmpty(superBlock.positionFloorSB.keyPosition))
        {
            Logger.DisplayDebugColorSquare(debugLogGo, floor, position, Color.black, 1f, 1f, "",
                    1f, 1, "DebugView", false);
            Logger.DisplayDebugColorSquare(debugLogGo, floor, superBlock.positionFloorSB, sbCol, 1f, 1f, "",
                    1f, 2, "DebugView", false);
            if (!string.IsNullOrEmpty(block.positionFloorB.keyPosition))
            {
                Logger.DisplayDebugColorSquare(debugLogGo, floor, block.positionFloorB, bCol, 1f, 1f, "",
                    1f, 3, "DebugView", false);
            }
        }

        if (!string.IsNullOrEmpty(position.keyPosition))
        {
            Logger.DisplayDebugColorSquare(debugLogGo, floor, position, Col, 1f, 1f, "",
                1f, 4, "DebugView", false);
        }
    }
}

/// <summary>
/// Skin choice for one decoration mask: a platform skin plus the directions it is looked up with.
/// </summary>
public class SkinDeco
{
    public PlatformSkin platformSkin;
    public List<Direction> directions;
    public bool isNeedFront;
    public string sortingLayer = "Platform";
    public bool canFlip = true;

    public SkinDeco(PlatformSkin platformSkin, List<Direction> directions, string sortingLayer)
    {
        this.platformSkin = platformSkin;
        this.directions = directions;
        this.sortingLayer = sortingLayer;
    }

    public UnityEngine.Object GetObject()
    {
        return platformSkin.GetObjectFromDirection(directions);
    }

    /// <summary>
    /// Adds Front to the shared directions list only for this lookup and removes it afterwards, so
    /// the list ends with the same entries it started with.
    /// </summary>
    public UnityEngine.Object GetObjectFront()
    {
        directions.Add(Direction.Front);
        UnityEngine.Object objPlatform = platformSkin.GetObjectFromDirection(directions);
        directions.Remove(Direction.Front);

        return objPlatform;
    }
}
