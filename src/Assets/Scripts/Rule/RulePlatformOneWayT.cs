/*
 * Base rule for one-way platforms. Init sets the constraint arrays and a default four-side
 * direction list. Each new or assigned set gets a random skin from listOneWaySkin. When a square
 * is skinned, the side pointing back along the generation direction is dropped and the set is
 * asked to parse the neighbor on that side.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RulePlatformOneWayT : RulePlatformFloor
{
    public List<TypeRulePlatformObject> listOneWaySkin;

    /// <summary>
    /// Scratch lists reset at the start of every SetElementSkin call and passed to
    /// ParseSideSquareInSet.
    /// </summary>
    private List<Direction> directionSideToTest = new List<Direction>();
    private List<Direction> directionToRemoveInSide = new List<Direction>();

    public RulePlatformOneWayT() : base()
    {
    }
    public override void OnInitRuleObject()
    {
        // No squares are locked around a set, and globalSkipUnder is turned on.
        nbrSquareToLockAroundSquareSet = 0;
        startRuleObject = RuleObject.PlatformOneWay;
        ruleObjects = new RuleObject[] { RuleObject.PlatformOneWay };
        currentRuleObject = startRuleObject;
        aConstraint_Base_X = new Sprite_Dico[0];
        aConstraint_StartTop = new Sprite_Dico[] 
        {
            Sprite_Dico.Sol,
            Sprite_Dico.Wall
        };
        aConstraint_StartBottom = new Sprite_Dico[0];
        this.aDirection_CurrenToAdd = new List<Direction>
        {
            Direction.Top,
            Direction.Right,
            Direction.Left,
            Direction.Bottom
        };
        this.globalSkipUnder = true;
    }

    protected override void CreateCurrentSetProcessed()
    {
        base.CreateCurrentSetProcessed();
        // Both new sets here and sets assigned through SetSquareSet draw a random skin, so an
        // assigned set's earlier skin is replaced.
        currentSquareSet.skinOneWay = this.GetRandomSolSkin(listOneWaySkin);
    }

    public override void SetSquareSet(SetSquareType setSqt)
    {
        currentSquareSet = setSqt;
        currentSquareSet.skinOneWay = this.GetRandomSolSkin(listOneWaySkin);
    }

    protected override void SetElementSkin(SquareType sqT)
    {
        // A copy, so removing or adding entries never changes the shared default list.
        List<Direction> aDirection_CurrenToAdd = this.aDirection_CurrenToAdd.ToList();
        directionSideToTest.Clear();
        directionToRemoveInSide.Clear();
        PlatformSkin platform = GetPlatformFromTypeRuleObject(currentSquareSet.skinOneWay);
        // When the skin supports Center, vertical generation (Top, Bottom or Center) adds Center
        // to the four sides. For example, generating Right removes Left from this square, makes
        // Left the side to test and Right the direction to remove there. Directions not listed
        // leave the four sides as they are.
        if (platform.ContainSpecificDirection(Direction.Center))
        {
            switch (currentGenDirection)
            {
                case Direction.Top:
                case Direction.Bottom:
                case Direction.Center:
                    {
                        aDirection_CurrenToAdd.Add(Direction.Center);
                        break;
                    }
                case Direction.Right:
                case Direction.TopRight:
                case Direction.RightBottom:
                    aDirection_CurrenToAdd.Remove(Direction.Left);
                    directionSideToTest.Add(Direction.Left);
                    directionToRemoveInSide.Add(Direction.Right);
                    break;
                case Direction.Left:
                case Direction.BottomLeft:
                case Direction.LeftTop:
                    aDirection_CurrenToAdd.Remove(Direction.Right);
                    directionSideToTest.Add(Direction.Right);
                    directionToRemoveInSide.Add(Direction.Left);
                    break;
            }
        }
        else
        {
            // Without Center support, vertical generation keeps the four sides unchanged and only
            // horizontal and diagonal directions trim a side.
            switch (currentGenDirection)
            {
                case Direction.Right:
                case Direction.TopRight:
                case Direction.RightBottom:
                    aDirection_CurrenToAdd.Remove(Direction.Left);
                    directionSideToTest.Add(Direction.Left);
                    directionToRemoveInSide.Add(Direction.Right);
                    break;
                case Direction.Left:
                case Direction.BottomLeft:
                case Direction.LeftTop:
                    aDirection_CurrenToAdd.Remove(Direction.Right);
                    directionSideToTest.Add(Direction.Right);
                    directionToRemoveInSide.Add(Direction.Left);
                    break;
            }
        }
        currentSquareSet.ParseSideSquareInSet(sqT, directionSideToTest, directionToRemoveInSide);
        // The neighbor is parsed before this square's directions are written.
        currentSquareSet.SetDirectionSquare(sqT, aDirection_CurrenToAdd);
    }
}
