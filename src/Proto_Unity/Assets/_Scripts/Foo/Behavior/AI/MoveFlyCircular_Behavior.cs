/*
 * Moves a flier around a ring of four trajectory keys around its start tile, using quarter curves.
 * CreateDefaultMove builds the ring, shifted by any offset from SetToAddAtStart, and starts at the
 * Top key. GetNextPositionToReach finds the next key diagonally from the current one and sets a
 * control point. UpdateCurrentMove follows the curve until the lerp passes 1, then asks for the
 * next key.
 */
using System.Collections.Generic;
using UnityEngine;
public class MoveFlyCircular_Behavior : Move_Behavior1
{

	private Vector2 startPoint;
	private Vector2 intermediaryPoint;
	private Vector2 endPoint;

	private Vector2 toAddAtStart = Vector2.zero;

	protected override void CreateDefaultMove()
	{

		List<IntPosition> list = new List<IntPosition>();
		Vector2 posOrigin = transform.position;
		posOrigin += this.toAddAtStart;
		IntPosition intPosOri = IntPosition.GetIntPositionFromVector2(posOrigin);

		IntPosition intPos = intPosOri.GetCopyFromDirection(Direction.Top); 
		list.Add(intPos);
		list.Add(intPosOri.GetCopyFromDirection(Direction.Right));
		list.Add(intPosOri.GetCopyFromDirection(Direction.Left));
		list.Add(intPosOri.GetCopyFromDirection(Direction.Bottom));

		this.transform.position = intPos.GetPositionAsVector3();
		this.CreateTrajectory(list, intPos, true);
	}

	public void SetToAddAtStart(Vector2 toAdd){
		this.toAddAtStart = toAdd;
	}

	protected override void GetNextPositionToReach(float mult = 1)
	{
		IntPosition intPosition = GetPos(currentPosKey);
		// The key straight along dir is expected to be absent. Moving sideways, the diagonals
		// (dir.x, +1) and (dir.x, -1) are tried, and travel turns vertical toward whichever one is
		// picked.
		string possibleKey = intPosition.GetKeyWithAdd(dir);

		if(!dicoTrajectory.ContainsKey(possibleKey)){

			if(dir.x != 0){
				string nextPos1 = intPosition.GetKeyWithAdd((int)dir.x, 1);
				string nextPos2 = intPosition.GetKeyWithAdd((int)dir.x, -1);
				possibleKey = SetNewPosCircular(nextPos1,nextPos2);
				if(possibleKey == nextPos1){
					dir = Vector2.up;
				}else{
					dir = Vector2.down;
				}
			}else if(dir.y != 0){
				string nextPos1 = intPosition.GetKeyWithAdd(1, (int)dir.y);
				string nextPos2 = intPosition.GetKeyWithAdd(-1, (int)dir.y);
				possibleKey = SetNewPosCircular(nextPos1,nextPos2);
				if(possibleKey == nextPos1){
					dir = Vector2.right;
				}else{
					dir = Vector2.left;
				}
			}

			currentPosKey = possibleKey;
			this.startPoint = intPosition.GetPositionAsVector3();
			endPoint = GetPos(possibleKey).GetPositionAsVector3();
			// The control point takes x from the end that is reached moving horizontally and y
			// from the other. From key (0,1) moving right, with (1,0) present and (1,2) absent,
			// dir turns down and the control point is (1,1).
			if(dir.x != 0){
				intermediaryPoint.x = this.startPoint.x;
				intermediaryPoint.y = endPoint.y;
			}else{
				intermediaryPoint.x = endPoint.x;
				intermediaryPoint.y = this.startPoint.y;
			}
			this.currentLerp = 0;

		}else{
			Debug.LogError("To Do");
		}
	}

	private string SetNewPosCircular(string newPos1, string newPos2){
		string possibleKey = this.currentPosKey;
		// If both diagonals are on the ring, one is picked at random; if neither is, the current
		// key is returned.
		if(dicoTrajectory.ContainsKey(newPos1) && dicoTrajectory.ContainsKey(newPos2)){
			possibleKey = RandomToolUtil.GenRandBool() ? newPos1 : newPos2;
		}else if(dicoTrajectory.ContainsKey(newPos1)){
			possibleKey = newPos1;
		}else if(dicoTrajectory.ContainsKey(newPos2)){
			possibleKey = newPos2;
		}else{
			Debug.LogError("error");
		}

		return possibleKey;
	}

	protected override void UpdateCurrentMove()
	{
		if(this.currentLerp <= 1){
			float speed = this.GetCurrentSpeed();

			this.currentLerp += Time.deltaTime * speed;
			
			transform.position = Bezier(this.currentLerp, startPoint, intermediaryPoint, endPoint);


		}else{
			this.GetNextPositionToReach();
		}

	}
}
