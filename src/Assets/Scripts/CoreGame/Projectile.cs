/*
 * Drives an enemy projectile once InitialiseBullet has run. A straight shot is pushed by force
 * each physics step until it lies farther than range from its start. A shot with no force destroys
 * itself after TimeBeforeDisappear, and a circular shot is left to physics. Player hits, and
 * platform hits on non-circular shots, start LaunchDestroy: physics is switched off, a Spine "die"
 * animation plays, and DestroyObject may then spawn a chain of duplicates and a follow-up prefab.
 * SetGlobalSpeed slows the shot by scaling velocity for straight shots or by toggling simulation
 * for circular ones.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class Projectile : MonoBehaviour
{
	public bool isAutoCollider = false;
	
	public float range = 3.0f;
	public float speed = 1.0f;
	public float moveForce = 300;
	public float maxSpeed = 3.0f;

	private Vector2 previousPositionVector = Vector2.zero;

	public float currrentMagnitude = 0;

	public float TimeBeforeDisappear = 2.0f;
	public Vector2 forceToAdd = Vector2.zero;
	private float globalSpeed = 1.0f;
	private float distanceDone = 0.0f;

    private float currentTimeBeforeDisappear = 0.0f;

    private OnUpdateStateEvent OnUpdate;
    private OnUpdateStateEvent OnFixedUpdate;

	public bool destroyWhenContact = true;

	private Rigidbody2D rigidBody2D;

	private bool isCirculaire = false;

	private bool isDestroy = false;
	private bool isDestroyLaunched = false;

	private int nbrDuplicate = 0;
	private Vector3 directionToAdd;

	public GameObject newProjPrefab;
	private Vector3 directionToAddNewProj;

    public bool isLoopIdle = true;
    private AudioSource audioSource;

    private OnStateEvent OnEventPorjectileCreated;

    /// <summary>
    /// The argument is a direction scaled by moveForce, so (1, 0) with moveForce 300 gives a force
    /// of (300, 0), applied each FixedUpdate while below maxSpeed.
    /// </summary>
    public void SetForceToAdd(Vector2 angle)
	{
        forceToAdd = angle * moveForce;
    }

	public void SetGlobalSpeed(float stateSpeed)
	{
		globalSpeed = stateSpeed;

		if (isCirculaire)
		{
			if (globalSpeed != 1.0f)
			{
				rigidBody2D.simulated = false;
			}
			else
			{
				rigidBody2D.simulated = true;
			}
		}
	}

    /// <summary>
    /// Circular shots skip both branches, so they get no update delegate and move only under
    /// physics until a contact sets the countdown.
    /// </summary>
    public void InitialiseBullet( bool circular)
	{
        audioSource = GetComponent<AudioSource>();
        isCirculaire = circular;

		rigidBody2D = GetComponent<Rigidbody2D>();

		if (isCirculaire == false)
		{
			if (moveForce > 0)
			{
                previousPositionVector = (Vector2)transform.position;
				distanceDone = 0.0f;
				rigidBody2D.gravityScale = 0.0f;
                OnFixedUpdate = UpdateRectilineProjectile;

                Collider2D coll = GetComponent<Collider2D>();

                if (coll) 
				{
					coll.isTrigger = true;
				}
			}
			else
			{
				// A shot with no push cannot be destroyed by contact and only expires on its
				// timer.
				destroyWhenContact = false;
				OnUpdate = UpdateDestroy;
			}
		}

		SetSpineInitState(gameObject, isAutoCollider, isLoopIdle, ProcessSoundEvent);

		// Re-applies the current speed now that rigidBody2D is assigned, so a circular shot's
		// simulated flag matches globalSpeed.
		SetGlobalSpeed(globalSpeed);
	}

	public void SetDuplicateProperties(int nbrDuplicate, Vector3 toAdd)
	{
		this.nbrDuplicate = nbrDuplicate;
		directionToAdd = toAdd;
	}

	public void SetInstantiateWhenDie(GameObject newProjectile, Vector3 pos)
	{
		newProjPrefab = newProjectile;
		directionToAddNewProj = pos;
	}

	void Update()
	{
		if (isDestroy) 
		{
            LaunchDestroy();
        }

		if (OnUpdate != null)
			OnUpdate();

		// Keeps the projectile's sound in step with a paused game (timeScale 0).
		if (audioSource != null)
		{
			if (Time.timeScale == 0)
			{
				audioSource.Pause();
			}
			else
			{
				audioSource.UnPause();
			}
		}
	}

	void FixedUpdate()
	{
		if (OnFixedUpdate != null)
			OnFixedUpdate();

		if (rigidBody2D != null)
		{
			if (!isCirculaire)
			{
				// Scales velocity every physics step, so with globalSpeed 0.5 a velocity of 4
				// becomes 2 on the next step. The force in UpdateRectilineProjectile adds speed
				// back while the magnitude is under maxSpeed.
				rigidBody2D.velocity = rigidBody2D.velocity * globalSpeed;
			}
			else
			{
				if (globalSpeed != 1)
				{
					// Flipping simulated every step makes a slowed circular body move only on
					// every other physics step.
					rigidBody2D.simulated = !rigidBody2D.simulated;
				}
			}
		}
	}

	void UpdateDestroy()
	{
		if (currentTimeBeforeDisappear < TimeBeforeDisappear)
		{
			currentTimeBeforeDisappear += Time.deltaTime;
		}
		else
		{
            LaunchDestroy();
        }
	}

	/// <summary>
	/// isDestroyLaunched stops repeated contacts from restarting the death sequence. Clearing both
	/// delegates halts movement and timers while "die" plays.
	/// </summary>
	public void LaunchDestroy()
	{
		if (isDestroyLaunched)
			return;
		isDestroyLaunched = true;
		OnFixedUpdate = null;
		OnUpdate = null;
		if (!isAutoCollider)
			DisablePhysics(this.gameObject);
		var skeletonAnim = this.gameObject.GetComponentInChildren<SkeletonAnimation>(true);
		if (skeletonAnim != null)
		{
			// End fires for any finished track entry, so EndDestroy checks that the entry is "die"
			// before destroying.
			skeletonAnim.state.SetAnimation(0, "die", false);
			skeletonAnim.state.End += EndDestroy;
		}
        else DestroyObject();
    }

    /// <summary>
    /// Each duplicate is a clone offset by directionToAdd and carrying one fewer duplicate.
    /// nbrDuplicate 3 yields clones holding 2, 1 and 0, each spawned when the previous one dies.
    /// </summary>
    void DestroyObject()
	{
		if (nbrDuplicate > 0)
		{
			GameObject projGo = Instantiate(this.gameObject, this.gameObject.transform.position, this.gameObject.transform.rotation);
			projGo.name = this.name;
			projGo.transform.position = projGo.transform.position + directionToAdd;
			Projectile proj = projGo.GetComponent<Projectile>();
			proj.isAutoCollider = false;
			proj.InitialiseBullet(isCirculaire);
			proj.SetDuplicateProperties(nbrDuplicate - 1, directionToAdd);
			if (newProjPrefab != null)
			{
				proj.SetInstantiateWhenDie(newProjPrefab, directionToAddNewProj);
            }
			if (OnEventPorjectileCreated != null)
			{
				// The callback travels down the chain until the dying projectile's count equals
				// indexToSendEvent, and then it fires with the new clone's position. With index 1
				// and a start of 3, it fires when the projectile holding 1 spawns the last clone.
				if (nbrDuplicate == indexToSendEvent)
				{
                    OnEventPorjectileCreated(new object[] { proj.transform.position });
                }
				else
				{
					proj.SetEventWhenProjCreated(OnEventPorjectileCreated, indexToSendEvent);
                }
            }
			projGo.transform.SetParent(this.transform.parent, true);
        }

        // The follow-up prefab spawns at this position plus directionToAddNewProj on every death,
        // and duplicates inherit it.
        if (newProjPrefab != null)
		{
			GameObject projGo = Instantiate(newProjPrefab, this.gameObject.transform.position, Quaternion.identity);
			projGo.transform.position = projGo.transform.position + directionToAddNewProj;
			Projectile proj = projGo.GetComponent<Projectile>();
			proj.InitialiseBullet(isCirculaire);
			projGo.transform.SetParent(this.transform.parent, true);
        }
		Destroy(gameObject);
    }

	void EndDestroy(Spine.AnimationState state, int trackIndex)
	{
		if (state.GetCurrent(trackIndex).animation.name == "die")
			DestroyObject();
	}

	void UpdateRectilineProjectile()
	{
		currrentMagnitude = rigidBody2D.velocity.magnitude;

		if (currrentMagnitude < maxSpeed)
		{
			rigidBody2D.AddForce(forceToAdd);
		}

		// previousPositionVector is set only in InitialiseBullet, so this is the straight-line
		// distance from the launch point, not the distance of one step.
		float distanceFrom2Points = Vector2.Distance(transform.position, previousPositionVector);
		distanceDone += distanceFrom2Points;
		if (distanceFrom2Points > range)
		{
			LaunchDestroy();
        }
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (destroyWhenContact)
		{
			if (collision.gameObject.layer == LayerMask.NameToLayer("Player")
					|| collision.gameObject.layer == LayerMask.NameToLayer("Player2"))
			{
				LaunchDestroy();
			}
			else if(isCirculaire)
			{
				OnUpdate = UpdateDestroy;
			}
			else if (ProcessDetectPlatform(collision.gameObject))
			{
				LaunchDestroy();
			}
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (destroyWhenContact)
		{
			if (collision.gameObject.layer == LayerMask.NameToLayer("Player")
					|| collision.gameObject.layer == LayerMask.NameToLayer("Player2"))
			{
				LaunchDestroy();
			}
			else if (isCirculaire)
			{
				OnUpdate = UpdateDestroy;
			}
			else if (ProcessDetectPlatform(collision.gameObject))
			{
				LaunchDestroy();
			}
		}
	}

	/// <summary>
	/// True only for non-circular shots that have a non-zero push.
	/// </summary>
	public bool RectiligneMove()
	{
		return !isCirculaire && forceToAdd != Vector2.zero;
	}

	public static void SetSpineInitState(GameObject element, bool isAutoCollider, bool isisLoopIdle, Spine.AnimationState.EventDelegate soundEvent = null)
	{
		SkeletonAnimation skeleton = element.GetComponentInChildren<SkeletonAnimation>();
		if (skeleton != null)
		{
			// The skin picks the opening animation: skin "fire" looks for "start_fire", while the
			// default skin looks for "start". If that animation exists it plays once and "idle" is
			// queued after it; otherwise "idle" starts directly.
			string startAniName = "start";

			if (skeleton.initialSkinName != "default")
			{
				startAniName += "_" + skeleton.initialSkinName;
			}

			Spine.Animation animation = skeleton.skeleton.data.animations.Find((Spine.Animation a) =>
			{
				return a.name == startAniName;
			});

			if (animation != null )
			{
				skeleton.state.SetAnimation(0, startAniName, false);
				skeleton.state.AddAnimation(0, "idle", isisLoopIdle, 0);
			}
			else
			{
				skeleton.state.SetAnimation(0, "idle", isisLoopIdle);
			}

			skeleton.state.Event += soundEvent;

			if (isAutoCollider)
			{
				// Builds the attack collider from the "AttackCollider" bone only when asked, which
				// is why LaunchDestroy leaves physics alone for auto-collider shots.
				SpineManager.AttachColliderFromBoneName(skeleton, "AttackCollider", "EnemyAttack", "default");
			}
		}
	}

	/// <summary>
	/// Plays the attached AudioSource when the animation emits a "SoundEvent" event.
	/// </summary>
	void ProcessSoundEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data.name == "SoundEvent")
		{
			if (audioSource != null)
			{
				audioSource.Play();
			}
		}
	}

	/// <summary>
	/// Rotates only the skeleton child, so the visual turns while the root and its physics body
	/// keep their rotation.
	/// </summary>
	public static void SetSpineElementRotation(GameObject element, float angle)
	{
		SkeletonAnimation skeleton = element.GetComponentInChildren<SkeletonAnimation>();
		if (skeleton != null)
		{
			skeleton.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
		}
	}

	/// <summary>
	/// Hits on player layers and platform layers both count as contacts.
	/// </summary>
	public static bool ProcessDetect(Collider2D collision)
	{
		if (collision.gameObject.layer == LayerMask.NameToLayer("Player")
				|| collision.gameObject.layer == LayerMask.NameToLayer("Player2"))
		{
			return true;
		}

		if (collision.gameObject.layer == LayerMask.NameToLayer("Ground")
				|| collision.gameObject.layer == LayerMask.NameToLayer("GroundWall")
				|| collision.gameObject.layer == LayerMask.NameToLayer("EnemyLock"))
		{
			return true;
		}
        return false;
    }

    public static bool ProcessDetectPlatform(GameObject gameObjectColl)
	{
        if (gameObjectColl.layer == LayerMask.NameToLayer("Ground")
               || gameObjectColl.layer == LayerMask.NameToLayer("GroundWall")
               || gameObjectColl.layer == LayerMask.NameToLayer("EnemyLock"))
		{
			return true;
		}
        return false;
	}

    /// <summary>
    /// GetComponentsInChildren also returns this object's own colliders, so every collider in the
    /// hierarchy ends up disabled.
    /// </summary>
    public static void DisablePhysics(GameObject gameObjectColl)
	{
        Collider2D coll = gameObjectColl.GetComponent<Collider2D>();
        if (coll != null)
		{
			coll.enabled = false;
		}
		Rigidbody2D rb = gameObjectColl.GetComponent<Rigidbody2D>();
		if (rb != null)
		{
			rb.gravityScale = 0.0f;
			rb.velocity = Vector3.zero;
		}
        Collider2D[] colls = gameObjectColl.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D list in colls)
        {
            list.enabled = false;
        }
    }

	/// <summary>
	/// -1 never equals a positive duplicate count, so with this default the callback is only passed
	/// along and never fires.
	/// </summary>
	int indexToSendEvent = -1;

	public void SetEventWhenProjCreated(OnStateEvent onEventPorjectileCreated, int indexProjectileToSendEvent)
	{
		OnEventPorjectileCreated = onEventPorjectileCreated;
		indexToSendEvent = indexProjectileToSendEvent;
    }

	[HeaderAttribute("Wind Properties")] 
	public bool isMultiSize = true;

	public Vector2 forceWind = new Vector2();
}
