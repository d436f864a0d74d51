/*
 * Adds decoration skins around the squares of one generated set. It puts "In" skins on squares
 * holding solid or one-way platforms, and up or down skins next to the set's top and bottom edges
 * as columns, side strips or single tiles. LoadResources sorts skins from platformByTypeObject
 * into pools, and InitRuleToProcessFloor supplies the floor whose SuperBlocksManager resolves
 * neighbour keys. GenerateDecoration then runs the In, down and up passes on one SetSquareType.
 * The passes share processedSetSquare and maskCurrentSpecificSkin: each branch sets the mask just
 * before calling a helper, which stamps that mask on every square it decorates and registers the
 * square with the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so Unity stores the public skin-type lists and percent settings together with the
/// rule.
/// </summary>
[System.Serializable]
public class RulePlatformFloorDeco : RulePlatform
{
	//---------------------------------------------------------------------------------------------------------------

	//List IN_DECO----------------------------------------------------------------------------
	public List<TypeRulePlatformObject> listSolDeco;

	//List ONE WAY_DECO----------------------------------------------------------------------------
	public List<TypeRulePlatformObject> listOneWayDeco;

	//PARAMS GEN IN DECO----------------------------------------------------------------------------
	[DefaultValue("0")][Header("In Deco")][Range (0, 100)]
	public float percentChanceIn;

	//PARAMS GEN UP DECO----------------------------------------------------------------------------
	[Range(0,100)][DefaultValue("0")][Header("Up Deco")]
	public float percentChanceUpOnly;
	/// <summary>
	/// Chance, as one roll per set, that free squares above the top edge get an UpSize strip; zero
	/// skips the pass before any skin lookup.
	/// </summary>
	[DefaultValue("0")][Range(0, 100)]
	public float percentChanceUpSize;
	/// <summary>
	/// Chance, rolled once per set, of an UpCenter column above the set's centre.
	/// </summary>
	[DefaultValue("0")][Range(0, 100)]
	public float percentChanceUpCenter;
	/// <summary>
	/// When true, the UpCenter column is built with ProcessColumnDecoWithConnection from centerSqT
	/// and from the centre top square; when false, one plain column grows from the centre top
	/// square.
	/// </summary>
	[DefaultValue("false")]
	public bool isUpCenterConnected;
	/// <summary>
	/// Chance, rolled once per set, of columns above the leftmost and rightmost top squares.
	/// </summary>
	[Range(0, 100)][DefaultValue("0")]
	public float percentChanceUpLeftAndRight;

	//PARAMS GEN DOWN DECO----------------------------------------------------------------------------
	[Range(0, 100)][DefaultValue("0")][Header("Down Deco")]
	public float percentChanceDownOnly;
	/// <summary>
	/// Chance, as one roll per set, that free squares below the bottom edge get a DownSize strip;
	/// zero skips the pass.
	/// </summary>
	[Range(0, 100)][DefaultValue("0")]
	public float percentChanceDownSize;
	/// <summary>
	/// Chance, rolled once per set, of a DownCenter column below the set's centre.
	/// </summary>
	[DefaultValue("0")][Range(0, 100)]
	public float percentChanceDownCenter;
	/// <summary>
	/// When true, the DownCenter column starts from centerSqT and, if it differs, from the centre
	/// bottom square, using the connected walk.
	/// </summary>
	[DefaultValue("false")]
	public bool isDownCenterConnected;
	/// <summary>
	/// Chance, rolled once per set, of columns below the leftmost and rightmost bottom squares.
	/// </summary>
	[Range(0, 100)][DefaultValue("0")]
	public float percentChanceDownLeftAndRight;

	/// <summary>
	/// Assigned by InitRuleToProcessFloor. It must be set before GenerateDecoration, because every
	/// up and down helper resolves neighbour keys through floor.SuperBlocksManager.
	/// </summary>
	private Floor floor;

	//---------------------------------------------------------------------------------------------------------------
	//PLATFORM USE FOR RULE----------------------------------------------------------------------------
	private List<PlatformSkin> upSkinDeco;
	/// <summary>
	/// Skin pools filled by LoadResources. The up and down pools stay null when nothing matches, so
	/// the passes test them for null; the In pools are also checked for Count.
	/// </summary>
	private List<PlatformSkin> inSkinDeco;
	/// <summary>
	/// In skins of the listOneWayDeco types, placed on squares holding one-way platforms.
	/// </summary>
	private List<PlatformSkin> inSkinOneWayDeco;
	/// <summary>
	/// The up and down pools take matching skins from every type in platformByTypeObject, not only
	/// from the types listed in listSolDeco.
	/// </summary>
	private List<PlatformSkin> downSkinDeco;

	//To Test Empty----------------------------------------------------------------------------
	private List<RuleObject> toTestEmpty;
	/// <summary>
	/// Contents a column or strip may grow into: toTestEmpty accepts only empty squares, while this
	/// list also lets the walk pass through one-way platforms.
	/// </summary>
	private List<RuleObject> toTestEmptyOneWay;

	//To Add-----------------------------------------------------------------------------------
	private List<Direction> aDirection_ToAdd_In;

	/// <summary>
	/// Column templates handed to AddDecoSkin: Right and Left plus the one specific direction of
	/// that column kind.
	/// </summary>
	private List<Direction> aDirection_ToAdd_UpCenter;
	private List<Direction> aDirection_ToAdd_UpRight;
	private List<Direction> aDirection_ToAdd_UpLeft;

	/// <summary>
	/// Single-tile templates: Up and Down carry all four sides plus their own direction, while the
	/// _Side variants carry Left, Right, one of Top or Bottom, and UpSize or DownSize.
	/// </summary>
	private List<Direction> aDirection_ToAdd_Up;
	private List<Direction> aDirection_ToAdd_Up_Side;

	private List<Direction> aDirection_ToAdd_CenterDown;
	private List<Direction> aDirection_ToAdd_DownRight;
	private List<Direction> aDirection_ToAdd_DownLeft;
	private List<Direction> aDirection_ToAdd_Down;
	private List<Direction> aDirection_ToAdd_Down_Side;

	//--------------------------------------------------------------

	private SetSquareType processedSetSquare;
	/// <summary>
	/// Skin slot being written. Helpers read this field instead of taking it as a parameter, so
	/// each branch sets it right before its helper call; skipping that step stamps squares with the
	/// previous branch's mask.
	/// </summary>
	private int maskCurrentSpecificSkin;

	//--------------------------------------------------------------
	public RulePlatformFloorDeco()
	{
		// The fixed test and direction lists are built per instance here, and nothing in this
		// class edits them afterwards.
		toTestEmpty = new List<RuleObject> ();
		toTestEmpty.Add (RuleObject.Empty);

		toTestEmptyOneWay = new List<RuleObject> ();
		toTestEmptyOneWay.Add (RuleObject.Empty);
		toTestEmptyOneWay.Add (RuleObject.PlatformOneWay);

		// In template: Direction.In plus all four sides, given to every square that receives an In
		// skin.
		aDirection_ToAdd_In = new List<Direction> ();
		aDirection_ToAdd_In.Add (Direction.In);
		aDirection_ToAdd_In.Add (Direction.Top);
		aDirection_ToAdd_In.Add (Direction.Right);
		aDirection_ToAdd_In.Add (Direction.Left);
		aDirection_ToAdd_In.Add (Direction.Bottom);

		aDirection_ToAdd_UpCenter = new List<Direction> ();
		aDirection_ToAdd_UpCenter.Add (Direction.Right);
		aDirection_ToAdd_UpCenter.Add (Direction.Left);
		aDirection_ToAdd_UpCenter.Add (Direction.UpCenter);

		aDirection_ToAdd_UpRight = new List<Direction> ();
		aDirection_ToAdd_UpRight.Add (Direction.Right);
		aDirection_ToAdd_UpRight.Add (Direction.Left);
		aDirection_ToAdd_UpRight.Add (Direction.UpRight);

		aDirection_ToAdd_UpLeft = new List<Direction> ();
		aDirection_ToAdd_UpLeft.Add (Direction.Right);
		aDirection_ToAdd_UpLeft.Add (Direction.Left);
		aDirection_ToAdd_UpLeft.Add (Direction.UpLeft);

		aDirection_ToAdd_Up = new List<Direction> ();
		aDirection_ToAdd_Up.Add (Direction.Right);
		aDirection_ToAdd_Up.Add (Direction.Left);
		aDirection_ToAdd_Up.Add (Direction.Top);
		aDirection_ToAdd_Up.Add (Direction.Bottom);
		aDirection_ToAdd_Up.Add (Direction.Up);

		aDirection_ToAdd_Up_Side = new List<Direction> ();
		aDirection_ToAdd_Up_Side.Add (Direction.Left);
		aDirection_ToAdd_Up_Side.Add (Direction.Right);
		aDirection_ToAdd_Up_Side.Add (Direction.Top);
		aDirection_ToAdd_Up_Side.Add (Direction.UpSize);

		aDirection_ToAdd_CenterDown = new List<Direction> ();
		aDirection_ToAdd_CenterDown.Add (Direction.Right);
		aDirection_ToAdd_CenterDown.Add (Direction.Left);
		aDirection_ToAdd_CenterDown.Add (Direction.DownCenter);

		aDirection_ToAdd_DownRight = new List<Direction> ();
		aDirection_ToAdd_DownRight.Add (Direction.Right);
		aDirection_ToAdd_DownRight.Add (Direction.Left);
		aDirection_ToAdd_DownRight.Add (Direction.DownRight);

		aDirection_ToAdd_DownLeft = new List<Direction> ();
		aDirection_ToAdd_DownLeft.Add (Direction.Right);
		aDirection_ToAdd_DownLeft.Add (Direction.Left);
		aDirection_ToAdd_DownLeft.Add (Direction.DownLeft);

		aDirection_ToAdd_Down = new List<Direction> ();
		aDirection_ToAdd_Down.Add (Direction.Right);
		aDirection_ToAdd_Down.Add (Direction.Left);
		aDirection_ToAdd_Down.Add (Direction.Top);
		aDirection_ToAdd_Down.Add (Direction.Bottom);
		aDirection_ToAdd_Down.Add (Direction.Down);

		aDirection_ToAdd_Down_Side = new List<Direction> ();
		aDirection_ToAdd_Down_Side.Add (Direction.Left);
		aDirection_ToAdd_Down_Side.Add (Direction.Right);
		aDirection_ToAdd_Down_Side.Add (Direction.Bottom);
		aDirection_ToAdd_Down_Side.Add (Direction.DownSize);

	}



	/// <summary>
	/// Runs the base load first, then builds the pools below from platformByTypeObject.
	/// </summary>
	public override void LoadResources()
	{
		base.LoadResources ();

		// Up and down pools are gathered only inside this block, so a null listSolDeco leaves them
		// null and disables both up and down passes.
		if(listSolDeco != null)
		{
			// Each key is visited once, so each type's matching down and up skins are appended to
			// the pools exactly once.
			foreach(var type in this.platformByTypeObject.Keys)
			{
				//Get All DOWN Platform Skin
				var tmpPlatformsSkinInDown = platformByTypeObject[type].FindAll(p => p.ContainSpecificDirections(Direction.Down, Direction.DownCenter, Direction.DownLeft, Direction.DownRight));
				if(tmpPlatformsSkinInDown != null && tmpPlatformsSkinInDown.Count > 0)
				{
					if(downSkinDeco == null)
					{
						downSkinDeco = new List<PlatformSkin>();
					}
					downSkinDeco.AddRange(tmpPlatformsSkinInDown);
				}

				//Get All UP Platform Skin
				var tmpPlatformsSkinInUp = platformByTypeObject[type].FindAll(p => p.ContainSpecificDirections(Direction.Up, Direction.UpSize,Direction.UpCenter, Direction.UpLeft, Direction.UpRight));
				if(tmpPlatformsSkinInUp != null && tmpPlatformsSkinInUp.Count > 0)
				{
					if(upSkinDeco == null)
					{
						upSkinDeco = new List<PlatformSkin>();
					}
					upSkinDeco.AddRange(tmpPlatformsSkinInUp);
				}
				//Get All In Platform Skin----------------------
				var listSolInTypeByObject = platformByTypeObject
					.Where(pair => listSolDeco.Contains(pair.Key))
						.Select(pair => pair.Value)
							.ToList ();

				// The In pool is rebuilt from scratch on every outer pass; its content depends
				// only on listSolDeco, not on the current key.
				inSkinDeco = new List<PlatformSkin> ();
				foreach (var listSkinOneTypeObject in listSolInTypeByObject) 
				{
					var tmpPlatformsSkinInPack = listSkinOneTypeObject.FindAll(p => p.ContainSpecificDirections(Direction.In));
					inSkinDeco.AddRange (tmpPlatformsSkinInPack);
				}
			}
		}

		// The one-way pool needs a non-empty list, whereas the solid block above only needs
		// listSolDeco to be non-null.
		if (listOneWayDeco != null && listOneWayDeco.Count > 0) 
		{
			//Get All In Platform Skin----------------------
			var listOneWayInTypeByObject = platformByTypeObject
				.Where(pair => listOneWayDeco.Contains(pair.Key))
					.Select(pair => pair.Value)
						.ToList ();

			inSkinOneWayDeco = new List<PlatformSkin> ();
			foreach (var listSkinOneTypeObject in listOneWayInTypeByObject) 
			{
				var tmpPlatformsSkinInPack = listSkinOneTypeObject.FindAll(p => p.ContainSpecificDirections(Direction.In));
				inSkinOneWayDeco.AddRange (tmpPlatformsSkinInPack);
			}
		}
	}

	/// <summary>
	/// Must be called before GenerateDecoration for any rule that has up or down skins.
	/// </summary>
	public void InitRuleToProcessFloor(Floor floor)
	{
		this.floor = floor;
	}

	//-------
	private PlatformSkin GetRandomPlatformSkinWithDirection(List<PlatformSkin> platformsSkin, params Direction[] dirs)
	{
		// Returns null when no skin matches; every caller treats null as "skip this branch".
		List<PlatformSkin> listSkinWithDirection = platformsSkin.FindAll (p => p.ContainSpecificDirections (dirs));

		if (listSkinWithDirection != null && listSkinWithDirection.Count > 0) 
		{
			return GetRandomPlatformSkin (listSkinWithDirection);
		}
		return null;
	}

	private PlatformSkin GetRandomPlatformSkin(List<PlatformSkin> platformsSkin)
	{
		// Callers must pass a non-empty list; the index is drawn with Count as the upper bound.
		return platformsSkin [RandomToolUtil.GenBetweenTwoValueIntExclude (0, platformsSkin.Count)];
	}

	//-------
	public void GenerateDecoration (SetSquareType setSqT)
	{
		// Stored first because every pass and helper reads processedSetSquare.
		this.processedSetSquare = setSqT;
		ProcessInDeco ();
		ProcessDownDeco ();
		ProcesseUpDeco ();
	}

	private void ProcessInDeco()
	{
		// A zero chance skips both In pools; an empty pool is skipped on its own.
		if (percentChanceIn > 0)
		{
			if (inSkinDeco != null && inSkinDeco.Count > 0)
			{
				GenInDeco (inSkinDeco, RuleObject.PlatformSolid, "Platform");
			}

			if (inSkinOneWayDeco != null && inSkinOneWayDeco.Count > 0) 
			{
				GenInDeco (inSkinOneWayDeco, RuleObject.PlatformOneWay, "Platform");
			}
		}
	}

	private void GenInDeco(List<PlatformSkin> skinDeco, RuleObject ruleObject, string nameLayer)
	{
		// The mask is set before the candidate list is built, so both the solid and one-way calls
		// stamp the In slot.
		maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections (Direction.In);
		List<SquareType> allSquareWithObject = processedSetSquare.squareTypeSetDico.Values.ToList ().FindAll (sqt => sqt.ruleObjectContains == ruleObject);

		// With two or more candidates, a count is derived from the percentage. For example, 10
		// squares at 30 give (int)(10 * 0.3) = 3, which is passed to RemoveIndexList to edit the
		// list by reference. Truncation means 3 squares at 20 give 0.
		if (allSquareWithObject.Count > 1)
		{
			//First, Search how many SquareType have all directions [depending on the percentage]
			int nbSquareMaxToRemove = (int)(allSquareWithObject.Count * (percentChanceIn/100));
			RandomToolUtil.RemoveIndexList<SquareType> (ref allSquareWithObject, nbSquareMaxToRemove);
		} 
		else if(!RandomToolUtil.CalculateRandFromPercent(percentChanceIn))
		{
			// With zero or one candidate, a single roll decides instead; on failure the list is
			// emptied and nothing is decorated.
			allSquareWithObject.Clear ();
		}

		while (allSquareWithObject.Count > 0) 
		{
			// Squares are drawn in random order and removed as they are handled; each one gets its
			// own random skin from the pool.
			int randIndexOfSqT = RandomToolUtil.GenBetweenTwoValueIntExclude (0, allSquareWithObject.Count);
			SquareType squareToAdd = allSquareWithObject [randIndexOfSqT];
			allSquareWithObject.Remove (squareToAdd);

			squareToAdd.AddDecoSkin (maskCurrentSpecificSkin, GetRandomPlatformSkin (skinDeco), aDirection_ToAdd_In, nameLayer, true);
			processedSetSquare.AddSquareTypeDeco (squareToAdd);
		}
	}

	private void ProcesseUpDeco()
	{
		// Without up skins, the whole up pass is skipped.
		if (upSkinDeco != null) 
		{
			//Left Right Connection-------------------------
			PlatformSkin tmpPlatCurrent;
			if (RandomToolUtil.CalculateRandFromPercent (percentChanceUpLeftAndRight)) 
			{
				// First looks for one skin carrying both UpLeft and UpRight, so the same skin and
				// mask serve both columns.
				tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.upSkinDeco, Direction.UpLeft, Direction.UpRight);
				if (tmpPlatCurrent != null) {
					maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections (Direction.UpLeft, Direction.UpRight);

					SquareType sqTLeftMin = processedSetSquare.GetMinLeftTop ();
					SquareType sqTRightMax = processedSetSquare.GetMaxRightTop ();

					// When the leftmost and rightmost top square are the same square, a coin flip
					// gives a column on one side only.
					if (sqTLeftMin == sqTRightMax) {
						if (RandomToolUtil.GenRandBool ()) {
							ProcessColumnDeco (tmpPlatCurrent, sqTLeftMin, Direction.Top, aDirection_ToAdd_UpLeft, Direction.Bottom, Direction.Top, toTestEmptyOneWay);
						} else {
							ProcessColumnDeco (tmpPlatCurrent, sqTRightMax, Direction.Top, aDirection_ToAdd_UpRight, Direction.Bottom, Direction.Top, toTestEmptyOneWay);
						}
					} else {
						// Up columns start one square above the anchor and climb through empty or
						// one-way squares; the first square gets Bottom and the last gets Top.
						ProcessColumnDeco (tmpPlatCurrent, sqTLeftMin, Direction.Top, aDirection_ToAdd_UpLeft, Direction.Bottom, Direction.Top, toTestEmptyOneWay);
						ProcessColumnDeco (tmpPlatCurrent, sqTRightMax, Direction.Top, aDirection_ToAdd_UpRight, Direction.Bottom, Direction.Top, toTestEmptyOneWay);
					}
				} 
				else 
				{
					// With no combined skin, separate UpRight and UpLeft skins are tried, each
					// under its own mask; either may be missing.
					tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.upSkinDeco, Direction.UpRight);
					if (tmpPlatCurrent != null)
					{
						maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.UpRight);
						SquareType sqTRightMax = processedSetSquare.GetMaxRightTop();
						ProcessColumnDeco (tmpPlatCurrent, sqTRightMax, Direction.Top, aDirection_ToAdd_UpRight, Direction.Bottom, Direction.Top, toTestEmptyOneWay);
					}

					tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.upSkinDeco, Direction.UpLeft);
					if (tmpPlatCurrent != null)
					{
						maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.UpLeft);
						SquareType sqTLeftMin = processedSetSquare.GetMinLeftTop();
						ProcessColumnDeco (tmpPlatCurrent, sqTLeftMin, Direction.Top, aDirection_ToAdd_UpLeft, Direction.Bottom, Direction.Top, toTestEmptyOneWay);
					}
				}
			}

			//Size Top-------------------------
			if (percentChanceUpSize > 0)
			{
				tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.upSkinDeco, Direction.UpSize);
				if (tmpPlatCurrent != null)
				{
					// A single roll decides for the whole top edge, not for each square.
					if(RandomToolUtil.CalculateRandFromPercent(percentChanceUpSize))
					{
						// Asks for a copy because ProcessDirSide empties the list it receives.
						List<SquareType> allTop = processedSetSquare.GetAllSquareWithDirCopy (Direction.Top);
						if (allTop != null && allTop.Count > 0) 
						{
							maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.UpSize);

							ProcessDirSide (tmpPlatCurrent, allTop, Direction.Top, aDirection_ToAdd_Up_Side, toTestEmptyOneWay);
						}
					}
				}
			}

			//Up Only-------------------------
			if (percentChanceUpOnly > 0) 
			{
				// No roll here: the percentage only sets how many squares RemoveIndexList is
				// given.
				tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.upSkinDeco, Direction.Up);
				if (tmpPlatCurrent != null)
				{
					List<SquareType> allTop = processedSetSquare.GetAllSquareWithDirCopy (Direction.Top);

					if (allTop != null && allTop.Count > 0) 
					{
						maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.Up);

						// For example, 8 top squares at 25 give (int)(8 * 0.25) = 2. Each square
						// left in the list gets an Up tile on the square above it, on the Platform
						// layer, without checking that square's content.
						int nbToRemove = (int)(allTop.Count * (this.percentChanceUpOnly/100));
						RandomToolUtil.RemoveIndexList<SquareType> (ref allTop, nbToRemove);

						ProcessDirOnly (tmpPlatCurrent, allTop, Direction.Top, aDirection_ToAdd_Up, "Platform");
					}
				}
			}

			//Center Up Connection-------------------------
			if (RandomToolUtil.CalculateRandFromPercent(percentChanceUpCenter))
			{
				tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.upSkinDeco, Direction.UpCenter);
				if (tmpPlatCurrent != null)
				{
					maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.UpCenter);
					// Connected mode anchors on the real centre and on the centre top square;
					// plain mode grows one column from the centre top square only.
					if (isUpCenterConnected) 
					{
						// The test list depends on the anchor: a solid anchor lets the column pass
						// through one-way squares, while any other anchor allows only empty ones.
						ProcessColumnDecoWithConnection (tmpPlatCurrent, processedSetSquare.centerSqT, Direction.Top, aDirection_ToAdd_UpCenter, Direction.Top, processedSetSquare.centerSqT.ruleObjectContains == RuleObject.PlatformSolid ? toTestEmptyOneWay : toTestEmpty);
						SquareType centerTop = processedSetSquare.GetCenterTop ();
						// The second connected column is built only when the centre top square
						// differs from centerSqT, so the same anchor never gets two columns.
						if (processedSetSquare.centerSqT != centerTop) 
						{
							ProcessColumnDecoWithConnection (tmpPlatCurrent, centerTop, Direction.Top, aDirection_ToAdd_UpCenter, Direction.Top, centerTop.ruleObjectContains == RuleObject.PlatformSolid ? toTestEmptyOneWay : toTestEmpty);
						}
					} 
					else 
					{
						SquareType centerTop =  processedSetSquare.GetCenterTop ();
						ProcessColumnDeco (tmpPlatCurrent, centerTop, Direction.Top, aDirection_ToAdd_UpCenter, Direction.Bottom, Direction.Top, toTestEmptyOneWay);
					}
				}
			}
		}
	}

	private void ProcessDownDeco()
	{
		// Mirrors the up pass toward Bottom: columns start with Top and end with Bottom.
		if (downSkinDeco != null) 
		{
			//Left Right Connection-------------------------
			PlatformSkin tmpPlatCurrent;
			if (RandomToolUtil.CalculateRandFromPercent (percentChanceDownLeftAndRight))
			{
				tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.downSkinDeco, Direction.DownLeft, Direction.DownRight);
				if (tmpPlatCurrent != null) 
				{
					maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections (Direction.DownLeft, Direction.DownRight);

					SquareType sqTLeftMin = processedSetSquare.GetMinLeftBottom ();
					SquareType sqTRightMax = processedSetSquare.GetMaxRightBottom ();
					// A single bottom square gets a column on one side only, chosen by coin flip.
					if (sqTLeftMin == sqTRightMax) 
					{
						if (RandomToolUtil.GenRandBool ()) 
						{
							// Combined down columns stop at any non-empty square (toTestEmpty),
							// while the separate fallback below also passes one-way squares.
							ProcessColumnDeco (tmpPlatCurrent, sqTLeftMin, Direction.Bottom, aDirection_ToAdd_DownLeft, Direction.Top, Direction.Bottom, toTestEmpty);
						} 
						else
						{
							ProcessColumnDeco (tmpPlatCurrent, sqTRightMax, Direction.Bottom, aDirection_ToAdd_DownRight, Direction.Top, Direction.Bottom, toTestEmpty);
						}
					} 
					else 
					{
						ProcessColumnDeco (tmpPlatCurrent, sqTLeftMin, Direction.Bottom, aDirection_ToAdd_DownLeft, Direction.Top, Direction.Bottom, toTestEmpty);
						ProcessColumnDeco (tmpPlatCurrent, sqTRightMax, Direction.Bottom, aDirection_ToAdd_DownRight, Direction.Top, Direction.Bottom, toTestEmpty);
					}
				} 
				else 
				{
					tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.downSkinDeco, Direction.DownRight);
					if (tmpPlatCurrent != null) 
					{
						maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.DownRight);
						SquareType sqTRightMax = processedSetSquare.GetMaxRightBottom ();
						ProcessColumnDeco (tmpPlatCurrent, sqTRightMax, Direction.Bottom, aDirection_ToAdd_DownRight, Direction.Top, Direction.Bottom, toTestEmptyOneWay);
					}

					tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.downSkinDeco, Direction.DownLeft);
					if (tmpPlatCurrent != null) 
					{
						maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.DownLeft);
						SquareType sqTLeftMin = processedSetSquare.GetMinLeftBottom ();
						ProcessColumnDeco (tmpPlatCurrent, sqTLeftMin, Direction.Bottom, aDirection_ToAdd_DownLeft, Direction.Top, Direction.Bottom, toTestEmptyOneWay);
					}
				}
			}

			//Size Down-------------------------
			if (percentChanceDownSize > 0) 
			{
				tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.downSkinDeco, Direction.DownSize);
				if (tmpPlatCurrent != null)
				{
					if(RandomToolUtil.CalculateRandFromPercent(percentChanceDownSize))
					{
						// A copy again, since ProcessDirSide consumes the list.
						List<SquareType> allBottom = processedSetSquare.GetAllSquareWithDirCopy (Direction.Bottom);
						if (allBottom != null && allBottom.Count > 0) 
						{
							maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.DownSize);
							ProcessDirSide (tmpPlatCurrent, allBottom, Direction.Bottom, aDirection_ToAdd_Down_Side, toTestEmptyOneWay);
						}
					}
				}
			}
			//Down Only-------------------------
			if (percentChanceDownOnly > 0) 
			{
				tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.downSkinDeco, Direction.Down);
				if (tmpPlatCurrent != null)
				{
					List<SquareType> allBottom = processedSetSquare.GetAllSquareWithDirCopy (Direction.Bottom);
					// Only squares whose isAccessibility is false keep a Down tile. That tile goes
					// on the PortalBackGround layer instead of Platform.
					allBottom = allBottom.FindAll (sq => sq.isAccessibility == false);

					if (allBottom != null && allBottom.Count > 0) 
					{
						maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.Down);

						int nbToRemove = (int)(allBottom.Count * (this.percentChanceDownOnly/100));
						RandomToolUtil.RemoveIndexList<SquareType> (ref allBottom, nbToRemove);
						ProcessDirOnly (tmpPlatCurrent, allBottom, Direction.Bottom, aDirection_ToAdd_Down, "PortalBackGround");
					}
				}
			}
			//Center Down Connection-------------------------
			if (RandomToolUtil.CalculateRandFromPercent(this.percentChanceDownCenter))
			{
				tmpPlatCurrent = GetRandomPlatformSkinWithDirection (this.downSkinDeco, Direction.DownCenter);
				if (tmpPlatCurrent != null)
				{
					maskCurrentSpecificSkin = PlatformSkin.GetMaskIntFromDirections(Direction.DownCenter);
					if (isDownCenterConnected)
					{
						// When centerSqT is null, an error is logged and no centre column is
						// placed.
						if (processedSetSquare.centerSqT != null) 
						{
							ProcessColumnDecoWithConnection (tmpPlatCurrent, processedSetSquare.centerSqT, 
								Direction.Bottom, aDirection_ToAdd_CenterDown, Direction.Bottom, 
								processedSetSquare.centerSqT.ruleObjectContains == RuleObject.PlatformSolid ? toTestEmptyOneWay : toTestEmpty);
							
							SquareType sqTCenterBottom = processedSetSquare.GetCenterBottom ();
							if (processedSetSquare.centerSqT != sqTCenterBottom) 
							{
								ProcessColumnDecoWithConnection (tmpPlatCurrent, sqTCenterBottom, 
									Direction.Bottom, aDirection_ToAdd_CenterDown, Direction.Bottom, 
									sqTCenterBottom.ruleObjectContains == RuleObject.PlatformSolid ? toTestEmptyOneWay : toTestEmpty);
							}
						} 
						else 
						{
							Debug.LogError ("Center Set is Null !");
						}
					} 
					else 
					{
						SquareType sqTCenterBottom = processedSetSquare.GetCenterBottom ();
						// Here the column starts at the centre bottom square, but the test list is
						// still chosen from centerSqT's content.
						ProcessColumnDeco (tmpPlatCurrent, sqTCenterBottom, Direction.Bottom, aDirection_ToAdd_CenterDown, Direction.Top, Direction.Bottom, processedSetSquare.centerSqT.ruleObjectContains == RuleObject.PlatformSolid ? toTestEmptyOneWay : toTestEmpty);
					}
				}
			}
		}
	}


	/// <summary>
	/// Decorates the neighbour one step in dir from each listed square, using the same skin and the
	/// current mask for all of them.
	/// </summary>
	private void ProcessDirOnly(PlatformSkin platformSkin, List<SquareType> allTop, Direction dir, List<Direction> directionsStart, string nameLayer = "Platform")
	{
		foreach (SquareType sqT in allTop) 
		{
			string nextTopKey = sqT.position.GetKeyFromDirection (dir, 1);
			// A null result from GetOrCreateSquareType with false means the neighbour is skipped.
			SquareType nextTopSqT = floor.SuperBlocksManager.GetOrCreateSquareType (nextTopKey, false);
			if (nextTopSqT != null)
			{
				nextTopSqT.AddDecoSkin (maskCurrentSpecificSkin, platformSkin, directionsStart, nameLayer, true);
				processedSetSquare.AddSquareTypeDeco (nextTopSqT);
			}
		}
	}

	/// <summary>
	/// Consumes allTop entirely, visiting squares left to right and decorating each neighbour in
	/// dir whose content is in toTest.
	/// </summary>
	private void ProcessDirSide(PlatformSkin platformSkin, List<SquareType> allTop, Direction dir, List<Direction> directionsStart, List<RuleObject> toTest)
	{
		while (allTop.Count > 0) 
		{
			// Takes the smallest xPosition each round; squares sharing an x are taken one per
			// round in list order. The cost grows quadratically with the list size.
			float xTopMin = allTop.Min (s => s.position.xPosition);
			SquareType crrTop = allTop.Find (sqT => sqT.position.xPosition == xTopMin);
			allTop.Remove (crrTop);

			string nextTopKey = crrTop.position.GetKeyFromDirection (dir, 1);
			SquareType nextTopSqT = floor.SuperBlocksManager.GetOrCreateSquareType (nextTopKey, false);
			if (nextTopSqT != null && toTest.Contains(nextTopSqT.ruleObjectContains))
			{
				nextTopSqT.AddDecoSkin (maskCurrentSpecificSkin, platformSkin, directionsStart, "Platform", true);
				processedSetSquare.AddSquareTypeDeco (nextTopSqT);
				// Each accepted square is also flagged through SetDecoNeedFront under the current
				// mask.
				nextTopSqT.SetDecoNeedFront (maskCurrentSpecificSkin);
			}
		}
	}


	/// <summary>
	/// Builds a column from the square next to previousUnder, stepping in dir while squares exist
	/// and hold a content listed in toTest, then marks the column's ends.
	/// </summary>
	private void ProcessColumnDeco(PlatformSkin platformSkin, SquareType previousUnder, Direction dir, List<Direction> directionsStart, 
		Direction startDir, Direction endDir, List<RuleObject> toTest)
	{
		string nextTopKey = previousUnder.position.GetKeyFromDirection (dir, 1);
		SquareType nextTopSqT = floor.SuperBlocksManager.GetOrCreateSquareType (nextTopKey, false);

		SquareType firstSqT = nextTopSqT;
		SquareType lastSqT = nextTopSqT;
		int nbLevelColumn = 0;

		// For example, with the anchor at row y, if rows y+1 to y+3 are empty and y+4 is solid,
		// the loop decorates three squares and stops, leaving nbLevelColumn = 3.
		while (nextTopSqT != null && toTest.Contains(nextTopSqT.ruleObjectContains))
		{
			// Gives each square its own copy of the template, leaving the shared field unchanged
			// whatever AddDecoSkin does with it.
			List<Direction> tmpDirectionStart = directionsStart.ToList ();
			nbLevelColumn++;
			nextTopSqT.AddDecoSkin (maskCurrentSpecificSkin, platformSkin, tmpDirectionStart, "PlatformBack", true);
			processedSetSquare.AddSquareTypeDeco (nextTopSqT);

			//Get next top
			nextTopKey = nextTopSqT.position.GetKeyFromDirection (dir, 1);
			previousUnder = nextTopSqT;

			lastSqT = nextTopSqT;
			nextTopSqT = floor.SuperBlocksManager.GetOrCreateSquareType (nextTopKey, false);
		}

		// Nothing is marked when the first neighbour already fails the test.
		if (nbLevelColumn > 0) 
		{
			// For a longer column, the first square gets startDir and the last square gets endDir
			// with startDir removed. A one-square column only gets endDir, with startDir removed.
			if (firstSqT != lastSqT)
			{
				firstSqT.AddDirectionInDecoSkin (maskCurrentSpecificSkin, startDir);
				lastSqT.AddDirectionInDecoSkin (maskCurrentSpecificSkin, endDir);
				lastSqT.RemoveDecoSkin(maskCurrentSpecificSkin, startDir);
			} 
			else
			{
				lastSqT.AddDirectionInDecoSkin (maskCurrentSpecificSkin, endDir);
				lastSqT.RemoveDecoSkin(maskCurrentSpecificSkin, startDir);
			}
		}
	}

	/// <summary>
	/// Like ProcessColumnDeco, but the column is joined to its anchor: the anchor loses dir and no
	/// start direction is added.
	/// </summary>
	private void ProcessColumnDecoWithConnection(PlatformSkin platformSkin, SquareType previousUnder, Direction dir, List<Direction> directionsStart, Direction endDir, List<RuleObject> toTest)
	{
		string nextTopKey = previousUnder.position.GetKeyFromDirection (dir, 1);
		SquareType nextTopSqT = floor.SuperBlocksManager.GetOrCreateSquareType (nextTopKey, false);

		int nbLevelColumn = 0;

		while (nextTopSqT != null && toTest.Contains(nextTopSqT.ruleObjectContains))
		{
			List<Direction> tmpDirectionStart = directionsStart.ToList ();
			if (nbLevelColumn == 0) 
			{
				// The anchor's dir is removed only once the first column square is accepted, so an
				// anchor with no room above or below keeps it.
				previousUnder.RemoveDirection (dir);
			}

			nbLevelColumn++;
			// Passes false as the last AddDecoSkin argument, unlike the other helpers, which pass
			// true.
			nextTopSqT.AddDecoSkin (maskCurrentSpecificSkin, platformSkin, tmpDirectionStart, "PlatformBack", false);
			processedSetSquare.AddSquareTypeDeco (nextTopSqT);

			//Get next top
			nextTopKey = nextTopSqT.position.GetKeyFromDirection (dir, 1);
			previousUnder = nextTopSqT;

			nextTopSqT = floor.SuperBlocksManager.GetOrCreateSquareType (nextTopKey, false);
		}

		if (nbLevelColumn > 0) 
		{
			// After the loop, previousUnder holds the last column square, and only that square
			// gets endDir.
			previousUnder.AddDirectionInDecoSkin (maskCurrentSpecificSkin, endDir);
		}
	}
}
