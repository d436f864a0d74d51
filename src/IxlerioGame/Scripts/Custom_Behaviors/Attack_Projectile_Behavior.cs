using UnityEngine;

/// <summary>
/// Launch Projectile
/// </summary>
public class Attack_Projectile : Abstract_Behavior
{
    [Header("Attack Projectile Behavior")]
    public bool launchWithNoAnim;
    /// <summary>
    /// Projectile Prefab
    /// </summary>
    public GameObject prefabProjectile;
    /// <summary>
    /// Projectile will be launch at bone position
    /// </summary>
    private GameObject originGoAttack;

    /// <summary>
    /// SetByAttackManager when init attack
    /// </summary>
    private GameObject refProjectileGo;

    /// <summary>
    /// Projectile circular with animation
    /// </summary>
    public bool isCircular;
    public string nameBoneProjectile = "Projectile";

    /// <summary>
    /// is horizontal slash x vector
    /// </summary>
    public bool isHorizontal = true;

    /// <summary>
    /// is vertical slash y vector
    /// </summary>
    public bool isVertical;

    /// <summary> Avec les nbrDiv on peut modifier l'angle. mais si on a pas besoin de plusieur div on fait une copie sur l'axe x. </summary>
    public bool isSymetriqueAxeVertical;

    /// <summary> /// Avec les nbrDiv on peut modifier l'angle. mais si on a pas besoin de plusieur div on fait une copie sur l'axe y./// </summary>
    public bool isSymetriqueAxeHorizontal;
    /// <summary>
    /// The number of segement on top right angle.
    /// </summary>
    public int nbrDivTopRiGhtAngle;

    /// <summary>
    /// To launch nbr of projectile in the same direction.
    /// </summary>
    public int nbrInSameTimeOnSameDirection;

    /// <summary>
    /// If not moving projectile part. Else Pprojectile has angle on z axis -90 and rotation of projectile must be identity !
    /// </summary>
    public bool isRotateIdentity;

    /// <summary>
    /// Forcers la rotation du projectile sur le corps du projectile.
    /// Dans le cas de la mise en place de composant horizontal ou vertical, la rotation sera aplliqué.
    /// Le prefab sarra deja posé au bon endroit et les composant serrons dans un conteneur afin de ne pas modifier leur position initial.
    /// </summary>
    public bool forceRotateProjectile;
    [Range(0, 360)]
    public float forceRotationAngle;

    /// <summary>
    /// Projectile will apply rotation movement and apply translation movement in the same direction !
    /// We calculate the move angle and then create move in this.
    /// isMoveProjectilePart must be true and Projectile prefab not have lerp Prefab !
    /// </summary>
    [Header("Move Projectile Part")]
    public bool isMoveProjectilePart;

    // rotation on topo of projectile
    [Range(-90, 90)]
    public float moveAngle;

    public bool isRandAngle;
    [Range(-90, 90)]
    public float minAngle;
    [Range(-90, 90)]
    public float maxAngle;

    // applique le scale du gameObject en fonction du mouvement et du force creer
    public bool applyScaleOnMoveProj;
    /// <summary>
    /// The current rotation applied to the bone reference. It is changed on every state entry.
    /// </summary>
    private float currentMoveAngle;
    private GameObject bonesRefGo;

    /// Phase de creation du mouvement
    /// On peut toucher a la force pour le moment et forcerAngle
    public Vector3 forcePorjectile = Vector3.zero;

    // Vector2.right by default
    private Vector2 currentAngleForce = Vector2.right;

    /// <summary>
    /// DÃ©terminer quel angle on bouge un peu en x et y.
    /// </summary>
    [Range(0, 10)]
    public float multToAddInDirX = 1;

    [Range(0, 10)]
    public float multToAddInDirY = 1;

    /// <summary>
    /// This is passed to the projectile that is spawned on death.
    /// </summary>
    public Vector2 toAddInDirNewProj = Vector2.zero;

    public float forceTorque = 1f;
    /// <summary>
    /// Absolute x/y scale for every spawned projectile. Only the sign of x depends on facing.
    /// </summary>
    public float scaleProjectile = 0.82f;

    //Origin depend shoot type if circular or not !
    private Quaternion originRot = Quaternion.identity;
    private Vector3 originPos = Vector3.zero;
    [Header("Spread When Projectile Die")]
    [Range(0, 10)]
    /// Nombre de projectile dupliquÃ©
    /// 
    public int nbrDuplicate = 0;
    /// <summary>
    /// When set, each projectile spawns this on death.
    /// </summary>
    public GameObject newProjectile;

    /// <summary>
    /// Determine launche number
    /// </summary>
    [Range(0, 10)]
    public int nbrTimeLaunch;
    public bool isTrackAnim;
    private OnStateEvent OnEventPorjectileCreated;

    /// <summary>
    /// These offsets are added to the origin bone position, with x mirrored by facing.
    /// </summary>
    public float addXOriginPos;
    public float addYOriginPos;

    [Header("Targeted Player")]
    public bool isTargeted;
    /// <summary>
    /// This is passed to ProjectileLerp.Initialize together with the target.
    /// </summary>
    public bool isTargetedFollow;
    private GameObject targetProjectile;

    /// <summary>
    /// If PosiXPlayer > posiXattack => targeted a player
    /// </summary>
    public bool sameStartAtSameSide = true;
    #region from abstract
    /// <summary>
    /// Stores the editor angle as the starting value that CalculateNewAngle changes.
    /// </summary>
    public override void Start()
    {
        base.Start();
        currentMoveAngle = moveAngle;
    }

    //Pas besoin du nbrLaunch dans les die car il y a le delegue des anim directement chez le parent
    public void UpdateListAnim()
    {
        // Only the first entry is used as the base animation name.
        if(listAnimationState .Count > 0)
        {
            string currentAnim = listAnimationState[0];
            if (isTrackAnim)
            {
                listAnimationState.Clear();
                listAnimationState.Add(currentAnim + "-start");
                listAnimationState.Add(currentAnim);

            }
            // Starting at 1 means the base entry already counts as one launch. For example,
            // ["shoot"] with nbrTimeLaunch 3 and isTrackAnim gives shoot-start, shoot, shoot,
            // shoot, shoot-end. A value of 0 or 1 adds no copies.
            for (int i = 1; i < nbrTimeLaunch; i++)
            {
                listAnimationState.Add(currentAnim);
            }
            if (isTrackAnim)
            {
                listAnimationState.Add(currentAnim + "-end");
            }
        }
    }

    public override void SetIsCurrentState(bool isCurrent)
    {
        base.SetIsCurrentState(isCurrent);
        if (isCurrentState)
        {
            CalculateNewAngle();
        }
        else if (bonesRefGo!= null)
        {
            // Entering the state rotates the bone reference in CalculateNewAngle. Leaving the
            // state puts it back to zero rotation.
            bonesRefGo.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));

        }

        // The launch happens at once on entering the state, without waiting for an animation
        // event, and then the state change is requested.
        if (isCurrent && launchWithNoAnim)
        {
            OnAskEventBehavior();
            OnAskToChange(this, true);
        }
    }
    #endregion

    public void SetOriginAttack(GameObject gameObjectOrigin)
    {
        if (gameObjectOrigin != null)
        {
            refProjectileGo = gameObjectOrigin;
            originGoAttack = gameObjectOrigin;

            // Without a Rotate_Ref_Proj child, this object becomes the rotation reference. With
            // one, its first child is used as the origin, so the origin turns with the bone.
            if (isMoveProjectilePart)
            {
                bonesRefGo = HelperGO.GetGOByNameRecursivlyFromParent("Rotate_Ref_Proj", this.gameObject, false);

                // S'il y a un mouvement vers le joueur on utilise le player comme position d'origine ! 
                // Au lieu du os ou l'on se trouve.
                if (bonesRefGo == null)
                {
                    bonesRefGo = this.gameObject;
                    originGoAttack = gameObjectOrigin;
                }
                else if (bonesRefGo.transform.childCount > 0)
                {
                    // On prend n importe quel enfant mais il faut masi en soir Ref car il bouge pas le prefab de mort
                    Transform t = bonesRefGo.transform.GetChild(0);
                    originGoAttack = t.gameObject;
                }
                else
                {
                    originGoAttack = gameObjectOrigin;
                }
            }
        }
        else
        {
            Debug.LogWarning("No Projectile Origin - Default setted ! ", this.gameObject);
            GameObject go = new GameObject("NewOrigin - Proj");
            go.transform.SetParent(gameObject.transform);
            Vector3 pos = go.transform.position;
            pos.x += facingLeft ? -1 : 1;
            go.transform.position = pos;
            originGoAttack = go;
        }
    }

    public void LaunchAttackFromNewRef(GameObject child, GameObject refobj)
    {
        // OnAskEventBehavior reads originGoAttack and bonesRefGo, so both are swapped in just for
        // this one launch and put back right after. If the restore is dropped, every later normal
        // launch starts from refobj and child.
        GameObject tmpRefPrefGo = originGoAttack;
        GameObject tmpRefmveGo = bonesRefGo;

        originGoAttack = refobj;
        bonesRefGo = child;
        // Launch Attack From refobj !
        OnAskEventBehavior();

        // pour le reset
        originGoAttack = tmpRefPrefGo;
        bonesRefGo = tmpRefmveGo;
    }

    private void CalculateOrigin()
    {
        originPos = originGoAttack.transform.position;
        // The x offset is mirrored with the facing side, and the y offset is not.
        originPos.x += facingLeft ? -addXOriginPos : addXOriginPos;
        originPos.y += addYOriginPos;

        // On svg la rotation pour la partie circulaire
        // Parceque circulaire les projectiles vont suivrent un parcourt particulier
        // Donc le prefab projectile dans le jeu risque d etre cassÃ© la rotation
        // c est pourquoi le prefab contenant les composants de projectiles n'as pas de rotation
        // Les projectile dans le jeux sont forcÃ© d avoir une rotation particulier/torque etc afin d'avoir
        // la rotation en fonction de l'animation
        originRot = originGoAttack.transform.rotation;
    }

    // SetTargeted By Attack Manager En Fonction de isTargetedInFrame and Distance
    public void SetTarget(GameObject detectedGo)
    {
        targetProjectile = detectedGo;
    }

    #region Owverride Attack Base.
    /// <summary>
    /// Arg ? throw Prpjectile
    /// </summary>
    /// <param name="args"></param>
    public override void OnAskEventBehavior(params object[] args)
    {
        if (originGoAttack != null)
        {
            if (prefabProjectile != null)
            {
                // on doit positionner le center de notre origine et creer autant de bullets que l'on souhaite en fonction
                CalculateOrigin();

                if (!isTargeted)
                {
                    if (!isMoveProjectilePart)
                    {
                        // On peut avoir les deux 
                        // FaÃ§on simple et permet de fixer la source du tir

                        if (isHorizontal)
                        {
                            /// direction de depart du projectile
                            currentAngleForce = facingLeft ? Vector2.left : Vector2.right;

                            CreateProjectileOnSameLine(originPos, originRot, facingLeft);
                            if (isSymetriqueAxeVertical)
                            {
                                CreateSymetriqueProjectile(originPos, originRot, true, false);
                            }
                        }

                        if (isVertical)
                        {
                            Vector3 pos = Vector3.zero;
                            // la distance entre la position d'origine du projectile
                            // Et la position en x de la cible
                            float dist = Mathf.Abs(transform.position.x - originPos.x);
                            pos.x = transform.position.x;

                            if (transform.position.x > originPos.x)
                            {
                                pos.y = originPos.y + dist;
                            }
                            else
                            {
                                pos.y = originPos.y - dist;
                            }

                            // On modifie la direction du projectile
                            currentAngleForce = Quaternion.AngleAxis(90f, Vector3.forward) * Vector3.right;

                            //Rotation selon la force de depart du projectile
                            Quaternion rotation = GetRotationFromForce();

                            CreateProjectileOnSameLine(pos, rotation, facingLeft);

                            if (isSymetriqueAxeHorizontal)
                            {
                                CreateSymetriqueProjectile(pos, rotation, false, true);
                            }
                        }

                        /// On peut lancer des projectilles selon une semi circonference en fonction de l'angle souhaite
                        CreateProjectileByNbrDiv(originPos, originRot);
                    }
                    else
                    {
                        // bonesRefGo is set only by SetOriginAttack with a non-null origin while
                        // isMoveProjectilePart is on, or by LaunchAttackFromNewRef.
                        CreateProjectilsFromMovePos(originPos, bonesRefGo.transform.position, originPos);
                    }

                }
                else
                {
                    CreateTargetedProjecile(originPos);
                }
            }
            else
            {
                Debug.LogError("No Prefab Projectile Setted !", gameObject);
            }
        }
        else
        {
            Debug.LogError("No Projectile Origin Bones Setted ! ", gameObject);
        }
    }
    #endregion


    void CreateSymetriqueProjectile(Vector3 worldPosition, Quaternion worldRotation, bool isVerticalAxe, bool isHorizontalAxe)
    {
        // The z component is dropped, so mirrored shots are created at z = 0.
        Vector3 newPos = new Vector3(worldPosition.x, worldPosition.y);

        //Si notre projectile est parcourt dans l'axe des x on cree une version symetrique sur l'axe des y
        currentAngleForce = new Vector3(currentAngleForce.x, currentAngleForce.y, 0);

        Quaternion rot = Quaternion.identity;

        if (isVerticalAxe && isHorizontalAxe)
        {
            // la distance entre la position d'origine du projectile et
            // Et la position en x de la cible
            float dist = Mathf.Abs(transform.position.x - worldPosition.x);
            // The shot is mirrored across this object's x, on the side opposite the facing
            // direction.
            newPos.x = transform.position.x + (facingLeft ? +dist : -dist);

            dist = Mathf.Abs(originPos.y - worldPosition.y);
            // The shot is mirrored across originPos.y, and the mirror always lands at or below
            // originPos.y.
            newPos.y = originPos.y - dist;

            currentAngleForce.x *= -1;
            currentAngleForce.y *= -1;

            //Rotation selon la force de depart du projectile
            rot = GetRotationFromForce(false);
        }
        else if (isVerticalAxe)
        {
            float dist = Mathf.Abs(transform.position.x - worldPosition.x);
            // pour un mirroir pur il faut tt inverser
            newPos.x = transform.position.x + (facingLeft ? +dist : -dist);

            // Tant que axe vertical ! 
            currentAngleForce.x *= -1;
            //Rotation selon la force de depart du projectile
            rot = GetRotationFromForce();
        }
        else
        {
            float dist = Mathf.Abs(originPos.y - worldPosition.y);
            newPos.y = originPos.y - dist;

            currentAngleForce.y *= -1;

            //Rotation selon la force de depart du projectile
            rot = GetRotationFromForce(false);
        }

        CreateProjectileOnSameLine(newPos, rot, facingLeft);

    }

    /// <summary>
    /// isTopPart false flips the sign of the added angle, for mirrored shots below the origin.
    /// </summary>
    Quaternion GetRotationFromForce(bool isTopPart = true)
    {
        Quaternion rotation = Quaternion.identity;
        //Ajoute les bons angles pour le projectile
        float angle = Vector3.Angle(facingLeft ? Vector2.left : Vector2.right, currentAngleForce);

        if (isTopPart)
        {
            rotation.eulerAngles = new Vector3(originRot.eulerAngles.x,
                                               originRot.eulerAngles.y,
                                               originRot.eulerAngles.z + (facingLeft ? -angle : angle));
        }
        else
        {
            rotation.eulerAngles = new Vector3(originRot.eulerAngles.x,
                                               originRot.eulerAngles.y,
                                               originRot.eulerAngles.z + (facingLeft ? angle : -angle));
        }
        return rotation;
    }

    /// on peut avec la source du tir determiner l'endroit ou le tir sera cree en prenant la offset en x le centre
    void CreateProjectileByNbrDiv(Vector3 worldPosition, Quaternion worldRotation)
    {
        if (nbrDivTopRiGhtAngle > 0)
        {
            Vector3 newPos = Vector3.zero;
            Vector3 centerPosition = Vector3.zero;
            centerPosition.x = transform.position.x;
            centerPosition.y = worldPosition.y;

            //On detecte la distance entre le centre et la position de la cible
            //Donc si j appuis vers le haut robin tire toujours en face a la mÃªme distance
            float r = Mathf.Abs(transform.position.x - worldPosition.x);
            // A zero radius would put every shot on centerPosition and leave no direction to
            // normalize. The small fallback radius keeps the directions defined.
            if (r == 0) r = 0.1f;
            // On calcule la valeur de l'angle entre chaque tir en fonction du nmbr de division
            // a condition de viser l'axe des x
            float angle = 90f / (nbrDivTopRiGhtAngle + 1f);
            float angleBeetwinEach = angle;

            for (int i = 0; i < nbrDivTopRiGhtAngle; i++)
            {
                // <- De la gauche vers le haut
                float x0 = r * Mathf.Cos(Mathf.Deg2Rad * angleBeetwinEach);
                float y0 = r * Mathf.Sin(Mathf.Deg2Rad * angleBeetwinEach);

                newPos.x = transform.position.x + (facingLeft ? -x0 : x0);
                newPos.y = worldPosition.y + Mathf.Abs(y0);

                currentAngleForce = newPos - centerPosition;
                // A zero direction cannot be normalized. In that case the shot falls back to the
                // facing direction.
                if (currentAngleForce != Vector2.zero)
                {
                    currentAngleForce.Normalize();
                }
                else
                {
                    currentAngleForce = facingLeft ? Vector2.left : Vector2.right;
                    Debug.LogError("In CreateProjectileByNbrDiv - Force " + currentAngleForce, gameObject);
                }

                Quaternion rotation = GetRotationFromForce();

                CreateProjectileOnSameLine(newPos, rotation, facingLeft);

                Vector2 angleForceTmp = new Vector2(currentAngleForce.x, currentAngleForce.y);

                if (isSymetriqueAxeVertical)
                {
                    CreateSymetriqueProjectile(newPos, rotation, true, false);
                }
                // CreateSymetriqueProjectile negates currentAngleForce in place. It is restored
                // after each mirror so that every mirror starts from the same unmirrored
                // direction.
                currentAngleForce.x = angleForceTmp.x;
                currentAngleForce.y = angleForceTmp.y;

                if (isSymetriqueAxeHorizontal)
                {
                    // Passing false for both axes selects the horizontal-axis branch of
                    // CreateSymetriqueProjectile.
                    CreateSymetriqueProjectile(newPos, rotation, false, false);
                }
                currentAngleForce.x = angleForceTmp.x;
                currentAngleForce.y = angleForceTmp.y;

                if (isSymetriqueAxeVertical && isSymetriqueAxeHorizontal)
                {
                    CreateSymetriqueProjectile(newPos, rotation, true, true);
                }

                angleBeetwinEach += angle;
            }
        }
    }


    void CreateProjectileOnSameLine(Vector3 worldPosition, Quaternion worldRotation, bool facingLeft)
    {
        CreateProjectile(worldPosition, worldRotation, facingLeft);
        if (nbrInSameTimeOnSameDirection > 0)
        {
            for (int i = 0; i < nbrInSameTimeOnSameDirection; i++)
            {
                // currentAngleForce is a unit vector on every path that reaches this method. Each
                // extra copy therefore sits one world unit further along the shot line, or back
                // along it, giving 1 + nbrInSameTimeOnSameDirection projectiles in total.
                if (sameStartAtSameSide)
                {
                    // Assure une distance en fonction de l'angle de tir
                    worldPosition.x += currentAngleForce.x;
                    worldPosition.y += currentAngleForce.y;
                }
                else
                {
                    // Assure une distance en fonction de l'angle de tir mais dans le sens oppos
                    worldPosition.x -= currentAngleForce.x;
                    worldPosition.y -= currentAngleForce.y;
                }
                CreateProjectile(worldPosition, worldRotation, facingLeft);
            }
        }
    }

    void CreateProjectilsFromMovePos(Vector3 pos, Vector3 reforigin, Vector3 posOrigin)
    {
        // This is the direction and distance from the bone reference to the origin. Every mirrored
        // and divided shot is rotated from this vector.
        Vector2 calulatedOriginForce = pos - reforigin;


        if (isHorizontal)
        {
            ProcessNewProjectile(posOrigin, calulatedOriginForce);

            if (isSymetriqueAxeVertical)
            {
                // Angle 0 when facing left also becomes a 180° turn through the facing offset in
                // ProcessNewProjectileByNewAngle, so both sides mirror across the bone.
                ProcessNewProjectileByNewAngle(calulatedOriginForce, facingLeft ? 0 : 180);

            }
        }

        if (isVertical)
        {

            ProcessNewProjectileByNewAngle(calulatedOriginForce, 90);

            if (isSymetriqueAxeHorizontal)
            {
                ProcessNewProjectileByNewAngle(calulatedOriginForce, 270);
            }


        }

        if (nbrDivTopRiGhtAngle > 0)
        {
            // On calcule la valeur de l'angle entre chaque tir en fonction du nmbr de division
            // a condition de viser l'axe des x
            float angle = 90f / (nbrDivTopRiGhtAngle + 1f);
            float angleBeetwinEach = angle;

            for (int i = 0; i < nbrDivTopRiGhtAngle; i++)
            {
                ProcessNewProjectileByNewAngle(calulatedOriginForce, facingLeft ? angleBeetwinEach + 90 : angleBeetwinEach);
                if (isSymetriqueAxeVertical)
                {
                    ProcessNewProjectileByNewAngle(calulatedOriginForce, angleBeetwinEach + (facingLeft ? 0 : 90));
                }

                if (isSymetriqueAxeHorizontal)
                {
                    ProcessNewProjectileByNewAngle(calulatedOriginForce, angleBeetwinEach + (facingLeft ? 180 : 270));
                }

                if (isSymetriqueAxeVertical && isSymetriqueAxeHorizontal)
                {
                    ProcessNewProjectileByNewAngle(calulatedOriginForce, angleBeetwinEach + (facingLeft ? 270 : 180));
                }
                angleBeetwinEach += angle;
            }
        }
    }

    void ProcessNewProjectileByNewAngle(Vector3 calulatedOriginForce, float angle)
    {

        // Facing left adds 180° to the requested angle, so the same angle list gives a mirrored
        // fan.
        Vector3 mirorCalculatedOriginForce = Quaternion.AngleAxis(facingLeft ? angle + 180 : angle, Vector3.forward) * calulatedOriginForce;

        // On retrouve notre angle décalé pour le mirroir x
        Vector3 newPos = Vector3.zero;

        // Attention position petit a petit eloigne du bones !!
        mirorCalculatedOriginForce.Normalize();

        // The new spawn point keeps the original bone-to-origin distance but uses the rotated
        // direction. For example, an offset of (2,0) rotated by 90° spawns at bone + (0,2).
        newPos.x = bonesRefGo.transform.position.x + (mirorCalculatedOriginForce.x * calulatedOriginForce.magnitude);
        newPos.y = bonesRefGo.transform.position.y + (mirorCalculatedOriginForce.y * calulatedOriginForce.magnitude);

        ProcessNewProjectile(newPos, mirorCalculatedOriginForce);
    }

    void ProcessNewProjectile(Vector3 pos, Vector2 newForce)
    {
        currentAngleForce.x = newForce.x;
        currentAngleForce.y = newForce.y;

        currentAngleForce.Normalize();

        float angle = Mathf.Atan2(currentAngleForce.y, currentAngleForce.x);

        // The shot angle from Atan2 is turned by 180° for the projectile's rotation. For example,
        // a force of (0,1) gives 90° + 180° = 270° on z.
        originRot = Quaternion.Euler(new Vector3(0, 0, (angle) * Mathf.Rad2Deg + 180));
        GameObject go = InstantiateProjectile(pos, originRot);
        if (applyScaleOnMoveProj)
        {
            SetScaleprojectile(go);
        }
    }


    // On peut le gerer via l'editeur
    void CalculateNewAngle()
    {
        if (isMoveProjectilePart && bonesRefGo != null)
        {
            if (isTargeted)
            {
                if (targetProjectile != null)
                {
                    Vector2 dirVec = targetProjectile.transform.position - bonesRefGo.transform.position;

                    float angle = 0;
                    if (facingLeft)
                    {
                        angle = Vector2.Angle(Vector2.left, dirVec);
                    }
                    else
                    {
                        angle = Vector2.Angle(dirVec, Vector2.right);
                    }

                    // Vector2.Angle is unsigned (0 to 180). The sign is set here from whether the
                    // target is above the bone, so a target above gives a negative z rotation.
                    if (targetProjectile.transform.position.y > bonesRefGo.transform.position.y)
                    {
                        angle = -angle;
                    }

                    currentMoveAngle = angle;
                    bonesRefGo.transform.rotation = Quaternion.Euler(new Vector3(0, 0, currentMoveAngle));

                }
                else
                {
                    Debug.LogError("No Targeted Projectile");
                }
            }
            else
            {
                if (isRandAngle)
                {

                    currentMoveAngle = RandomToolUtil.GenBetweenTwoValue(minAngle, maxAngle);
                    bonesRefGo.transform.rotation = Quaternion.Euler(new Vector3(0, 0, currentMoveAngle));
                }
                else
                {
                    // SÃ©cu 
                    currentMoveAngle = -currentMoveAngle;
                    bonesRefGo.transform.rotation = Quaternion.Euler(new Vector3(0, 0, currentMoveAngle));
                }
            }
        }
    }



    GameObject CreateProjectile(Vector3 worldPosition, Quaternion worldRotation, bool facingLeft)
    {
        GameObject go = InstantiateProjectileAndFlip(worldPosition, worldRotation, facingLeft);

        if (isCircular)
        {
            SetProjectileCircularState(go, facingLeft);
        }
        return go;
    }

    /// <summary>
    /// Dans le cas d'un gameObject nom parent tu jeux en fonction des directions
    /// </summary>
    /// <param name="instantiated"></param>
    /// <param name="facingLeft"></param>
    GameObject InstantiateProjectileAndFlip(Vector3 worldPosition, Quaternion worldRotation, bool facingLeft)
    {
        GameObject instantiated = InstantiateProjectile(worldPosition, worldRotation);
        SetScaleprojectile(instantiated, facingLeft);

        if (forceRotateProjectile)
        {
            // forceRotateProjectile expects the prefab to carry a Projectile component.
            Projectile p = instantiated.GetComponent<Projectile>();
            Projectile.SetSpineElementRotation(p.gameObject, forceRotationAngle);
        }

        return instantiated;
    }

    GameObject InstantiateProjectile(Vector3 worldPosition, Quaternion worldRotation)
    {
        GameObject instantiated = (GameObject)Instantiate(prefabProjectile, worldPosition, worldRotation);
        Projectile proj = instantiated.GetComponent<Projectile>();
        proj.InitialiseBullet(isCircular);
        proj.SetGlobalSpeed(stateSpeed);

        // Multiplie avec le delta time de affixbullet 
        // Voir le Delta time sur le FixedPdate
        // On multiplie la vitesse qu'une fois à la primitive
        proj.SetForceToAdd(currentAngleForce * stateSpeed);

        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            // The true argument lets this find a CameraViewDetect on an inactive child.
            CameraViewDetect cam = GetComponentInChildren<CameraViewDetect>(true);
            if (cam != null)
            {
                SoundViewDetect sound = proj.gameObject.AddComponent<SoundViewDetect>();
                sound.InitDetectView(source.volume, cam.GetPlayer1Go(), cam.GetPlayer2Go());
            }
        }

        if (nbrDuplicate > 0)
        {
            // vector.right est l angle sans rotation du projectile
            // Donc si on enleve 1 en certaine direction il faut jay assure que la direction au niveau du projectile soit bonne'
            Vector3 newCurrentAngleForceEver = currentAngleForce;
            newCurrentAngleForceEver.x *= multToAddInDirX;
            newCurrentAngleForceEver.y *= multToAddInDirY;

            proj.SetDuplicateProperties(nbrDuplicate, newCurrentAngleForceEver);

            if (OnEventPorjectileCreated != null)
            {
                // This picks which duplicate will raise the creation event.
                int index = RandomToolUtil.GenBetweenTwoValueInt(1, nbrDuplicate-1);
                proj.SetEventWhenProjCreated(OnEventPorjectileCreated, index);
            }
        }

        if (newProjectile != null)
        {
            proj.SetInstantiateWhenDie(newProjectile, toAddInDirNewProj);
        }

        if (isRotateIdentity)
        {
            // This replaces the rotation given at Instantiate with the prefab's own rotation.
            instantiated.transform.rotation = prefabProjectile.transform.rotation;
        }
        // Determine l'endroit ou se trouve le projectile Ok ! 
        instantiated.transform.SetParent(transform.parent, true);
        return instantiated;
    }

    public void SetEventAndIndexProj(OnStateEvent eventPorjectileCreated)
    {
        OnEventPorjectileCreated = eventPorjectileCreated;
    }

    void SetScaleprojectile(GameObject instantiated, bool facingLeft)
    {
        Vector3 scale = instantiated.transform.localScale;
        // The x scale is positive when facing left and negative when facing right. y always uses
        // scaleProjectile.
        scale.x = scaleProjectile * (facingLeft ? 1 : -1);
        scale.y = scaleProjectile;
        instantiated.transform.localScale = scale;
    }

    void SetScaleprojectile(GameObject instantiated)
    {
        Vector3 scale = instantiated.transform.localScale;
        scale.x = scaleProjectile;
        scale.y = scaleProjectile;
        instantiated.transform.localScale = scale;
    }

    void SetProjectileCircularState(GameObject instantiated, bool facingLeft)
    {
        Rigidbody2D rigidBody = instantiated.GetComponent<Rigidbody2D>();
        Vector3 dirForce = forcePorjectile;
        // The x part of the force keeps its sign when facing left and is reversed when facing
        // right.
        dirForce.x = dirForce.x * (facingLeft ? 1 : -1);
        rigidBody.AddForce(dirForce);
        rigidBody.AddTorque(forceTorque);
    }

    void CreateTargetedProjecile(Vector3 originPos)
    {
        if (targetProjectile != null)
        {
            // A prefab with ProjectileLerp always takes the lerp path. Without it and without
            // isMoveProjectilePart, no projectile is created.
            ProjectileLerp lerp = prefabProjectile.GetComponent<ProjectileLerp>();

            if (lerp != null)
            {
                 CreateProjectilsFromMovePosTarget();
            }
            else if (isMoveProjectilePart)
            {
                // Changed the angle if necessary
                CalculateNewAngle();
                CreateProjectilsFromMovePos(targetProjectile.transform.position,
                                            bonesRefGo.transform.position,
                                            originPos);

            }
        }
        else
        {
            Debug.LogError("No Target Setted ! ", gameObject);
        }
    }

    void CreateProjectilsFromMovePosTarget()
    {        
        if (isHorizontal)
        {
            ProcessNewProjectileTarget(originPos);

            if (isSymetriqueAxeVertical)
            {
                ProcessNewProjectileByNewAngleTarget(facingLeft ? 0 : 180);
            }
        }

        if (isVertical)
        {
            ProcessNewProjectileByNewAngleTarget(90);

            if (isSymetriqueAxeHorizontal)
            {
                ProcessNewProjectileByNewAngleTarget(270);
            }
        }

        if (nbrDivTopRiGhtAngle > 0)
        {
            // On calcule la valeur de l'angle entre chaque tir en fonction du nmbr de division
            // a condition de viser l'axe des x
            float angle = 90f / (nbrDivTopRiGhtAngle + 1f);
            float angleBeetwinEach = angle;

            for (int i = 0; i < nbrDivTopRiGhtAngle; i++)
            {
                ProcessNewProjectileByNewAngleTarget(facingLeft ? angleBeetwinEach + 90 : angleBeetwinEach);
                if (isSymetriqueAxeVertical)
                {
                    ProcessNewProjectileByNewAngleTarget(angleBeetwinEach + (facingLeft ? 0 : 90));
                }

                if (isSymetriqueAxeHorizontal)
                {
                    ProcessNewProjectileByNewAngleTarget(angleBeetwinEach + (facingLeft ? 180 : 270));
                }

                if (isSymetriqueAxeVertical && isSymetriqueAxeHorizontal)
                {
                    ProcessNewProjectileByNewAngleTarget(angleBeetwinEach + (facingLeft ? 270 : 180));
                }
                angleBeetwinEach += angle;
            }
        }
    }

    void ProcessNewProjectileByNewAngleTarget(float angle)
    {

        // This uses the originPos last stored by CalculateOrigin, measured from this object rather
        // than from the bone.
        Vector2 calulatedOriginForce =
            originPos - gameObject.transform.position;

        Vector3 mirorCalculatedOriginForce = Quaternion.AngleAxis(facingLeft ? angle + 180 : angle, Vector3.forward) * calulatedOriginForce;

        // On retrouve notre angle décalé pour le mirroir x
        Vector3 newPos = Vector3.zero;

        // Attention position petit a petit eloigne du bones !!
        mirorCalculatedOriginForce.Normalize();


        newPos.x = gameObject.transform.position.x + (mirorCalculatedOriginForce.x * calulatedOriginForce.magnitude);
        newPos.y = gameObject.transform.position.y + (mirorCalculatedOriginForce.y * calulatedOriginForce.magnitude);

        ProcessNewProjectileTarget(newPos);
    }

    void ProcessNewProjectileTarget(Vector3 pos)
    {
        ProjectileLerp lerp = prefabProjectile.GetComponent<ProjectileLerp>();
        // This is reached only from the lerp path, so the prefab is expected to carry
        // ProjectileLerp.
        if (lerp.isOrientedViewPro)
        {
            Vector2 dirVec = targetProjectile.transform.position - pos;

            currentAngleForce.x = dirVec.x;
            currentAngleForce.y = dirVec.y;

            currentAngleForce.Normalize();

            float angle = Mathf.Atan2(currentAngleForce.y, currentAngleForce.x);
            originRot = Quaternion.Euler(new Vector3(0, 0, (angle) * Mathf.Rad2Deg + 180));
        }
        else
        {
            originRot = prefabProjectile.transform.rotation;
        }

        // This path does not go through InstantiateProjectile. Scale, speed, duplicates and sound
        // are not applied to lerp projectiles.
        GameObject go = (GameObject)Instantiate(prefabProjectile, pos, originRot);

        ProjectileLerp l = go.GetComponent<ProjectileLerp>();

        if (l != null)
        {
            // Lerp projectiles take their speed from the x part of forcePorjectile.
            l.speed = forcePorjectile.x;
            l.Initialize(targetProjectile, isTargetedFollow);
        }

        // Determine l'endroit ou se trouve le projectile Ok ! 
        go.transform.SetParent(transform.parent, true);
    }

    public void OnDrawGizmos()
    {
        if (bonesRefGo != null)
        {
            // Cyan marks the rotation reference, black the origin bone, and blue the last computed
            // origin position.
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(bonesRefGo.transform.position, 0.15f);
        }

        if (refProjectileGo != null)
        {
            Gizmos.color = Color.black;
            Gizmos.DrawSphere(refProjectileGo.transform.position, 0.1f);
        }

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(originPos, 0.05f);
    }
}
