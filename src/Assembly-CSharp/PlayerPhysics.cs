/*
 * Drives the player's Rigidbody2D on each physics step. It detects ground with two foot linecasts,
 * pushes the body horizontally under speed caps, applies normal and power jumps, lowers gravity
 * while gliding, clamps the fall speed and keeps a short grace window for late jumps. Trigger and
 * collision callbacks turn contacts into commands sent through OnUpdateState, and platform effects
 * slow or push the body. Most shared state lives on PlayerManager, whose flags (jump, powerJump,
 * fly, grounded and others) are read and cleared here. Start resolves the ground checks and the
 * layer mask. SetPlayerManager must run before physics starts, because it fetches the Rigidbody2D
 * and records the root parent used after riding moving platforms.
 */
using System;
using UnityEngine;

public class PlayerPhysics : MonoBehaviour
{

	/// <summary>
	/// Added once per level in UpdateTimeCanGlide: level 2 gives TIME_MAX_IN_AIR + 0.6.
	/// </summary>
	public const float TIME_IN_AIR_TRESHOLD_ADDER = 0.3f;
	/// <summary>
	/// Set to -1 on each grounded step. While flying, a value above TIME_TOLERANCE_JUMP cancels
	/// pending jumps.
	/// </summary>
	public float currentTimeBeforeEndPlane;
	public float currentTimeMaxInAir = 0.6f;
	/// <summary>
	/// Upper bound of the late-jump grace window. With a 0.02 fixed step the counter passes 0.02,
	/// 0.04 … 0.16 and closes at about 0.18, giving roughly eight steps.
	/// </summary>
	private float TIME_TOLERANCE_JUMP = 0.175f;
	/// <summary>
	/// Zero means the grace window is closed or has not started. Any positive value up to
	/// TIME_TOLERANCE_JUMP means a jump is still accepted after leaving the ground.
	/// </summary>
	public float currentTimeToleranceJump;
	/// <summary>
	/// Y position recorded when one-way collisions start being ignored. Collisions come back once
	/// the player is 0.5 below it.
	/// </summary>
	public float distanceFalled;

	private Transform parentWorldRootPlayer;

	public Vector2 forceJump = new Vector2(10, 10);
	public Vector2 forceMoveHorizontal = new Vector2(0.1f, 0);
	public float moveForce = 300f;
	public float runForce = 600f;
	public float gravityScaleFly = 2f;
	public float gravityScaleNormal = 3f;
	public float maxSpeed = 3f;
	public float maxSpeedJumpInRun = 4.5f;

	[HideInInspector]
	public float MAX_SPEED_HORI = 3f;
	[HideInInspector]
	public float MAX_SPEED_JUMP_IN_RUN_HORI = 5f;
	[HideInInspector]
	public float TIME_MAX_IN_AIR = 0.6f;


	/// <summary>
	/// Terminal downward velocity. Any faster fall is clamped to this value each step.
	/// </summary>
	public float veryMaxSpeedFall = -10f;

	private Rigidbody2D rigidBodyPlayer;

	private BoxCollider2D boxColliderBody;
	/// <summary>
	/// Snapshot of the body velocity taken near the end of each FixedUpdate. On the next step it
	/// still holds the previous value, which the stuck check compares against.
	/// </summary>
	public Vector2 velocity;
	public float angularVelocity;

	public float jumpForce = 150f;

	public float toVel = 2.5f;
	public float maxVel = 15f;
	public float maxForce = 40f;
	public float gain = 5f;

	/// <summary>
	/// Indexed through SetPowerJump(level - 1): level 1 gives 420 and level 6 gives 960. A level
	/// outside 1..6 makes the power jump throw IndexOutOfRangeException.
	/// </summary>
	public float[] powerJumpForceTab = new float[] { 420f, 558f, 680f, 782f, 877f, 960f };
	/// <summary>
	/// Either moveForce or runForce. It scales the horizontal push and is also the velocity
	/// threshold in the movement check.
	/// </summary>
	private float currentForce;
	private int indexPowerJumpForceTab;


	// Points below the player's feet.
	// If a linecast to them hits a ground layer,
	// the player is grounded.

	public Transform groundCheck;
	public Transform groundCheck2;
	/// <summary>
	/// Scratch positions used only by the facing-left branch of ResolveLockedPlayer.
	/// </summary>
	private Vector2 posCheckLock;
	private Vector2 posCheckLock2;
	public GameObject startGroundCheck;
	public GameObject startGroundCheck2;
	/// <summary>
	/// Lowest vertical velocity seen so far. It is only ever lowered here.
	/// </summary>
	public float velocityY;
	/// <summary>
	/// Updated while rising, so after the ascent it holds the highest Y reached.
	/// </summary>
	public float maxYposition;
	public float velocityX;

	/// <summary>
	/// End point of a longer probe used by CanConsiderateJump, which lets a jump pressed just
	/// before landing stay pending.
	/// </summary>
	public Transform groundCheckJumpConsiderate;
	public GameObject startGroundCheckJumpConsiderate;

	/// <summary>
	/// Horizontal input multiplier, where the sign is the direction. Zero means no horizontal push.
	/// </summary>
	public float currentHoriValue;


	private PlayerManager playerManager;

	public OnUpdatePlayerStateEvent OnUpdateState;

	/// <summary>
	/// Collider heights and offsets swapped by SetCrouchedColliderState.
	/// </summary>
	private float standSizeY = 0.69f;
	private float crouchSizeY = 0.25f;
	private float standOffsetY = -0.12f;
	private float crouchOffsetY = -0.328f;

	private int indexLayerGround;
	private int indexLayerOneWay;
	private int indexLayerOneWayOnlyPlayer;
	private int indexLayerOneWayMove;
	/// <summary>
	/// Union of the four layers that count as ground for the foot linecasts.
	/// </summary>
	private int maskGrounded;

	/// <summary>
	/// True while one-way layers are ignored so the player can drop through them.
	/// </summary>
	private bool avoidingOneWay;

	public float previousVelocityY;
	/// <summary>
	/// Force and X position from the last push, compared on the next step to detect a body that
	/// cannot move.
	/// </summary>
	public float previousForceX;
	public float previousPositionX;
	public float previousVelocityX;

	void Start()
	{
		groundCheck = HelperGO.GetGOByNameRecursivlyFromParent("Ground_Check", gameObject, false).transform;
		groundCheck2 = HelperGO.GetGOByNameRecursivlyFromParent("Ground_Check2", gameObject, false).transform;
		boxColliderBody = transform.GetComponent<BoxCollider2D>();
		currentForce = moveForce;
		indexLayerGround = LayerMask.NameToLayer("Ground");
		indexLayerOneWay = LayerMask.NameToLayer("OneWayPlatform");
		// NameToLayer returns -1 for an unknown name. In C#, 1 << -1 shifts by 31, so a missing
		// layer name would set the sign bit of the mask.
		indexLayerOneWayOnlyPlayer = LayerMask.NameToLayer("UIGlobal");
		indexLayerOneWayMove = LayerMask.NameToLayer("MovePlatform");
		maskGrounded = (1 << indexLayerGround) | (1 << indexLayerOneWay) | (1 << indexLayerOneWayOnlyPlayer) | (1 << indexLayerOneWayMove);
	}

	public float GetVerticalVelocity()
	{
		return rigidBodyPlayer.velocity.y;
	}

	public float GetHorizontalVelocity()
	{
		return rigidBodyPlayer.velocity.x;
	}

	public Vector2 GetVelocity()
	{
		return rigidBodyPlayer.velocity;
	}

	public Vector2 GetVelocityFixedUpdate()
	{
		return velocity;
	}


	public void SetPlayerManager(PlayerManager playerManager)
	{
		this.playerManager = playerManager;

		// The current parent becomes the world root that ResetToRootParent returns to, so this
		// must be called while the player sits under that root.
		parentWorldRootPlayer = transform.parent;
		rigidBodyPlayer = GetComponent<Rigidbody2D>();

		if (rigidBodyPlayer == null)
		{
			Debug.LogError("[Player] pas de rigidBodyPlayer sur le player");
		}
		previousVelocityY = rigidBodyPlayer.velocity.y;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (playerManager != null && !playerManager.currentIsDie)
		{
			if (other.gameObject.layer == LayerMask.NameToLayer("Loot"))
			{
				// Loot sends the trigger's parent object, while a SecretSquare-tagged trigger
				// sends the trigger object itself.
				if (other.gameObject.tag != "SecretSquare")
				{
					OnUpdateState(CmdPlayer.Loot, new object[] { other.transform.parent.gameObject });
				}
				else
				{
					OnUpdateState(CmdPlayer.HurtSecretSquare, new object[] { other.gameObject });
				}
			}
			else if (other.gameObject.layer == LayerMask.NameToLayer("EnemyAttack"))
			{
				ProcessPlayerHurtAttackCollider(other.gameObject);
			}
		}
	}

	private void ProcessEffectPlatformStay(GameObject gameObjectEffect)
	{
		if (playerManager.canPlay && gameObjectEffect.tag != "Untagged")
		{
			// Enum.Parse throws ArgumentException when the tag is not a TypeEffect name. Every tag
			// other than Untagged on these platforms must match one.
			TypeEffect typeEffect = (TypeEffect)Enum.Parse(typeof(TypeEffect), gameObjectEffect.tag);
			switch (typeEffect)
			{
				case TypeEffect.Sticky:
					if (playerManager.grounded)
					{
						var velocity = rigidBodyPlayer.velocity;
						// Applied on every step of contact, so speed decays quickly: 3 becomes 1,
						// then about 0.33.
						velocity.x /= 3;
						rigidBodyPlayer.velocity = velocity;
					}
					break;
				case TypeEffect.Speed:
					if (playerManager.grounded)
					{
						// The direction comes from the sign of the first child's local X scale: a
						// positive scale pushes right with force 11.
						Vector2 forceOpposite = Math.Sign(gameObjectEffect.transform.GetChild(0).localScale.x) > 0 ? Vector2.right : Vector2.left;
						rigidBodyPlayer.AddForce(forceOpposite * 11);
					}
					break;
				case TypeEffect.Wind:
					Projectile projectileWind = HelperGO.SearchComponentOnParentAndOnGO<Projectile>(gameObjectEffect);
					if (projectileWind == null)
					{
						Debug.LogError("No Projectile ");
						// Without a Projectile component the player is pushed away from the
						// effect's X position.
						Vector2 forceOppositeWind = gameObjectEffect.transform.position.x < gameObject.transform.position.x ? Vector2.right : Vector2.left;
						rigidBodyPlayer.AddForce(forceOppositeWind * 18);
					}
					else if (projectileWind.isMultiSize)
					{
						Vector2 forceOppositeWind2 = gameObjectEffect.transform.position.x < gameObject.transform.position.x ? Vector2.right : Vector2.left;
						rigidBodyPlayer.AddForce(forceOppositeWind2 * 18);
					}
					else
					{
						// forceToAdd is scaled component by component: (2, 1) with forceWind (5,
						// 0) gives (10, 0).
						Vector2 forceWind = projectileWind.forceToAdd;
						forceWind.x *= projectileWind.forceWind.x;
						forceWind.y *= projectileWind.forceWind.y;
						rigidBodyPlayer.AddForce(forceWind);
					}
					break;
				default:
					break;
			}
		}

	}

	void OnTriggerStay2D(Collider2D other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("EnemyAttack"))
		{
			// Re-sent on every step of overlap. ProcessPlayerHurtAttackCollider decides whether it
			// has any effect.
			ProcessPlayerHurtAttackCollider(other.gameObject);
		}
		else if (other.gameObject.layer == indexLayerOneWayMove)
		{
			ProcessEffectPlatformStay(other.gameObject);
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.layer == LayerMask.NameToLayer("EnemyAttack"))
		{
			ProcessPlayerHurtAttackCollider(collision.gameObject);
		}
	}

	private void ProcessPlayerHurtAttackCollider(GameObject hurtedGo)
	{
		// Hurts the player only when it is vulnerable. Otherwise it reacts only if an
		// invincibility effect is active, and does nothing else.
		if (playerManager.canBeHurted)
		{
			OnUpdateState(CmdPlayer.Hurted, new object[] { hurtedGo });
		}
		else if (playerManager.HaveInvicibilityEffect())
		{
			OnUpdateState(CmdPlayer.ApplyInvincibilityEffect, new object[] { hurtedGo });
		}
	}

	/// <summary>
	/// Returns true when the ray hit nothing or hit one of the listed layers, and false only for
	/// any other layer, such as solid Ground. The results for both feet are ANDed, so dropping is
	/// blocked if either foot stands on solid ground.
	/// </summary>
	private bool CanDownPhysics(RaycastHit2D hit, params int[] masks)
	{
		if (hit.collider != null)
		{
			foreach (int mask in masks)
			{
				if (hit.collider.gameObject.layer == mask)
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}

	private bool IsOnMovePlatform(RaycastHit2D hit, RaycastHit2D hit2)
	{
		// The first foot has priority. Parenting the player to the platform carries it along, and
		// no platform hit returns the player to the root.
		if (hit.collider != null && hit.collider.gameObject.layer == indexLayerOneWayMove)
		{
			SetPlayerParent(hit.collider.transform);
			return true;
		}
		else if (hit2.collider != null && hit2.collider.gameObject.layer == indexLayerOneWayMove)
		{
			SetPlayerParent(hit2.collider.transform);
			return true;
		}
		ResetToRootParent();
		return false;
	}

	private void SetPlayerParent(Transform parent)
	{
		transform.SetParent(parent);
	}

	private void ResetToRootParent()
	{
		transform.SetParent(parentWorldRootPlayer);
	}

	public bool IsInMovePlatform()
	{
		return transform.parent != parentWorldRootPlayer;
	}

	void FixedUpdate()
	{
		if (playerManager != null && !playerManager.currentIsDie && playerManager.isEndHurt)
		{
			// True when the player is neither in a jump nor flying. Jumps and the stuck reset
			// clear it, and it gates the grace-window timer at the end of the step.
			bool currentPlayerJump = !playerManager.jumpState && !playerManager.fly;

			// stock previous state
			bool previousGrounded = playerManager.grounded;

			// The player is only grounded if a linecast to the child "GroundCheck" hits anything on the mask
			RaycastHit2D hit = Physics2D.Linecast(startGroundCheck.transform.position, groundCheck.position, maskGrounded);
			playerManager.grounded1 = hit;
			RaycastHit2D hit2 = Physics2D.Linecast(startGroundCheck2.transform.position, groundCheck2.position, maskGrounded);
			playerManager.grounded2 = hit2;

			// garde as true même si un des 2 Ground check false 
			playerManager.grounded = hit || hit2;

			if (playerManager.grounded)
			{
				// can prevent if hit one way layer
				playerManager.canDownPhysics = CanDownPhysics(hit, new int[] { indexLayerOneWay, indexLayerOneWayOnlyPlayer, indexLayerOneWayMove });
				playerManager.canDownPhysics &= CanDownPhysics(hit2, new int[] { indexLayerOneWay, indexLayerOneWayOnlyPlayer, indexLayerOneWayMove });
			}
			else
			{
				playerManager.canDownPhysics = false;
			}

			if (playerManager.grounded)
			{
				IsOnMovePlatform(hit, hit2);
			}

			// Detects the landing step, when the player was airborne and is now grounded.
			if (previousGrounded != playerManager.grounded && playerManager.grounded)
			{
				playerManager.isEndAttack = true;
				playerManager.isEndPwPlant = true;
				playerManager.lastJumpIsPowerJump = false;
				// si le player tombe dans le vide ne pas setter  
				if (rigidBodyPlayer.velocity.y < 0)
				{
					// Only set for a descending landing.
					playerManager.haveToForceGroundedAnimation = true;
				}
			}

			if (rigidBodyPlayer.velocity.y <= 0 && playerManager.grounded)
			{
				// Jump states clear only once the matching input flag has been consumed, so a
				// fresh jump request is not wiped on the same step.
				if (!playerManager.jump && playerManager.jumpState)
				{
					playerManager.jumpState = false;
					playerManager.jumpStateInRun = false;
				}
				if (!playerManager.powerJump && playerManager.powerJumpState)
				{
					playerManager.powerJumpState = false;
				}
			}


			if (playerManager.grounded)
			{
				currentTimeBeforeEndPlane = -1;
				playerManager.ResetGlide();
			}
			if (!playerManager.canFly && playerManager.grounded)
			{
				playerManager.canFly = true;
			}

			// If the player should move horizontally...
			if (!playerManager.canDown && currentHoriValue != 0)
			{
				// Velocity along the input direction is compared with the force value. For
				// example, input 1, vx 3 and force 300 give 3 < 300, so the push applies.
				if (currentHoriValue * rigidBodyPlayer.velocity.x < currentForce)
				{
					// The previous step pushed but X did not change at all, so the player is
					// stuck. Horizontal velocity is zeroed, the push is skipped and the grace
					// timer is held.
					if (previousForceX != 0 && previousPositionX == transform.position.x)
					{
						// le perso n'arrive pas avancer alors on 
						// stop pour le pas casser la physic
						previousForceX = 0;
						// reset velocity
						rigidBodyPlayer.velocity = new Vector2(0, rigidBodyPlayer.velocity.y);
						// restore idleState (else le player vole au plafond ou s'embourbe dans le sol de manieres random)
						currentPlayerJump = false;
					}
					else
					{
						// Add a horizontal force to the player.
						Vector2 forceAdderVector = Vector2.right * currentHoriValue * currentForce;
						// Detaching before the push moves the body in world space.
						// IsOnMovePlatform re-parents it on the next grounded step if it is still
						// on the platform.
						ResetToRootParent();

						rigidBodyPlayer.AddForce(forceAdderVector);
						previousForceX = forceAdderVector.x;
						previousPositionX = transform.position.x;
					}
				}
			}

			//If the player's horizontal velocity is greater than the maxSpeed...
			if (!playerManager.grounded && playerManager.jumpStateInRun)
			{
				// The cap keeps the sign: vx -5 with a cap of 4.5 becomes -4.5.
				if (Mathf.Abs(rigidBodyPlayer.velocity.x) > maxSpeedJumpInRun)
				{
					// ... set the player's velocity to the maxSpeed in the x axis.
					rigidBodyPlayer.velocity = new Vector2(Mathf.Sign(rigidBodyPlayer.velocity.x) * maxSpeedJumpInRun, rigidBodyPlayer.velocity.y);
				}
			}
			else
			{
				var xvelocity = Mathf.Abs(rigidBodyPlayer.velocity.x);
				if (xvelocity > maxSpeed)
				{
					// ... set the player's velocity to the maxSpeed in the x axis.
					rigidBodyPlayer.velocity = new Vector2(Mathf.Sign(rigidBodyPlayer.velocity.x) * maxSpeed, rigidBodyPlayer.velocity.y);
				}
			}

			if (playerManager.waitjump)
			{
				// A buffered jump survives only while the landing probe sees ground during a fall
				// or the grace window is open.
				playerManager.waitjump = CanConsiderateJump() || IsToleranceAvailable();
			}

			// Gliding longer than the tolerance drops any pending jump.
			if (playerManager.fly && currentTimeBeforeEndPlane > TIME_TOLERANCE_JUMP)
			{
				playerManager.waitjump = false;
				playerManager.jump = false;
			}

			if ((playerManager.grounded && playerManager.jump) || playerManager.waitjump)
			{
				// ... add a force in the Y axis
				float xVelocityTmp = rigidBodyPlayer.velocity.x;
				// The impulse is applied only when not rising, which prevents stacking a jump on
				// an ascent. Velocity is zeroed first, so the Y force equals jumpForce and the X
				// force is the old vx times forceJump.x, for example 3 * 10 = 30. The flags clear
				// either way.
				if (rigidBodyPlayer.velocity.y <= 0)
				{
					rigidBodyPlayer.velocity = Vector3.zero;
					ResetToRootParent();
					rigidBodyPlayer.AddForce(new Vector2(xVelocityTmp * forceJump.x, jumpForce - rigidBodyPlayer.velocity.y));
					OnUpdateState(CmdPlayer.JumpView, new object[0]);
				}

				playerManager.jump = false;
				playerManager.waitjump = false;
				currentPlayerJump = false;

				playerManager.playerView.CreateSmokeJump();

				ResetToleranceJump();
			}

			if (playerManager.powerJump)
			{
				ResetToRootParent();
				// Vertical velocity is zeroed so the tabled force gives the same height whatever
				// the current fall speed.
				rigidBodyPlayer.velocity = new Vector3(rigidBodyPlayer.velocity.x, 0);
				rigidBodyPlayer.AddForce(new Vector2(0, powerJumpForceTab[indexPowerJumpForceTab]));
				playerManager.powerJump = false;
				playerManager.powerJumpState = true;
				currentPlayerJump = false;

				ResetToleranceJump();
			}

			if (playerManager.fly)
			{
				// While descending, Y velocity is reset to zero each step under reduced gravity,
				// so the player sinks only as much as one step of gravity adds.
				if (rigidBodyPlayer.velocity.y <= 0)
				{
					playerManager.jumpState = false;
					playerManager.powerJumpState = false;
					rigidBodyPlayer.gravityScale = gravityScaleFly;
					rigidBodyPlayer.velocity = new Vector2(rigidBodyPlayer.velocity.x, 0);
				}
				else
				{
					rigidBodyPlayer.gravityScale = gravityScaleNormal;
				}
			}
			else
			{
				rigidBodyPlayer.gravityScale = gravityScaleNormal;
			}

			// learn velocityY min
			previousVelocityY = rigidBodyPlayer.velocity.y;
			if (rigidBodyPlayer.velocity.y > 0)
			{
				maxYposition = transform.position.y;
			}

			if (rigidBodyPlayer.velocity.y < veryMaxSpeedFall)
			{
				var velocitySpeed = rigidBodyPlayer.velocity.normalized;
				velocitySpeed.x = rigidBodyPlayer.velocity.x;
				// The normalized value is fully overwritten. The result keeps X and sets Y to the
				// cap, for example vy -14 becomes -10.
				velocitySpeed.y = veryMaxSpeedFall;
				rigidBodyPlayer.velocity = velocitySpeed;
			}
			if (rigidBodyPlayer.velocity.y < velocityY)
			{
				velocityY = rigidBodyPlayer.velocity.y;
			}

			if (!playerManager.fly)
			{
				if (rigidBodyPlayer.velocity.y <= 0 && !playerManager.grounded)
				{
					// Both this step and the previous snapshot are completely still while
					// airborne, which is treated as a stuck player.
					if (velocity.y == 0 && rigidBodyPlayer.velocity.y == 0 && rigidBodyPlayer.velocity.x == 0)
					{
						ResolveLockedPlayer();
					}

					// Sent on every airborne descending step when not flying.
					OnUpdateState(CmdPlayer.Fall, new object[0]);
				}
			}

			velocity = rigidBodyPlayer.velocity;
			angularVelocity = rigidBodyPlayer.angularVelocity;

			if (avoidingOneWay)
			{
				// Starting at Y 2, collisions come back at Y 1.5 or lower.
				if (transform.position.y <= distanceFalled - 0.5f)
				{
					EnableCollisionOneWay(false);
				}
			}

			// laisse le temps pour valider le saut avant que le player retombe sur le sol sinon il faut attendre le prochain fixed pour re-sauter
			if (currentPlayerJump)
			{
				// The timer starts only on the step the player walks off an edge without jumping
				// and without dropping through a one-way. It then counts while the window is open
				// and returns to 0 once it passes the window.
				if (currentTimeToleranceJump == 0)
				{
					if (
						!avoidingOneWay &&
						!playerManager.jumpState &&
						!playerManager.jumpStateInRun &&
						!playerManager.powerJumpState &&
						previousGrounded && !playerManager.grounded)
					{
						currentTimeToleranceJump += Time.fixedDeltaTime;
					}
				}
				else if (IsToleranceAvailable())
				{
					currentTimeToleranceJump += Time.fixedDeltaTime;
				}
				else
				{
					ResetToleranceJump();
				}
			}
		}
	}

	// si le player touche le sol avec sa tête, il ne peut plus avancer
	// resolution: pousse le joueur
	private void ResolveLockedPlayer()
	{
		// Probes the Ground layer one unit ahead of one foot and one unit behind the other. A
		// front hit pushes by (50, 100) and a back hit by (25, 0), both toward the facing
		// direction. When both hit, the back probe wins because it is evaluated last.
		bool hitLockFacingRight = false;
		bool hitLockDirectionIsLeft = false;
		bool hitLockAxeIsY = true;
		if (playerManager.facingRight)
		{
			// check with player facingRight
			Vector3 posCheckLockNextFrame = groundCheck.position;
			posCheckLockNextFrame.x += 1;
			RaycastHit2D hitLock = Physics2D.Linecast(startGroundCheck.transform.position, posCheckLockNextFrame, 1 << indexLayerGround);
			hitLockFacingRight = hitLock;
			if (hitLock)
			{
				hitLockDirectionIsLeft = false;
				hitLockAxeIsY = true;
			}

			// check with player back
			posCheckLockNextFrame = groundCheck2.position;
			posCheckLockNextFrame.x -= 1;
			hitLock = Physics2D.Linecast(startGroundCheck2.transform.position, posCheckLockNextFrame, 1 << indexLayerGround);
			hitLockFacingRight |= hitLock;
			if (hitLock)
			{
				hitLockDirectionIsLeft = false;
				hitLockAxeIsY = false;
			}
		}
		else
		{
			// check with player facing left
			posCheckLock = groundCheck.position;
			posCheckLock.x -= 1;
			RaycastHit2D hitLockPlayerLeft = Physics2D.Linecast(startGroundCheck.transform.position, posCheckLock, 1 << indexLayerGround);
			hitLockFacingRight = hitLockPlayerLeft;
			if (hitLockPlayerLeft)
			{
				hitLockDirectionIsLeft = true;
				hitLockAxeIsY = true;
			}

			// check with player back
			posCheckLock2 = groundCheck2.position;
			posCheckLock2.x += 1;
			hitLockPlayerLeft = Physics2D.Linecast(startGroundCheck2.transform.position, posCheckLock2, 1 << indexLayerGround);
			hitLockFacingRight |= hitLockPlayerLeft;
			if (hitLockPlayerLeft)
			{
				hitLockDirectionIsLeft = true;
				hitLockAxeIsY = false;
			}
		}

		// resolve
		if (hitLockFacingRight)
		{
			var forceX = hitLockAxeIsY ? 0.5f : 0.25f;
			var forceY = hitLockAxeIsY ? 1 : 0;

			rigidBodyPlayer.AddForce(new Vector3(hitLockDirectionIsLeft ? -forceX : forceX, forceY, 0) * 100);
		}
	}

	/// <summary>
	/// Enabling records the current Y and ignores collisions between the player's current layer and
	/// the three one-way layers. Disabling clears the record. The glide is reset in both cases.
	/// </summary>
	public void EnableCollisionOneWay(bool enable)
	{
		if (enable)
		{
			distanceFalled = transform.position.y;
			avoidingOneWay = true;
		}
		else
		{
			avoidingOneWay = false;
			distanceFalled = 0;
		}
		Physics2D.IgnoreLayerCollision(gameObject.layer, indexLayerOneWay, enable);
		Physics2D.IgnoreLayerCollision(gameObject.layer, indexLayerOneWayOnlyPlayer, enable);
		Physics2D.IgnoreLayerCollision(gameObject.layer, indexLayerOneWayMove, enable);

		playerManager.ResetGlide();
	}

	private void ResetToleranceJump()
	{
		currentTimeToleranceJump = 0;
	}

	public bool IsToleranceAvailable()
	{
		// The window is open for values in (0, TIME_TOLERANCE_JUMP].
		if (currentTimeToleranceJump > 0 && currentTimeToleranceJump <= TIME_TOLERANCE_JUMP)
		{
			return true;
		}
		return false;
	}

	public void SetLayer(string pHYSICS_LAYER_PLAYER2)
	{
		gameObject.layer = LayerMask.NameToLayer(pHYSICS_LAYER_PLAYER2);
		GameObject bottomCollider = HelperGO.GetGOByNameRecursivlyFromParent("BottomCollider", gameObject, false);
		// The BottomCollider child is kept on the same layer as the player, so both collide alike.
		bottomCollider.layer = gameObject.layer;
	}

	public void Reset()
	{
		// Restores one-way collisions, stops the body, returns to walk force, clears input,
		// detaches from any platform and makes the body dynamic again.
		EnableCollisionOneWay(false);
		rigidBodyPlayer.velocity = Vector3.zero;
		SetRunPhysicsState(false, false);
		currentHoriValue = 0;
		ResetToRootParent();
		LockGravity(false);
	}

	public void SetRunPhysicsState(bool run, bool grounded)
	{
		currentForce = moveForce;
		// Run force applies only when both running and grounded. An airborne run falls back to
		// moveForce.
		if (run && grounded)
		{
			currentForce = runForce;
		}
	}

	public void SetPowerJump(int indexPowerJump)
	{
		// Levels are 1-based, while the table is 0-based.
		indexPowerJumpForceTab = indexPowerJump - 1;
	}

	public bool GetIsWalking()
	{
		return currentForce != runForce;
	}

	public void SetCrouchedColliderState(bool isCrouched)
	{
		// Vector2 is a struct, so the edited copies must be assigned back for the change to take
		// effect.
		Vector2 size = boxColliderBody.size;
		Vector2 offset = boxColliderBody.offset;

		if (isCrouched)
		{
			size.y = crouchSizeY;
			offset.y = crouchOffsetY;
		}
		else
		{
			size.y = standSizeY;
			offset.y = standOffsetY;
		}
		boxColliderBody.size = size;
		boxColliderBody.offset = offset;
	}

	public void LockGravity(bool lockGravity)
	{
		if (lockGravity)
		{
			rigidBodyPlayer.velocity = Vector3.zero;
			// A kinematic body with zero gravity and zero velocity stays in place until
			// LockGravity(false) is called.
			rigidBodyPlayer.isKinematic = true;
			rigidBodyPlayer.gravityScale = 0;
		}
		else
		{
			rigidBodyPlayer.gravityScale = gravityScaleNormal;
			rigidBodyPlayer.isKinematic = false;
		}

	}

	public bool CanConsiderateJump()
	{
		// The longer probe is used only while falling, so an upward pass never buffers a jump.
		if (rigidBodyPlayer.velocity.y < 0)
		{
			RaycastHit2D hit = Physics2D.Linecast(startGroundCheckJumpConsiderate.transform.position, groundCheckJumpConsiderate.position, maskGrounded);
			return hit;
		}
		return false;
	}

	public void ResetMaxVelocity()
	{
		maxSpeed = MAX_SPEED_HORI;
		maxSpeedJumpInRun = MAX_SPEED_JUMP_IN_RUN_HORI;
	}
	
	public void UpdateMaxVelocity(int level)
	{
		// Each level adds one unit: level 2 gives maxSpeed 5 and maxSpeedJumpInRun 7 from the
		// defaults.
		maxSpeed = MAX_SPEED_HORI + level;
		maxSpeedJumpInRun = MAX_SPEED_JUMP_IN_RUN_HORI + level;
	}
	
	public void SetTimeCanGlide(float time)
	{
		currentTimeMaxInAir = time;
		// Sets both the base and the current glide time, so later level updates start from this
		// value.
		TIME_MAX_IN_AIR = time;
	}
	
	public void UpdateTimeCanGlide(int level)
	{
		currentTimeMaxInAir = TIME_MAX_IN_AIR + (TIME_IN_AIR_TRESHOLD_ADDER * level);
	}
	
	public void ResetTimeGlide()
	{
		currentTimeMaxInAir = TIME_MAX_IN_AIR;
	}
}
