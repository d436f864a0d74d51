/*
 * Moves and resolves a player projectile of type Normal, Shuriken, Wave or Laser. InitializeBullet
 * sets the level, hit budget, movement and trigger handlers. SetIntializeSpineState then picks
 * skin, animation, launch sound and a level-based scale, while CreateOther and CreateShuriken
 * clone the object to build laser beams, staggered waves and shuriken bursts. FixedUpdate runs the
 * chosen movement handler, which feeds UpdateRangeDone to end the bullet past its range; contacts
 * go through OnTriggerSomething. Enemy hits and bullet ends are reported through OnUpdateState
 * with isOriginBullet, and SetDestroyAnimation stops the body and destroys the object when "die"
 * ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Comportement géréral d'un projectile :
/// - Ajout de colliders et de force sur le projectile en fonction de l'angle et de la distance a parcourir
/// - Générer les bonnes animations pour le type de projectile
/// - Changer sa taille en fonction du niveau généré
/// 
/// Certains type de projectiles sont composés d'autre type de projectiles.
/// Ils sont générés en fonctions des animations et des coliders passés en paramètres.
/// 
/// Parfois les projectiles doivent cliquer sur le joueur, pour signaler la desctruction au joueur
/// </summary>
public class Bullet : MonoBehaviour {

    public float range = 3.00f; // distance before destroy
    /// <summary>
    /// Remaining hit budget: set to level + 1 at init, reduced by each enemy's life in
    /// TriggerNormal, and the bullet dies below 1.
    /// </summary>
    public int nbrHitCrossing = 1; // nombre de traversé le l'ennemi
    public float speed = 1.00f; // move speed
    public float moveForce = 300f;
    public float maxSpeed = 3f;
    /// <summary>
    /// 1 moves right or up; any other value moves backward in AddVectorToDirection, and -1 also
    /// mirrors the Spine child.
    /// </summary>
    public float direction = 1.0f;
    /// <summary>
    /// Read inside InitializeBullet and SetScaleFromLevel, so it has to be set before
    /// InitializeBullet runs.
    /// </summary>
    public bool isHorizontal = true;
	public OnUpdatePlayerStateEvent OnUpdateState;

    /// <summary>
    /// Path length summed each physics step from previousPosition; compared with range to end the
    /// bullet.
    /// </summary>
    private float distanceDone;
    private float currrentMagnitude;
    private Vector3 previousPosition = Vector3.zero;
    private Rigidbody2D currentRigidbody2D;
    private Vector2 forceToAdd = Vector2.zero;
    private TypeBullet typeBullet = TypeBullet.Normal;

    /// <summary>
    /// Movement handler run by FixedUpdate. Laser never gets one, and SetDestroyAnimation clears
    /// it, which also makes that method do its work only once.
    /// </summary>
    private OnUpdateStateEvent FixedUpdateSpe; // update generic pour mon projectile
    /// <summary>
    /// Laser clones receive the parent's bound handler through SetOnTrigger, so their hits are
    /// recorded in the parent's enemyProcessed list.
    /// </summary>
    private OnStateEvent OnTriggerSomething;
    /// <summary>
    /// Optional check run after each range update; used by Wave clones to stay hidden until they
    /// have travelled their offset.
    /// </summary>
    private OnUpdateStateEvent OnUpdateStateWait;
    
    /// <summary>
    /// Enemies already hit, created lazily; prevents the same enemy from consuming budget twice as
    /// the bullet passes through it.
    /// </summary>
    private List<GameObject> enemyProcessed;
    private AudioSourceContainer audioSourceContainer;

    private int level;
    private bool canMultiplyBullet;
    private float diffDistanceToAppear;
    private bool isMirror;
    /// <summary>
    /// Scale captured before the first level scaling; clones are reset to it so scaling is not
    /// stacked on an already scaled copy.
    /// </summary>
    private Vector3 originalScale;
    private Vector3 originalScaleSpingGo;
    /// <summary>
    /// Set by SetForceToAdd so angled bullets die on both Ground and GroundWall instead of only the
    /// layer matching their axis.
    /// </summary>
    private bool isMultiLayerThatKill = false;

    /// <summary>
    /// True for the directly fired bullet; sent with every report and cleared after the first enemy
    /// hit, while clones start false.
    /// </summary>
    public bool isOriginBullet = true;
    public bool isSendBack = false;
    public void InitializeBullet(TypeBullet typeBullet, float direction, OnUpdatePlayerStateEvent eventPlayer, int level = 0)
    {
        this.typeBullet = typeBullet;
        // Wave runs one level higher, so a level 0 wave scales like level 1 and gets
        // nbrHitCrossing 2.
        this.level = typeBullet == TypeBullet.Wave ? level + 1 : level;
        this.direction = direction;
        this.nbrHitCrossing = this.level + 1;
        OnUpdateState += eventPlayer;
        currentRigidbody2D = GetComponent<Rigidbody2D>();        
        // Motion comes only from forces applied in FixedUpdate, not gravity.
        currentRigidbody2D.gravityScale = 0;
        switch (typeBullet)
        {
            case TypeBullet.Normal:
            case TypeBullet.Shuriken:
            case TypeBullet.Wave:
                OnTriggerSomething = TriggerNormal;
                if (isHorizontal)
                {
                    FixedUpdateSpe = OnFixedUpdateHorizontal;
                }
                else
                {
                    FixedUpdateSpe = OnFixedUpdateVertical;
                }
                break;
            // Laser gets no movement handler, so it stays where it was placed and ends through
            // EndLazer when its animation finishes.
            case TypeBullet.Laser:
                OnTriggerSomething = TriggerLazer;
                break;   
        }
        previousPosition = transform.position;
        distanceDone = 0;
        // A shuriken always splits when it dies and never counts as the origin bullet.
        if (typeBullet == TypeBullet.Shuriken)
        {
            isOriginBullet = false;
            SetCanMultiply(true);
        }
        SetIntializeSpineState(direction,this.level);
    }
    /// <summary>
    /// Genere les differents autres type de projectiles. Par exemple pour le laser
    /// </summary>
    /// <param name="nrbProjectile">Nrb projectile.</param>
    /// <param name="toAdd">To add.</param>
    /// <param name="isLevelDecrease">If set to <c>true</c> is level decrease.</param>
    public void CreateOther(int nrbProjectile, float toAdd, bool isLevelDecrease = false)
    {
        // Without isLevelDecrease every clone gets level nrbProjectile. With it, the first clone
        // gets level - 2 and each later one a level less, floored at -1. Example: level 3 with
        // three projectiles gives clones at levels 1 and 0.
        int currentLevel = nrbProjectile;
        if (isLevelDecrease)
        {
            currentLevel = level  - 2;
        }
        // Starts at 1 because this object is piece 0; clone i is placed i * toAdd ahead along the
        // direction.
        for (int i = 1; i < nrbProjectile; ++i)
        {
            GameObject go = Instantiate(gameObject);
            go.transform.SetParent( transform.parent );
            go.transform.localScale = originalScale; // avoid problemm of accumulation
            var childSpine = go.GetComponentInChildren<SkeletonAnimation>();
            childSpine.transform.localScale = originalScaleSpingGo; // avoid problemm of accumulation
            var newbullet = go.GetComponent<Bullet>();
            if(currentLevel < -1)
            {
                currentLevel = -1;
            }
            newbullet.isOriginBullet = false;
            // Clones are marked non-origin before init, which also keeps a laser clone from
            // replaying the launch sound.
            newbullet.InitializeBullet(typeBullet, direction, OnUpdateState, currentLevel);
            go.transform.position = AddVectorToDirection(transform.position, i*toAdd);
            // Reset after moving so the placement jump is not counted as travelled distance.
            newbullet.previousPosition = go.transform.position;
            if(isLevelDecrease && currentLevel > -1)
            {
                --currentLevel;
            }
            if (typeBullet == TypeBullet.Laser)
            {
                newbullet.SetOnTrigger(OnTriggerSomething);
                go.transform.localScale = transform.localScale;
                // The last clone takes the end piece, the middle clones the body, and this object
                // the start piece after the loop.
                if(( nrbProjectile - 1) == i)
                {
                    newbullet.AddAnimationLazer("laser-end");
                }
                else
                {
                    newbullet.AddAnimationLazer("laser");
                }
            }
            else if (typeBullet == TypeBullet.Wave)
            {
                // Each wave clone stays hidden until it has travelled its own offset, then shows
                // as the wave passes its slot.
                newbullet.SetDistanceToAppear(Mathf.Abs(i* toAdd));
                newbullet.EnableSpineGo(false);
            }
        }
        if(typeBullet == TypeBullet.Laser)
        {
            AddAnimationLazer("laser-start");
        }
    }

    /// <summary>
    /// Crée un Shruiken à un angle inféreur à 360
    /// </summary>
    /// <param name="degree">Degree.</param>
    void CreateShuriken(float degree)
    {
        GameObject go = Instantiate(gameObject);
        go.transform.SetParent(transform.parent);
        var newbullet = go.GetComponent<Bullet>();
        newbullet.transform.localScale = originalScale; // avoid problemm of accumulation
        // The copy is a Shuriken, so init first makes it splittable; SetCanMultiply(false) below
        // stops bursts from chaining.
        newbullet.InitializeBullet(typeBullet, direction, OnUpdateState); // level new bullet is 0
        Vector3 v = Vector3.zero;
        if (isHorizontal)
        {
          // Rotates the firing direction by degree around the z axis; vertical bullets rotate the
          // straight-down vector.
          v = Quaternion.AngleAxis(degree, Vector3.forward) *
            ( direction == 1 ? Vector3.right : Vector3.left);
        }
        else
        {
            v = Quaternion.AngleAxis(degree, Vector3.forward) *
            Vector3.down;
        }
        // forceScale false keeps the copy's scale; SetForceToAdd still turns it to the angle and
        // switches it to force movement.
        newbullet.SetForceToAdd(v,false);
        var p = go.transform.position;
        // Offsets by a quarter of the unit direction so the pieces of a burst start apart.
        p.x += v.x/4;
        p.y += v.y/4;
        go.transform.position = p;
        newbullet.previousPosition = go.transform.position;
        newbullet.SetCanMultiply(false);
        // Shuriken spawned from a mirror bullet are never origin bullets.
        newbullet.isOriginBullet= !isMirror; // during multyply it cause problem
    }
    
    /// <summary>
    /// Gets the level.
    /// </summary>
    /// <returns>The level.</returns>
    public int GetLevel()
    {
        return level;
    }

    public void SetPreviousPosition(Vector3 position)
    {
        previousPosition = position;
    }
    public void SetOnTrigger(OnStateEvent newOnTrigger)
    {
        OnTriggerSomething = newOnTrigger;
    }
    public void SetColor(Color color)
    {
        var animation = GetComponentInChildren<SkeletonAnimation>(true);
        animation.skeleton.SetColor(color);
    }
    /// <summary>
    /// Attend que la distance du projectile parcourut soit supérieur à la distance passée en paramètre
    /// </summary>
    /// <param name="diffDistanceToAppear">Diff distance to appear.</param>
    public void SetDistanceToAppear(float diffDistanceToAppear)
    {
        this.diffDistanceToAppear = diffDistanceToAppear;
        OnUpdateStateWait = UpdateWaitToAppear;
        // Range grows by the delay so the distance covered after appearing stays the original
        // range.
        this.range += diffDistanceToAppear;
    }

	public void SetCanMultiply(bool canMultiplyBullet)
	{
        this.canMultiplyBullet = canMultiplyBullet;
	}

    public void SetIsMirror(bool isMirror)
    {
        this.isMirror = isMirror;
    }

    /// <summary>
    /// Permet d'ajouté du à l'extérieur pour pas utiliser le sens du projectile
    /// </summary>
    /// <param name="angle">Angle.</param>
    public void SetForceToAdd(Vector2 angle, bool forceScale = true)
    {
        // Direction times moveForce becomes a constant push applied by OnFixedUpdateForceToAdd
        // while speed is under maxSpeed.
        this.forceToAdd = angle * moveForce;
        FixedUpdateSpe = OnFixedUpdateForceToAdd;
        var childSpine = GetComponentInChildren<SkeletonAnimation>();
        // With forceScale the mirroring moves from the Spine child, made positive, to the root by
        // direction, and the root is then rotated.
        if (forceScale)
        {
            var scaleChild = childSpine.transform.localScale;
            scaleChild.x = Mathf.Abs(scaleChild.x);
            childSpine.transform.localScale = scaleChild;
            var scale = transform.localScale;
            scale.x *= direction;
            transform.localScale = scale;
        }
        isMultiLayerThatKill = true;
        var rot = Quaternion.identity;
        // Vector3.Angle is unsigned, 0 to 180, so the sign comes from angle.y and direction.
        // Example: direction 1 and angle (0.98, -0.17) gives about 10 degrees, made -10 because y
        // is negative.
        var angleDiff = Vector3.Angle((Vector3) (direction == -1 ? Vector2.left : Vector2.right), forceToAdd);
        if(angle.y >= 0)
        {
            angleDiff = direction == -1 ? -angleDiff: angleDiff;
        }
        else
        {
            angleDiff = direction == -1 ? angleDiff : -angleDiff;
        }
        rot.eulerAngles = new Vector3(0, 0, angleDiff);
        transform.localRotation = rot;
    }

    /// <summary>
    /// Active ou pas spine go
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    public void EnableSpineGo(bool enable)
    {
        // Searches inactive children too, so a hidden child can be shown again.
        var go = GetComponentInChildren<SkeletonAnimation>(true);
        go.gameObject.SetActive(enable);
    }
    public void AddAnimationLazer(string name)
    {
        var animation = GetComponentInChildren<SkeletonAnimation>();
        animation.state.SetAnimation(0, name,false);
    }

    /// <summary>
    /// La taille en fonction du niveau
    /// </summary>
    /// <param name="level">Level.</param>
    void SetScaleFromLevel(int level, bool isOriginal = true)
    {
        // With isOriginal the current scale is stored as originalScale. Otherwise it is rebuilt
        // from originalScale keeping the current signs, so shrinking after each hit does not
        // compound. The cross axis becomes 0.3 of base plus 0.08 per level. Example: horizontal
        // Normal, base y 1, level 2 gives 0.3 + 0.16 + 0.06 = 0.52.
        var scale = transform.localScale;
        if (isOriginal)
        {
            originalScale = transform.localScale;
        }
        else
        {
            scale = new Vector3(Mathf.Sign(scale.x) * Mathf.Abs(originalScale.x),
                                Mathf.Sign(scale.y) * Mathf.Abs(originalScale.y),
                                originalScale.z);
        }
        if (isHorizontal)
        {
            scale.y *= 0.3f; // base scale
            scale.y += level * 0.08f;
        }
        else
        {
            scale.x *= 0.3f; // base scale
            scale.x += level * 0.08f ;
            // Vertical original bullets also flip y once.
            if(isOriginal)
                scale.y = -scale.y;
        }
        switch (typeBullet)
        {
            case TypeBullet.Normal:
                if (isHorizontal)
                {
                    scale.y += level * 0.03f;
                }
                else
                {
                    scale.x += level * 0.03f;
                }
                // Shifts down, or left when vertical, by 0.01 per level on every call, including
                // rescales after hits.
                transform.position = AddVectorToPerPendicularDirection(transform.position,-level * 0.01f);
                break;
            case TypeBullet.Wave:
                if (isHorizontal)
                {
                    // Wave is halved along its axis, then both axes grow 0.08 away from zero.
                    scale.x = scale.x/2;
                }
                else
                {
                    scale.y = scale.y/2;
                }
                scale.x += Math.Sign(scale.x) * 0.08f;
                scale.y += Math.Sign(scale.y) * 0.08f;
                if (isOriginal) // avoid collider error in children
                    transform.position = AddVectorToPerPendicularDirection(transform.position, -level * 0.02f);
                break;
            case TypeBullet.Shuriken:
                if (isHorizontal)
                {
                    // Shuriken is made square from its cross-axis size.
                    scale.x = scale.y;
                }
                else
                {
                    scale.y = scale.x;
                }
                scale.x += Math.Sign(scale.x) * 0.08f;
                scale.y += Math.Sign(scale.y) * 0.08f;
                break;
            case TypeBullet.Laser:
                if(isHorizontal)
                {
                    // Laser length is a fixed 0.7307 with the current sign whatever the level;
                    // only the origin piece is shifted 0.544 forward, and level 0 halves the
                    // thickness.
                    scale.x = Math.Sign(scale.x) * 0.7307f;
                }
                else
                {
                    scale.y = Math.Sign(scale.y) * 0.7307f;
                }
                if (isOriginal)
                    transform.position = AddVectorToDirection(transform.position, 0.544f);
                if(level == 0)
                {
                    if (isHorizontal)
                    {
                        scale.y = scale.y / 2;
                    }
                    else
                    {
                        scale.x = scale.x / 2;
                    }
                }
                break;
        }

        // Follows any repositioning so the shift is not counted as travel.
        previousPosition = transform.position;
        transform.localScale = scale;
    }
    void SetIntializeSpineState(float direction, int level=0)
    {
        var animation = GetComponentInChildren<SkeletonAnimation>();
        originalScaleSpingGo = animation.transform.localScale;
        // Skin names are the lowercased TypeBullet names; the setup pose is applied after the skin
        // change.
        animation.skeleton.SetSkin(typeBullet.ToString().ToLower());
        animation.skeleton.SetToSetupPose();
        if (typeBullet != TypeBullet.Laser)
        {
            animation.state.SetAnimation(0, "start", false);
            // The looping "idle" is queued to follow "start" with a 0.067 second delay.
            animation.state.AddAnimation(0, "idle", true, 0.067f);
        }
        else
        {
            // Laser plays at double speed with no idle loop; EndLazer ends it when a piece
            // animation finishes.
            animation.timeScale = 2f;
            animation.state.End += EndLazer;
        }

        this.audioSourceContainer = GetComponentInChildren<AudioSourceContainer>(true);
        this.audioSourceContainer.Init();

        // Default launch sound unless isSendBack; the type switch below overrides it for the three
        // special types.
        var nameAudioSource = isSendBack ? "PwUP_invincibility_sendback": "projectile_start";

        // Pitch drops 0.1 per level: level 3 plays at 0.7, and the floored level -1 at 1.1.
        var pitch = 1f - level * 0.1f ;
        switch (typeBullet)
        {
            case TypeBullet.Shuriken:
                nameAudioSource = "PwUP_fire_wave";
                break;
            case TypeBullet.Laser:
                nameAudioSource = "PwUP_fire_shuriken";
                break;
            case TypeBullet.Wave:
                nameAudioSource = "PwUP_fire_laser";
                break;
        }
        if (typeBullet == TypeBullet.Laser)
        {
            // Only the origin laser piece plays the sound, so a beam of several pieces is heard
            // once.
            if (this.isOriginBullet)
            {
                this.audioSourceContainer.PlayAudioSource(nameAudioSource,false, pitch);
            }
        }
        else
        {
            this.audioSourceContainer.PlayAudioSource(nameAudioSource, false, pitch);
        }
        
        SetScaleFromLevel(level, true);
        SetDirectionSpineGo();
    }

    void SetDirectionSpineGo()
    {
        var animation = GetComponentInChildren<SkeletonAnimation>();
        // Only -1 mirrors the Spine child; the root scale is left as it is.
        if (direction == -1)
        {
            var scale = transform.localScale;
            scale = animation.transform.localScale;
            scale.x =  scale.x * -1;
            animation.transform.localScale = scale;
        }
    }

    void EndLazer(Spine.AnimationState state, int trackIndex)
    {
        
        // End fires for any finished entry; skipping "idle" leaves the laser's one-shot piece
        // animation to report and destroy it.
        if (state.GetCurrent(trackIndex).animation.name != "idle")
        {
            OnUpdateState(CmdPlayer.BulletDestroy, isOriginBullet);
            DestroyEndAnimation(state, trackIndex);
        }
    }

	/// <summary>
	/// Moves pos along the movement axis: forward for direction 1, backward for any other value.
	/// </summary>
	private Vector3 AddVectorToDirection(Vector3 pos, float toAdd)
	{
		if(direction == 1)
		{
            if(isHorizontal)
            {
                pos.x += toAdd;
            }
            else
            {
                pos.y += toAdd;
            }
		}else{
            if (isHorizontal)
                {
                    pos.x -= toAdd;
                }
                else
                {
                    pos.y -= toAdd;
                }
        }
        return pos;
	    
	}

    /// <summary>
    /// Moves along the cross axis, y when horizontal and x when vertical, whatever the direction.
    /// </summary>
    private Vector3 AddVectorToPerPendicularDirection(Vector3 pos, float toAdd)
    {
        if (isHorizontal)
        {
            pos.y += toAdd;
        }
        else
        {
            pos.x += toAdd;
        }
        return pos;
    }
	
	// Update is called once per frame
	void Update () {
        // Pauses the bullet's sounds while the game is paused through timeScale 0.
        if (audioSourceContainer != null)
        {
            audioSourceContainer.SetPause(Time.timeScale == 0);
        }
	}
    
    void FixedUpdate()
    {
        if (FixedUpdateSpe != null)
        {
            FixedUpdateSpe();
        }
    }

    void OnFixedUpdateForceToAdd()
    {
        // Pushes only while speed is below maxSpeed, so speed settles near maxSpeed without a hard
        // clamp.
        this.currrentMagnitude = currentRigidbody2D.velocity.magnitude;
        if (currrentMagnitude < maxSpeed)
        {
            currentRigidbody2D.AddForce(forceToAdd);
        }
        UpdateRangeDone();
    }

    void OnFixedUpdateHorizontal()
	{

		if (direction != 0)
		{
			// Force is applied along the axis each step and the axis speed is clamped to maxSpeed
			// afterwards, so the bullet cruises at maxSpeed.
			if ( direction * currentRigidbody2D.velocity.x < moveForce)
			{
                currentRigidbody2D.AddForce(Vector2.right * direction * moveForce);
			}
		}
		if (Mathf.Abs(currentRigidbody2D.velocity.x) > maxSpeed)
		{
            currentRigidbody2D.velocity = new Vector2(Mathf.Sign(currentRigidbody2D.velocity.x) * maxSpeed, currentRigidbody2D.velocity.y);
		}
        UpdateRangeDone();
	}

    void OnFixedUpdateVertical()
    {
        if (direction != 0)
        {
            if (direction * currentRigidbody2D.velocity.y < moveForce)
            {
                currentRigidbody2D.AddForce(Vector2.up * direction * moveForce);
            }
        }
        if (Mathf.Abs(currentRigidbody2D.velocity.y) > maxSpeed)
        {
            currentRigidbody2D.velocity = new Vector2(currentRigidbody2D.velocity.x, Mathf.Sign(currentRigidbody2D.velocity.y) * maxSpeed);
        }
        UpdateRangeDone();
    }

    /// <summary>
    /// Calcul la distance que le projectile parcourt
    /// </summary>
	void UpdateRangeDone()
	{
		// Past range the bullet reports BulletDestroy and starts dying, which also stops these
		// calls by clearing the movement handler.
		float distanceTraveledInFame = Vector2.Distance(transform.position, previousPosition);
        distanceDone += distanceTraveledInFame;
        if (distanceDone > range)
        {
			OnUpdateState(CmdPlayer.BulletDestroy,isOriginBullet);
			SetDestroyAnimation();
        }
        // The appear check runs after this step's distance has been added.
        if (OnUpdateStateWait != null)
        {
            OnUpdateStateWait();
        }
        previousPosition = transform.position;
    }

    void UpdateWaitToAppear()
    {
        if (diffDistanceToAppear <= distanceDone)
        {
            EnableSpineGo(true);
            OnUpdateStateWait = null;
        }
    }

    /// <summary>
    /// Lets other code feed a collider to the current handler as if this bullet had been triggered.
    /// </summary>
    public void CallTrigger(Collider2D other) {
        OnTriggerSomething(other);
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        OnTriggerSomething(other);
    }

    /// <summary>
    /// A BodyCollider hit spends hit budget. The lower of the enemy's life and the remaining budget
    /// is deducted, the bullet shrinks to match, and the enemy is remembered. Example: budget 3
    /// against life 1 leaves 2 and rescales as level 1; against life 5 it uses all 3 and dies.
    /// </summary>
    void TriggerNormal(params object[] args)
    {
        if (args[0] != null)
        {
            var collider = (Collider2D)args[0];
            if (collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                if (collider.gameObject.name.Contains("BodyCollider"))
                {
                    if (enemyProcessed == null || !enemyProcessed.Contains(collider.gameObject))
                    {
                        var enemy = collider.GetComponentInParent<Enemy>();
                        var lifeToUse = 1;
                        if (enemy != null)
                        {
                            if (nbrHitCrossing > enemy.life)
                            {
                                lifeToUse = enemy.life;
                            }
                            else
                            {
                                lifeToUse = nbrHitCrossing;
                            }
                        }
                        // The budget before deduction is reported.
                        OnUpdateState(CmdPlayer.KillEnnemy, collider.gameObject,nbrHitCrossing, isOriginBullet);
                        nbrHitCrossing -= lifeToUse;
                        if (nbrHitCrossing < 1)
                        {
                            SetDestroyAnimation();
                        }
                        else
                        {
                            SetScaleFromLevel(nbrHitCrossing -1,false);
                            if (enemyProcessed == null)
                            {
                                enemyProcessed = new List<GameObject>();
                            }
                            enemyProcessed.Add(collider.gameObject);
                        }
                        // The first enemy hit ends origin status for this bullet.
                        if (isOriginBullet)
                        {
                            isOriginBullet = false;
                        }
                    }
                }
                else
                {
                    // Any other enemy collider reports a kill and ends the bullet at once,
                    // bypassing the budget.
                    OnUpdateState(CmdPlayer.KillEnnemy, collider.gameObject, nbrHitCrossing, isOriginBullet);
                    SetDestroyAnimation();
                }
            }
            else
            {
                bool destroyAction = false;
                // Straight bullets die only on GroundWall when horizontal, or Ground when
                // vertical, so they pass the other layer.
                if (!isMultiLayerThatKill)
                {
                    if (isHorizontal) {
                        destroyAction = collider.gameObject.layer == LayerMask.NameToLayer("GroundWall");
                    }
                    else
                    {
                        destroyAction = collider.gameObject.layer == LayerMask.NameToLayer("Ground");
                    }

                }
                else // for forcAdd layer wall and ground kill
                {
                    destroyAction = (collider.gameObject.layer == LayerMask.NameToLayer("GroundWall") || 
                                    collider.gameObject.layer == LayerMask.NameToLayer("Ground"));

                }
                if (destroyAction)
                {
                    OnUpdateState(CmdPlayer.BulletDestroy, isOriginBullet);
                    SetDestroyAnimation();
                }
            }
        }
    }

    void TriggerLazer(params object[] args)
    {
        // Lasers lose no budget and never die on hits; each enemy is reported once with origin
        // false.
        var collider = (Collider2D)args[0];
        if (collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            if (enemyProcessed == null || !enemyProcessed.Contains(collider.gameObject))
            {
                var enemy = collider.GetComponentInParent<Enemy>();
                OnUpdateState(CmdPlayer.KillEnnemy, collider.gameObject,nbrHitCrossing,false);
                if (enemyProcessed == null)
                {
                    enemyProcessed = new List<GameObject>();
                }
                enemyProcessed.Add(collider.gameObject);
            }
        }
    }
    void SetDestroyAnimation()
    {
        OnUpdateStateWait = null;
        // The movement handler doubles as an alive flag: clearing it below makes later calls do
        // nothing, and a laser, which has none, never enters.
        if (FixedUpdateSpe != null)
        {
            if (canMultiplyBullet)
            {
                // A splitting bullet fires level + 1 pairs at 10 + 30i and 350 - 30i degrees, so
                // level 1 gives 10, 350, 40 and 320. The copies are made before the rigidbody and
                // colliders are removed below.
                for (int i = 0; i <= level; ++i)
                {
                    CreateShuriken(10 + i * 30);
                    CreateShuriken(350 - i*30);
                }
            }
            FixedUpdateSpe = null;
            this.moveForce = 0;
            currentRigidbody2D.velocity = Vector3.zero;
            currentRigidbody2D.gravityScale = 0;
            // Removing the rigidbody stops all further motion while "die" plays.
            Destroy(currentRigidbody2D);
            var childSpine = GetComponentInChildren<SkeletonAnimation>();
            // Disables colliders in inactive children too, so no trigger fires during "die".
            PolygonCollider2D[] colliders = GetComponentsInChildren<PolygonCollider2D>(true);
            foreach (PolygonCollider2D c in colliders)
            {
                // disable
                c.enabled = false;
            }
            var scale = transform.localScale;
            switch (typeBullet)
            {
                case TypeBullet.Normal:
                    scale.y += 0.2f;
                    break;
                case TypeBullet.Shuriken:
                case TypeBullet.Wave:
                    scale.y += 0.1f;
                    break;
            }
            // The death effect is square, with y first grown by 0.2 for Normal or 0.1 for Shuriken
            // and Wave.
            scale.x = scale.y;
            transform.localScale = scale;
            childSpine.state.SetAnimation(0, "die", false);
            // Unlike EndLazer, any finished entry on the track destroys the object.
            childSpine.state.End += DestroyEndAnimation;
        }
        
    }
    
	void DestroyEndAnimation(Spine.AnimationState state, int trackIndex)
	{
		Destroy(gameObject);
	}

}
