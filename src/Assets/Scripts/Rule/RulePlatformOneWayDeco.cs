/*
 * Adds random wall decorations to squares. GetRuleObject finds a platform skin whose path names
 * both a direction and a deco layer. CreateWallNone and CreateWallAll pass that object, a chance
 * and a size to CreateWallDeco, which spawns a child with a random horizontal flip and a random z
 * rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class RulePlatformOneWayDeco : RulePlatform
{
    [DefaultValue("10")]
    [RangeCustom(0f, 100f)]
    [Header("Decor")]
    public float percentWallDecoNoneFront = 10;
    [RangeCustom(0f, 2f)]
    [DefaultValue("0.75")]
    public float sizeWallDecoNoneFront = 0.75f;
    [RangeCustom(0f, 100f)]
    [DefaultValue("75")]
    public float percentWallDecoNoneMiddle = 75;
    [RangeCustom(0f, 2f)]
    [DefaultValue("1.5")]
    public float sizeWallDecoNoneMiddle = 1.5f;

    [RangeCustom(0f, 100f)]
    [DefaultValue("50")]
    public float percentWallDecoAllMiddle = 50;
    [RangeCustom(0f, 2f)]
    [DefaultValue("0.7")]
    public float sizeWallDecoAllMiddle = 0.7f;

    public bool rotateWallNone = false;
    public List<TypeRulePlatformObject> listTypeSolDeco;
    private enum Deco
    {
        DecoBack,
        DecoMiddle,
        DecoFront
    }
    public RulePlatformOneWayDeco() : base() { }

    /// <summary>
    /// Always returns the first entry of listTypeSolDeco, whatever ruleObject is; an empty list
    /// makes the indexer throw.
    /// </summary>
    protected override TypeRulePlatformObject GetCurrentRuleObject(RuleObject ruleObject = RuleObject.None)
    {
        return this.listTypeSolDeco[0];
    }
    public UnityEngine.Object GetRuleObject(Direction dir, string path)
    {
        // Matching is by substring on enum names, for example "None" and "DecoMiddle". The first
        // match in dictionary key order wins, and null is returned when nothing matches.
        foreach (TypeRulePlatformObject keyType in this.platformByTypeObject.Keys)
        {
            PlatformSkin objectPlatform = platformByTypeObject[keyType].Find((PlatformSkin platform) => platform.path.Contains(dir + "") && platform.path.Contains(path));
            if (objectPlatform != null)
            {
                return objectPlatform.GetObjectFromDirection(Direction.All);
            }
        }
        return null;
    }
    public void CreateWallNone(GameObject currentSquare)
    {
        // The middle layer uses sorting order 1 and the front layer 2, so front deco draws above
        // middle deco.
        CreateWallDeco(currentSquare, percentWallDecoNoneMiddle, GetRuleObject(Direction.None, Deco.DecoMiddle + ""), sizeWallDecoNoneMiddle, 1);
        CreateWallDeco(currentSquare, percentWallDecoNoneFront, GetRuleObject(Direction.None, Deco.DecoFront + ""), sizeWallDecoNoneFront, 2);

        if (rotateWallNone)
        {
            Vector3 oldRotation = Vector3.zero;
            // Two random booleans pick one of four quarter turns around z: 90 or 270 on the first
            // branch, 0 or 180 on the second.
            if (RandomToolUtil.GenRandBool())
            {
                oldRotation.z = RandomToolUtil.GenRandBool() ? 270 : 90;
            }
            else
            {
                oldRotation.z = RandomToolUtil.GenRandBool() ? 0 : 180;
            }
            currentSquare.transform.Rotate(oldRotation);
        }
    }
    public void CreateWallAll(GameObject currentSquare)
    {
        CreateWallDeco(currentSquare, percentWallDecoAllMiddle, GetRuleObject(Direction.All, Deco.DecoMiddle + ""), sizeWallDecoAllMiddle, 1);
    }

    public void CreateWallDeco(GameObject parent, float percentWallDeco, UnityEngine.Object spritesWallDeco, float sizeWallDeco, int sortingOrder)
    {
        // Nothing is created when the percent roll fails.
        if (RandomToolUtil.CalculateRandFromPercent(percentWallDeco))
        {
            GameObject decoWall = new GameObject("DecoWall");

            decoWall.transform.SetParent(parent.transform, false);
            SquareUtil.SetObjectSquare(decoWall, spritesWallDeco, "Center_Foreground_1", sortingOrder, false);
            Vector3 currentScale = decoWall.transform.localScale;
            // A negative x mirrors the deco; for example, size 0.75 gives an x scale of -0.75 or
            // 0.75 and a y scale of 0.75, with z left as it was.
            currentScale.x = RandomToolUtil.GenRandBool() ? -sizeWallDeco : sizeWallDeco;
            currentScale.y = sizeWallDeco;
            decoWall.transform.localScale = currentScale;
            // The same vector is reused as a rotation: only z is set, to a random angle from 0 to
            // 360.
            currentScale.x = 0;
            currentScale.y = 0;
            currentScale.z = RandomToolUtil.GenBetweenTwoValue(0.0f, 360);
            decoWall.transform.Rotate(currentScale);
        }
    }
}
