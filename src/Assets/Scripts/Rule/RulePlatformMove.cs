/*
 * Builds moving platforms on top of the one-way platform rule. Squares join the current set with a
 * direction list. When the set is processed, one platform object is placed at the set's center
 * square and given a MovePlatform component whose trajectory follows the set's lines from top to
 * bottom. ProcessSet runs ProcessMove before the base processing, and accessibility squares get a
 * fixed four-side direction list and are marked not valid. Skins and deco go to the access squares
 * when the set has a one-way skin, otherwise to every square in the set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RulePlatformMove : RulePlatformOneWayT
{
    [Header("Move Platform Properties")]
    [Range(0f, 5f)]
    public float timePlatformWaitBeforMove;
    /// <summary>
    /// Direction key that ProcessMove passes to GetObjectRulePlatform when the set has a one-way
    /// skin; dirMoveDefault is used when it has none.
    /// </summary>
    private List<Direction> aDirection_CurrenToAdd_Global = new List<Direction>
    {
        Direction.Top,
        Direction.Right,
        Direction.Left,
        Direction.Bottom,
        Direction.Move
    };

    /// <summary>
    /// Fixed four sides given to every accessibility square by SetElementSkinAccessibility.
    /// </summary>
    private List<Direction> aDirection_CurrenToAdd_Global_Access = new List<Direction>
    {
        Direction.Top,
        Direction.Right,
        Direction.Left,
        Direction.Bottom,
    };

    private List<Direction> dirMoveDefault = new List<Direction>
    {
        Direction.Move,
        Direction.Front
    };

    public RulePlatformMove() : base()
    {
        // Default wait of 2 seconds, copied into each created MovePlatform's timeBeforeStartMove.
        this.timePlatformWaitBeforMove = 2.0f;
    }

    public override void OnInitRuleObject()
    {
        base.OnInitRuleObject();
        // These assignments run after the base init so they replace its PlatformOneWay values.
        ruleObjects = new RuleObject[] { RuleObject.PlatformMove };
        startRuleObjects = new RuleObject[] { RuleObject.PlatformMove };
        startRuleObject = RuleObject.PlatformMove;
        currentRuleObject = startRuleObject;
        nbrSquareMinimum = 2;
        // Clearing the list that the base init filled with four sides means SetElementSkin starts
        // from an empty list.
        aDirection_CurrenToAdd.Clear();
    }

    /// <summary>
    /// Returns null whenever the direction list contains Empty. Otherwise it looks up the object
    /// for typeObject by direction and falls back to GetDefault. If the lookup throws,
    /// PlatformOneWay retries GetDefault; other types fall back to defaultTypeRuleObject, and an
    /// error is logged for types other than PlatformMove.
    /// </summary>
    public override UnityEngine.Object GetObjectRulePlatform(TypeRulePlatformObject typeObject, List<Direction> isEmptyFace, RuleObject ruleObject = RuleObject.None)
    {
        if (!isEmptyFace.Contains(Direction.Empty))
        {
            try
            {
                if (isEmptyFace != null)
                {
                    UnityEngine.Object objectFound = this.GetPlatformFromTypeRuleObject(typeObject).GetObjectFromDirection(isEmptyFace);
                    if (objectFound != null)
                        return objectFound;
                }
                return this.GetDefault(ruleObject);
            }
            catch
            {
                switch (ruleObject)
                {
                    case RuleObject.PlatformMove:
                        {
                            break;
                        }
                    case RuleObject.PlatformOneWay:
                        return this.GetDefault(ruleObject);

                    default:
                        {
                            UnityEngine.Debug.LogError("[RulePlatformMove] Erreur  type : " + ruleObject);
                            break;
                        }
                }
                return defaultTypeRuleObject != null ? defaultTypeRuleObject.GetObjectFromDirection(isEmptyFace) : null;

            }

        }
        return null;
    }
    /// <summary>
    /// Returns false only when no square type exists at the position or the square is already in a
    /// set; it returns true even if the current set refuses the square.
    /// </summary>
    public override Boolean SetElement(IntPosition position, Color colorDebug, bool isAccessibility = false)
    {
        SquareType sqT = floor.SuperBlocksManager.GetOrCreateSquareType(position);
        if (sqT != null)
        {
            if (!sqT.IsInSet())
            {
                // Accessibility squares are tagged PlatformOneWayAccessibility instead of the
                // current rule object.
                RuleObject ruleObject = isAccessibility ? RuleObject.PlatformOneWayAccessibility : currentRuleObject;

                bool isInCurrenSetSquareType = this.currentSquareSet.AddSquareType(sqT, isAccessibility, ruleObject);
                if (isInCurrenSetSquareType)
                {

                    if (isAccessibility)
                    {
                        floor.SuperBlocksManager.SetPlaceNotValid(sqT, ruleObject);
                        SetElementSkinAccessibility(sqT);
                    }
                    else
                    {
                        SetElementSkin(sqT);
                    }
                    Sprite_Dico spriteForPosition = Sprite_Dico.OneWay;
                    // Every accepted square is registered with the OneWay sprite for the Platform
                    // phase, whether or not it is an accessibility square.
                    platforms.AddSquareType(spriteForPosition, sqT.originSquare, position.keyPosition, global::PhaseGeneration.Platform);
                }
                return true;
            }
        }
        return false;
    }
    public void SetSpeficElementAcess(SquareType sqT, Color colorDebug)
    {
        sqT.isAccessibility = true;
    }

    protected override void SetElementSkin(SquareType sqT)
    {
        List<Direction> aDirection_CurrenToAdd = this.aDirection_CurrenToAdd.ToList();

        // Because the base list is cleared at init, a square gets only Empty when one-way skins
        // are configured, or only Move and Back when they are not.
        if (this.listOneWaySkin.Count > 0)
            aDirection_CurrenToAdd.Add(Direction.Empty);
        else
        {
            aDirection_CurrenToAdd.Add(Direction.Move);
            aDirection_CurrenToAdd.Add(Direction.Back);
        }
        // Directions are set only once; a square that already has them is logged as an error and
        // left unchanged.
        if (sqT.directionIsEmpty == null)
        {
            currentSquareSet.SetDirectionSquare(sqT, aDirection_CurrenToAdd);
        }
        else
        {
            Debug.LogError("centerSqT");
        }
    }
    protected override void SetElementSkinAccessibility(SquareType sqT)
    {

        List<Direction> aDirection_CurrenToAdd = this.aDirection_CurrenToAdd_Global_Access.ToList();
        currentSquareSet.SetDirectionSquare(sqT, aDirection_CurrenToAdd);
    }
    public override void ProcessSet(SetSquareType setSqT)
    {
        // The platform object is created before the base processing of the same set.
        ProcessMove(setSqT);
        base.ProcessSet(setSqT);
    }
    public override void ProcessSetSkinAndDeco(SetSquareType setSqT)
    {
        // With a one-way skin only the access squares are skinned; without one every square in the
        // set is.
        if (setSqT.skinOneWay != null)
        {
            foreach (SquareType sqT in setSqT.GetListSquareAccess())
            {
                ProcessSkin(setSqT, sqT);
                sqT.ProcessSkinDeco(this.floor.decoContainer);
            }
        }
        else
        {
            foreach (string key in setSqT.squareTypeSetDico.Keys)
            {
                SquareType sqT = setSqT.squareTypeSetDico[key];
                ProcessSkin(setSqT, sqT);
                sqT.ProcessSkinDeco(this.floor.decoContainer);
            }
        }
        // Deco squares are processed in both cases.
        foreach (string key in setSqT.squareDecoTypeSetDico.Keys)
        {
            setSqT.squareDecoTypeSetDico[key].ProcessSkinDeco(this.floor.decoContainer);
        }
    }
    private void ProcessMove(SetSquareType setSqT)
    {
        // A null skinOneWay selects dirMoveDefault (Move, Front) as the direction key; the object
        // is placed at the center square.
        UnityEngine.Object objectToInstanciate = GetObjectRulePlatform(setSqT.skinOneWay, setSqT.skinOneWay != null ? this.aDirection_CurrenToAdd_Global : this.dirMoveDefault, RuleObject.PlatformMove);
        GameObject movePlatform = SquareUtil.SetObjectSquare(setSqT.centerSqT.originSquare, objectToInstanciate, "Platform", -setSqT.centerSqT.position.yPosition);

        MovePlatform mp = movePlatform.AddComponent<MovePlatform>();
        mp.timeBeforeStartMove = timePlatformWaitBeforMove;
        // The trajectory is built from all lines of the set, top to bottom, relative to the center
        // position.
        mp.CreateTrajectory(setSqT.GetAllLineTopToBottom(), setSqT.centerSqT.position);

        if (mp.NeedReverse())
        {
            // Instantiate copies the platform with its MovePlatform component, and the clone takes
            // the original's trajectory through CopyTrajectory.
            GameObject movePlatformClone = UnityEngine.Object.Instantiate(movePlatform) as GameObject;
            MovePlatform mpCLone = movePlatformClone.GetComponent<MovePlatform>();
            mpCLone.CopyTrajectory(mp);
        }

    }
    public override void ProcessAccessSpecific(SetSquareType setSqT, SetSquareType setReached, string keyFounded)
    {

        // Applies only when this set needs no height to be reached and the reached set started as
        // a moving platform. If the reached square is not accessible, this set's square at
        // positionToReach becomes accessible, gets the four-side skin and a base platform
        // collider.
        if (setSqT.heightNeededToBeReach == 0 && setReached.rulePlatform.GetStartRuleObject() == RuleObject.PlatformMove)
        {
            SquareType sqT = setReached.squareTypeSetDico[keyFounded];
            if (!sqT.isAccessibility)
            {
                SquareType current = setSqT.squareTypeSetDico[setSqT.positionToReach.keyPosition];
                current.isAccessibility = true;
                this.SetElementSkinAccessibility(current);
                SquareUtil.SetBasePlatformCollider(current.originSquare, true);
            }
        }
    }
}
