/*
 * Builds solid block platforms and their colliders. SetElementSkin links each new square to the
 * neighbour it grew from and lets the set work out its open faces. GenAccessibilityOnSet walks a
 * set's outer column from the reachable side and adds access squares wherever the climb would
 * exceed the reach power. ProcessSet then gives every solid face a collider, merging runs of
 * squares, before handing over to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[Serializable]
public class RulePlatformBlock : RulePlatformFloor {

	/// <summary>
	/// Collider trim in world units: it is added at the ends of merged runs and taken off the width
	/// of top colliders.
	/// </summary>
	public const float sideColl = 0.2f;

	public List<TypeRulePlatformObject> listSolSkin;

	// ====================================== INIT ======================================

	public override void OnInitRuleObject()
	{
		startRuleObject = RuleObject.PlatformSolid;
		startRuleObjects = new RuleObject[]{RuleObject.PlatformSolid};
		ruleObjects = new RuleObject[]{RuleObject.PlatformSolid};
		currentRuleObject = startRuleObject;
		// The four faces a new block may leave open; SetElementSkin removes the one facing the
		// square it grew from.
		aDirection_CurrenToAdd = new List<Direction>
		{
			Direction.Top,
			Direction.Right,
			Direction.Left,
			Direction.Bottom,
		};       
	}

	protected override void CreateCurrentSetProcessed()
	{
		base.CreateCurrentSetProcessed();
		currentSquareSet.skinSol = GetRandomSolSkin(listSolSkin);
	}

	protected override void SetElementSkin(SquareType sqT)
	{
		// Works on a copy so the shared list stays intact. E.g. growing Right removes Left, since
		// that face touches the previous square; diagonal moves remove two faces.
		var copyDir = aDirection_CurrenToAdd.ToList();

		switch (currentGenDirection) 
		{
			//Destroy the pred direction 
		case Direction.Top:				copyDir.Remove(Direction.Bottom);
										currentSquareSet.ParseSideSquareInSet(sqT, Direction.Bottom, Direction.Top);
		break;
		case Direction.Bottom:			copyDir.Remove(Direction.Top);
										currentSquareSet.ParseSideSquareInSet(sqT, Direction.Top, Direction.Bottom);
		break;
		case Direction.Right:			copyDir.Remove(Direction.Left);
										currentSquareSet.ParseSideSquareInSet(sqT, Direction.Left, Direction.Right);
		break;
		case Direction.Left:			copyDir.Remove(Direction.Right);
										currentSquareSet.ParseSideSquareInSet(sqT, Direction.Right, Direction.Left);
		break;		
		case Direction.TopRight:		copyDir.Remove(Direction.Left);
										copyDir.Remove(Direction.Bottom);
											currentSquareSet.ParseSideSquareInSet(sqT, Direction.Left, Direction.Right);
											currentSquareSet.ParseSideSquareInSet(sqT, Direction.Bottom, Direction.Top);
		break;
		case Direction.LeftTop:			copyDir.Remove(Direction.Right);
										copyDir.Remove(Direction.Bottom);
											currentSquareSet.ParseSideSquareInSet(sqT, Direction.Right, Direction.Left);
											currentSquareSet.ParseSideSquareInSet(sqT, Direction.Bottom, Direction.Top);
		break;	
		case Direction.RightBottom:		copyDir.Remove(Direction.Left);
										copyDir.Remove(Direction.Top);
											currentSquareSet.ParseSideSquareInSet(sqT, Direction.Left, Direction.Right);
											currentSquareSet.ParseSideSquareInSet(sqT, Direction.Top, Direction.Bottom);
		break;	
		case Direction.BottomLeft:		copyDir.Remove(Direction.Right);
										copyDir.Remove(Direction.Top);
											currentSquareSet.ParseSideSquareInSet(sqT, Direction.Right, Direction.Left);
											currentSquareSet.ParseSideSquareInSet(sqT, Direction.Top, Direction.Bottom);
		break;
		}
		//Calcul the direction and set the new list
		currentSquareSet.SetDirectionSquare(sqT, copyDir);    
	}

	// ====================================== PROCESS ACCESS ======================================

	protected override void GenAccessibilityOnSet(SetSquareType setSqT, bool processRight)
	{
		// Only sets with lines above or below the center line need access squares.
		if(setSqT.linesSetBottom!=null || setSqT.linesSetTop!=null)
		{
			SquareType posPrevious = processRight ? setSqT.maxRightBottomReachable : setSqT.minBottomLeftReachable;
			// Rows between the last reachable side square and the set's center. One row is taken
			// off when the set's isRight matches the side being processed.
			int currentHeightNeeded = setSqT.centerSqT.position.yPosition - posPrevious.position.yPosition;
			int currentHeight = 0;

			if(currentHeightNeeded>0 )
			{
				if((processRight)? setSqT.isRight : !setSqT.isRight)
					currentHeightNeeded--;
				
				if(setSqT.linesSetBottom!=null &&
					currentHeightNeeded>=0 &&
					currentHeightNeeded < setSqT.linesSetBottom.Count)
				{   
					// Bottom lines are walked from index currentHeightNeeded down to 0, then the
					// center line is checked, then the top lines.
					for (int i = currentHeightNeeded; i >= 0; i--) 
					{
						ProcessSideForAccessibility(setSqT.linesSetBottom[i], processRight, setSqT.powerAccessReach, ref posPrevious, ref currentHeight);	
					}
				}
			}

			if(currentHeightNeeded>=0)
			{
				ProcessSideForAccessibility(setSqT.lineCenter, processRight, setSqT.powerAccessReach, ref posPrevious, ref currentHeight);
			}

			if(setSqT.linesSetTop!=null)
			{
				// A negative height means the previous square lies above the center, so that many
				// top lines are skipped; e.g. -2 starts at linesSetTop[2].
				int indexStartTop = 0;
				if(currentHeightNeeded < 0)
					indexStartTop = -currentHeightNeeded;

				if(indexStartTop>=0 && indexStartTop < setSqT.linesSetTop.Count)
				{   for (int i = indexStartTop; i < setSqT.linesSetTop.Count; i++) 
					{
						ProcessSideForAccessibility(setSqT.linesSetTop[i], processRight, setSqT.powerAccessReach, ref posPrevious, ref currentHeight);					
					}
				}
			}
		}
	}

	protected void ProcessSideForAccessibility (LineSquareType line, bool isRight, int powerAccessReach,  ref SquareType posPrevious, ref int currentHeightNeeded)
	{
		// Only the outermost square of the line on the processed side is checked, and only solid
		// ones add to the climb count.
		SquareType sideSqT = isRight ? line.endRight : line.startLeft;

		if(sideSqT.ruleObjectContains == RuleObject.PlatformSolid)
		{   
			++currentHeightNeeded;
			// Once the count exceeds powerAccessReach, an access square is placed one column
			// outside the line and the count restarts at 0. E.g. with power 2, the third counted
			// solid row triggers it.
			if(powerAccessReach < currentHeightNeeded)
			{
				//Place a need accessibility where there is no square or pic
				IntPosition posAdded = sideSqT.position.GetCopyWithAdd(isRight ? 1 : -1, 0);
				currentGenDirection = isRight ? Direction.Right : Direction.Left;
				currentHeightNeeded = 0;


				//Dont put in pic and don't put in place is there is a floor to avoid square in lava
				var keyTop = posAdded.GetKeyFromDirection(Direction.Top, 1);
				// Skipped when the square above the new position is already floor (Sol).
				if(! floor.Plaforms.IsSquareType(Sprite_Dico.Sol, keyTop))
				{
					SetElement(posAdded, ACCESS_IN_SET_debugColor, true);
				}
				else
				{
					Debug.LogWarning("TODO Correct ProcessSide (probleme avec les min et max des sets) : "+keyTop);
				}
			}
			posPrevious = sideSqT;
		}
	}

	// ======================= SUPER MAJ ! =======================

    public override void ProcessSet(SetSquareType setSqT)
    {
		//To process event only when top
		var evtBack = OnProcessTrap;

		// =================================== PROCESS PHYSICS ===================================   
		ProcessPhysics(setSqT, Direction.Top);
		ProcessPhysics(setSqT, Direction.Bottom);

		// OnProcessTrap stays set for the top and bottom passes only. It is cleared for the side
		// passes and restored before the base call.
		OnProcessTrap = null;

		ProcessPhysics(setSqT, Direction.Left);
		ProcessPhysics(setSqT, Direction.Right);

		//Put back
		OnProcessTrap = evtBack;

		base.ProcessSet(setSqT);
        
    }

	private void ProcessPhysics(SetSquareType setSqT, Direction dir)
	{		
		// Takes a copy of the solid squares with a face in dir. The loop ends only when
		// ProcessPhysicsDir, which receives the list by ref, has emptied it.
		List<SquareType> sqTs = setSqT.GetAllSquareWithDirAndRuleObjectCopy(dir, RuleObject.PlatformSolid);
		if(sqTs != null && sqTs.Count > 0)
		{
			float extend = 0;

			bool goTop = dir == Direction.Top || dir == Direction.Bottom;

			while(sqTs.Count > 0)
			{
				float extendCalOffset = 0;

				var sqT = ProcessPhysicsDir(dir, setSqT, ref sqTs, ref extend, goTop);

				// Key of the neighbour before the run: one column left for Top and Bottom, one row
				// down for Left and Right. A solid neighbour still closed on that face lengthens
				// the collider by sideColl and shifts it back by the same amount.
				var startPos = goTop ? sqT.position.xPosition - 1 : sqT.position.xPosition;
				var endPos = goTop ? sqT.position.yPosition : sqT.position.yPosition - 1;
				var needKey = IntPosition.GetKeyFromPosition(startPos, endPos);

				{   
					if(setSqT.squareTypeSetDico.ContainsKey(needKey) && setSqT.squareTypeSetDico[needKey].ruleObjectContains == RuleObject.PlatformSolid && !setSqT.squareTypeSetDico[needKey].directionIsEmpty.Contains(dir))
					{
						extend += sideColl;
						extendCalOffset -= sideColl;
					}
				}
				{   startPos = goTop ? sqT.position.xPosition + (int)extend : sqT.position.xPosition;
					endPos = goTop ? sqT.position.yPosition : sqT.position.yPosition + (int)extend;
					needKey = IntPosition.GetKeyFromPosition(startPos, endPos);
					if(setSqT.squareTypeSetDico.ContainsKey(needKey) && setSqT.squareTypeSetDico[needKey].ruleObjectContains == RuleObject.PlatformSolid && !setSqT.squareTypeSetDico[needKey].directionIsEmpty.Contains(dir))
					{
						extend += sideColl;
					}
				}					


				// Top and bottom colliders get one more sideColl of length and a 0.1 shift back.
				if(goTop)
					extend += sideColl;

				if(goTop)
					extendCalOffset -= 0.1f;

				SetSolidCollider(sqT.originSquare, dir, extend, extendCalOffset);

				// Effects fire only for top faces and receive the final length.
				if(OnProcessEffect != null && dir == Direction.Top)
				{
					OnProcessEffect(sqT, extend);
				}

			}
		}
	}

	/// <summary>
	/// Adds a thin collider on one face of a square. The offset (width/2)-0.5 starts the collider
	/// half a unit before the square's center and stretches it across width units. E.g. Top with
	/// width 3 and offSet -0.1 gives offsetX 0.9, offsetY 0.3 and a size of 2.8 by 0.4.
	/// </summary>
	public static void SetSolidCollider(GameObject squareGO, Direction dir, float width = 1, float offSet = 0)
	{
		float offsetX = 0f;
		float offsetY = 0f;

		float heigth = 1.0f;
		float widith = 1.0f;

		float heigthDefault = 0.4f;


		switch (dir) {
		case Direction.Top:		offsetX = (width/2f)-0.5f+offSet;
								offsetY = 0.3f;
								heigth = heigthDefault;
								widith = width - sideColl;
		break;
		case Direction.Bottom:	offsetX = (width/2f)-0.5f+offSet;
								offsetY = -0.3f;
								heigth = heigthDefault;
								widith = width - 0.4f;
		break;
		case Direction.Right:	offsetX = 0.3f;
								offsetY = (width/2f)-0.5f+offSet;
								widith = heigthDefault;
								heigth = width;
		break;
		case Direction.Left:	offsetX = -0.3f;
								offsetY = (width/2f)-0.5f+offSet;
								widith = heigthDefault;
								heigth = width;
		break;
		}

		// Top faces go on the Ground layer, all other faces on GroundWall.
		int layer = dir != Direction.Top ? LayerMask.NameToLayer("GroundWall") : LayerMask.NameToLayer("Ground");
        
		GameObject colSolidGO = SquareUtil.CreateCollider(squareGO, widith, heigth, layer, offsetX, offsetY);

		SquareUtil.AddNoFrictionSideEffector(colSolidGO);
       
	}
}
