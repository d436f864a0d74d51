/*
 * Spawns enemies from a prefab list in round-robin order, lines them up beside the spawner and
 * keeps track of the live ones. OnAskEventBehavior runs CreateFoos with nbrFooCreated. Each pass
 * takes the next prefab, has RuleEnemy.GenerateEnemyStatic build it, records and places the
 * instance, then lets ProcessEnemyBehavior set its facing and movement. The trajectory, power key,
 * flying state and prefab list setters only affect spawns made after they are called. When this
 * behavior dies and foosDieWhenFatherDie is set, every tracked instance still alive is killed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
public class Create_Foo : Abstract_Behavior {

	[Header("Create Foo - Properties")]
	public List<GameObject> toInstantiatePhase;
	[Range(0,30)]
	public int nbrFooCreated = 3;
	/// <summary>
	/// Round-robin cursor into toInstantiatePhase. SetListFoos resets it, and it wraps back to 0
	/// when it reaches the list length.
	/// </summary>
	private int currentIndexChoosen;
	[Range(0,30)]
	public int maxFooInSameTime = 3;
	private List<IntPosition> defaultTrajectory;
	/// <summary>
	/// Instances spawned by this component. Destroyed entries stay until ClearList prunes them, and
	/// the count is what maxFooInSameTime is checked against.
	/// </summary>
	private List<GameObject> listInstantiatedFoos = new List<GameObject>();

	/// <summary>
	/// Passed by ref into RuleEnemy.GenerateEnemyStatic, so any change the generator makes to it
	/// carries over into the next spawn.
	/// </summary>
	private int currentIndexSortingLayer = 5;

	/// <summary>
	/// for foo power, specific properties
	/// </summary>
	private GameObject prefabPowerKey;
	/// <summary>
	/// Spawns still due to get the power key. One is used per spawn, and CreateFoos does not reset
	/// it between calls.
	/// </summary>
	private int nbrPowerKeyInNextBySalve;
	public bool isWithOriginToCreate;
	public bool foosDieWhenFatherDie = true;

	/** for patrol swim of foo chase, the foo is on the ground but set the movement in the air so, we trick it */
	private bool isFlying; 

	[Header("Force Foo Properties")]
	public bool isForceFooProperties;
	[HideInInspector]
	public int indexFloor;
	public string nameFooToForceProp = string.Empty;

	public void SetIsFlying(bool isInFlyState){
		this.isFlying = isInFlyState;
	}

	public void SetDefaultTrajectory(List<IntPosition> list){
		this.defaultTrajectory = list;
	}

	private void AddEnnemyFoos(GameObject goFooInstantiated){
		this.listInstantiatedFoos.Add(goFooInstantiated);
	}

	/// <summary>
	/// With remove true, each true answer uses up one unit, so with nbrBySalve 2 the next two
	/// spawns are power spawns and later ones are not.
	/// </summary>
	private bool IsNextFooIsPower (bool remove = true){
		if(this.nbrPowerKeyInNextBySalve > 0){
			if(remove){
				this.nbrPowerKeyInNextBySalve --;
			}
			return true;
		}
		return false;

	}

	public void SetPowerKeyProperties (GameObject prefabPower, int nbrBySalve){

		// A positive count without a prefab is rejected before any field changes, so the previous
		// prefab and count are kept.
		if(nbrBySalve > 0 && prefabPower == null){
			Debug.LogError("Error No Prefab power key !");
			return;
		}
		this.prefabPowerKey = prefabPower;
		this.nbrPowerKeyInNextBySalve = nbrBySalve;
	}

	public bool IsAvailableToGenerateFoo(bool clearBeforeTest = false){
		if(clearBeforeTest){
			this.ClearList();
		}
		return this.listInstantiatedFoos.Count < this.maxFooInSameTime;
	}

	public void ClearList(){
		if(this.listInstantiatedFoos.Count > 0){
			// Unity's overloaded null test also matches destroyed objects, so FindAll drops
			// enemies destroyed since they were added.
			this.listInstantiatedFoos = this.listInstantiatedFoos.FindAll(go => go != null);
		}
	}

	private GameObject GetFooFromListAndCurrentIndex(List<GameObject> currentListToinstantiate){
		
		GameObject goInstantiated = null;
		if(currentListToinstantiate != null && currentListToinstantiate.Count > 0){
			// Wraps when the list was replaced or has shrunk. For a two-entry list, successive
			// calls return entries 0, 1, 0, 1.
			if(currentIndexChoosen >= currentListToinstantiate.Count){
				currentIndexChoosen = 0;
			}
			goInstantiated = currentListToinstantiate[currentIndexChoosen];
			currentIndexChoosen ++;
		}
		return goInstantiated;
	}
		

	public void SetListFoos(List<GameObject> newListFoos){
		this.toInstantiatePhase = newListFoos;
		this.currentIndexChoosen = 0;
	}

	public override void OnAskEventBehavior (params object[] args){
		
		this.CreateFoos(this.nbrFooCreated);
	}

	public void CreateFoos(int number, bool isRandom = false){
		
		this.ClearList();
		if(this.toInstantiatePhase != null && this.toInstantiatePhase.Count > 0){
			
			GameObject goFooInstantiated;
			Vector3 currentPosition = this.transform.position;
			// Positive x scale means facing right. The row starts half a unit behind the spawner
			// and steps half a unit forward per spawn: facing right at x = 10, three spawns land
			// at 9.5, 10, 10.5; facing left, at 10.5, 10, 9.5.
			bool facingRight = this.transform.localScale.x > 0;
			float currentWorldPosDecallForDirection = facingRight ? 0.5f:-0.5f;
			float tmpPos = currentPosition.x - currentWorldPosDecallForDirection;
			GameObject currentFather = this.gameObject.transform.parent != null ? this.gameObject.transform.parent.gameObject:null;
			// The cap is rechecked on every pass against a list that grows as spawns are added, so
			// with maxFooInSameTime 3 and one live enemy, asking for 3 creates only 2.
			for(int i = 0; i<number && this.IsAvailableToGenerateFoo(); i++){
				
				currentPosition.x = tmpPos + (i*currentWorldPosDecallForDirection);
				if(this.defaultTrajectory != null && this.defaultTrajectory.Count > 0){
					// When a trajectory is set, every spawn takes the height of its first point;
					// otherwise the spawner's own y is kept.
					currentPosition.y = this.defaultTrajectory[0].yPosition;
				}
				goFooInstantiated = this.GetFooFromListAndCurrentIndex(this.toInstantiatePhase);
				IntPosition intPosInstantiate = IntPosition.GetIntPositionFromVector2(currentPosition);
				bool isPowerJumpEnemy = this.IsNextFooIsPower();

				GameObject goInstance = RuleEnemy.GenerateEnemyStatic(this.indexFloor,goFooInstantiated,currentFather,
					isPowerJumpEnemy, this.prefabPowerKey, intPosInstantiate, ref this.currentIndexSortingLayer,
					true,false);
				
				if(this.isForceFooProperties && goFooInstantiated.name == this.nameFooToForceProp){
					Attack_Projectile ap = goInstance.GetComponent<Attack_Projectile>();
					if(ap != null){
						ap.forcePorjectile.x = 25f * 0.001f;
					}
				}
				this.AddEnnemyFoos(goInstance);
				// Set after generation, so the exact row slot overrides wherever the generator
				// placed the instance.
				goInstance.transform.position = currentPosition;
				this.ProcessEnemyBehavior(goInstance, intPosInstantiate, isPowerJumpEnemy, facingRight);
			}
		}else{
			Debug.LogError("List Foo Empty ! ",this.gameObject);
		}

	}

	private void ProcessEnemyBehavior(GameObject goFooInstantiated, IntPosition instantiatedPos, bool isPowerJumpEnemy, bool facingRight){
		Enemy e = goFooInstantiated.GetComponent<Enemy>();
		if(e != null){
			
			// Auto flip is turned off so the facing set here is kept.
			e.isAutoFlip = false;
			Move_Behavior1 movementEnemy = e.GetBehaviorByType<Move_Behavior1>();
			if(movementEnemy != null){
				
				movementEnemy.SetInitialDir(facingRight ? Vector3.right : Vector3.left);
				// Circular fliers ignore the shared trajectory and build their own default path.
				// When not in flying state, their start is first lifted one unit up.
				if(this.defaultTrajectory != null && !(movementEnemy is MoveFlyCircular_Behavior)){
					movementEnemy.CreateTrajectory(this.defaultTrajectory, instantiatedPos);

				}else{
					if(!isFlying && movementEnemy is MoveFlyCircular_Behavior){
						((MoveFlyCircular_Behavior)movementEnemy).SetToAddAtStart(Vector2.up);
					}
					movementEnemy.InitDefaultMovement();
				}
			}else{
				e.SetFacing(facingRight, false);
			}
			if(isPowerJumpEnemy){
				e.ForcePowerJumpPos();
			}
		}
	}

	public override void SetToDie () {
		base.SetToDie ();
		if(this.foosDieWhenFatherDie){
			this.KillAllEnemiesCreated();
		}

	}

	public void KillAllEnemiesCreated(){
		
		// Pruning first keeps GetComponent from running on destroyed objects. Enemies with an
		// Enemy component go through the DIE state; other objects are destroyed directly.
		this.ClearList();
		foreach(GameObject go in this.listInstantiatedFoos){

			Enemy e = go.GetComponent<Enemy>();
			if(e != null){
				e.SetCurrentState(SpineEntity.STATE.DIE, null, 1);
			}else{
				GameObject.Destroy(go);
			}
		}
	}
}
