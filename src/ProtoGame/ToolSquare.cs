/*
 * Builds the visuals and 2D physics of grid squares. Sprites go onto a square or a new child
 * through a SpriteRenderer. Prefabs are instantiated, parented at the square's origin and
 * initialised as a SpineEntity, a Spine skeleton or a plain sprite. The collider section picks a
 * layer, adds a box or edge collider sized in square units from the square's left and bottom
 * edges, and then adds a platform or area effector to a collider on the square.
 */
using UnityEngine;

class SquareUtil {

    public const float fifthPercentSquareSize = 0.5f;
    public const float twentyPercentSquareSize = 0.2f;
    public const float tenPercentSquareSize = 0.1f;
    public const float onePercentSquareSize = 0.01f;

    /// <summary>
    /// Place le prefab d'un element dans un square en le plaçant en child
    /// </summary>
    /// <param name="squareGo"></param>
    /// <param name="squareObject"></param>
    /// <param name="nameChild"></param>
    public static GameObject SetObjectSquareAsChild(GameObject squareGo, UnityEngine.Object squareObject, string sortingLayer = "Default", int indexSortingLayerMask = 0, string nameChild = "newCHild") {
        // A sprite goes on a fresh child at the square's local origin and the child is returned. A
        // GameObject is instantiated and the instance is returned. Anything else logs an error and
        // returns the square unchanged.
        if (squareObject is Sprite) {
            GameObject child = new GameObject(nameChild);
            child.transform.SetParent(squareGo.transform);
            child.transform.localPosition = Vector3.zero;
            child.transform.localScale = Vector3.one;

            SetSpriteSquare(child, (Sprite)squareObject, sortingLayer, indexSortingLayerMask);
            squareGo = child;
        } else if (squareObject is GameObject) {
            return SetSpineSquare(squareGo, (GameObject)squareObject, sortingLayer, indexSortingLayerMask);
        } else {
            Debug.LogError("[SetObjectSquareAsChild] No Object for square " + squareGo.name);
        }
        return squareGo;
    }

    /// <summary>
    /// Place le prefab d'un element dans un square
    /// </summary>
    /// <param name="squareGo"></param>
    /// <param name="squareObject"></param>
    /// <param name="addChild"></param>
    public static GameObject SetObjectSquare(GameObject squareGo, UnityEngine.Object squareObject, string sortingLayer = "Default", int indexSortingLayerMask = 0, bool addChild = false) {
        // Works like SetObjectSquareAsChild, but the sprite lands on the square itself unless
        // addChild is set; a null square is logged and null is returned.
        if (squareGo != null) {
            if (squareObject is Sprite) {
                if (addChild) {
                    GameObject child = new GameObject("newCHild");
                    child.transform.SetParent(squareGo.transform);
                    child.transform.localPosition = Vector3.zero;
                    child.transform.localScale = Vector3.one;
                    squareGo = child;
                }
                SetSpriteSquare(squareGo, (Sprite)squareObject, sortingLayer, indexSortingLayerMask);
            } else if (squareObject is GameObject) {
                return SetSpineSquare(squareGo, (GameObject)squareObject, sortingLayer, indexSortingLayerMask);
            } else {
                Debug.LogError("No Object for square " + squareGo.name, squareGo);
            }
        } else {
            Debug.LogError("Square Go NULL");
        }
        return squareGo;
    }
    /// <summary>
    /// Set un sprite sur un gameobject
    /// </summary>
    /// <param name="squareGo"></param>
    /// <param name="sprite"></param>
    public static void SetSpriteSquare(GameObject squareGo, Sprite sprite, string sortingLayer = "Default", int indexSortingLayerMask = 0, bool reversOnX = false, bool reverseOnY = false) {
        // Reuses an existing SpriteRenderer, so repeated calls swap the sprite instead of stacking
        // renderers; the sorting order takes indexSortingLayerMask.
        SpriteRenderer sr = squareGo.GetComponent<SpriteRenderer>();

        if (sr == null) {
            sr = squareGo.AddComponent<SpriteRenderer>();
        }
        sr.sprite = sprite;
        sr.sortingLayerName = sortingLayer;
        sr.sortingOrder = indexSortingLayerMask;
    }

    /// <summary>
    /// Set un prefab spine sur un gameobject
    /// </summary>
    /// <param name="squareGo"></param>
    /// <param name="spinePrefab"></param>
    /// <returns></returns>
    public static GameObject SetSpineSquare(GameObject squareGo, GameObject spinePrefab, string sortingLayer = "Default", int indexSortingLayerMask = 0) {
        // The prefab is copied, and only the copy is parented to the square.
        GameObject newInstance = GameObject.Instantiate(spinePrefab);
        return AddElementGoAtSquare(squareGo, newInstance, sortingLayer, indexSortingLayerMask);
    }

    /// <summary>
    /// Ajout un gameObject sur un autre 
    /// </summary>
    /// <param name="squareGo"></param>
    /// <param name="ElementGo"></param>
    /// <returns></returns>
    public static GameObject AddElementGoAtSquare(GameObject squareGo, GameObject ElementGo, string sortingLayer = "Default", int indexSortingLayerMask = 0) {

        // SetParent keeps the world pose, so localPosition is reset afterwards to put the element
        // at the square's origin.
        ElementGo.transform.SetParent(squareGo.transform);
        ElementGo.transform.localPosition = Vector3.zero;

        SpineEntity spineEntity = ElementGo.GetComponent<SpineEntity>();

        // A SpineEntity is initialised here at position zero with initStartByStart cleared,
        // running InitStateEntity before InitEntity.
        if (spineEntity != null) {
            spineEntity.initStartByStart = false;
            spineEntity.SetPosition(IntPosition.zero);
            spineEntity.InitStateEntity();
            spineEntity.InitEntity();
        } else {
            Spine.Unity.SkeletonAnimation skeletonAnimation = ElementGo.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            if (skeletonAnimation != null) {// border case for entrance
                string animationName = skeletonAnimation.AnimationName;
                // Queues the skeleton's current animation to loop on track 0 after a random delay
                // between 0 and 2.
                skeletonAnimation.state.AddAnimation(0, animationName, true, RandomToolUtil.GenBetweenTwoValue(0, 2));

                SpineManager.SetSortingLayer(skeletonAnimation, sortingLayer, indexSortingLayerMask);
                HelperGO.AddCameraDetectView(ElementGo, false, 2f, 2f);
            } else {
                // The search starts from the square, and GetComponentInChildren checks the object
                // itself first, so the renderer changed may belong to the square rather than to
                // the new element.
                SpriteRenderer spriteRenderer = squareGo.GetComponentInChildren<SpriteRenderer>();
                if (spriteRenderer != null) {
                    spriteRenderer.sortingLayerName = sortingLayer;
                    spriteRenderer.sortingOrder = indexSortingLayerMask;
                }
            }
        }

        return ElementGo;
    }

    //========== Square ===========

    public static bool IsAlreadyTheSameSprite(GameObject square, string nameSprite) {
        SpriteRenderer spriteRenderer = square.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null && spriteRenderer.sprite != null && spriteRenderer.sprite.name == nameSprite) {
            return true;
        }

        // GetComponentsInChildren also covers the square itself, and it skips inactive children.
        SpriteRenderer[] spriteRendererInChildrenTab = square.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in spriteRendererInChildrenTab) {
            if (sr.sprite != null && sr.sprite.name == nameSprite) {
                return true;
            }
        }
        return false;
    }



    public static void ClearSpriteSquare(GameObject squareGO) {
        // Only renderers on this object are removed, not those on children; Destroy takes effect
        // at the end of the frame.
        SpriteRenderer[] spriteRendererTab = squareGO.GetComponents<SpriteRenderer>();
        for (int i = 0; i < spriteRendererTab.Length; i++) {
            GameObject.Destroy(spriteRendererTab[i]);
        }
    }

    public static void SetSquareEmpty(GameObject modifySquare) {
        // Only colliders are removed; sprites stay in place.
        ClearColliderSquare(modifySquare);
    }

    public static void SetChildSpriteSquareColor(GameObject squareGO, Color color) {
        if (squareGO != null) {
            // Passing true includes inactive children.
            SpriteRenderer[] sprRendererTab = squareGO.GetComponentsInChildren<SpriteRenderer>(true);
            foreach (SpriteRenderer sp in sprRendererTab) {
                sp.color = color;
            }
        }
    }

    public static void SetColorChildSpine(GameObject squareGO, Color color) {
        if (squareGO != null) {
            Spine.Unity.SkeletonAnimation[] spineTab = squareGO.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>(true);
            foreach (Spine.Unity.SkeletonAnimation spine in spineTab) {
                spine.skeleton.SetColor(color);
            }
        }
    }

    #region -- COLLIDER --

    public static void SetBasePlatformCollider(GameObject squareGO, bool isOneWay = false, float largeur = 1, float hauteur = 1, bool clean = false, bool isTrigger = false, bool thereIsEffector = true, bool isGroundWall = false, float offsetX = 0, float offsetY = 0) {
        // One-way takes priority over ground wall, which takes priority over plain ground.
        int layer = isOneWay ? LayerMask.NameToLayer("OneWayPlatform") : (isGroundWall ? LayerMask.NameToLayer("GroundWall") : LayerMask.NameToLayer("Ground"));
        CreateCollider(squareGO, layer, isOneWay, largeur, hauteur, clean, isTrigger, isGroundWall, offsetX, offsetY);
        // The effector helpers act on the last Collider2D returned by GetComponents on the square.
        if (thereIsEffector) {

            if (isOneWay) {
                AddOneWayEffector(squareGO);
            } else {
                AddNoFrictionSideEffector(squareGO);
            }
        }
    }

    public static GameObject SetEffectPlatformCollider(GameObject squareGO, GameObject prefab, TypeEffect effect, bool isOneWay = false, float largeur = 1, float hauteur = 1, bool clean = false, bool isTrigger = false, bool isGroundWall = false) {

        // The collider goes on a child instance of prefab on the MovePlatform layer. It is then
        // made a trigger whatever isTrigger says and tagged with the effect's name, so a tag with
        // that name must be defined in the project.
        GameObject effectGo = CreateGoChild(squareGO, prefab);
        int layer = LayerMask.NameToLayer("MovePlatform");
        CreateCollider(effectGo, layer, isOneWay, largeur, hauteur, clean, isTrigger, isGroundWall);

        // GetComponent returns the first Collider2D, which is a collider from the prefab if the
        // prefab already has one.
        Collider2D collider2D = effectGo.GetComponent<Collider2D>();
        collider2D.isTrigger = true;
        effectGo.tag = effect.ToString();
        return effectGo;
    }

    static void CreateCollider(GameObject squareGO, int layer, bool isOneWay = false, float largeur = 1, float hauteur = 1, bool clean = false, bool isTrigger = false, bool isGroundWall = false, float offsetX = 0, float offsetY = 0) {
        if (clean) {
            ClearColliderSquare(squareGO);
        }

        // Offsets are measured from the square's left and bottom edges at -0.5. A largeur of 3
        // gives a centre x of 1.0, so the box spans -0.5 to 2.5 and grows to the right; a hauteur
        // of 1 gives a centre y of 0.
        float limitBorderCollider = -0.5f + offsetX;
        float limitBorderColliderHauteur = -0.5f + offsetY;
        float offsetCenter = (largeur / 2);
        float offsetCenterHauteur = (hauteur / 2);
        // One-way platforms get an edge collider along the top of the square instead of a box.
        if (isOneWay) {
            hauteur = twentyPercentSquareSize;
            offsetCenterHauteur = 0.4f;
            limitBorderColliderHauteur = 0;
            CreateEdgeCollider(squareGO, largeur, layer, (offsetCenter + limitBorderCollider), false);
        } else {

            bool test = isTrigger;
            CreateCollider(squareGO, largeur, hauteur, layer, (offsetCenter + limitBorderCollider), (offsetCenterHauteur + limitBorderColliderHauteur), false, test);
        }
    }

    public static GameObject CreateGoChild(GameObject squareCurrent, GameObject toInstantiate = null) {
        GameObject newGo;
        if (toInstantiate == null) {
            newGo = new GameObject("CollGo");
        } else {
            newGo = GameObject.Instantiate(toInstantiate);
        }
        // World position and rotation are copied before parenting with worldPositionStays, so the
        // child starts aligned with the square.
        newGo.transform.position = squareCurrent.transform.position;
        newGo.transform.rotation = squareCurrent.transform.rotation;
        newGo.transform.SetParent(squareCurrent.transform, true);
        return newGo;
    }
    public static GameObject CreateEdgeCollider(GameObject squareGO, float largeur, int layer, float offsetCenterX = 0, bool isTrigger = false) {
        // A new EdgeCollider2D has two points, so indices 0 and 1 are its ends. Each end is pushed
        // outward by (largeur - 1) / 2, so a largeur of 3 moves each end 1 unit.
        EdgeCollider2D edgeCollider2D = squareGO.AddComponent<EdgeCollider2D>();
        Vector2 offset = edgeCollider2D.offset;
        Vector2[] listPoints = edgeCollider2D.points;
        squareGO.layer = layer;

        largeur = largeur - 1;

        listPoints[0].x -= largeur / 2;
        listPoints[1].x += (largeur / 2);
        edgeCollider2D.points = listPoints;

        offset.x = offsetCenterX;
        // A y offset of 0.5 places the edge on the top of a one-unit square.
        offset.y = 0.5f;
        edgeCollider2D.offset = offset;

        // Toggling enabled follows the same refresh step as the box collider in CreateCollider.
        edgeCollider2D.enabled = false;
        edgeCollider2D.enabled = true;
        edgeCollider2D.isTrigger = isTrigger;

        return squareGO;
    }

    public static GameObject CreateCollider(GameObject squareGO, float largeur, float hauteur, int layer, float offsetCenterX = 0, float offsetCenterY = 0, bool createChildGo = false, bool isTrigger = false) {
        GameObject colGo = squareGO;
        // With createChildGo the collider sits on a new child that matches the square's world
        // pose; the layer is set on whichever object receives the collider.
        if (createChildGo) {
            colGo = new GameObject("CollGo");
            colGo.transform.position = squareGO.transform.position;
            colGo.transform.rotation = squareGO.transform.rotation;
            colGo.transform.SetParent(squareGO.transform, true);
            colGo.layer = layer;
        } else {
            squareGO.layer = layer;
        }

        BoxCollider2D boxCollider2D = colGo.AddComponent<BoxCollider2D>();
        Vector2 sizeBox = boxCollider2D.size;
        Vector2 offsetBox = boxCollider2D.offset;//il auto centered

        sizeBox.x = largeur;
        offsetBox.x = offsetCenterX;

        sizeBox.y = hauteur;
        offsetBox.y = offsetCenterY;

        boxCollider2D.offset = offsetBox;
        boxCollider2D.size = sizeBox;


        boxCollider2D.enabled = false;//Car actualise pas tout seul
        boxCollider2D.enabled = true;

        boxCollider2D.isTrigger = isTrigger;

        return colGo;
    }

    public static void AddSlideEffector(GameObject squareGO) {
        // Uses the first Collider2D, unlike the other effector helpers. It becomes a trigger used
        // by an AreaEffector2D whose forceMagnitude is 22 or -22, picked at random.
        Collider2D col1 = squareGO.GetComponent<Collider2D>();

        if (col1 != null) {
            col1.isTrigger = true;
            col1.usedByEffector = true;
            AreaEffector2D areaEff2D = squareGO.AddComponent<AreaEffector2D>();
            if (areaEff2D == null) {
                areaEff2D = squareGO.GetComponent<AreaEffector2D>();
            }
            areaEff2D.forceMagnitude = RandomToolUtil.GenRandBool() ? 22 : -22;
        }
    }

    public static void AddOneWayEffector(GameObject squareGO) {
        // Taking the last collider makes the effector act on the collider most recently listed for
        // the square.
        Collider2D[] cols = squareGO.GetComponents<Collider2D>();
        Collider2D col1 = cols.Length > 0 ? cols[cols.Length - 1] : null;

        if (col1 != null) {
            col1.usedByEffector = true;
            PlatformEffector2D platformEff = squareGO.AddComponent<PlatformEffector2D>();
            if (platformEff == null) {
                platformEff = squareGO.GetComponent<PlatformEffector2D>();
            }
            platformEff.useColliderMask = false;
            platformEff.useOneWay = true;
            // A surfaceArc of 88 degrees limits which contacts collide with the one-way surface.
            platformEff.surfaceArc = 88;
        }
    }

    public static void AddNoFrictionSideEffector(GameObject squareGO) {
        Collider2D[] cols = squareGO.GetComponents<Collider2D>();
        Collider2D col1 = cols.Length > 0 ? cols[cols.Length - 1] : null;

        if (col1 != null) {
            col1.usedByEffector = true;
            PlatformEffector2D platformEff = squareGO.AddComponent<PlatformEffector2D>();
            if (platformEff == null) {
                platformEff = squareGO.GetComponent<PlatformEffector2D>();
            }
            platformEff.useColliderMask = false;
            platformEff.useOneWay = false;
            // With useOneWay off, a 90-degree side arc is applied to the platform's sides.
            platformEff.sideArc = 90;
        }
    }

    public static void ClearColliderSquare(GameObject squareGO) {
        // Destroy is deferred to the end of the frame, so removed colliders can still appear in
        // GetComponents until then.
        Collider2D[] col2DTab = squareGO.GetComponents<Collider2D>();
        for (int i = 0; i < col2DTab.Length; i++) {
            GameObject.Destroy(col2DTab[i]);
        }
    }
    #endregion
}
