/*
 * Skins every wall square of a floor and places its wall and roof colliders. ProcessRule first
 * stores the floor, grid and platforms in fields that the private helpers read. It also computes
 * the two deco flags once for the floor. It then walks each column from the bottom row to the top
 * row, passing a floor offset to the grid's direction lookup. SetWallsCollider runs last and
 * builds roof spans at HeightFloor - 1, plus side ground walls on every floor except the first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RulePlatformWall : RulePlatform
{
    public List<TypeRulePlatformObject> listTypeSolSkin;

    public List<RulePlatformDeco> ruleDeco;
    private PlatformsGenerator currentProcessedPlatforms;
    private Grid currentProcessedGrid;
    private Floor currentProcessedFloor;

    private bool processAllDeco = true;
    private bool processNoneDecoMiddle = true;

    /// <summary>
    /// Ignores ruleObject and always returns the first skin, so the list needs at least one entry.
    /// </summary>
    protected override TypeRulePlatformObject GetCurrentRuleObject(RuleObject ruleObject = RuleObject.Empty)
    {
        return listTypeSolSkin[0];
    }

    /// <summary>
    /// Returns null with no deco and the single entry with one. With two or more, it takes an index
    /// from RandomToolUtil between 0 and Count. It is called once per wall square, so different
    /// squares can get different decos.
    /// </summary>
    public override RulePlatformDeco GetCurrentRuleDeco()
    {
        if (ruleDeco != null && ruleDeco.Count > 0)
        {
            if (ruleDeco.Count > 1)
            {
                return ruleDeco[RandomToolUtil.GenBetweenTwoValueIntExclude(0, ruleDeco.Count)];
            }
            return ruleDeco[0];
        }
        return null;
    }

    /// <summary>
    /// True if any deco in the list reports the direction for the given path.
    /// </summary>
    private bool ThereIsDirectionDeco(Direction dir, string path)
    {
        if (ruleDeco != null && ruleDeco.Count > 0)
        {
            foreach(var rule in ruleDeco)
            {
                if (rule.IsContainRuleDirection(dir, path) == true)
                    return true;
            }
        }

        return false;
    }

    public void ProcessRule(Floor floor)
    {
        currentProcessedGrid = floor.grid;
        currentProcessedFloor = floor;
        currentProcessedPlatforms = floor.Plaforms;
        processAllDeco = ThereIsDirectionDeco(Direction.All, RulePlatformDeco.Deco.DecoMiddle.ToString());
        processNoneDecoMiddle = ThereIsDirectionDeco(Direction.None, RulePlatformDeco.Deco.DecoMiddle.ToString());
        // Row 0 gets offset -1, inner rows 0 and the top row +1. Example: limitY = 5 gives rows
        // 0(-1), 1..3(0), 4(+1). With limitY = 1, row 0 is processed twice, first with -1 and then
        // with +1.
        for (int x = 0; x < currentProcessedGrid.widthSquare; x++)
        {
            //On gere le mur out
            SetWallSquareSprite(x, 0, -1);

            for (int y = 1; y < floor.limitY - 1; y++)
            {
                SetWallSquareSprite(x, y, 0);
            }

            //On gere le mur up
            SetWallSquareSprite(x, floor.limitY - 1, 1);
        }

        SetWallsCollider(floor);
    }

    private void SetWallsCollider(Floor floor)
    {
        // Floor 0 gets a single roof span sized to the next floor and no side ground walls.
        if (floor.indexFloor == 0)
        {
            SetWallSquareCollider(floor.nextFloor.startX -1, floor.HeightFloor - 1, floor.nextFloor.nbrSquareWidth, 1f, false);
        }
        else
        {
            int indexXColl = 0;
            int endXCOll = 0;
            int largeurColl = 0;
            int hauteurColl = 1;

            // Special floors, and the floor just before them when the level has no exit door, get
            // one roof span from the leftmost start minus one to the farther end. With no next
            // floor, the span covers this floor's width.
            if (floor.indexFloor >= floor.Level.startSpecialFloor || (floor.Level.CurrentRuleLevel.thereIsExitDoor == false && floor.indexFloor == floor.Level.startSpecialFloor -1))
            {
                if (floor.nextFloor != null)
                {
                    indexXColl = floor.nextFloor.startX < floor.startX ? floor.nextFloor.startX - 1 : floor.startX - 1;
                    endXCOll = floor.nextFloor.endX < floor.endX ? floor.endX : floor.nextFloor.endX;
                    largeurColl = endXCOll - indexXColl;
                    SetWallSquareCollider(indexXColl, floor.HeightFloor - 1, largeurColl, 1f, false);
                }
                else
                {
                    SetWallSquareCollider(floor.startX - 1, floor.HeightFloor - 1, floor.nbrSquareWidth, 1f, false);
                }
            }
            else
            {
                // Otherwise the roof is split into two spans around the exitX column. Example:
                // startX 2, next startX 4, exitX 6, endX 10, next endX 9 gives a span of width 5
                // starting at x 1 (x 1..5) and a span of width 4 starting at x 7, so column 6
                // stays open.
                indexXColl = floor.nextFloor.startX < floor.startX ? floor.nextFloor.startX - 1 : floor.startX - 1;
                largeurColl = floor.nextFloor.startX < floor.startX ? floor.exitX + 1 - floor.nextFloor.startX : floor.exitX + 1 - floor.startX;

                SetWallSquareCollider(indexXColl, floor.HeightFloor - 1, largeurColl, 1f, false);

                largeurColl = floor.nextFloor.endX < floor.endX ? floor.endX - floor.exitX : floor.nextFloor.endX - floor.exitX;
                SetWallSquareCollider(floor.exitX + 1, floor.HeightFloor - 1, largeurColl, 1f, false);
            }

            //GroundColider
            largeurColl = 1;
            // The side walls sit just outside the floor at startX - 1 and endX. They are
            // HeightFloor - 0.5 tall and shifted down by 0.25.
            hauteurColl = floor.HeightFloor - 1;
            SetWallSquareCollider(floor.startX - 1, 0, largeurColl, hauteurColl + 0.5f, true, false, 0, -0.25f);

            SetWallSquareCollider(floor.endX , 0, largeurColl, hauteurColl + 0.5f, true, false, 0 ,-0.25f);
        }
    }

    private GameObject SetWallSquareCollider(int indexX, int indexY, float largeur, float hauteur, bool isGroundWall, bool changeParent = false, float offsetX = 0, float offsetY = 0)
    {
        // The last argument is true here, while SetWallSquareSprite passes false for the same
        // lookup.
        var squareRep = currentProcessedPlatforms.GetSquarePlatformFromType(Sprite_Dico.Wall, indexX, indexY, true);

        // When changeParent is set, the collider goes on a new object with the square's position
        // and layer, placed under the level's roof collider container, instead of on the square
        // itself.
        if (changeParent == true)
        {
            GameObject gameoR = new GameObject("CollWall_" + currentProcessedFloor.indexFloor);
            gameoR.transform.position = squareRep.transform.position;
            gameoR.layer = squareRep.layer;

            gameoR.transform.parent = currentProcessedFloor.Level.roofColliderContainer.transform;
            squareRep = gameoR;
        }

        SquareUtil.SetBasePlatformCollider(squareRep, false, largeur, hauteur, true, false, true, isGroundWall, offsetX, offsetY);

        return squareRep;
    }

    private void SetWallSquareSprite(int x, int y, int numberToAddForRealIndexFloor)
    {
        Sprite_Dico spriteObject = Sprite_Dico.Wall;


        // Squares with no wall object are skipped entirely.
        GameObject go = currentProcessedPlatforms.GetSquarePlatformFromType(spriteObject, x, y, false);
        if (go != null)
        {
            List<Direction> aDire = currentProcessedGrid.GetDirection(currentProcessedFloor.Level, x, y, currentProcessedFloor.indexFloor, numberToAddForRealIndexFloor, spriteObject);

            SquareUtil.SetObjectSquare(go, GetObjectRulePlatform(aDire, RuleObject.Empty), "PortalBackGround", 0, false);

            RulePlatformDeco roomRuleDeco = GetCurrentRuleDeco();
            if (roomRuleDeco != null)
            {
                // With no cardinal direction in the list, the square gets the 'none' decoration
                // only; the up, down and all decorations are skipped.
                if (aDire.Contains(Direction.Top) == false && aDire.Contains(Direction.Bottom) == false && aDire.Contains(Direction.Right) == false && aDire.Contains(Direction.Left) == false)
                {
                    roomRuleDeco.CreateWallNone(go, processNoneDecoMiddle);
                }
                else
                {

                    // Top decoration applies only within the next floor's x span, and bottom
                    // decoration only within this floor's span and above row 0. Both can be
                    // applied to one square, and CreateWallAll is added after them when the
                    // floor-wide flag is set.
                    if (currentProcessedFloor.nextFloor != null && aDire.Contains(Direction.Top) == true && x >= currentProcessedFloor.nextFloor.startX && x <= currentProcessedFloor.nextFloor.endX)
                    {
                        roomRuleDeco.CreateWallUpAndDown(go, true);
                    }

                    if (y != 0 && aDire.Contains(Direction.Bottom) == true && x >= currentProcessedFloor.startX && x <= currentProcessedFloor.endX)
                    {
                        roomRuleDeco.CreateWallUpAndDown(go, false);
                    }

                    if (processAllDeco == true)
                        roomRuleDeco.CreateWallAll(go);
                }
            }
        }
    }
}
