/*
 * Spawns the player's projectiles, bombers, blasts and effects, and keeps the upgrade state that
 * shapes each spawned shot. Most spawns clone inactive template children found under this
 * transform and parent the clone to the transform's parent. InitPlayerAttack must run before
 * anything else, because it finds the templates and records the starting hit-crossing count.
 * ConnectEventAttack should supply the callback before any spawn, because each projectile, bomber
 * and blast receives it. The Set* methods raise values linearly from a level, and the Reset*
 * methods restore the constants.
 */
using UnityEngine;

public class PlayerAttack : MonoBehaviour {

	public const string ATTACK_TYPE_ORIGIN = "AT_Normal";
	public const float START_LEVEL_SIZE = 0.3f;
	public const float START_LEVEL_SIZE_THRESHOLDE = 0.08f;
	public const float MAX_SIZE_LEVEL = 0.08f;

	public const float SPEED_BULLET = 250f;
	/// <summary>
	/// Added once per level, so SetBulletSpeed(2) gives 250 + 100 * 2 = 450.
	/// </summary>
	public const float SPEED_BULLET_THRESHOLD = 100f;
	public const int RANGE_BULLET = 3;
	/// <summary>
	/// SetRangeBullet(2) gives 3 + 1 * 2 = 5.
	/// </summary>
	public const int RANGE_BULLET_THRESHOLD = 1;
	public const int NBR_GUST_BULLET = 1;
	/// <summary>
	/// SetNbrGustBullet(2) gives 1 + 1 * 2 = 3 shots per gust.
	/// </summary>
	public const int NBR_GUST_BULLET_THRESHOLD = 1;

	public const bool DOUBLE_BULLET = false;

	GameObject rootPlayer;

	/// <summary>
	/// Local y given to the bullet template while crouched, which lowers the spawn point of normal
	/// bullets.
	/// </summary>
	private float crouchStartPosY = -0.3f;
	private float standStartPosY;

	Transform prefabAttackFly;
	Transform prefabAttackBullet;
	Transform prefabPWALoose;
	GameObject currentLoosePWA;
	public GameObject prefabBomber;
	public GameObject prefabBlast;
	public GameObject prefabPowerEffect;
	public GameObject prefabChicken;
	public GameObject prefabPowerPlant;

    GameObject bomberPackGo;
    OnUpdatePlayerStateEvent playerEvent;
	int OriginNbrHitCrossing; // keep the original nbr of hit crossing before to modify it.

	/// <summary>
	/// Shots left in the current gust, clamped between 0 and currentNbrGustBullet by
	/// UpdateCurrentBulletRemain.
	/// </summary>
	public int currentBulletRemain;
	public bool doubleBullet;
	public float currentSpeedBullet = SPEED_BULLET;
	public int currentRangeBullet = RANGE_BULLET;
	public int currentNbrGustBullet = NBR_GUST_BULLET;
	public TypeBullet typeBullet = TypeBullet.Normal;

	public TypeBomber currentGlideBomberType;
	public TypeBlast currentBlastType;
	/// <summary>
	/// Charge cap taken from the level in SetBomberGlideType, while the remain field below drops by
	/// one per CreateBomber.
	/// </summary>
	public int currentNbrGlideBomber;
	public int currentNbrGlideBomberRemain;
	bool facingRight;

	public void InitPlayerAttack()
	{
		// rootPlayer becomes the parent of every spawned projectile, bomber and blast, so this
		// component must sit on a child object.
		rootPlayer = transform.parent.gameObject;

		prefabAttackFly = transform.Find("AttackFly");
		prefabAttackBullet = transform.Find("Bullet");
		prefabPWALoose = transform.Find("LoosePowerAttack");

		var fly = prefabAttackFly.GetComponent<Bullet>();
		// Both templates are later reset to this one value, and UpdateBulletHitCrossing measures
		// its changes against it.
		OriginNbrHitCrossing = fly.nbrHitCrossing;

		// Templates stay inactive so they never act themselves; each clone is activated right
		// after Instantiate.
		prefabAttackFly.gameObject.SetActive(false);
		prefabAttackBullet.gameObject.SetActive(false);
		prefabPWALoose.gameObject.SetActive(false);

		SetCrouchedStartAttackPosition(false);

		prefabPowerPlant.gameObject.SetActive(false);
        bomberPackGo = HelperGO.GetGOByNameRecursivlyFromParent("BomberPack", gameObject, false);
        bomberPackGo.SetActive(false);
    }

	public void ConnectEventAttack(OnUpdatePlayerStateEvent playerEvent)
	{
		this.playerEvent = playerEvent;
	}

	public void SetCrouchedStartAttackPosition(bool isCrouched)
	{
		Vector3 newPos = prefabAttackBullet.transform.localPosition;
		if (isCrouched)
			newPos.y = crouchStartPosY;
		else
			newPos.y = standStartPosY;

		prefabAttackBullet.transform.localPosition = newPos;
	}

	public void SetFacingRight(bool facingRight)
	{
		this.facingRight = facingRight;
	}

	public void SetHurtAndDieState()
	{
		// Hides the pack while hurt or dead, and ResetHurtAndDieState shows it again only while a
		// bomber type is held.
		if (bomberPackGo.activeSelf)
			bomberPackGo.SetActive(false);
	}

	public void ResetHurtAndDieState()
	{
		if (currentGlideBomberType != TypeBomber.NONE)
			bomberPackGo.SetActive(true);
	}

	public Vector3 CreateAttackFly(int level = 0)
	{
		var flyBullet = CreateAttackProjectile(prefabAttackFly, false, level);
		
		// Returns the clone's position, whereas CreateAttackBullet returns the template's
		// position.
		return flyBullet.transform.position;
	} 

	public Vector3 CreateAttackBullet(bool facingRight, int level, bool isCrouched)
	{
		// The mirror shot flies the opposite way and is created first; ProcessTypeBullet moves it
		// one unit along its own direction.
		if (doubleBullet)
			CreateAttackProjectile(prefabAttackBullet, !facingRight, level, true);

		CreateAttackProjectile(prefabAttackBullet, facingRight, level);

		return prefabAttackBullet.position;
	}

	public Bullet CreateAttackProjectile(Transform prefabProjectile, bool facingRight, int level = 0, bool isMirror = false)
	{
		// Instantiate copies the template's field values, so hit-crossing changes made to the
		// template carry into later shots.
		GameObject bullet = GameObject.Instantiate(prefabProjectile.gameObject);
		bullet.transform.parent = rootPlayer.transform;
		bullet.transform.position = prefabProjectile.position;
		bullet.SetActive(true);

		var obj = bullet.GetComponent<Bullet>();
		ProcessTypeBullet(obj, facingRight, level, isMirror);

		return obj;
	} 

	void ProcessTypeBullet(Bullet bullet, bool facingRight, int level, bool isMirror)
	{
		// If it use the mirorBullet for the attack, we need to change one of the move to reverse the attack
		bullet.InitializeBullet(typeBullet, facingRight ? 1 : -1, playerEvent, level);
		// Range and speed are set after InitializeBullet, and the type branches below may change
		// them again.
		bullet.range = currentRangeBullet;
		bullet.moveForce = currentSpeedBullet;

		if (isMirror && bullet != null)
		{
			var newPos = bullet.transform.position;
			// A mirror facing left moves 1 unit toward negative x, and its previous position is
			// reset to the shifted spot.
			newPos.x += facingRight ? 1 : -1;
			bullet.transform.position = newPos;
			bullet.isOriginBullet = false;
			bullet.SetPreviousPosition(bullet.transform.position);
			bullet.SetIsMirror(true);
		}

		// The sound name comes from the level, so level 2 plays "PwAttack_lvl2".
		if (level > 0)
			playerEvent(CmdPlayer.PlayPwASound, "PwAttack_lvl" + level, false);

		// Laser passes the current range to CreateOther, Wave passes the bullet's level + 1, and
		// Shuriken halves the range it was just given.
		if (typeBullet == TypeBullet.Laser)
			bullet.CreateOther(currentRangeBullet, 1f, false);
		else if (typeBullet == TypeBullet.Wave)
			bullet.CreateOther(bullet.GetLevel() + 1, -0.75f, true);
		else if (typeBullet == TypeBullet.Shuriken)
			bullet.range /= 2f;		
	}

	public Bullet CreateDirectionnalAttackProjectile(Vector3 direction, int level = 0)
	{
		GameObject bullet = GameObject.Instantiate(prefabAttackBullet.gameObject);
		bullet.transform.parent = rootPlayer.transform;
		bullet.transform.position = this.transform.position;
		bullet.SetActive(true);

		var obj = bullet.GetComponent<Bullet>();
		obj.isSendBack = true;
		obj.InitializeBullet(TypeBullet.Normal, facingRight ? 1 : -1, playerEvent, level);

		if (level > 0)
			playerEvent(CmdPlayer.PlayPwASound, "PwAttack_lvl" + level, false);

		obj.range = currentRangeBullet;
		obj.moveForce = currentSpeedBullet;
		obj.SetForceToAdd(direction, true);
		return obj;
	} 
	
	public void CreateBomber(TypeBomber typeBomber, TypeBlast typeBlast, bool isWalking, bool facingRight)
	{
		GameObject bomber = GameObject.Instantiate(prefabBomber);
		bomber.transform.SetParent(rootPlayer.transform);
		bomber.transform.position = this.transform.position;

		var bomberCOmp = bomber.GetComponent<Bomber>();
		bomberCOmp.InitBomber(typeBomber, typeBlast, 2f);
		
		if (isWalking)
			bomberCOmp.ApplyForce(facingRight);

		bomberCOmp.OnUpdateState = playerEvent;
		// Spends one glide charge; the clamp keeps the count from going below 0.
		UpdateCurrentBomberGlideRemain(-1);

		// Play animation of the glide bomber on the hand.
		var animSpine = bomberPackGo.GetComponent<Spine.Unity.SkeletonAnimation>();

		// Plays "attack" once on the hand pack, then queues a looping "idle".
		animSpine.state.SetAnimation(0, "attack", false);
		animSpine.state.AddAnimation(0, "idle", true, 0);
	}

	public void CreateBlast(TypeBlast typeBlast, float size)
	{
		PlayerPowerUp.CreateBlast(typeBlast, prefabBlast, transform.position, size, playerEvent, 5, rootPlayer.transform);
	}

	public void CreatePowerAttackLoose(string skin)
	{
		// Only one loose effect exists at a time, so calls are ignored until State_End destroys
		// it.
		if (currentLoosePWA == null)
		{
			currentLoosePWA = GameObject.Instantiate(prefabPWALoose.gameObject);
			// Left without a parent, so it stays in place in the world while the player moves.
			currentLoosePWA.transform.parent = null;
			currentLoosePWA.transform.position = prefabPWALoose.position;
			currentLoosePWA.SetActive(true);

			// Adjust the direction of the loose attack
			var newscale = currentLoosePWA.transform.localScale;
			// A negative x scale mirrors the effect when the player faces left.
			newscale.x *= facingRight ? 1 : -1;
			currentLoosePWA.transform.localScale = newscale;

			var skeleton  = currentLoosePWA.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
			skeleton.skeleton.SetSkin(skin);
			skeleton.skeleton.SetToSetupPose();

			skeleton.state.SetAnimation(0, "broken", false);
			skeleton.state.End += State_End;
		}
	}

	void State_End (Spine.AnimationState state, int trackIndex)
	{
		if (currentLoosePWA != null)
		{
			Destroy(currentLoosePWA);
			// Clearing the reference lets the next CreatePowerAttackLoose spawn a new effect.
			currentLoosePWA = null;
		}
	}

	public GameObject CreatePowerPlantProjectile(int level = 0)
	{
		// A level of 0 or below spawns nothing and returns null, so callers must handle null.
		if (level > 0)
		{
			GameObject bullet = GameObject.Instantiate(prefabPowerPlant);
			bullet.transform.parent = rootPlayer.transform;
			bullet.transform.position = prefabPowerPlant.transform.position;
			bullet.SetActive(true);
			
			var obj = bullet.GetComponent<PowerPlantProjectile>();
			obj.Initialize(playerEvent, level);
			
			return bullet;
		}
		return null;
	}

	public void ResetAllAttackData()
	{
		var fly = prefabAttackFly.GetComponent<Bullet>();
		// Both templates go back to the count recorded from the fly template in InitPlayerAttack.
		fly.nbrHitCrossing = OriginNbrHitCrossing;

		var bullet = prefabAttackBullet.GetComponent<Bullet>();
		bullet.nbrHitCrossing = OriginNbrHitCrossing;

		// This runs before ResetNbrGustBullet, so the refill uses the gust count held at that
		// moment.
		currentBulletRemain = currentNbrGustBullet;

		ResetBulletSpeed();
		ResetNbrGustBullet();
		ResetNbrRangeBullet();
		// Bullet type and bomber state are left as they are here.
		ResetMirrorBullet();		
	}

	public void UpdateBulletHitCrossing(int nbrHitCrossing)
	{
		var fly = prefabAttackFly.GetComponent<Bullet>();
		// A change is applied only when the result stays at or above the original, and each
		// template is checked on its own. With original 1 and current 1, -1 gives 0 and is
		// skipped, while +2 gives 3 and is applied.
		if (OriginNbrHitCrossing <= (fly.nbrHitCrossing + nbrHitCrossing))
			fly.nbrHitCrossing += nbrHitCrossing;

		var bullet = prefabAttackBullet.GetComponent<Bullet>();
		if (OriginNbrHitCrossing <= (bullet.nbrHitCrossing + nbrHitCrossing))
			bullet.nbrHitCrossing += nbrHitCrossing;
	}

	public void SetBulletSpeed(int level)
	{
		currentSpeedBullet = SPEED_BULLET + SPEED_BULLET_THRESHOLD * level;
	}

	public void ResetBulletSpeed()
	{
		currentSpeedBullet = SPEED_BULLET;
	}

	public void SetRangeBullet(int level)
	{
		currentRangeBullet = RANGE_BULLET + RANGE_BULLET_THRESHOLD * level;
	}

	public void ResetNbrRangeBullet()
	{
		currentRangeBullet = RANGE_BULLET;
	}

	public void ResetBulletRemain()
	{
		currentBulletRemain = currentNbrGustBullet;
	}

	public void SetNbrGustBullet(int level)
	{
		currentNbrGustBullet = NBR_GUST_BULLET + NBR_GUST_BULLET_THRESHOLD * level;
		currentBulletRemain = currentNbrGustBullet; // update the current nbr of ball also.
	}

	public void ResetNbrGustBullet()
	{
		currentNbrGustBullet = NBR_GUST_BULLET;	
	}

	public void UpdateCurrentBulletRemain(int amount)
	{
		if (0 <= currentBulletRemain || currentBulletRemain <= currentNbrGustBullet)
		{
			currentBulletRemain += amount;

			// Clamp example: remain 2 with a gust of 3 goes to 0 for amount -5 and to 3 for amount
			// +4.
			if (currentBulletRemain < 0)
				currentBulletRemain = 0;
			else if (currentBulletRemain > currentNbrGustBullet)
				currentBulletRemain = currentNbrGustBullet;
		}
	}

	public void SetMirrorBullet()
	{
		doubleBullet = true;
	}

	public void ResetMirrorBullet()
	{
		doubleBullet = DOUBLE_BULLET;
	}

	public bool GetMirrorBullet()
	{
		return doubleBullet;
	}

	public void SetBomberGlideType(TypeBomber typeBomber, TypeBlast typeBlast, int level)
	{
		// The level becomes the charge count, and the remaining charges are refilled to that full
		// count.
		currentGlideBomberType = typeBomber;
		currentBlastType = typeBlast;
		currentNbrGlideBomber = level;
		currentNbrGlideBomberRemain = currentNbrGlideBomber;
		bomberPackGo.SetActive(true);

		var animSpine = bomberPackGo.GetComponent<Spine.Unity.SkeletonAnimation>();
		// The skin name is the enum member's name, so each TypeBomber needs a skin with that exact
		// name.
		animSpine.skeleton.SetSkin(typeBomber.ToString());
		animSpine.state.SetAnimation(0, "idle", true);
	}

	public void ResetNbrGlideBomberRemain()
	{
		currentNbrGlideBomberRemain = currentNbrGlideBomber;
	}

	public void ResetBomberGlideType()
	{
		// NONE makes CanBomber return false and stops ResetHurtAndDieState from showing the pack
		// again.
		currentGlideBomberType = TypeBomber.NONE;
		currentBlastType = TypeBlast.NONE;
		currentNbrGlideBomber = 0;
		currentNbrGlideBomberRemain = 0;

		bomberPackGo.SetActive(false);
	}

	public void UpdateCurrentBomberGlideRemain(int amount)
	{
		if (0 <= currentNbrGlideBomberRemain || currentNbrGlideBomberRemain <= currentNbrGlideBomber)
		{
			currentNbrGlideBomberRemain += amount;
			
			if (currentNbrGlideBomberRemain < 0)
				currentNbrGlideBomberRemain = 0;
			else if (currentNbrGlideBomberRemain > currentNbrGlideBomber)
				currentNbrGlideBomberRemain = currentNbrGlideBomber;
		}
	}

	public bool CanBomber()
	{
		// Requires both a held bomber type and at least one charge left.
		return (currentGlideBomberType != TypeBomber.NONE) && (currentNbrGlideBomberRemain > 0);
	}

	public void SetTypeBullet(TypeBullet typeBullet)
	{
		// Takes effect for shots built through ProcessTypeBullet; the directional projectile
		// always uses Normal.
		this.typeBullet = typeBullet;
	}

	public void ResetTypeBullet()
	{
		typeBullet = TypeBullet.Normal;
	}
}
