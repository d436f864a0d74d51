using UnityEngine;

/// <summary>
/// Block that either falls until grounded and then opens, or opens in place.
/// </summary>
public class SecretSquare : SpineEntity
{
	public TypeSecretSquare typeSecretSquare;
	GameObject powerJumpCollision;
	int currentFloor;
	public OnGameEvent onGameEvent;
	bool isFalling = false;
	public Vector3 positionRef = Vector3.zero;
	public float toAddY = -0.9f;
	public int level = 1;
	Transform groundCheck;
	Transform startGroundCheck; 
	public bool fallBehavior;
	public bool isEnableAtStart;
	public float toAddX;
	OnStateEvent OnUpdateTrigger;

	public override void Start ()
	{
		powerJumpCollision = HelperGO.GetGOByNameRecursivlyFromParent("BodyCollider", gameObject);
		// Si c'est une plante utile pour que
		if(typeSecretSquare == TypeSecretSquare.SecretPlant)
		{
			powerJumpCollision.layer = LayerMask.NameToLayer( "Player" );
			// Met le trigger pour s'enclencher lorsque un triggereur intéragit avec notre powerjump collision
			OnUpdateTrigger = new OnStateEvent(OnTriggerSecretPlant);
			// ici c'est vrai qu'on a une banane on doit le faire repondre en tant que rigidbody
			Rigidbody2D rigidBody = gameObject.AddComponent<Rigidbody2D>();
			// Zero gravity gives the plant a body for trigger contacts without letting it fall.
			rigidBody.gravityScale = 0;
			// Plant, attack and breakable types never fall, so they never fetch the ground check
			// transforms.
			fallBehavior = false;
		}
		else if(typeSecretSquare == TypeSecretSquare.SecretAttack || typeSecretSquare == TypeSecretSquare.BreakableObject)
		{
			fallBehavior = false;
			if(typeSecretSquare == TypeSecretSquare.SecretAttack)
			{
				// The skin is one below the level: 1 and 2 give lvl1, 6 gives lvl5. Above 6 it
				// logs and keeps lvl1.
				string skinNameTemp = "pwAttack_lvl" + 1;
				if(level <= 6 && level > 1)
				{
					skinNameTemp = "pwAttack_lvl" +(level-1);
				}
				else if(level > 6)
				{
					Debug.LogError("Erreur de level Secret Attack "+level);
				}

				this.GetSpineManagerComponent().SetSkin(skinNameTemp);
			}
			else
			{
				int rand = RandomToolUtil.GenBetweenTwoValueInt(0,1);
				string skinNameTemp = "secretsquare";
				// Any value other than 0 or 1 leaves the bare secretsquare skin.
				switch(rand)
				{
				case 0:
					skinNameTemp += "_courge";
					break;
				case 1:
					skinNameTemp += "_nuts";
					break;
				}
				this.GetSpineManagerComponent().SetSkin(skinNameTemp);
			}
		}

		if(fallBehavior)
		{
			startGroundCheck = HelperGO.GetGOByNameRecursivlyFromParent("StartCheckGround", gameObject).transform;
			groundCheck = HelperGO.GetGOByNameRecursivlyFromParent("CheckGround", gameObject).transform;
		}
	
		base.Init();
		HelperGO.AddCameraDetectView(gameObject, isEnableAtStart);
	}

	public void OnTriggerSecretPlant(params object[] args){
		Collider2D col = (Collider2D)args[0];
		// A plant is not SecretAttack and never falls, so InitFall here goes straight to
		// OpenObject.
		if (col.gameObject.layer == LayerMask.NameToLayer("UIGlobal")) {
			// Si il y a un trigger sur le power jump on veut faire apparaiutre le cube
			InitFall(currentFloor);
		}
		// Sinon si le trigger est un sanglier .. on lance l'état hurt pour ne pas le détruire directement.
		else if (col.gameObject.layer == LayerMask.NameToLayer("Player") || col.gameObject.layer == LayerMask.NameToLayer("Player")) 
		{
			// Lance l'action hurt à l'impact du sanglier
			InitHurt();
		}
	}


	void OnTriggerEnter2D(Collider2D other){
		// This stays null for every type but SecretPlant, so other types ignore triggers.
		if(OnUpdateTrigger != null)
		{
			OnUpdateTrigger(other);
		}
	}
	public override void UpdateState (Abstract_Behavior currentStateBehavior)
	{
		base.UpdateState(currentStateBehavior);
	}
	/// <summary>
	/// A SecretAttack square opens only when levelHit reaches its level. With the default of 1,
	/// only level 1 opens and the others play hurt.
	/// </summary>
	public void InitFall(int indexFloor, int levelHit = 1)
	{
		// Si il ne s'agit pas d'attaque de level ou que l'on est au niveau de hit ou supérieur
		if(typeSecretSquare != TypeSecretSquare.SecretAttack 
			|| (typeSecretSquare == TypeSecretSquare.SecretAttack && level <= levelHit ))
		{
			currentFloor = indexFloor;
			if(fallBehavior)
			{
				// Enleve le trigger
				powerJumpCollision.SetActive(false);
				// Active le collider solid qui est initialement desactivé
				gameObject.GetComponent<BoxCollider2D>().enabled = true;
				// Rajout du rigidbody
				Rigidbody2D rigidBody = gameObject.AddComponent<Rigidbody2D>();
				rigidBody.freezeRotation = true;
				isFalling = true;
			}
			else
			{
				OpenObject();
			}
		}
		else
		{
			InitHurt();
		}
	}

	public void InitHurt()
	{
		if(dicoBehaviorComponent.ContainsKey(SpineEntity.STATE.HURT))
		{
			// Hurt plays once on parallel track 6, and only if a HURT behavior is registered.
			spineManager.SetParalleleAnimation(6,SpineEntity.STATE.HURT.ToString().ToLower(), false);
		}
	}

	void OpenObject()
	{
		powerJumpCollision.SetActive(false);
		SetToDie(gameObject);
		if(onGameEvent != null) onGameEvent(GameEvent.ChallengeUpdated, TypeReward.FindSecretSquare, currentFloor, gameObject, toAddX, toAddY );
	}

	void OpenObjectAfterFall(float toAddY = 0)
	{
		isFalling = false;
		gameObject.GetComponent<BoxCollider2D>().enabled = false;
		Rigidbody2D rigidBody = gameObject.GetComponent<Rigidbody2D>();
		if(rigidBody!= null)
		{
			// Met la gravité à 0 pour ne pas tomber quand on le récupère
			rigidBody.gravityScale = 0;
			// Arrete le movement lent quand il tombe lentement au sol pour éviter un block de 1seconde
			rigidBody.velocity = Vector2.zero;
		}

		SetToDie(gameObject);
		// On redefini la positon au dessus de 0
		float new_toAddY = -0.35f;
		// The caller passes minus the hit y, so the_Y is the height above the ground hit. The
		// offset lifts it to 0.5, then 0.35 lower: 0.8 gives -0.65 and 0.2 gives -0.05. Below zero
		// it logs and sends -0.35.
		float the_Y = gameObject.transform.position.y + toAddY;
		// Il faut que ca soit positif
		if(the_Y>= 0)
		{
			// Il faut que l'objet soit revenu au dessus de 0.5 pour etre au bon etage
			if(the_Y>0.5f)
			{
				new_toAddY += (-(the_Y-0.5f));
			} 
			else
			{
				// Il faut que le bloc soit au dessus de 0 image
				new_toAddY += (0.5f - the_Y);
			}

		}
		else
		{
			Debug.LogError("ERROR PAS BIEN !!!");
		}

		if(onGameEvent != null) onGameEvent(GameEvent.ChallengeUpdated, TypeReward.FindSecretSquare, currentFloor, gameObject, 0, new_toAddY );
	}
	void FixedUpdate(){
		if(isFalling)
		{
			RaycastHit2D hit;
			// The hit counts as true when the line from StartCheckGround to CheckGround meets a
			// Ground or OneWayPlatform collider.
			bool isGround =(bool) (hit = Physics2D.Linecast( startGroundCheck.transform.position, groundCheck.position,
				1 << LayerMask.NameToLayer ("Ground") | 1 << LayerMask.NameToLayer ("OneWayPlatform"))); 
			if(isGround)
			{
				OpenObjectAfterFall(- hit.point.y);
			}
		}
	}
	public void SetFloor(int floor)
	{
		currentFloor = floor;
	}
}
