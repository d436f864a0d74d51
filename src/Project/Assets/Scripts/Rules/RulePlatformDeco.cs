/*
 * Adds random decorative wall sprites to platform squares. LoadResources gathers every loaded skin
 * that offers an Up or Down face into two pools. GetRuleObject finds a skin whose path contains
 * both a direction name and a Deco name. The Create methods roll a percentage for each decoration
 * and, on success, add a child object with the chosen sprite, size and sorting order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class RulePlatformDeco : RulePlatform
{
    /// <summary>
    /// Each percent field is the value passed to CalculateRandFromPercent for one kind of
    /// decoration. Each size field becomes that decoration's scale, with x flipped at random.
    /// </summary>
    [Header("Decor")]
    [RangeCustom(0f, 100f)]
    [DefaultValue("10")]
    public float percentWallDecoNoneFront = 10f;

    [DefaultValue("0.75")]
    [RangeCustom(0f, 2f)]
    public float sizeWallDecoNoneFront = 0.75f;

    [DefaultValue("75")]
    [RangeCustom(0f, 100f)]
    public float percentWallDecoNoneMiddle = 75f;

    [RangeCustom(0f, 2f)]
    [DefaultValue("1.5")]
    public float sizeWallDecoNoneMiddle = 1.5f;

    [DefaultValue("50")]
    [RangeCustom(0f, 100f)]
    public float percentWallDecoAllMiddle = 50f;

    [DefaultValue("0.7")]
    [RangeCustom(0f, 2f)]
    public float sizeWallDecoAllMiddle = 0.7f;

	public bool rotateWallNone = false;

    [RangeCustom(0f, 100f)]
    [DefaultValue("25")]
    public float percentWallDecoUp = 25f;

    [RangeCustom(0f, 100f)]
    [DefaultValue("25")]
    public float percentWallDecoDown = 25f;

	public List<TypeRulePlatformObject> listTypeSolDeco;

	//Used Up & Down

	public List<TypeRulePlatformObject> listTypeSolDecoUpandDown;

	private List<PlatformSkin> upSkinDeco;
	private List<PlatformSkin> downSkinDeco;

	private List<Direction> aDirection_ToAdd_Up;	
	private List<Direction> aDirection_ToAdd_Down;
    /// <summary>
    /// Values double as sorting orders, and their names are matched against skin paths.
    /// </summary>
    public enum Deco
    {
		DecoBack = 0,
        DecoMiddle = 1,
        DecoFront = 2,
    }

	public RulePlatformDeco()
	{       
		// Faces requested from the up and down skins: the four sides plus Up or Down.
		aDirection_ToAdd_Up = new List<Direction>
		{         
			Direction.Right,
			Direction.Left,
			Direction.Top,
			Direction.Bottom,
			Direction.Up,
		};

		aDirection_ToAdd_Down = new List<Direction>
		{
			Direction.Right,
			Direction.Left,
			Direction.Top,
			Direction.Bottom,
			Direction.Down,
		};
	}

	public override void LoadResources ()
	{
		base.LoadResources ();

		// Pools are built only when listTypeSolDecoUpandDown is non-empty. A pool stays null when
		// no skin matches, and GetRuleObjectDecoUpDown then returns null.
		if(listTypeSolDecoUpandDown !=null && listTypeSolDecoUpandDown.Count > 0)
		{
			foreach (var currentType in platformByTypeObject.Keys) 
			{
				var finalDownList = platformByTypeObject[currentType].FindAll(p => p.ContainSpecificDirections(Direction.Down));
				if(finalDownList!=null && finalDownList.Count > 0)
				{
					if(downSkinDeco==null)
						downSkinDeco = new List<PlatformSkin>();
					downSkinDeco.AddRange(finalDownList);
				}
				var finalUpList = platformByTypeObject[currentType].FindAll(p => p.ContainSpecificDirections(Direction.Up));
				if(finalUpList!=null && finalUpList.Count > 0)
				{
					if(upSkinDeco==null)
						upSkinDeco = new List<PlatformSkin>();
					upSkinDeco.AddRange(finalUpList);
				}
			}       
		}
	}

	protected override TypeRulePlatformObject GetCurrentRuleObject(RuleObject ruleObject = RuleObject.PlatformSolid)
	{
		// Skin lookups through the base class always use the first deco type, whatever ruleObject
		// is asked for.
		return listTypeSolDeco[0];
	}

	public UnityEngine.Object GetRuleObject(Direction dir, string path)
	{
        foreach (var currentType in platformByTypeObject.Keys)
        {
            // Returns the first skin whose path contains both names, searched in dictionary order.
            // E.g. Direction.None with DecoFront needs a path containing None and DecoFront.
            var finalPlatform = platformByTypeObject[currentType].Find(platform => platform.path.Contains(dir.ToString()) && platform.path.Contains(path));
			if(finalPlatform!=null)
				return finalPlatform.GetObjectFromDirection(Direction.All);
        }
		return null;
	}

	public bool IsContainRuleDirection(Direction dir, string path)
	{
		return GetRuleObject(dir, path) != null;
	}

	public UnityEngine.Object GetRuleObjectDecoUpDown (bool isUp)
	{
		if(isUp)
		{
			if(upSkinDeco!=null)
				return upSkinDeco[RandomToolUtil.GenBetweenTwoValueIntExclude(0, upSkinDeco.Count)].GetObjectFromDirection(aDirection_ToAdd_Up);
		}
		else
		{
			if(downSkinDeco!=null)
				return downSkinDeco[RandomToolUtil.GenBetweenTwoValueIntExclude(0, downSkinDeco.Count)].GetObjectFromDirection(aDirection_ToAdd_Down);
		}
		return null;
	}

	public void CreateWallNone(GameObject currentSquare, bool thereIsMiddle)
	{		
		// The front decoration is always rolled, the middle one only when thereIsMiddle is set.
		// Each is turned to a random angle only when rotateWallNone is set.
		GameObject go = CreateWallDeco(currentSquare, percentWallDecoNoneFront, GetRuleObject(Direction.None, Deco.DecoFront.ToString()), sizeWallDecoNoneFront, (int)Deco.DecoFront);
		ProcessRotate(go);

		if(thereIsMiddle)
		{   
			go = CreateWallDeco(currentSquare, percentWallDecoNoneMiddle, GetRuleObject(Direction.None, Deco.DecoMiddle.ToString()), sizeWallDecoNoneMiddle, (int)Deco.DecoMiddle);
			ProcessRotate(go);
		}
	}

	private void ProcessRotate (GameObject currentSquare)
	{
		if(currentSquare!= null && rotateWallNone)
		{
			Vector3 rotate = Vector3.zero;
			rotate.z  = RandomToolUtil.GenBetweenTwoValue (0,360);
			currentSquare.transform.Rotate(rotate);
		}
	}

    public  GameObject CreateWallAll(GameObject currentSquare)
    {
		return CreateWallDeco(currentSquare, percentWallDecoAllMiddle, GetRuleObject(Direction.All, Deco.DecoMiddle.ToString()), sizeWallDecoAllMiddle, (int)Deco.DecoMiddle);
    }
    
	public GameObject CreateWallDeco(GameObject parent, float percentWallDeco, UnityEngine.Object spritesWallDeco, float sizeWallDeco, int sortingOrder)
    {
		if (RandomToolUtil.CalculateRandFromPercent(percentWallDeco))
        {
            GameObject wallGO = new GameObject("DecoWall");
            wallGO.transform.SetParent(parent.transform, false);
			SquareUtil.SetObjectSquare(wallGO, spritesWallDeco, "PortalBackGround", sortingOrder);

            Vector3 scale = wallGO.transform.localScale;
			// Random mirror on x while y keeps the plain size; e.g. 0.75 gives a scale of (±0.75,
			// 0.75).
			scale.x = RandomToolUtil.GenRandBool() ? -sizeWallDeco : sizeWallDeco;
			scale.y = sizeWallDeco;
			wallGO.transform.localScale = scale;

			return wallGO;
        }
		return null;
    }

    public void CreateWallUpAndDown (GameObject parent, bool isUp)
    {
		if(RandomToolUtil.CalculateRandFromPercent (isUp ? percentWallDecoUp : percentWallDecoDown))
		{
			GameObject wallGO = new GameObject("DecoWall");
			wallGO.transform.SetParent(parent.transform, false);

			var obj = GetRuleObjectDecoUpDown(isUp);
			if(obj!=null)
			{
				string sortingLayerName = "PortalBackGround";
				// Drawn at order -100 on PortalBackGround and moved one unit above or below the
				// parent.
				int order = -100;

				SquareUtil.SetObjectSquare(wallGO, obj, sortingLayerName, order);

				Vector3 pos = wallGO.transform.localPosition;
				pos.x = 0;
				pos.y += isUp ? 1 : -1;
				wallGO.transform.localPosition = pos;
			}
		}
    }


}
