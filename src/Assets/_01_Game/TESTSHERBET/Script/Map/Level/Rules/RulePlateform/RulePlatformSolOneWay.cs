/*
 * Generates platform square sets that mix solid floor and one-way platforms on top of
 * RulePlatformBlock. The base generator asks this class whether it may grow sideways or
 * vertically. Before answering, each override picks the rule object for the next square, may
 * correct that choice from the neighbour above or below, and then swaps in the three constraint
 * arrays that match it. When a square is skinned, the four cardinal directions are copied and the
 * side facing the square it grew from is removed. SetDirectionSquare then receives the pruned
 * list. Solid prunes for vertical and diagonal growth, one-way only for horizontal growth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class RulePlatformSolOneWay : RulePlatformBlock
{
    public List<TypeRulePlatformObject> listOneWaySkin;

    /// <summary>
    /// One-way constraint arrays. Base and start-bottom are empty, so for a one-way square those
    /// base lists hold nothing; start-top holds Sol and Wall.
    /// </summary>
    private Sprite_Dico[] aConstraint_Base_X_OneWay = new Sprite_Dico[0];
    private Sprite_Dico[] aConstraint_StartTop_OneWay = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.Wall };
    private Sprite_Dico[] aConstraint_StartBottom_OneWay = new Sprite_Dico[0];

    /// <summary>
    /// Solid constraint arrays. SetCurrentADirection copies these references into the base fields
    /// whenever the current object is PlatformSolid.
    /// </summary>
    private Sprite_Dico[] aConstraint_Base_X_Solid = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.Specifics };
    private Sprite_Dico[] aConstraint_StartTop_Solid = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.Specifics, Sprite_Dico.Wall };
    private Sprite_Dico[] aConstraint_StartBottom_Solid = new Sprite_Dico[] { Sprite_Dico.Sol, Sprite_Dico.Specifics, Sprite_Dico.OneWay };

    /// <summary>
    /// Both the starting choices and the later choices are the same two objects. The four cardinal
    /// directions set here are the list the skin methods copy and prune.
    /// </summary>
    public override void OnInitRuleObject()
    {
        startRuleObjects = new RuleObject[]
        {
                RuleObject.PlatformSolid,
                RuleObject.PlatformOneWay
        };

        ruleObjects = new RuleObject[]
        {
                RuleObject.PlatformSolid,
                RuleObject.PlatformOneWay
        };
        aDirection_CurrenToAdd = new List<Direction>()
                {
                    Direction.Top,
                    Direction.Right,
                    Direction.Left,
                    Direction.Bottom
                };
    }

    public override SetSquareType GenerateSquareSet(IntPosition position, bool isRequired = false)
    {
        // The object is reset to the start object, and the matching constraints are loaded, before
        // the base generates anything; otherwise the base would read arrays left from the previous
        // set.
        currentRuleObject = startRuleObject;
        SetCurrentADirection();

        return base.GenerateSquareSet(position, isRequired);
    }

    protected override void CreateCurrentSetProcessed()
    {
        base.CreateCurrentSetProcessed();
        // Runs after the base builds the set, so the one-way skin is drawn once per set from
        // listOneWaySkin.
        currentSquareSet.skinOneWay = GetRandomSolSkin(listOneWaySkin);
    }

    protected override bool CanGenOnSideRandomly(IntPosition position, bool isRight, bool isAccessibility = false)
    {
        // The random choice must come before SetCurrentADirection; reversing them would leave the
        // constraint arrays of the previously chosen object in place.
        SetRandomCurrentRuleObject();
        SetCurrentADirection();
        return base.CanGenOnSideRandomly(position, isRight, isAccessibility);
    }

    protected override bool CanStartGenVertical(IntPosition position, bool isTop)
    {
        SetRandomCurrentRuleObject();
        // Growing up with Solid when the square below is OneWay switches to OneWay. Growing down
        // with OneWay when the square above is Solid switches to Solid. Example: the choice is
        // Solid and isTop is true, and the square one step below position holds PlatformOneWay, so
        // the new square becomes OneWay and loads one-way constraints.
        if (isTop == true && currentRuleObject == RuleObject.PlatformSolid)
        {
            if (TestIfIsNotAvailableInDirection(position, Direction.Bottom, RuleObject.PlatformOneWay) == true)
            {
                currentRuleObject = RuleObject.PlatformOneWay;
            }
        }
        else if (isTop == false && currentRuleObject == RuleObject.PlatformOneWay)
        {
            if (TestIfIsNotAvailableInDirection(position, Direction.Top, RuleObject.PlatformSolid) == true)
            {
                currentRuleObject = RuleObject.PlatformSolid;
            }
        }
        SetCurrentADirection();

        return base.CanStartGenVertical(position, isTop);
    }

    protected override bool CanGenVerticalSide(IntPosition position, bool isTop, bool isRight)
    {
        SetRandomCurrentRuleObject();
        // Same vertical correction as CanStartGenVertical, applied to diagonal side growth before
        // the base check.
        if (isTop == true && currentRuleObject == RuleObject.PlatformSolid)
        {
            if (TestIfIsNotAvailableInDirection(position, Direction.Bottom, RuleObject.PlatformOneWay) == true)
            {
                currentRuleObject = RuleObject.PlatformOneWay;
            }
        }
        else if (isTop == false && currentRuleObject == RuleObject.PlatformOneWay)
        {
            if (TestIfIsNotAvailableInDirection(position, Direction.Top, RuleObject.PlatformSolid) == true)
            {
                currentRuleObject = RuleObject.PlatformSolid;
            }
        }
        SetCurrentADirection();

        return base.CanGenVerticalSide(position, isTop, isRight);
    }

    /// <summary>
    /// Any other object value leaves the three base arrays as they were.
    /// </summary>
    private void SetCurrentADirection()
    {
        if (currentRuleObject == RuleObject.PlatformSolid)
        {
            aConstraint_Base_X = aConstraint_Base_X_Solid;
            aConstraint_StartTop = aConstraint_StartTop_Solid;
            aConstraint_StartBottom = aConstraint_StartBottom_Solid;
        }
        else if (currentRuleObject == RuleObject.PlatformOneWay)
        {
            aConstraint_Base_X = aConstraint_Base_X_OneWay;
            aConstraint_StartTop = aConstraint_StartTop_OneWay;
            aConstraint_StartBottom = aConstraint_StartBottom_OneWay;
        }
    }


    /// <summary>
    /// Returns true as soon as the square one step away in that direction is in the current set and
    /// holds one of the listed objects. It returns false when the key is absent or no listed object
    /// matches. The key does not depend on the loop value, so it is the same on every pass.
    /// </summary>
    private bool TestIfIsNotAvailableInDirection(IntPosition position, Direction direction, params RuleObject[] ruleObjectsToTest)
    {
        foreach (RuleObject rule in ruleObjectsToTest)
        {
            string key = position.GetKeyFromDirection(direction, 1);
            if (currentSquareSet.squareTypeSetDico.ContainsKey(key))
            {
                SquareType sqT = currentSquareSet.squareTypeSetDico[key];
                if (sqT.ruleObjectContains == rule)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only PlatformSolid takes the solid path; every other object value, Empty included, is
    /// skinned as one-way.
    /// </summary>
    protected override void SetElementSkin(SquareType sqT)
    {
        List<Direction> newDir = null;
        if (sqT.ruleObjectContains == RuleObject.PlatformSolid)
        {
            newDir = SetElementSkinSolid(sqT);
        }
        else{
            newDir = SetElementSkinOneWay(sqT);
        }

        currentSquareSet.SetDirectionSquare(sqT, newDir);
    }
    /// <summary>
    /// Works on a copy, so aDirection_CurrenToAdd is never altered. A diagonal direction can remove
    /// two sides. Example: with TopRight, Left is dropped if the left check passes and Bottom if
    /// the bottom check passes, leaving [Top, Right] when both pass.
    /// </summary>
    private List<Direction> SetElementSkinSolid(SquareType sqT)
    {
        List<Direction> newDir = aDirection_CurrenToAdd.ToList();

        switch (currentGenDirection)
        {
            case Direction.Top:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Bottom, Direction.Top) == true)
                {
                    newDir.Remove(Direction.Bottom);
                }
                break;
            case Direction.Bottom:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Top, Direction.Bottom) == true)
                {
                    newDir.Remove(Direction.Top);
                }
                break;
            case Direction.Right:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Left, Direction.Right) == true)
                {
                    newDir.Remove(Direction.Left);
                }
                break;
            case Direction.Left:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Right, Direction.Left) == true)
                {
                    newDir.Remove(Direction.Right);
                }
                break;
            case Direction.TopRight:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Left, Direction.Right) == true)
                {
                    newDir.Remove(Direction.Left);
                }
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Bottom, Direction.Top) == true)
                {
                    newDir.Remove(Direction.Bottom);
                }

                break;
            case Direction.LeftTop:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Right, Direction.Left) == true)
                {
                    newDir.Remove(Direction.Right);
                }
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Bottom, Direction.Top) == true)
                {
                    newDir.Remove(Direction.Bottom);
                }
                break;
            case Direction.RightBottom:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Left, Direction.Right) == true)
                {
                    newDir.Remove(Direction.Left);
                }
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Top, Direction.Bottom) == true)
                {
                    newDir.Remove(Direction.Top);
                }
                break;
            case Direction.BottomLeft:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Right, Direction.Left) == true)
                {
                    newDir.Remove(Direction.Right);
                }
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Top, Direction.Bottom) == true)
                {
                    newDir.Remove(Direction.Top);
                }
                break;
            default:
                break;
        }

        return newDir; 
    }
    /// <summary>
    /// Only horizontal and diagonal growth prunes, and only on the horizontal side, so Top and
    /// Bottom always stay. Pure Top or Bottom growth returns all four directions.
    /// </summary>
    private List<Direction> SetElementSkinOneWay(SquareType sqT)
    {
        List<Direction> newDir = aDirection_CurrenToAdd.ToList();

        switch (currentGenDirection)
        {
            case Direction.Right:
            case Direction.TopRight:
            case Direction.RightBottom:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Left, Direction.Right) == true)
                {
                    newDir.Remove(Direction.Left);
                }
                break;
            case Direction.Left:
            case Direction.BottomLeft:
            case Direction.LeftTop:
                if (currentSquareSet.ParseSideSquareInSet(sqT, Direction.Right, Direction.Left) == true)
                {
                    newDir.Remove(Direction.Right);
                }
                break;
            default:
                break;
        }

        return newDir;
    }

    /// <summary>
    /// Each skin is drawn independently, so the sol and one-way skins of one set need not share an
    /// index.
    /// </summary>
    public void SetSquareSetSkins(SetSquareType setSqT)
    {
        setSqT.skinSol = GetRandomSolSkin(listSolSkin);
        setSqT.skinOneWay = GetRandomSolSkin(listOneWaySkin);
    }
}

[Serializable]
public class CanGenVarSolOneWay
{
   
}
