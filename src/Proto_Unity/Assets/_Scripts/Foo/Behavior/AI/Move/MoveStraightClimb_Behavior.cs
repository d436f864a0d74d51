/*
 * Moves a climber along tiles, each attached to one or more sides of a surface, and turns corners
 * by rotating the body. dicoDirPosAnchor maps each trajectory key to its anchored sides, filled
 * through the AddDefaultKey helpers, and currentDirAnchor is the side in use.
 * GetNextPositionToReach either continues straight with the base update or picks a corner and
 * hands off to SetRotateLerp and UpdateCornerMove. Those lerp the rotation, move along a curve or
 * turn in place, then switch anchor and plan again. CmdFlip turns the anchor and travel direction
 * into a body rotation and a skeleton scale. With climbing off, the base movement runs unchanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using UnityEngine;
using DG.Tweening;
public class MoveStraightClimb_Behavior : Move_Behavior1
{
	/// <summary>
	/// Key is string equal to "x"_"y" who has more than one anchor
	/// direction is the one he wants to reach
	/// </summary>
	private Dictionary<string, List<Direction>> dicoDirPosAnchor;

	private Vector2 startPoint;
	private Vector2 intermediaryPoint;
	private Vector2 endPoint;
	private Vector3 startRotate;
	private Vector3 endRotate;
	/// <summary>
	/// Key held before the latest target change; SetRotateLerp compares it with currentPosKey.
	/// </summary>
	private string previousPosKey = string.Empty;
	private bool isClimb = true;
	/// <summary>
	/// Decides between the straight update and the corner update when the movement becomes current.
	/// </summary>
	private bool isStraight = true;
	private bool isRotateBottom = true; /** Know if we rotate arround bottom pos or around corner coordinates */

	/// <summary>
	/// Side of the tile the climber is attached to. It drives both the body rotation and the facing
	/// sign in CmdFlip.
	/// </summary>
	private Direction currentDirAnchor = Direction.Bottom;


	protected override void InitMovement(){
		base.InitMovement();
		// The update is cleared so nothing moves until SetMovementAsCurrent installs one.
		this.OnUpdateMove = null;
	}

	public override void SetMovementAsCurrent()
	{
		if(this.isStraight){
			OnUpdateMove = this.UpdateCurrentMove;
		}else{
			OnUpdateMove = this.UpdateCornerMove;
		}
	}

	public void SetIsClimber(bool value){
		this.isClimb = value;

	}

	#region Flip
	/// <summary>
	/// Facing sign from the travel direction relative to the anchored side. Anchored Bottom and
	/// moving right, (1,0) gives -1, so the skeleton scale turns negative. A direction along the
	/// anchor axis gives 0.
	/// </summary>
	private float GetScaleXSignZ(Direction direction){
		switch(direction){
		case Direction.Bottom:
			return -dir.x;
		case Direction.Left:
			return dir.y;
		case Direction.Top:
			return dir.x;
		case Direction.Right:
			return -dir.y;
		default : 
			return 0;
		}

	}

	/// <summary>
	/// Body angle for each anchored side: Bottom 0, Right 90, Top 180, Left 270 degrees.
	/// </summary>
	private float GetRotationZ(Direction direction){
		switch(direction){
		case Direction.Bottom:
			return 0;
		case Direction.Left:
			return 270;
		case Direction.Top:
			return 180;
		case Direction.Right:
			return 90;
		default : 
			return 0;
		}
	}
		

	#endregion

	private Direction GetCurrentAnchorDirection(){
		return this.currentDirAnchor; 
	}

	/// <summary>
	/// Returns the first anchor at pos that differs from the current one. If every entry matches
	/// the current one, that is returned; if pos has no entry, Bottom is returned.
	/// </summary>
	private Direction GetAnchorDirectionFromPrevious(string pos){
        if(dicoDirPosAnchor != null && dicoDirPosAnchor.ContainsKey(pos)){
			foreach(Direction d in dicoDirPosAnchor[pos]){
                if (d != this.currentDirAnchor)
                {
					return d;
				}
			}
			return currentDirAnchor;
		}
		return Direction.Bottom;
	}

	/// <summary>
	/// Returns the first anchor recorded for pos, which is the earliest one added. Returns Bottom
	/// with a log when pos has none.
	/// </summary>
	private Direction GetAnchorDirection(string pos){
		if(dicoDirPosAnchor != null && dicoDirPosAnchor.ContainsKey(pos)){
			return dicoDirPosAnchor[pos][0];
		}
		Debug.Log("GetAnchorDirection - Anchor doesn't exist",this.gameObject);
		return Direction.Bottom;
	}

	public override void CmdFlip()
	{	


		// Needs a SkeletonAnimation under this object, inactive ones included. Its scale carries
		// the facing, while this transform carries the anchor rotation.
		SkeletonAnimation anim = base.GetComponentInChildren<SkeletonAnimation>(true);
		Vector3 localRotation = this.transform.localRotation.eulerAngles;
		Vector3 scale = anim.transform.localScale;
		float xAbs = Math.Abs(scale.x);
		float yAbs = Math.Abs(scale.y);

		Direction dirAnchor = this.GetCurrentAnchorDirection();
		
		localRotation.z = this.GetRotationZ(dirAnchor);
		scale.x = xAbs * this.GetScaleXSignZ(dirAnchor);
		scale.y = yAbs;

		// A zero sign, such as anchored Bottom while dir is vertical, is logged. It is replaced by
		// the y magnitude, signed by the current facingLeft.
		if(scale.x == 0 || scale.y == 0){
			Debug.LogError("CmdFlip - dir : "+this.dir+" xAbs : "+scale.x+" yAbs : "+scale.y,this.gameObject);
			scale.x = facingLeft ? yAbs : -1*yAbs;
		}

		anim.transform.localScale = scale;
		this.transform.localRotation = Quaternion.Euler(localRotation);
		// facingLeft follows the final scale sign, then the flip listeners are notified.
		this.facingLeft = scale.x > 0;
		this.LaunchOnFlippedEntity();

	}


	protected override void GetNextPositionToReach(float mult = 1)
	{
		if(isClimb){
			currentLerp = 0;
			IntPosition origin = GetPos(this.currentPosKey);
			this.previousPosKey = this.currentPosKey;
			// The straight case comes first: the next key along dir. When there is none, the
			// probes below decide how to take the corner.
			IntPosition nextPos = this.CalculateNextPos(mult);
			isStraight = true;
			isRotateBottom =true;

			if(nextPos == null){
				
				// Probes: the tile beside the origin on the side opposite the anchor, and the tile
				// one step ahead, checked for a neighbour toward the anchor and for one away from
				// it.
				string keyToReach = origin.GetKeyFromDirection(IntPosition.GetOppositeDirection(GetCurrentAnchorDirection()));
				IntPosition bottomPath = this.GetPos(keyToReach);
				IntPosition cornerPath = origin.GetCopyWithAdd(this.dir * mult);
				IntPosition cornerAnchorPath = null;
				if(cornerPath != null){
					keyToReach = cornerPath.GetKeyFromDirection(this.GetCurrentAnchorDirection());
					cornerAnchorPath = GetPos(keyToReach);
				}
				IntPosition oppositeCornerAnchorPath = null;
				if(cornerPath != null){
					keyToReach = cornerPath.GetKeyFromDirection(IntPosition.GetOppositeDirection(GetCurrentAnchorDirection()));
					oppositeCornerAnchorPath = GetPos(keyToReach);

				}
				// Only the path opposite the anchor exists, so the climber rotates in place at the
				// origin.
				if(bottomPath != null && cornerAnchorPath == null && oppositeCornerAnchorPath == null){
					isStraight = false;
					nextPos = origin;
					this.isRotateBottom = false;

				}else if(cornerAnchorPath != null){
					// A path continues around the corner toward the anchor. The climber moves to
					// it along a curve, taking the travel direction from that key's other anchor.
					isStraight = false;
					nextPos = cornerAnchorPath;
					this.dir = IntPosition.GetVectorDirection(GetAnchorDirectionFromPrevious(nextPos.keyPosition));

				}else if(oppositeCornerAnchorPath != null){
					// Only the path on the far side of the corner exists, so the climber also
					// rotates in place.
					isStraight = false;
					nextPos = origin;
					this.isRotateBottom = false;

				}else{
					// No way round: reverse and retry straight. If that also finds nothing,
					// posToReach stays as it was.
					this.dir = - this.dir;
					nextPos = this.CalculateNextPos(mult);

				}
			}


			// The old target becomes the start point for the curve.
			this.previousPosToReach = this.posToReach;
			if(nextPos != null){
				this.currentPosKey = nextPos.keyPosition;
				this.posToReach = nextPos.GetPositionAsVector3();
			}

			if(isStraight){
				this.CmdFlip();
				OnUpdateMove = this.UpdateCurrentMove;
			}else{
				this.SetRotateLerp();
			}


		}else{
			base.GetNextPositionToReach(mult);
		}

	}

	#region Rotate
	private void SetRotateLerp(){
		this.OnUpdateMove = this.UpdateCornerMove;
		Direction nextDirAnchor = GetAnchorDirectionFromPrevious(this.currentPosKey);

		if(isRotateBottom){
			this.startRotate.z = GetRotationZ(this.currentDirAnchor);
		}else{
			// In the in-place cases nextPos is the origin, so the keys match and the start angle
			// comes from the current anchor.
			if(this.previousPosKey != this.currentPosKey){
				this.startRotate.z = GetRotationZ(GetAnchorDirection(this.previousPosKey));
			}else{
				this.startRotate.z = GetRotationZ(this.currentDirAnchor);

			}
		}

		this.endRotate.z = GetRotationZ(nextDirAnchor);
		// Moves one end to 360 so the lerp turns 90 degrees rather than 270: Bottom to Left runs
		// 360 to 270, and Left to Bottom runs 270 to 360.
		if(this.startRotate.z == 0 && this.endRotate.z == 270){
			this.startRotate.z = 360;

		}else if(this.startRotate.z == 270 && this.endRotate.z == 0){
			this.endRotate.z = 360;
		}


		this.startPoint.x = this.previousPosToReach.x;
		this.startPoint.y = this.previousPosToReach.y;
		// For a curve, the control point sits one unit on the side opposite the next anchored
		// side. Moving onto a Left anchor from (0,0), the control point is (1,0).
		if(isRotateBottom){
			switch (nextDirAnchor) {
			case Direction.Bottom:
				this.intermediaryPoint.x = this.previousPosToReach.x;
				this.intermediaryPoint.y = this.previousPosToReach.y+1;
					break;
				case Direction.Top:
					this.intermediaryPoint.x = this.previousPosToReach.x;
					this.intermediaryPoint.y = this.previousPosToReach.y-1;
					break;
				case Direction.Left:
					this.intermediaryPoint.x = this.previousPosToReach.x+1;
					this.intermediaryPoint.y = this.previousPosToReach.y;
					break;
				case Direction.Right:
					this.intermediaryPoint.x = this.previousPosToReach.x-1;
					this.intermediaryPoint.y = this.previousPosToReach.y;
					break;
				
			}
		}

		this.endPoint.x = this.posToReach.x;
		this.endPoint.y = this.posToReach.y;

	}
	void UpdateCornerMove()
	{
		// Rotation always lerps. Position follows the curve only for corner curves; in-place turns
		// keep the object where it is.
		if(this.currentLerp <= 1){
			currentLerp += (Time.deltaTime * GetCurrentSpeed());

			this.transform.rotation = Quaternion.Euler(Vector3.Lerp(this.startRotate,this.endRotate, currentLerp));

			if(isRotateBottom){
				transform.position = Bezier(this.currentLerp, this.startPoint, this.intermediaryPoint, this.endPoint);
			}

		}else{
			// After a curve the climber travels toward its old anchor side; after an in-place turn
			// it travels away from it.
			if(isRotateBottom){
				this.dir = IntPosition.GetVectorDirection(this.currentDirAnchor);
			}else{
				this.dir = IntPosition.GetVectorDirection(IntPosition.GetOppositeDirection(this.currentDirAnchor));
			}
			// The reached key must have an anchor entry, because it is read by indexer. A key with
			// several anchors takes one that differs from the old anchor.
			if(this.dicoDirPosAnchor[this.currentPosKey].Count > 1){
				this.currentDirAnchor = GetAnchorDirectionFromPrevious(this.currentPosKey);
			}else{
				this.currentDirAnchor = GetAnchorDirection(this.currentPosKey);
			}

			this.GetNextPositionToReach();
		}

	}

	#endregion

	#region Default Move setter
	public void AddDefaultKey (ref List<IntPosition> list, IntPosition originPos, Direction next, int valueX, int valueY, Direction dir){
		
		// Adds the tile as a trajectory point and records its anchor.
		IntPosition path = originPos.GetCopyFromDirection(next,valueX,valueY);
		list.Add(path);
		this.AddSpecificKeyProperties(path.keyPosition, dir);
	}

	public void AddDefaultKeySpecific (IntPosition originPos, Direction next, int valueX, int valueY, Direction dir){

		// Records only an extra anchor, without a trajectory point, so a corner key ends up with
		// two anchors.
		IntPosition path = originPos.GetCopyFromDirection(next,valueX,valueY);
		this.AddSpecificKeyProperties(path.keyPosition, dir);
	}

	public void AddSpecificKeyProperties(string testKey, Direction dir ){
		// Direction.None is refused with a log. Otherwise each direction is stored once per key,
		// in the order added.
		if(dir != Direction.None){
			if(dicoDirPosAnchor == null){
				dicoDirPosAnchor = new Dictionary<string, List<Direction>>();
			}
			if(!dicoDirPosAnchor.ContainsKey(testKey)){
				dicoDirPosAnchor.Add(testKey,new List<Direction>());
			}
			if(!dicoDirPosAnchor[testKey].Contains(dir)){
				dicoDirPosAnchor[testKey].Add(dir);
			}
		}else{
			Debug.LogError("Anchor added to key that not exist : "+testKey+" dir : "+dir);
		}

	}

	#endregion

	#region Draw

	protected override void OnDrawGizmos ()
	{
		if(dicoTrajectory != null && dicoTrajectory.Count > 0){
			base.OnDrawGizmos ();
			Gizmos.color = Color.magenta;
			Gizmos.DrawSphere(this.startPoint, 0.1f);
			Gizmos.DrawSphere(this.endPoint, 0.1f);
			Gizmos.color = Color.cyan;
			Gizmos.DrawSphere(this.intermediaryPoint, 0.1f);

		}

	}
	#endregion

	#region SetUp- default ex
	protected override void CreateDefaultMove()
	{
		// Builds a sample track from the spawn tile: a row anchored Bottom, a row offset toward
		// Bottom anchored Top, and two columns anchored Right and Left. Corner keys get second
		// anchors.
		List<IntPosition> list = new List<IntPosition>();

		int platformHeightBottom = 4;
		int platformHeightTop = 2;

		IntPosition intPosOrigin = IntPosition.GetIntPositionFromVector2(this.transform.position);

		this.AddDefaultKey(ref list, intPosOrigin, Direction.Right, 0, 0, Direction.Bottom);
		for(int i = 1; i < 3; i++){
			this.AddDefaultKey(ref list, intPosOrigin, Direction.Right, i, 0, Direction.Bottom);
		}

		this.AddDefaultKeySpecific(intPosOrigin, Direction.Right, 2, 0, Direction.Right);
		IntPosition intPosRight = intPosOrigin.GetCopyFromDirection(Direction.Right, 3, 1);
		this.AddDefaultKey(ref list, intPosRight, Direction.Top, 0, 1,  Direction.Bottom);
		this.AddDefaultKey(ref list, intPosOrigin, Direction.Right, 4, 0,  Direction.Bottom);
		this.AddDefaultKeySpecific(intPosOrigin, Direction.Right, 4, 0, Direction.Left);
		this.AddDefaultKey(ref list, intPosOrigin, Direction.Left, 1, 0,  Direction.Bottom);

		IntPosition intPosBottom = intPosOrigin.GetCopyFromDirection(Direction.Bottom, 0, platformHeightTop + 1);
		for(int i = 1; i < platformHeightBottom + 1; i++){
			this.AddDefaultKey(ref list, intPosBottom, Direction.Right, i, 0,  Direction.Top);
		}

		this.AddDefaultKeySpecific(intPosBottom, Direction.Right, 1, 0, Direction.Left);
		this.AddDefaultKey(ref list, intPosBottom, Direction.Left, 1, 0,  Direction.Top);
		this.AddDefaultKeySpecific(intPosBottom, Direction.Left, 1, 0, Direction.Right);
		this.AddDefaultKey(ref list, intPosBottom, Direction.Bottom, 0, 1,  Direction.Top);

		IntPosition intPosLeft = intPosOrigin.GetCopyFromDirection(Direction.Left, platformHeightTop, 1);
		for(int i = 1; i <= platformHeightTop; i++){
			this.AddDefaultKey(ref list, intPosLeft, Direction.Bottom, 0, i, Direction.Right);
		}

		intPosRight = intPosOrigin.GetCopyFromDirection(Direction.Right, platformHeightBottom + 1, 1);
		for(int i = 1; i <= platformHeightTop; i++){
			this.AddDefaultKey(ref list, intPosRight, Direction.Bottom, 0, i, Direction.Left);
		}


		// The transform snaps to the origin tile before the trajectory is created.
		this.transform.position = intPosOrigin.GetPositionAsVector3();
		this.CreateTrajectory(list, null, true);
	}
	#endregion
}
