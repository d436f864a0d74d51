using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BLOCK CLASS
/// Use for manage Level data generation of places of elements
/// </summary>
public class Block : AbstractBlock
{
	/// <summary>
	/// Max Height of Block (also <= to Super Block Height)
	/// </summary>
	public const int MAX_HEIGHT_BLOCK = 3;

	#region VARIABLES
	/// <summary>
	/// Index of Block in X
	/// </summary>
	public int indexXBloc;
	/// <summary>
	/// Index of Block in Y
	/// </summary>
	public int indexYBloc;
	/// <summary>
	/// Index of SuperBlock in Y, because echo is SB can have different height
	/// </summary>
	public int indexYSuperBLocks;
	/// <summary>
	/// Floor block Index of X
	/// </summary>
	public int floorBlockIndexX;
	/// <summary>
	/// Floor block Index of Y
	/// </summary>
	public int floorBlockIndexY;
	/// <summary>
	/// Position Floor Y
	/// </summary>
	public IntPosition positionFloorB;
	/// <summary>
	/// Bloc height
	/// </summary>
	public int height;
	/// <summary>
	/// Bloc width
	/// </summary>
	public int width;
	/// <summary>
	/// Bloc is at Last Left bloc in Bloc Level
	/// </summary>
	private bool isLastLeftBlocks;
	/// <summary>
	/// Bloc is at Last Right bloc in Bloc Level
	/// </summary>
	private bool isLastRightBlocks;
	/// <summary>
	/// Bloc is at Last Top bloc in Bloc Level
	/// </summary>
	private bool isLastTopBlocks;
	/// <summary>
	/// List of string key place
	/// </summary>
	private List<string> placesKey = new List<string>();
	/// <summary>
	/// Mult weight Bloc
	/// </summary>
	public float MULT_WEIGHT = 1f;
	/// <summary>
	/// Dictionary of list of places in Bloc with available state by Rule Object type (bool)
	/// </summary>
	private Dictionary<RuleObject, List<bool>> dicoPlaces = new Dictionary<RuleObject, List<bool>>();
	#endregion VARIABLES

	#region CONST & CONSTRUCTOR
	/// <summary>
	/// Builds the block's place grid row by row, bottom row first. Place index i is column i %
	/// width and row i / width.
	/// </summary>
	public Block(int indexX, int indexY, int indexYSuperBLocks, bool isLocked, int height, bool isLastLeftBlocks, bool isLastRightBlocks, bool isLastTopBlocks = false, float multWeight = 1)
	{
		this.indexXBloc = indexX;
		this.indexYBloc = indexY;
		this.floorBlockIndexX = this.indexXBloc * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
		// Rows advance by MAX_HEIGHT_BLOCK per block and by 6 per super block, whatever the actual
		// height. For example, indexYBloc 1 in super block 2 gives 1*3 + 2*6 = 15.
		this.floorBlockIndexY = this.indexYBloc * MAX_HEIGHT_BLOCK + indexYSuperBLocks * 6;
		this.positionFloorB = IntPosition.GetIntPositionFromPosition(this.floorBlockIndexX, this.floorBlockIndexY);
		this.indexYSuperBLocks = indexYSuperBLocks;
		this.width = LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
		this.height = height;
		this.MULT_WEIGHT = multWeight;
		this.isLastLeftBlocks = isLastLeftBlocks;
		this.isLastRightBlocks = isLastRightBlocks;
		this.isLastTopBlocks = isLastTopBlocks;
		// Indices, width, height and edge flags must already be assigned here, because the place
		// setup below reads all of them.
		InitializeData();
		if (!isLocked)
			InitUnlockedProperties();
		else
			InitAsLock();
	}
	#endregion CONST & CONSTRUCTOR


	/// <summary>
	/// Static and writable, it is read each time an unlocked block is built. Changing it affects
	/// only blocks constructed afterwards.
	/// </summary>
	public static float CURRENT_DIFF_MIN = 1f;
	/// <summary>
	/// Fills only the place keys, so dicoPlaces stays empty. SetPlaceValid does nothing,
	/// IsValidPlace returns false and ForcePlaceNotValid returns false for every rule object.
	/// </summary>
	private void InitAsLock()
	{
		int index = 0;
		for (int i = 0; i < this.height; i++)
			for (int j = 0; j < this.width; j++)
			{
				placesKey.Add(GetPlacesKeyPos(index));
				index++;
			}
	}
	private void InitUnlockedProperties()
	{
		int index = 0;

		// On the top block the highest row forbids enemies and platforms but still allows loot.
		if (!this.isLastTopBlocks)
			for (int i = 0; i < this.height; i++)
				SetLinePlace(ref index);
		else
			for (int i = 0; i < this.height; i++)
			{
				bool enemyValue = i != this.height - 1;
				bool platformValue = enemyValue;
				SetLinePlace(ref index, true, platformValue);
			}

		// The allowed count for each rule object starts at the number of true places just built.
		this.SetNbrPlaceAllow(RuleObject.EnemySol, dicoPlaces[RuleObject.EnemySol].FindAll(p => p == true).Count, true);
		this.SetNbrPlaceAllow(RuleObject.EnemyAir, dicoPlaces[RuleObject.EnemyAir].FindAll(p => p == true).Count, true);
		this.SetNbrPlaceAllow(RuleObject.PlatformSolid, dicoPlaces[RuleObject.PlatformSolid].FindAll(p => p == true).Count, true);
		this.SetNbrPlaceAllow(RuleObject.PlatformOneWay, dicoPlaces[RuleObject.PlatformOneWay].FindAll(p => p == true).Count, true);
		this.SetNbrPlaceAllow(RuleObject.PlatformMove, dicoPlaces[RuleObject.PlatformMove].FindAll(p => p == true).Count, true);
		this.SetNbrPlaceAllow(RuleObject.Loot, dicoPlaces[RuleObject.Loot].FindAll(p => p == true).Count, true);

		SetWeightBlock(RuleObject.EnemySol, Block.CURRENT_DIFF_MIN);
		SetWeightBlock(RuleObject.EnemyAir, Block.CURRENT_DIFF_MIN);
		SetWeightBlock(RuleObject.PlatformSolid, Block.CURRENT_DIFF_MIN);
		SetWeightBlock(RuleObject.PlatformOneWay, Block.CURRENT_DIFF_MIN);
		SetWeightBlock(RuleObject.PlatformMove, Block.CURRENT_DIFF_MIN);
		SetWeightBlock(RuleObject.Loot, Block.CURRENT_DIFF_MIN);
	}

	#region DICO PLACES
	/// <summary>
	/// Unlock boolean at specific place of specific object
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <param name="indexPosBlock"></param>
	public void SetPlaceValid(RuleObject ruleObject, int indexPosBlock)
	{
		// Out-of-range indices and unknown rule objects are ignored. A place that is already true
		// still adds one to the count and to the weight.
		if (this.dicoPlaces.ContainsKey(ruleObject))
		{
			if (this.dicoPlaces[ruleObject].Count > indexPosBlock)
			{
				this.dicoPlaces[ruleObject][indexPosBlock] = true;
				AddWeight(ruleObject, 1f);
				dicoLocked[ruleObject] = false;
				dicoNbrPlaceAllow[ruleObject] += 1;
			}
		}
	}

	/// <summary>
	/// Set Line By Line (X to X + nbr, nbr is equal to width)
	/// </summary>
	/// <param name="index"></param>
	/// <param name="lineEnemyValue"></param>
	/// <param name="linePlatformValue"></param>
	private void SetLinePlace(ref int index, bool lineEnemyValue = true, bool linePlatformValue = true)
	{
		for (int j = 0; j < this.width; j++)
		{
			// The outer column of the leftmost or rightmost block forbids every rule object, loot
			// included.
			if ((this.isLastLeftBlocks && j == 0) || (this.isLastRightBlocks && j == this.width - 1))
			{
				AddPlace(RuleObject.EnemySol, false);
				AddPlace(RuleObject.EnemyAir, false);
				AddPlace(RuleObject.PlatformSolid, false);
				AddPlace(RuleObject.PlatformOneWay, false);
				AddPlace(RuleObject.PlatformMove, false);
				AddPlace(RuleObject.Loot, false);
			}
			else
			{
				AddPlace(RuleObject.EnemySol, lineEnemyValue);
				AddPlace(RuleObject.EnemyAir, lineEnemyValue);
				AddPlace(RuleObject.PlatformSolid, linePlatformValue);
				AddPlace(RuleObject.PlatformOneWay, linePlatformValue);
				AddPlace(RuleObject.PlatformMove, linePlatformValue);
				AddPlace(RuleObject.Loot, true);
			}
			// The key is appended in the same step as the six place flags, so placesKey[i] and
			// dicoPlaces[r][i] always refer to the same square.
			this.placesKey.Add(this.GetPlacesKeyPos(index));
			index++;
		}
	}

	/// <summary>
	/// Add new possible place at specific rule object type
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <param name="value"></param>
	private void AddPlace(RuleObject ruleObject, bool value)
	{
		if (!this.dicoPlaces.ContainsKey(ruleObject))
		{
			this.dicoPlaces.Add(ruleObject, new List<bool>());
		}
		this.dicoPlaces[ruleObject].Add(value);
	}

	/// <summary>
	/// Return Floor Key for a Bloc of Level bloc place position
	/// </summary>
	/// <param name="indexPlace"></param>
	/// <returns></returns>
	public string GetPlacesKeyPos(int indexPlace)
	{
		// For example, with a width of 4 and indexPlace 6, the result is column 2 and row 1 from
		// the block's floor origin.
		int posX = (this.indexXBloc * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL) + (indexPlace % this.width);
		int posY = (this.indexYBloc * MAX_HEIGHT_BLOCK) + (this.indexYSuperBLocks * 6) + (indexPlace / this.width);
		return IntPosition.GetKeyFromPosition(posX, posY);
	}

	/// <summary>
	/// Return Index place key true of false in list "placesKey"
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public int GetIndexPlace(string key)
	{
		if (this.placesKey.Contains(key))
			return this.placesKey.IndexOf(key);
		return -1;
	}

	/// <summary>
	/// Return true if a front of index place in dictionary is valid
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <param name="indexPlace"></param>
	/// <returns></returns>
	public bool IsValidPlace(RuleObject ruleObject, int indexPlace)
	{
		return this.dicoPlaces.ContainsKey(ruleObject) && indexPlace < this.dicoPlaces[ruleObject].Count && this.dicoPlaces[ruleObject][indexPlace] == true;
	}

	/// <summary>
	/// Return number of place at Total place spectic rule Object type (true and false)
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <returns></returns>
	public int GetNbrTotalPlace(RuleObject ruleObject)
	{
		return this.dicoPlaces.ContainsKey(ruleObject) ? this.dicoPlaces[ruleObject].Count : 0;
	}

	/// <summary>
	/// Return number of place at true at specific dictionary of specific RuleObject
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <returns></returns>
	private int GetNbrPlacesAvailable(RuleObject ruleObject)
	{
		// A locked rule object reports 0 even when true places remain. The SkipLock variant below
		// counts them anyway.
		return !dicoLocked[ruleObject] && this.dicoPlaces.ContainsKey(ruleObject) ? this.dicoPlaces[ruleObject].FindAll(isAvailable => isAvailable == true).Count : 0;
	}

	/// <summary>
	/// Return number of place at true at specific dictionary of specific RuleObject (Ignore lock place !)
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <returns></returns>
	private int GetNbrPlacesAvailableSkipLock(RuleObject ruleObject)
	{
		return this.dicoPlaces.ContainsKey(ruleObject) ? this.dicoPlaces[ruleObject].FindAll(isAvailable => isAvailable == true).Count : 0;
	}

	/// <summary>
	/// Return new IntPosition place validate, if not find return null
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <returns></returns>
	public IntPosition GetRandomPlace(RuleObject ruleObject)
	{
		IntPosition rResult = null;

		// Returns null and locks the rule object when no place is allowed or none is found. The
		// chosen place stays valid until the caller clears it, for example through
		// ForcePlaceNotValid.
		if (dicoNbrPlaceAllow[ruleObject] > 0)
		{
			// The returned index is used directly into placesKey, which relies on both lists being
			// built in step.
			int indexChoosenPlace = RandomToolUtil.CalculateIndexFromListBool(this.dicoPlaces[ruleObject]);
			if (indexChoosenPlace != -1)
				rResult = IntPosition.GetIntPositionFromKey(this.placesKey[indexChoosenPlace]);
			else
			{
				this.dicoLocked[ruleObject] = true;
				Debug.LogError("ChooseBlockPlace " + ruleObject.ToString() + " PLUS DE PLACES !");
			}
		}
		else //Can not have more place to creat new rule object in bloc
			this.dicoLocked[ruleObject] = true;

		return rResult;
	}

	/// <summary>
	/// Return bolean for know if a place is valid for specific RuleObject and unlockd all object in Bloc with same place not valid
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <param name="indexChoosenPlace"></param>
	/// <param name="ruleObjectsOther"></param>
	/// <returns></returns>
	public bool ForcePlaceNotValid(RuleObject ruleObject, int indexChoosenPlace, params RuleObject[] ruleObjectsOther)
	{
		// Returns false when the place is already invalid. With no extra rule objects, the
		// conflict table in UpdateOtherPlace decides which other objects lose this square.
		// Otherwise only the listed objects lose it, and the origin object is skipped.
		if (this.dicoPlaces.ContainsKey(ruleObject) && this.dicoPlaces[ruleObject][indexChoosenPlace] == true)
		{
			UpdatePlace(indexChoosenPlace, -1, ruleObject);
			if (ruleObjectsOther.Length == 0)
				UpdateOtherPlace(ruleObject, indexChoosenPlace, -1);
			else
				UpdatePlace(ruleObject, indexChoosenPlace, -1, ruleObjectsOther);
			return true;
		}
		return false;
	}

	public void LockLineSquare(int lineSquareToLock, RuleObject typeObject)
	{
		if (lineSquareToLock < this.height)
		{
			// Passing typeObject as the only extra means the conflict table is bypassed, so only
			// typeObject loses the squares of that row.
			int index = lineSquareToLock * this.width;
			for (int indexSquare = index; indexSquare < index + this.width; indexSquare++)
				ForcePlaceNotValid(typeObject, indexSquare, typeObject);
		}
	}

	public void SetLockPlaces(RuleObject typeObject, bool v)
	{
		// As in LockLineSquare, only typeObject is cleared, over every square of the block.
		for (int i = 0; i < this.height; i++)
			for (int j = 0; j < this.width; j++)
				ForcePlaceNotValid(typeObject, i * this.width + j, typeObject);
	}

	/// <summary>
	/// Update other Rule placement by place of ruleObject
	/// </summary>
	/// <param name="ruleObject"></param>
	/// <param name="indePlace"></param>
	/// <param name="addValue"></param>
	private void UpdateOtherPlace(RuleObject ruleObject, int indePlace, int addValue)
	{
		// PlatformSolid takes the square from all five other types. Each other type takes it from
		// PlatformSolid and, except loot, from its sibling: the other enemy type or the other
		// non-solid platform. Rule objects not listed here clear nothing.
		switch (ruleObject)
		{
			case RuleObject.Loot: UpdatePlace(indePlace, addValue, RuleObject.PlatformSolid); break;
			case RuleObject.EnemySol: UpdatePlace(indePlace, addValue, RuleObject.PlatformSolid); UpdatePlace(indePlace, addValue, RuleObject.EnemyAir); break;
			case RuleObject.EnemyAir: UpdatePlace(indePlace, addValue, RuleObject.PlatformSolid); UpdatePlace(indePlace, addValue, RuleObject.EnemySol); break;
			case RuleObject.PlatformOneWay: UpdatePlace(indePlace, addValue, RuleObject.PlatformMove); UpdatePlace(indePlace, addValue, RuleObject.PlatformSolid); break;
			case RuleObject.PlatformMove: UpdatePlace(indePlace, addValue, RuleObject.PlatformOneWay); UpdatePlace(indePlace, addValue, RuleObject.PlatformSolid); break;
			case RuleObject.PlatformSolid: UpdatePlace(indePlace, addValue, RuleObject.EnemySol); UpdatePlace(indePlace, addValue, RuleObject.EnemyAir); UpdatePlace(indePlace, addValue, RuleObject.PlatformOneWay); UpdatePlace(indePlace, addValue, RuleObject.PlatformMove); UpdatePlace(indePlace, addValue, RuleObject.Loot); break;
		}
	}

	/// <summary>
	///	Update Place for all RudeObject in param and not originRuleObject
	/// </summary>
	/// <param name="originRuleObject"></param>
	/// <param name="indePlace"></param>
	/// <param name="addValue"></param>
	/// <param name="ruleTypes"></param>
	private void UpdatePlace(RuleObject originRuleObject, int indePlace, int addValue, params RuleObject[] ruleTypes)
	{
		foreach (RuleObject rO in ruleTypes)
		{
			if (rO != originRuleObject)
			{
				UpdatePlace(indePlace, addValue, rO);
			}
		}
	}

	/// <summary>
	/// Update a place by substract or accept index of house place
	/// </summary>
	/// <param name="indePlace"></param>
	/// <param name="addValue"></param>
	/// <param name="ruleObject"></param>
	private void UpdatePlace(int indePlace, int addValue, RuleObject ruleObject)
	{
		// Acts only on a true place, so clearing the same square twice lowers the allowed count
		// once. The rule object must already have a place list, or the indexer throws
		// KeyNotFoundException.
		if (this.dicoPlaces[ruleObject][indePlace] == true)
		{
			this.UpdateNbrPlaceAllow(ruleObject, addValue);
			this.dicoPlaces[ruleObject][indePlace] = false;
			UpdateLock(ruleObject);
		}
	}
	#endregion DICO PLACES

	public int GetNbrPlaceAtTrue(RuleObject ruleObject)
	{
		return this.dicoPlaces.ContainsKey(ruleObject) ? this.dicoPlaces[ruleObject].FindAll(p => p == true).Count : 0;
	}

	#region DEBUG DISPLAY
	/// <summary>
	/// Debug Disply
	/// </summary>
	/// <param name="debugGoCat"></param>
	/// <param name="ruleObject"></param>
	/// <param name="floor"></param>
	/// <param name="colorDebug"></param>
	public void DebugDisplay(DebugLogGo debugGoCat, RuleObject ruleObject, Floor floor, Color colorDebug)
	{
		colorDebug = IsLock(ruleObject) ? Color.black : colorDebug;
		int width = 0;
		// The square at row height/2 and column width/2 shows the allowed count and weight. For a
		// height of 3 that is row 1.
		int halfH = this.height / 2;
		int halfW = this.width / 2;
		int indexPlace = 0;
		string txt = string.Empty;
		for (int i = this.floorBlockIndexY; i < this.floorBlockIndexY + this.height; i++)
		{
			int j = 0;
			for (int ii = this.floorBlockIndexX; ii < this.floorBlockIndexX + this.width; ii++)
			{
				Color colorB = this.dicoPlaces.ContainsKey(ruleObject) && indexPlace < this.dicoPlaces[ruleObject].Count && this.dicoPlaces[ruleObject][indexPlace] == true ? colorDebug : Color.black;
				// The local width counts rows, not columns.
				if ((width == halfH) && (j == halfW))
				{
					txt = "NPA " + this.dicoNbrPlaceAllow[ruleObject] + ":W " + GetWeight(ruleObject);
					Logger.DisplayDebugColorSquare(debugGoCat, floor, IntPosition.GetIntPositionFromPosition(ii, i), colorB, 1f, 1f, txt, 0.25f);
				}
				else
				{
					txt = "KEY: " + (this.placesKey.Count > indexPlace ? this.placesKey[indexPlace] : "...");
					Logger.DisplayDebugColorSquare(debugGoCat, floor, IntPosition.GetIntPositionFromPosition(ii, i), colorB, 1f, 1f, txt, 0.1f);
				}

				j++;
				indexPlace++;
			}
			width++;
		}
	}
	#endregion DEBUG DISPLAY
}
