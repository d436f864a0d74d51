using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handle Base Zone Data of Level, generate by For Level Generation
/// </summary>
public class BaseZone
{
	#region VARIABLES
	/// <summary>
	/// Nbr Of Key we the Account All ready have taking, for Generation in SB with key bloc
	/// </summary>
	private int nbrPowerKey;
	/// <summary>
	/// Nbr of Super Bloc we must have a Key in it for have acces of Base Zone !
	/// </summary>
	private int nbrPowerKeyTotal;
	/// <summary>
	/// Index x of SB where there's blocs with key in SB
	/// </summary>
	private List<int> indexSuperBlockWithKey;
	/// <summary>
	/// Index bloc list of blc with Merge acces in
	/// </summary>
	private List<Block> listAccessZoneBlock;
	/// <summary>
	/// WHen Generate Block, index y of Base Zone
	/// </summary>
	private int indexYFloor;
	/// <summary>
	/// List of Square Set obligatory, for acces to Bas Zone (ex: Bear Monster for change direction)
	/// </summary>
	private List<SetSquareType> listAcessSetSquare;
	#endregion VARIABLES

	#region CONSTRUCTOR
	/// <summary>
	/// Only the collected key count is set here. The total key count and the floor index stay 0
	/// until their setters are called.
	/// </summary>
	public BaseZone(int nbrPowerKey)
	{
		// AddNbrPowerKey adds to this value with no bound, so a negative argument lowers it.
		this.nbrPowerKey = nbrPowerKey;
		// The getters hand these lists out by reference, so callers that add to them change this
		// zone's state directly.
		this.indexSuperBlockWithKey = new List<int>();
		this.listAccessZoneBlock = new List<Block>();
		this.listAcessSetSquare = new List<SetSquareType>();
	}
	#endregion CONSTRUCTOR

	#region GETTERS
	/// <summary>
	/// Return Nbr Of Key we the Account All ready have taking, for Generation in SB with key bloc
	/// </summary>
	/// <returns></returns>
	public int GetNbrPowerKey() { return this.nbrPowerKey; }
	/// <summary>
	/// Return Nbr of Bloc with Key in Last SB Where Power Key was located
	/// </summary>
	/// <returns></returns>
	public int GetTotalPowerKey() { return this.nbrPowerKeyTotal; }
	/// <summary>
	/// Return list Index x of SB where there's blocs with key in SB
	/// </summary>
	/// <returns></returns>
	public List<int> GetIndexSBWithPowerKey() { return this.indexSuperBlockWithKey; }
	/// <summary>
	/// Return Index bloc list of blc with Merge acces in
	/// </summary>
	/// <returns></returns>
	public List<Block> GetAccessZoneBlock() { return this.listAccessZoneBlock; }
	#endregion GETTERS

	#region SETTERS
	/// <summary>
	/// Set Nbr of Bloc with Key in Last SB Where Power Key was located
	/// </summary>
	/// <returns></returns>
	public void SetTotalPowerKey(int totalPWKey) { this.nbrPowerKeyTotal = totalPWKey; }
	/// <summary>
	/// Return Get y of Base Zone
	/// </summary>
	/// <returns></returns>
	public int GetIndexYFloor() { return this.indexYFloor; }
	/// <summary>
	/// Set y of Base Zone
	/// </summary>
	/// <returns></returns>
	public void SetIndexYFloor(int index) { this.indexYFloor = index; }

	/// <summary>
	/// Add Power key we the User have
	/// </summary>
	public void AddNbrPowerKey(int addNbr) { this.nbrPowerKey += addNbr; }
	/// <summary>
	/// Add index Super Block (x) where Bloc Base Zone Was Gererated with key bloc
	/// </summary>
	public void AddIndexSuperBlock(int index)
	{
		// Duplicates are ignored, so each super block index appears at most once.
		if (!this.indexSuperBlockWithKey.Contains(index))
			this.indexSuperBlockWithKey.Add(index);
	}
	/// <summary>
	/// Return True if Base Block Generation have created elements in Super Block
	/// </summary>
	/// <param name="indexSBChoosen"></param>
	/// <returns></returns>
	public bool IsContainsSBWithPowerKey(int indexSBChoosen) { return this.indexSuperBlockWithKey.Contains(indexSBChoosen); }
	/// <summary>
	/// Set List of Bloc Base Zone create an access to Other Bloc in Level
	/// </summary>
	/// <param name="listAccessZoneBlock"></param>
	public void SetAccessZoneBlock(List<Block> listAccessZoneBlock) { this.listAccessZoneBlock = listAccessZoneBlock; }
	/// <summary>
	/// Add Bloc Base Zone create an access to Other Bloc in Level
	/// </summary>
	/// <param name="listAccessZoneBlock"></param>
	public void AddAccessZoneBlock(Block newAccessBlock)
	{
		// After SetAccessZoneBlock this is the caller's own list, so adding here changes that list
		// too. Entries already present by List.Contains equality are skipped.
		if (!this.listAccessZoneBlock.Contains(newAccessBlock))
			this.listAccessZoneBlock.Add(newAccessBlock);
	}
	/// <summary>
	/// Add Square Set element create an access to Other Bloc in Level consider block as validate for have acces
	/// </summary>
	public void AddAccessSetSquare(SetSquareType newSetSquare)
	{
		// Duplicate set types are skipped, so each required type is listed once.
		if (!this.listAcessSetSquare.Contains(newSetSquare))
			this.listAcessSetSquare.Add(newSetSquare);
	}
	/// <summary>
	/// Return List of Square Set obligatory, for acces to Bas Zone (ex: Bear Monster for change direction)
	/// </summary>
	/// <returns></returns>
	public List<SetSquareType> GetSquareSetAcess() { return this.listAcessSetSquare; }
	#endregion SETTERS
}
