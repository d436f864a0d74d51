/*
 * Scrolls layered backgrounds at fractions of the movement it is given and keeps each layer
 * covered by recycling a small pool of tiles. ParallaxManager.Initialize must run first: it calls
 * Init on each enabled ParallaxBackground, which builds the visible tile list and a hidden pool of
 * clones and, unless the layer is a camera child, moves the container up the hierarchy. Each
 * UpdateBackGrounds call shifts every layer by the negated movement divided by its speed divisor.
 * TestIfBorderReached then compares tile bounds with padded viewport corners, hiding tiles that
 * have left the screen and placing a pooled tile beside the outermost tile in the direction of
 * travel. TestAvailablePosition finally repairs a three-tile layout by putting the fourth tile in
 * the empty corner.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// One scrolling layer: a container whose SpriteRenderer children are split between
/// spriteRendererVisible and the hidden pool spriteRendererVisibleNotVisible, with ProccessParalax
/// and DisplaySpriteRenderer moving tiles between the two lists.
/// </summary>
[Serializable]
public class ParallaxBackground
{
    public bool isEnable = true;

    private const float GLOBAL_Y_MODIFICATOR = -2f;

    /// <summary>
    /// Vitesse de défilement du background sur l'axe des x
    /// </summary>
    [Range(0, 100)]
    public float speedDivBackgroundX = 10f;

    /// <summary>
    /// Vitesse de défilement du background sur l'axe des y
    /// </summary>
    [Range(0, 100)]
    public float speedDivBackgroundY = 10f;

    /// <summary>
    /// X position initial au démarrage ajouté
    /// </summary>
    public float globalXPosToAddAtStart = 0f;

    /// <summary>
    /// Y position initial au démarrage ajouté
    /// </summary>
    public float globalYPosToAddAtStart = 0f;

    /// <summary>
    /// X position global du calcull
    /// </summary>
    private float globalCurrentXPos;

    /// <summary>
    /// Y position global du calcull
    /// </summary>
    private float globalCurrentYPos;

    /// <summary>
    /// Container du background actuel
    /// </summary>
    public Transform backGroundContainer;

    /// <summary>
    /// When false, Init, Reset and ResetLockedBackGround move the container two levels above its
    /// parent, keeping its world position; when true, it stays under its own parent.
    /// </summary>
    public bool isChildCamera = false;

    /// <summary>
    /// When true, MoveBackGround adds diffAtStartToAdd to y, and TestIfBorderReached skips vertical
    /// recycling and TestAvailablePosition for this layer.
    /// </summary>
    public bool disableXDemultiply = false;

    private float diffAtStartToAdd = 0;

    [HideInInspector]
    public List<SpriteRenderer> spriteRendererVisible;

    /// <summary>
    /// Hidden tile pool: the clones made by Init, or after Reset the children whose name contains
    /// Clone; DisplaySpriteRenderer always takes the first entry.
    /// </summary>
    [HideInInspector]
    List<SpriteRenderer> spriteRendererVisibleNotVisible;

    /// <summary>
    /// Parent the container had before Init moved it; Reset and ResetLockedBackGround re-attach to
    /// it before recomputing positions.
    /// </summary>
    private Transform savedParent;

    /// <summary>
    /// Needs at least one SpriteRenderer child whenever a speed is nonzero, since every clone
    /// copies the first visible tile. Clones keep their world position under the same parent, so
    /// they start stacked on the original until DisplaySpriteRenderer places them.
    /// </summary>
    public void Init()
    {
        spriteRendererVisible = new List<SpriteRenderer>();

        //Retrieve element who are currently displayed on screen
        for (int i = 0; i < backGroundContainer.childCount; i++)
        {
            Transform child = backGroundContainer.GetChild(i);
            SpriteRenderer spr = child.GetComponent<SpriteRenderer>();
            if (spr != null)
            {
                spriteRendererVisible.Add(spr);
            }
        }

        spriteRendererVisibleNotVisible = new List<SpriteRenderer>();

        //Create the clone use to display/undisplay element
        int loopCount = 3;
        // Both axes moving need three spares to fill a 2x2 grid with the original; one locked axis
        // needs a single spare for a strip; a fully locked layer needs none.
        if (speedDivBackgroundX == 0 && speedDivBackgroundY == 0)
        {
            loopCount = 0;
        }
        else if (speedDivBackgroundX == 0 || speedDivBackgroundY == 0)
        {
            loopCount = 1;
        }

        for (int i = 0; i < loopCount; i++)
        {
            Transform cloneTransform = GameObject.Instantiate(spriteRendererVisible[0].transform);
            cloneTransform.SetParent(spriteRendererVisible[0].transform.parent, true);
            spriteRendererVisibleNotVisible.Add(cloneTransform.GetComponent<SpriteRenderer>());
            cloneTransform.gameObject.SetActive(false);
        }

        //put the background in order to be statis
        if (!isChildCamera)
        {
            savedParent = backGroundContainer.transform.parent;
            // Reparenting with worldPositionStays keeps the on-screen position while moving the
            // container two levels up; z is then set to 500 in the new local space.
            backGroundContainer.SetParent(backGroundContainer.transform.parent.parent.parent, true);
            Vector3 pos = backGroundContainer.localPosition;
            pos.z = 500;
            backGroundContainer.localPosition = pos;
        }
    }

    /// <summary>
    /// Move background
    /// </summary>
    /// <param name="direction"></param>
    public void MoveBackGround(Vector2 direction)
    {


        // Each moving axis shifts by direction over its divisor: direction.x 2 with divisor 10
        // moves the container by 0.2. A divisor of 0 pins that axis to the value Reset stored.
        Vector3 currentPosition = backGroundContainer.position;

        //on calcul en fonction de la vitesse/distance la valeur calculer de notre background en x et le x actuel du background
        if (speedDivBackgroundX != 0f)
        {
            currentPosition.x += direction.x / speedDivBackgroundX;
        }
        else
        {
            currentPosition.x = globalCurrentXPos;
        }

        if (speedDivBackgroundY != 0f)
        {
            currentPosition.y += direction.y / speedDivBackgroundY;

            if (disableXDemultiply)
                currentPosition.y += diffAtStartToAdd;
        }
        else
        {
            currentPosition.y = globalCurrentYPos;
        }

        backGroundContainer.position = currentPosition;
    }

    /// <summary>
    /// Rebuilds the layer: re-attaches it, stacks every tile on the container origin, and rebuilds
    /// both lists from child names. It then applies the start offsets and moves the container up
    /// again. Pooled tiles are recognised only by Clone in their name, which Unity's Instantiate
    /// adds to copies.
    /// </summary>
    public void Reset()
    {
        //Restore parent
        if (!isChildCamera)
        {
            backGroundContainer.SetParent(savedParent);
        }

        //Start to the center of axis
        backGroundContainer.transform.localPosition = Vector3.zero;

        spriteRendererVisible = new List<SpriteRenderer>();
        spriteRendererVisibleNotVisible = new List<SpriteRenderer>();

        //Manage children vissible and non visible
        for (int i = 0; i < backGroundContainer.childCount; i++)
        {
            Transform child = backGroundContainer.GetChild(i);
            SpriteRenderer spr = child.GetComponent<SpriteRenderer>();

            child.transform.localPosition = Vector3.zero;
            if (child.name.Contains("Clone"))
            {
                spriteRendererVisibleNotVisible.Add(spr);
                child.gameObject.SetActive(false);
            }
            else
            {
                spriteRendererVisible.Add(spr);
                child.gameObject.SetActive(true);
            }
        }

        //add some global position
        if (speedDivBackgroundX == 0)
        {
            backGroundContainer.transform.localPosition = Vector3.zero;
            // For a locked x, the offset world x is only stored here; MoveBackGround applies it on
            // the next move.
            globalCurrentXPos = backGroundContainer.position.x + globalXPosToAddAtStart;
        }
        else
        {
            Vector3 pos = backGroundContainer.transform.localPosition;
            pos.x += globalXPosToAddAtStart;
            backGroundContainer.transform.localPosition = pos;
        }

        if (speedDivBackgroundY == 0f)
        {
            backGroundContainer.transform.localPosition = Vector3.zero;
            // For a locked y, the offset world y is stored and applied at once, and MoveBackGround
            // keeps restoring it.
            globalCurrentYPos = backGroundContainer.position.y + globalYPosToAddAtStart;
            Vector3 pos = backGroundContainer.position;
            pos.y = globalCurrentYPos;
            backGroundContainer.position = pos;
        }
        else
        {
            Vector3 pos = backGroundContainer.transform.localPosition;
            pos.y += globalYPosToAddAtStart;
            backGroundContainer.transform.localPosition = pos;
        }

        //Put in static in order to moove them once the camera will moove
        if (!isChildCamera)
        {
            // With the container back under savedParent, oldParent is that parent's parent; the
            // container moves one level above oldParent and takes oldParent's world x.
            Transform oldParent = backGroundContainer.transform.parent.parent;
            backGroundContainer.SetParent(backGroundContainer.transform.parent.parent.parent, true);
            Vector3 currentPos = backGroundContainer.transform.position;
            currentPos.x = oldParent.position.x;
            backGroundContainer.transform.position = currentPos;
        }
    }

    /// <summary>
    /// Shows or hides only layers with a locked axis. Every layer that is not a camera child is
    /// re-attached, zeroed and moved up again, then takes oldParent's world x and the stored
    /// globalCurrentYPos.
    /// </summary>
    public void ResetLockedBackGround(bool enable)
    {
        if (speedDivBackgroundX == 0 || speedDivBackgroundY == 0)
        {
            backGroundContainer.gameObject.SetActive(enable);
        }

        if (!isChildCamera)
        {
            backGroundContainer.SetParent(savedParent);

            //Start to the center of axis
            backGroundContainer.transform.localPosition = Vector3.zero; 
            
            Transform oldParent = backGroundContainer.transform.parent.parent;
            backGroundContainer.SetParent(backGroundContainer.transform.parent.parent.parent, true);
            Vector3 currentPos = backGroundContainer.transform.position;
            currentPos.x = oldParent.position.x;
            currentPos.y = globalCurrentYPos;
            backGroundContainer.transform.position = currentPos;
        }
    }

    /// <summary>
    /// Called once for each outermost tile in the travel direction, always with the same hide list.
    /// A new tile appears beside that tile only when no tile already reaches the screen edge and
    /// the pool is not empty. Listed tiles are then pooled, but only while more than one tile is
    /// visible, so spriteRendererVisible keeps at least one entry; the Contains checks make
    /// repeated calls with the same list harmless.
    /// </summary>
    public void ProccessParalax(Direction_Parallax dir, List<SpriteRenderer> haveTobeUndisplay, bool findedElementOnDirection = false, SpriteRenderer mostClosestSpriteRenderer = null)
    {
        if (!findedElementOnDirection && mostClosestSpriteRenderer != null)
        {
            if (spriteRendererVisibleNotVisible.Count>0)
            {
                DisplaySpriteRenderer(dir, mostClosestSpriteRenderer);
            }
        }

        foreach (SpriteRenderer toUnDisplay in haveTobeUndisplay)
        {
            if (spriteRendererVisible.Count > 1)
            {
                toUnDisplay.gameObject.SetActive(false);

                if (!spriteRendererVisibleNotVisible.Contains(toUnDisplay))
                {
                    spriteRendererVisibleNotVisible.Add(toUnDisplay);
                }
                if (spriteRendererVisible.Contains(toUnDisplay))
                {
                    spriteRendererVisible.Remove(toUnDisplay);
                }
            }
        }
    }

    private void DisplaySpriteRenderer(Direction_Parallax dir, SpriteRenderer origin)
    {
        // Takes the first pooled tile; ProccessParalax checks that the pool is not empty before
        // calling.
        SpriteRenderer toDisplay = spriteRendererVisibleNotVisible[0];
        toDisplay.gameObject.SetActive(true);

        Transform sprTransform = toDisplay.transform;
        sprTransform.position = CalculatePosition(dir, origin);

        spriteRendererVisible.Add(toDisplay);
        spriteRendererVisibleNotVisible.Remove(toDisplay);
    }

    /// <summary>
    /// Returns origin's position shifted by one tile size along dir, with z 0: an origin at x 10
    /// with bounds width 20 gives x 30 for Right and -10 for Left. Unhandled directions log an
    /// error and return origin's x and y unchanged.
    /// </summary>
    private Vector3 CalculatePosition(Direction_Parallax dir, SpriteRenderer origin)
    {
        Vector3 pos = new Vector3();
        pos.z = 0;
        pos.x = origin.transform.position.x;
        pos.y = origin.transform.position.y;

        switch (dir)
        {
            case Direction_Parallax.Right:
                pos.x += origin.bounds.size.x;
                break;
            case Direction_Parallax.Left:
                pos.x -= origin.bounds.size.x;
                break;
            case Direction_Parallax.Top:
                pos.y += origin.bounds.size.y;
                break;
            case Direction_Parallax.Bottom:
                pos.y -= origin.bounds.size.y;
                break;

            default:
                Debug.LogError("[CalculatePosition] not process " + dir);
                break;
        }

        return pos;
    }

    /// <summary>
    /// Null-checked toggle of the whole container, used for layers that are not enabled.
    /// </summary>
    public void SetActive(bool v)
    {
        if (backGroundContainer != null)
        {
            backGroundContainer.gameObject.SetActive(v);
        }
    }

    /// <summary>
    /// Only acts on the 2x2 case. With three tiles visible and one pooled, the pooled tile goes to
    /// the corner the other three leave empty, and any two tiles found on the same corner are
    /// pulled apart.
    /// </summary>
    public void TestAvailablePosition(Vector3 cameraPosition)
    {
        //Quand on move x valeurs ( x variation dependant de la vitesse de deplacement )
        //On display une nouvelle image de fond
        //Le but ici c'est de trouver l'image la plus externe ( la plus proche d'un des bord de l'écran ) 
        //On cherche ensuite quel image est susceptible de disparaitre
        //Dans un deuxieme temps on cherche si il existe des images sur l'axe vertical de l'image la plus externe

        if (spriteRendererVisible.Count == 3)
        {
            if (spriteRendererVisibleNotVisible.Count == 1)
            {
                Debug.LogWarning("[TestAvailablePosition] Restore ", backGroundContainer.gameObject);
                //On recupre l'element a repositionné
                Transform toMoove = spriteRendererVisibleNotVisible[0].transform;

                float minX = spriteRendererVisible.Min(x => x.transform.position.x);
                float maxX = spriteRendererVisible.Max(x => x.transform.position.x);

                // A coordinate held by a single tile marks the side missing a second tile, so the
                // empty corner takes the opposite extreme. With tiles at (0,0), (20,0) and (0,10),
                // minX 0 and minY 0 are each shared by two, so the pooled tile goes to (20,10);
                // this relies on exact float equality between tiles placed by CalculatePosition.
                List<SpriteRenderer> minElementInFinal = spriteRendererVisible.FindAll(sr => sr.transform.position.x == minX);
                bool isX = minElementInFinal.Count == 1;

                float minY = spriteRendererVisible.Min(x => x.transform.position.y);
                float maxY = spriteRendererVisible.Max(x => x.transform.position.y);

                List<SpriteRenderer> minElementInFinalY = spriteRendererVisible.FindAll(sr => sr.transform.position.y == minY);
                bool isMinY = minElementInFinalY.Count == 1;

                //SetImages to origin gameobject
                Vector3 newPosition = toMoove.position;
                newPosition.x = (isX) ? minX : maxX;
                newPosition.y = (isMinY) ? minY : maxY;

                toMoove.position = newPosition;
                toMoove.gameObject.SetActive(true);

                spriteRendererVisible.Add(spriteRendererVisibleNotVisible[0]);
                spriteRendererVisibleNotVisible.Clear();

                //FIND ERROR IF 2 PASTE AT THE SAME POSITION
                minElementInFinalY = spriteRendererVisible.FindAll(sr => sr.transform.position.y == minY && sr.transform.position.x == minX);

                if (minElementInFinalY.Count > 1)
                {
                    SwitchPos(cameraPosition, minElementInFinalY[0]);
                    Debug.LogError("[TestAvailablePosition] Impossible ", backGroundContainer.gameObject);
                }

                minElementInFinalY = spriteRendererVisible.FindAll(sr => sr.transform.position.y == minY && sr.transform.position.x == maxX);

                if (minElementInFinalY.Count > 1)
                {
                    SwitchPos(cameraPosition, minElementInFinalY[0]);
                    Debug.LogError("[TestAvailablePosition] Impossible ", backGroundContainer.gameObject);
                }


                List<SpriteRenderer> maxElementInFinalY = spriteRendererVisible.FindAll(sr => sr.transform.position.y == maxY && sr.transform.position.x == minX);


                if (maxElementInFinalY.Count > 1)
                {
                    SwitchPos(cameraPosition, maxElementInFinalY[0]);
                    Debug.LogError("[TestAvailablePosition] Impossible ", backGroundContainer.gameObject);
                }

                maxElementInFinalY = spriteRendererVisible.FindAll(sr => sr.transform.position.y == maxY && sr.transform.position.x == maxX);

                if (maxElementInFinalY.Count > 1)
                {
                    SwitchPos(cameraPosition, maxElementInFinalY[0]);
                    Debug.LogError("[TestAvailablePosition] Impossible ", backGroundContainer.gameObject);
                }
            }
            else
            {
                Debug.LogError("[TestAvailablePosition] Impossible ");
            }
        }
        else if (spriteRendererVisible.Count == 0)
        {
            // With no visible tiles, a non-empty pool is dropped; those tiles remain children of
            // the container but are no longer tracked.
            if (spriteRendererVisibleNotVisible.Count > 0)
            {
                Debug.LogError("[TestAvailablePosition] BIG ERROR CHELOUUU ");
                spriteRendererVisibleNotVisible.Clear();
            }
            else
            {
                Debug.LogError("[TestAvailablePosition] Impossible ");
            }
        }
    }

    /// <summary>
    /// Mirrors another layer's local position and each child's active state, matching children by
    /// index; the other container must have at least as many children, or GetChild fails. The tile
    /// lists are not copied.
    /// </summary>
    public void CopyValue(ParallaxBackground back)
    {
        if (backGroundContainer != null && back.backGroundContainer != null)
        {
            backGroundContainer.transform.localPosition = back.backGroundContainer.transform.localPosition;
            for (int i = 0; i < backGroundContainer.transform.childCount; i++)
            {
                Transform child = backGroundContainer.transform.GetChild(i);
                Transform backChild = back.backGroundContainer.transform.GetChild(i);
                child.gameObject.SetActive(backChild.gameObject.activeSelf);
            }
        }
    }

    /// <summary>
    /// Moves the tile up one tile height if the camera is above its pivot, otherwise down.
    /// </summary>
    private void SwitchPos(Vector3 cameraPosition, SpriteRenderer toMove)
    {
        if (cameraPosition.y > toMove.transform.position.y)
        {
            // => move top
            toMove.transform.position = CalculatePosition(Direction_Parallax.Top, toMove);
        }
        else
        {
            // => move down
            toMove.transform.position = CalculatePosition(Direction_Parallax.Bottom, toMove);
        }
    }
}

/// <summary>
/// Owns all layers and the padded viewport corners, and drives scrolling and tile recycling from
/// the movement passed to UpdateBackGrounds.
/// </summary>
public class ParallaxManager : MonoBehaviour
{
    /// <summary>
    /// Fraction of the viewport added beyond each edge, so tiles are added or hidden slightly
    /// before they reach the visible screen.
    /// </summary>
    private const float paddingBorder = 0.05f;

    private Camera currentCamera;

    public bool debug = false;

    public Vector3 topRightVector;
    public Vector3 bottomRightVector;
    public Vector3 topLeftVector;
    public Vector3 bottomLeftVector;

    /// <summary>
    /// All configured layers; backGroundsParallaxAvailable holds those enabled at the first
    /// Initialize, in the same order, and is the list used by updates, gizmos and CopyValue.
    /// </summary>
    public List<ParallaxBackground> backGroundsParallax = new List<ParallaxBackground>();

    private List<ParallaxBackground> backGroundsParallaxAvailable = new List<ParallaxBackground>();

    /// <summary>
    /// Scratch lists reused by TestIfBorderReached and cleared for each layer.
    /// </summary>
    private List<SpriteRenderer> haveTobeUndisplay = new List<SpriteRenderer>();
    private List<SpriteRenderer> mostClosestsSpriteRenderer_HORI = new List<SpriteRenderer>();
    private List<SpriteRenderer> mostClosestsSpriteRenderer_VERT = new List<SpriteRenderer>();

    /// <summary>
    /// Initialize the enabled backgrounds with the camera
    /// </summary>
    /// <param name="currentCamera"></param>
    public void Initialize(Camera currentCamera)
    {
        this.currentCamera = currentCamera;

        // Layers are set up only on the first call; later calls only replace the camera, so the
        // set of updated layers stays fixed.
        if (backGroundsParallaxAvailable.Count == 0)
        {
            backGroundsParallaxAvailable = new List<ParallaxBackground>();
            foreach (ParallaxBackground bg in backGroundsParallax)
            {
                if (bg.isEnable)
                {
                    bg.Init();
                    backGroundsParallaxAvailable.Add(bg);
                }

                else
                {
                    bg.SetActive(false);
                }
            }

            SaveCornerPosition();
        }
    }

    /// <summary>
    /// Calls Reset on each layer whose flag is on and hides the others;
    /// backGroundsParallaxAvailable is not rebuilt.
    /// </summary>
    public void ResetToInitial()
    {
        foreach (ParallaxBackground bg in backGroundsParallax)
        {
            if (bg.isEnable)
            {
                bg.Reset();
            }
            else
            {
                bg.SetActive(false);
            }
        }

        SaveCornerPosition();
    }

    /// <summary>
    /// Only changes the flags, which ResetToInitial and EnableBackGround read later.
    /// </summary>
    public void ResetInGame(bool enable)
    {
        foreach (ParallaxBackground bg in backGroundsParallax)
        {
            bg.isEnable = enable;
        }
    }

    /// <summary>
    /// Viewport coordinates run from 0 to 1, so 1.05 and -0.05 lie just past the right/top and
    /// left/bottom edges; z at the near clip plane gives ViewportToWorldPoint its depth.
    /// </summary>
    private void SaveCornerPosition()
    {
        topRightVector = new Vector3(1f + paddingBorder, 1f + paddingBorder, currentCamera.nearClipPlane);
        bottomRightVector = new Vector3(1f + paddingBorder, 0f - paddingBorder, currentCamera.nearClipPlane);
        topLeftVector = new Vector3(0f - paddingBorder, 1f + paddingBorder, currentCamera.nearClipPlane);
        bottomLeftVector = new Vector3(0f - paddingBorder, 0f - paddingBorder, currentCamera.nearClipPlane);
    }

    /// <summary>
    /// Update positions of all backgrounds
    /// </summary>
    /// <param name="direction"></param>
    public void UpdateBackGrounds(Vector2 direction)
    {
        // A zero movement skips both scrolling and tile checks; layers are moved by the negated
        // direction.
        if (direction.x != 0 || direction.y != 0)
        {
            if (backGroundsParallaxAvailable != null)
            {
                foreach (ParallaxBackground bg in backGroundsParallaxAvailable)
                {
                    bg.MoveBackGround(-direction);
                }

                TestIfBorderReached(direction);
            }
        }
    }

    /// <summary>
    /// For each layer, compares visible tiles with the padded camera edges on every axis that
    /// moves. A tile already reaching the edge ahead sets the found flag, which blocks new tiles.
    /// Otherwise the tiles with the outermost edge in the travel direction are collected, ties
    /// included. Tiles lying wholly past the opposite edge, and inactive tiles, are queued for
    /// pooling.
    /// </summary>
    public void TestIfBorderReached(Vector2 direction)
    {
        //On recupere la positions des bordures de notre camera
        Vector3 rightPos;
        Vector3 leftPos;
        Vector3 bottomPos;

        // rightPos and leftPos come from top corners, so their y is the top edge; bottomPos
        // supplies the bottom edge.
        rightPos = currentCamera.ViewportToWorldPoint(topRightVector);
        leftPos = currentCamera.ViewportToWorldPoint(topLeftVector);
        bottomPos = currentCamera.ViewportToWorldPoint(bottomLeftVector);

        foreach (ParallaxBackground bg in backGroundsParallaxAvailable)
        {
            haveTobeUndisplay.Clear();
            bool findedElementOnDirection = false;
            bool findedElementOnDirectionVert = false;
            mostClosestsSpriteRenderer_HORI.Clear();
            mostClosestsSpriteRenderer_VERT.Clear();
            //Pour chaque background on verifie si un background doit s'activer ou se desactiver.
            //Pour ca on se sert de la direction du deplacement pour savoir si les backgrounds sont a nos positions gauches ou droites.
            foreach (SpriteRenderer visible in bg.spriteRendererVisible)
            {
                if (visible.gameObject.activeSelf)
                {
                    //Adaptation de l'axe x 
                    if (bg.speedDivBackgroundX != 0)
                    {
                        /////VERIFICATION DE FIN POSITIVE///////
                        if (direction.x > 0)
                        {
                            //Si il existe un element plus a droite que le regard du joueur on autorisera pas la destruction des background
                            if (visible.bounds.max.x >= rightPos.x)
                            {
                                findedElementOnDirection = true;
                            }
                            //On se charge d'eliminer les "candidat" plus fortement a la fin de course
                            else
                            {
                                if (mostClosestsSpriteRenderer_HORI.Count == 0)
                                {
                                    mostClosestsSpriteRenderer_HORI.Add(visible);
                                }
                                else
                                {
                                    // Keeps every tile tied for the largest right edge: with right
                                    // edges 5 then 8, the 5 is dropped when the 8 arrives, and a
                                    // later tile at 8 joins it.
                                    if (visible.bounds.max.x >= mostClosestsSpriteRenderer_HORI[0].bounds.max.x)
                                    {
                                        mostClosestsSpriteRenderer_HORI.RemoveAll(sr => sr.bounds.max.x < visible.bounds.max.x);
                                        mostClosestsSpriteRenderer_HORI.Add(visible);
                                    }
                                }
                            }

                            //Eliminement des background second plus a gauche que le regard du joueur si il existe un background plus a gauche que position camera
                            if (leftPos.x > visible.bounds.max.x)
                            {
                                haveTobeUndisplay.Add(visible);
                            }
                        }

                        /////VERIFICATION DE FIN NEGATIVE///////
                        else if (direction.x < 0)
                        {
                            //Si il existe un element plus a gauche que le regard du joueur on autorisera pas la destruction des background plus a droite que le regard du joueur
                            if (visible.bounds.min.x <= leftPos.x)
                            {
                                findedElementOnDirection = true;
                            }
                            else
                            {
                                if (mostClosestsSpriteRenderer_HORI.Count == 0)
                                {
                                    mostClosestsSpriteRenderer_HORI.Add(visible);
                                }
                                else
                                {
                                    if (visible.bounds.min.x <= mostClosestsSpriteRenderer_HORI[0].bounds.min.x)
                                    {
                                        mostClosestsSpriteRenderer_HORI.RemoveAll(sr => sr.bounds.min.x > visible.bounds.min.x);
                                        mostClosestsSpriteRenderer_HORI.Add(visible);
                                    }
                                }
                            }

                            //Eliminement des background second si il existe un background plus a droite que position camera
                            if (rightPos.x < visible.bounds.min.x)
                            {
                                haveTobeUndisplay.Add(visible);
                            }
                        }
                    }

                    //Adaptation pour l'axe y
                    if (bg.speedDivBackgroundY != 0 && !bg.disableXDemultiply)
                    {
                        /////VERIFICATION DE FIN POSITIVE///////
                        if (direction.y > 0)
                        {
                            //Si il existe un element plus haut que le regard du joueur on autorisera pas la destruction des background
                            if (visible.bounds.max.y >= rightPos.y)
                            {
                                findedElementOnDirectionVert = true;
                            }
                            else
                            {
                                if (mostClosestsSpriteRenderer_VERT.Count == 0)
                                {
                                    mostClosestsSpriteRenderer_VERT.Add(visible);
                                }
                                else
                                {
                                    if (visible.bounds.max.y >= mostClosestsSpriteRenderer_VERT[0].bounds.max.y)
                                    {
                                        mostClosestsSpriteRenderer_VERT.RemoveAll(sr => sr.bounds.max.y < visible.bounds.max.y);
                                        mostClosestsSpriteRenderer_VERT.Add(visible);
                                    }
                                }
                            }

                            //Eliminement des background second plus bas que position camera
                            if (bottomPos.y > visible.bounds.max.y)
                            {
                                haveTobeUndisplay.Add(visible);
                            }
                        }

                        /////VERIFICATION DE FIN NEGATIVE///////
                        else if (direction.y < 0)
                        {
                            //Si il existe un element plus bas que le regard du joueur on autorisera pas la destruction des background plus haut que le regard du joueur
                            if (visible.bounds.min.y <= bottomPos.y)
                            {
                                findedElementOnDirectionVert = true;
                            }
                            else
                            {
                                if (mostClosestsSpriteRenderer_VERT.Count == 0)
                                {
                                    mostClosestsSpriteRenderer_VERT.Add(visible);
                                }
                                else
                                {
                                    if (visible.bounds.min.y <= mostClosestsSpriteRenderer_VERT[0].bounds.min.y)
                                    {
                                        mostClosestsSpriteRenderer_VERT.RemoveAll(sr => sr.bounds.min.y > visible.bounds.min.y);
                                        mostClosestsSpriteRenderer_VERT.Add(visible);
                                    }
                                }
                            }

                            //Eliminement des background second plus haut que position camera
                            if (leftPos.y < visible.bounds.min.y)
                            {
                                haveTobeUndisplay.Add(visible);
                            }
                        }
                    }
                }
                else
                {
                    // Inactive tiles still in the visible list are queued for pooling.
                    haveTobeUndisplay.Add(visible);
                }
            }

            // Every collected outermost tile gets its own call, so ties can add several tiles in
            // one frame if the pool allows.
            if (bg.speedDivBackgroundX != 0)
            {
                if (direction.x > 0)
                {
                    foreach (SpriteRenderer r in mostClosestsSpriteRenderer_HORI)
                    {
                        bg.ProccessParalax(Direction_Parallax.Right, haveTobeUndisplay, findedElementOnDirection, r);
                    }
                }
                else if (direction.x < 0)
                {
                    foreach (SpriteRenderer r in mostClosestsSpriteRenderer_HORI)
                    {
                        bg.ProccessParalax(Direction_Parallax.Left, haveTobeUndisplay, findedElementOnDirection, r);
                    }
                }
            }

            if (bg.speedDivBackgroundY != 0 && !bg.disableXDemultiply)
            {
                if (direction.y > 0)
                {
                    foreach (SpriteRenderer r in mostClosestsSpriteRenderer_VERT)
                    {
                        bg.ProccessParalax(Direction_Parallax.Top, haveTobeUndisplay, findedElementOnDirectionVert, r);
                    }
                }
                else if (direction.y < 0)
                {
                    foreach (SpriteRenderer r in mostClosestsSpriteRenderer_VERT)
                    {
                        bg.ProccessParalax(Direction_Parallax.Bottom, haveTobeUndisplay, findedElementOnDirectionVert, r);
                    }
                }
            }



            // Runs after this frame's show and hide steps, so the corner repair sees the current
            // tile layout.
            if (!bg.disableXDemultiply)
                bg.TestAvailablePosition(currentCamera.transform.position);
        }
    }

    /// <summary>
    /// Pairs layers by index in the two enabled lists; this manager needs at least as many enabled
    /// layers as the other.
    /// </summary>
    public void CopyValue(ParallaxManager parallaxManager)
    {
        if (parallaxManager != null)
        {
            int index = 0;
            foreach (ParallaxBackground bg in parallaxManager.backGroundsParallaxAvailable)
            {
                ParallaxBackground backLocal = backGroundsParallaxAvailable[index];
                backLocal.CopyValue(bg);
                index++;
            }
        }
    }

    /// <summary>
    /// Toggles the containers of layers whose flag is on, without changing which tiles are active.
    /// </summary>
    public void EnableBackGround(bool enable)
    {
        foreach (ParallaxBackground bg in backGroundsParallax)
        {
            if (bg.isEnable)
            {
                bg.backGroundContainer.gameObject.SetActive(enable);
            }
        }
    }

    /// <summary>
    /// With debug on, draws the padded viewport corners and the top-right corner of each visible
    /// tile in the Scene view.
    /// </summary>
    void OnDrawGizmos()
    {
        if (debug)
        {
            DrawViewportGizmos(topRightVector, Color.yellow);
            DrawViewportGizmos(bottomRightVector, Color.blue);
            DrawViewportGizmos(topLeftVector, Color.green);
            DrawViewportGizmos(bottomLeftVector, Color.cyan);
            if (backGroundsParallaxAvailable != null)
            {
                foreach (ParallaxBackground bg in backGroundsParallaxAvailable)
                {


                    foreach (SpriteRenderer s in bg.spriteRendererVisible)
                    {
                        DrawBorderGizmo(s);
                    }
                }
            }
        }
    }

    private void DrawViewportGizmos(Vector3 pos, Color color)
    {
        if (currentCamera != null)
        {
            Vector3 viewPortPos = currentCamera.ViewportToWorldPoint(pos);

            Gizmos.color = color;
            Gizmos.DrawSphere(viewPortPos, .25f);
        }
    }

    private void DrawBorderGizmo(SpriteRenderer r)
    {
        Gizmos.color = Color.red;
        Vector3 topright = new Vector3(r.bounds.max.x, r.bounds.max.y);
        Gizmos.DrawSphere(topright, .4f);
    }
}
