/*
 * Moves an enemy along its trajectory in hops. Each hop is two quadratic Bezier halves: a rise to
 * an apex halfway across, then a fall onto the target. GetNextPositionToReach_JumpOnSide advances
 * the target jumpWidth steps, sizes the jump from any height limits added through
 * AddSpecificKeyProperties, and sets its speed. UpdateJumpOnSide advances currentLerp each frame,
 * switches to the falling half through SetJumpDownPos, then plans the next jump. Nothing moves
 * until SetMovementAsCurrent or OnAskEventBehavior installs UpdateJumpOnSide as OnUpdateMove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class MoveJump_Behavior1 : Move_Behavior1
{

	[Header("Move Jump Behavior")]
	[Range(-100,100)]
	public float jumpHeight = 1f;
	[Range(0,10)]
	public int jumpWidth = 1;
	/// <summary>
	/// True during the rising half of a jump and false during the falling half. It also decides
	/// which end of the jump GetCurrentSpeed boosts.
	/// </summary>
	private bool isUp;
	[Range(-1f,1f)]
	public float percentDecalX;
	[Range(-1f,1f)]
	public float percentDecalY;

	private Vector2 startPoint;
	private Vector2 intermediaryPoint;
	private Vector2 endPoint;

	/// <summary>
	/// Maximum jump height allowed at each trajectory key. The first value added for a key is the
	/// one kept.
	/// </summary>
	private Dictionary<string,int> dicoHeigthAllow;

	private float currentSpeedJump;

	public OnUpdateStateEvent OnEndJumpEvent;

	protected override void InitMovement ()
	{
		this.CmdFlip();

	}

	public override void OnAskEventBehavior (params object[] args)
	{
		if(this.isCurrentState){
			this.OnUpdateMove = UpdateJumpOnSide;
		}else{
			Debug.LogError("Ask but isn't current state");
		}

	}

	public override void SetMovementAsCurrent()
	{
		// Planning runs only once a trajectory exists, and isFirst true skips the animation reset.
		// With animation tracking on, installing the per-frame update is left to
		// OnAskEventBehavior.
		if(this.dicoTrajectory != null){

			this.waitToChangeState = false;
			this.GetNextPositionToReach_JumpOnSide(true);
			if(!this.isTrackAnimationState && this.isCurrentState){
				this.OnUpdateMove = UpdateJumpOnSide;
			}
		}
	}

	public override void EndWaitToChange (){
		// Only the flag is raised here, so the current jump finishes. The base EndWaitToChange
		// runs when the next jump would be planned, unless the player-detection state is active.
		this.waitToChangeState = true;

	}

	protected override float GetCurrentSpeed ()
	{
		float tmpSpeed = this.stateSpeed * this.currentSpeedJump * this.multOverride;
		// Speed is boosted by multSpeedInIncrease near takeoff and near landing, fading linearly
		// across a percentTimeSpeedIncrease share of the half. Example: base 10, multiplier 2,
		// window 0.2; rising at lerp 0.1 gives factor 0.5 and speed 15, and falling at lerp 0.9
		// gives the same. No boost applies while currentLerp is exactly 0.
		if(this.percentTimeSpeedIncrease != 0 && this.currentLerp != 0 && this.multSpeedInIncrease != 1){
			float calculSpeedPercentage = 0;
			if(isUp){
				if(this.currentLerp < this.percentTimeSpeedIncrease){
					calculSpeedPercentage = (this.percentTimeSpeedIncrease - this.currentLerp) / this.percentTimeSpeedIncrease;
				}
			}else{
				if(this.currentLerp > (1-this.percentTimeSpeedIncrease)){
					calculSpeedPercentage = (this.percentTimeSpeedIncrease - (1-this.currentLerp)) / this.percentTimeSpeedIncrease;
				}
			}
			tmpSpeed += (((this.multSpeedInIncrease * tmpSpeed) - tmpSpeed) * calculSpeedPercentage);
		}

		return tmpSpeed;
	}


	private void GetNextPositionToReach_JumpOnSide(bool isFirst = false)
	{

		if(this.waitToChangeState && !this.isInDetectePlayerState){
			base.EndWaitToChange ();
			return;
		}
		// Taken before the target advances, so the height-limit scan starts from the current key.
		IntPosition intPosition = GetPos(currentPosKey);
		this.GetNextPositionToReach((this.jumpWidth));

		isUp = true;
		// Rising half: it starts at the previous point, uses a control point straight above it by
		// the jump height, and ends at the apex halfway across. For (0,0) to (2,0) with height 1:
		// start (0,0), control (0,1), end (1,1).
		startPoint.x= this.previousPosToReach.x;
		startPoint.y= this.previousPosToReach.y;
		float calculateJumpHeight = this.CalculateJumpHeight(intPosition);
		intermediaryPoint.x = this.previousPosToReach.x;
		intermediaryPoint.y = this.previousPosToReach.y + calculateJumpHeight;
		float distanceBetweenPos = this.posToReach.x - this.previousPosToReach.x;
		float smallHalfJumpWidth = distanceBetweenPos / 2;
		endPoint.x = (this.previousPosToReach.x + smallHalfJumpWidth);
		endPoint.y = (this.previousPosToReach.y + calculateJumpHeight);

		SetJumpSpeed(Mathf.Abs(distanceBetweenPos), calculateJumpHeight);

		this.ProcessDecal(true);

		if(isTrackAnimationState){
			OnEndMovement = this.LaunchAndAnimMove;
			if(!isFirst){

				// Except on the first jump, the start animations and the first loop animation are
				// reset so each hop replays them.
				List<string> listAnimToReset = this.GetListAnimationState().FindAll(anim => anim.Contains("start"));
				listAnimToReset.Add(this.GetListAnimationState().Find(anim => anim.Contains("loop")));
				this.OnAskToReset(listAnimToReset);
			}
		}
}

	private void SetJumpSpeed(float currentJumpWidth, float currentJumpHeight){

		// Each half's lerp always runs from 0 to 1, so lower or shorter jumps get a faster rate
		// and take less time. Example: speed 1, jumpHeight 2, jumpWidth 2, actual height 1 and
		// width 1 give 1 + 0.5 + 0.5 = 2.
		this.currentSpeedJump = this.speed;
		if(this.jumpHeight > 0 && currentJumpHeight < this.jumpHeight){
			float percentNotNeedToHaveMaxSpeed = 1 - (currentJumpHeight/this.jumpHeight);
			this.currentSpeedJump += (this.speed * percentNotNeedToHaveMaxSpeed);
		}
		if(this.jumpWidth > 0 && currentJumpWidth < this.jumpWidth){
			float percentNotNeedToHaveMaxSpeed = 1 - (currentJumpWidth/this.jumpWidth);
			this.currentSpeedJump += (this.speed * percentNotNeedToHaveMaxSpeed);
		}
	}

	private float CalculateJumpHeight(IntPosition nextPos){
		
		float smallerJumpHeight = this.jumpHeight;
		if(this.dicoHeigthAllow != null){
			float distance = Math.Abs(this.posToReach.x - this.previousPosToReach.x);
			bool isMatch = false;
			// Checks every key from the start along dir.x up to the jump distance, keeping the
			// lowest allowed height that is not above jumpHeight.
			for(int i = 0; i <= distance; i++){
				
				string possibleKey = nextPos.GetKeyWithAdd((int)(this.dir.x * i),0);

				if(this.dicoHeigthAllow.ContainsKey(possibleKey)){
					isMatch = true;
					int valeurObstacle = this.dicoHeigthAllow[possibleKey];
					if(valeurObstacle < smallerJumpHeight){
						smallerJumpHeight = valeurObstacle;
					}
				}
			}
			if(isMatch){
				// Any match of 1 or more is lowered by 0.5, even when no limit was below
				// jumpHeight: jumpHeight 3 with a limit of 2 gives 1.5, and with a limit of 5
				// gives 2.5.
				return smallerJumpHeight >= 1 ? smallerJumpHeight -0.5f : smallerJumpHeight;
			}
		}
		return this.jumpHeight;
	}

	internal void AddSpecificKeyProperties(string testKey, int i)
	{
		if(this.dicoHeigthAllow == null){
			this.dicoHeigthAllow = new Dictionary<string, int>();
		}
		if(!this.dicoHeigthAllow.ContainsKey(testKey)){
			this.dicoHeigthAllow.Add(testKey,i);
		}
	}

	#region Next
	private void SetJumpDownPos(){
		// Falling half: it starts at the apex, uses a control point above the target at apex
		// height, and ends on the target. For the example above that is (1,1), (2,1), (2,0).
		this.startPoint.x = this.endPoint.x;
		this.startPoint.y = this.endPoint.y;
		this.intermediaryPoint.x = this.posToReach.x;
		this.endPoint.x = this.posToReach.x;
		this.endPoint.y= this.posToReach.y;
		this.ProcessDecal(false);
	}

	private void ProcessDecal(bool isUp){
		float decalValue = 0;
		// Horizontal offset is percentDecalX of the half's width, pushed forward on the rise and
		// back on the fall relative to dir.x. Vertical offset is percentDecalY of the control
		// point's distance from the start, added on the rise and taken away on the fall.
		if(this.dir.x != 0 && this.percentDecalX != 0){
			decalValue = this.startPoint.x - this.endPoint.x;
			decalValue = this.percentDecalX * Mathf.Abs(decalValue);
			this.intermediaryPoint.x += dir.x > 0 ? (isUp ? decalValue : -decalValue) : (isUp ? -decalValue : decalValue);
		}
		if(this.percentDecalY != 0){
			decalValue = this.startPoint.y > this.intermediaryPoint.y ? this.startPoint.y - this.intermediaryPoint.y : this.intermediaryPoint.y - this.startPoint.y;
			decalValue =this. percentDecalY * Mathf.Abs(decalValue);
			this.intermediaryPoint.y += isUp ? decalValue : -decalValue;
		}

	}
	#endregion

	public override void AskToFlip(bool getNext = true){ 
        // The caller's getNext is ignored and false is always passed, so flipping never advances
        // the target here.
        base.AskToFlip(false);
	}

	private void UpdateJumpOnSide()
	{

		if(this.currentLerp <= 1){
			float speed = this.GetCurrentSpeed();
			this.currentLerp += Time.deltaTime * speed;

			transform.position = Bezier(this.currentLerp, this.startPoint, this.intermediaryPoint, this.endPoint);


			// Once currentLerp reaches lerpValueToLaunchEndAnim in the falling half, OnEndMovement
			// fires on every frame while it stays set.
			if(!this.isUp && this.OnEndMovement != null && this.lerpValueToLaunchEndAnim <= this.currentLerp){
				this.OnEndMovement();
			}
		}else{

			// Past 1 on the rise, the lerp restarts for the fall. Past 1 on the fall,
			// OnEndJumpEvent fires and the next jump is planned.
			if(this.isUp){ 
				this.isUp = false;
				this.currentLerp = 0;
				this.SetJumpDownPos();
			}else{
				
				if(this.OnEndJumpEvent != null){
					this.OnEndJumpEvent();
				}
				this.GetNextPositionToReach_JumpOnSide();
			}
		}

	}

	protected override void OnDrawGizmos ()
	{
		if(this.dicoTrajectory != null && this.dicoTrajectory.Count > 0){
			base.OnDrawGizmos ();
			Gizmos.color = Color.magenta;
			Gizmos.DrawSphere(this.startPoint, 0.1f);
			Gizmos.DrawSphere(this.intermediaryPoint, 0.1f);
			Gizmos.DrawSphere(this.endPoint, 0.1f);
			if(this.dicoHeigthAllow != null){
				Gizmos.color = Color.cyan;
				
				// Each height limit on a trajectory key is drawn offset from that key along y by
				// its value.
				foreach(var value in this.dicoHeigthAllow.Keys){

					if(this.dicoTrajectory.ContainsKey(value)){

						IntPosition origin = this.dicoTrajectory[value];
						IntPosition newPos = origin.GetCopyWithAdd(0, this.dicoHeigthAllow[value]);
						Gizmos.DrawSphere(newPos.GetPositionAsVector3(), 0.05f);
					}
				}
			}
		}
	}
}
