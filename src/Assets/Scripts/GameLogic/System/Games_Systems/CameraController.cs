/*
 * Drives an orthographic 2D camera that follows one player inside floor limits and moves an
 * optional parallax background by each frame's shift. InitOnCharacter, SetLimits and
 * CalculateDistanceToDisplay must be called before UpdatePosition, and CalculateDistanceToDisplay
 * must be called again after any size change. The camera also shakes around a saved spot and
 * reports objects that are out of view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private PlayerManager playerManager;

    private GameObject background;
    private ParallaxManager parallaxManager;
    private bool parallaxEnable = false;

    //limites du monde vues par la camera (bord bas gauche / bord haut droit)
    private Vector2 limitMin;
    private Vector2 limitMax;

    //demi largeur / demi hauteur affichees
    private Vector2 distanceToDisplay;

    private float defaultSize;
    private Vector3 shakeOrigin;

    public void InitCamera()
    {
        // Kept so ResetSize can undo SetSize. It is read only here, so InitCamera must run before
        // any SetSize.
        defaultSize = GetCamera().orthographicSize;
    }

    public Camera GetCamera()
    {
        return GetComponent<Camera>();
    }

    public void InitOnCharacter(PlayerManager player, GameObject backgroundPrefab)
    {
        playerManager = player;

        // Destroys the old background and each of its parallax layers one by one before a new one
        // is loaded.
        if (background != null)
        {
            foreach (GameObject part in GetBackgroundParts())
            {
                Destroy(part);
            }
        }
        background = null;
        parallaxManager = null;
        if (backgroundPrefab != null)
        {
            // The prefab is parented without keeping its world position, so it sits at its local
            // offset from the camera.
            background = Instantiate(backgroundPrefab);
            background.transform.SetParent(transform, false);
            parallaxManager = background.GetComponent<ParallaxManager>();
            parallaxManager.Initialize(GetCamera());
        }
    }

    public void SetSize(float size)
    {
        GetCamera().orthographicSize = size;
    }

    public void ResetSize()
    {
        GetCamera().orthographicSize = defaultSize;
    }

    public void CalculateDistanceToDisplay()
    {
        Camera cam = GetCamera();
        // Example: size 5 at 16:9 gives half extents of about 8.89 by 5.
        distanceToDisplay = new Vector2(cam.orthographicSize * cam.aspect, cam.orthographicSize);
    }

    public void SetLimits(Vector2 min, Vector2 max)
    {
        limitMin = min;
        limitMax = max;
    }

    public void ResetPosition(Vector3 position, bool resetBackGround)
    {
        SetPosition(position);
        if (resetBackGround && parallaxManager != null)
        {
            parallaxManager.ResetToInitial();
        }
    }

    private void SetPosition(Vector3 position)
    {
        Vector3 pos = transform.position;
        pos.x = position.x;
        pos.y = position.y;
        transform.position = pos;
    }

    /// <summary>
    /// Suit le joueur sans sortir des limites de l'etage, le fond suit le deplacement
    /// </summary>
    public void UpdatePosition()
    {
        // The previous position is kept so the parallax receives only this frame's shift, taken
        // after clamping.
        Vector3 previous = transform.position;
        Vector3 target = playerManager.transform.position;
        target.x = Clamp(target.x, limitMin.x, limitMax.x, distanceToDisplay.x);
        target.y = Clamp(target.y, limitMin.y, limitMax.y, distanceToDisplay.y);
        SetPosition(target);

        if (parallaxEnable && parallaxManager != null)
        {
            parallaxManager.UpdateBackGrounds(transform.position - previous);
        }
    }

    private float Clamp(float value, float min, float max, float halfView)
    {
        // Example: limits 0 to 30 with half view 8.89 clamp x to 8.89..21.11. Limits 0 to 15 are
        // narrower than the 17.78 view, so the camera stays at 7.5.
        if (max - min <= halfView * 2f)
        {
            return (min + max) / 2f;
        }
        return Mathf.Clamp(value, min + halfView, max - halfView);
    }

    public void EnableParallax(bool enable)
    {
        parallaxEnable = enable;
        if (parallaxManager != null)
        {
            parallaxManager.EnableBackGround(enable);
        }
    }

    public void SetLayerBackGround(string layer)
    {
        if (background != null)
        {
            foreach (GameObject part in GetBackgroundParts())
            {
                HelperGO.SetLayerRecursivly(layer, part);
            }
        }
    }

    //le fond et ses calques, sortis de la camera par ParallaxBackground.Init
    private List<GameObject> GetBackgroundParts()
    {
        // Starts with the background itself. It relies on parallaxManager, which is set and
        // cleared together with background.
        List<GameObject> parts = new List<GameObject> { background };
        foreach (ParallaxBackground bg in parallaxManager.backGroundsParallax)
        {
            parts.Add(bg.backGroundContainer.gameObject);
        }
        return parts;
    }

    public void CopyParallaxValue(CameraController from)
    {
        if (parallaxManager != null)
        {
            parallaxManager.CopyValue(from.parallaxManager);
        }
    }

    public void EnableMask(string layer, bool enable)
    {
        Camera cam = GetCamera();
        // Example: layer 8 gives mask 256, which is set or cleared in the culling mask, and other
        // layers are untouched.
        int mask = 1 << LayerMask.NameToLayer(layer);
        cam.cullingMask = enable ? (cam.cullingMask | mask) : (cam.cullingMask & ~mask);
    }

    /// <summary>
    /// Indicateurs de position (portail, autre joueur) : affiches quand l'objet est hors de la vue
    /// </summary>
    public void UpdateIndicator(Dictionary<TypePositionIndicator, GameObject> indicators)
    {
        foreach (KeyValuePair<TypePositionIndicator, GameObject> indicator in indicators)
        {
            Vector3 direction = indicator.Value.transform.position - transform.position;
            // Sends true when the object lies outside the exact view with no margin, with the
            // offset from the camera as the direction.
            playerManager.CmdPlayerUpdateIndicators(indicator.Key, !IsGameObjectInCamera(indicator.Value, 0f, 0f), direction);
        }
    }

    public void StartShake()
    {
        // Shake offsets are taken from this saved spot rather than added up, and StopShake returns
        // to it, so StartShake must come first.
        shakeOrigin = transform.position;
    }

    public void Shake(float amplitude)
    {
        // Each call jumps to a fresh random point within amplitude on both axes.
        transform.position = shakeOrigin + new Vector3(UnityEngine.Random.Range(-amplitude, amplitude), UnityEngine.Random.Range(-amplitude, amplitude), 0f);
    }

    public void StopShake()
    {
        transform.position = shakeOrigin;
    }

    /// <summary>
    /// Vue orthographique de la camera agrandie de addX / addY
    /// </summary>
    public bool IsGameObjectInCamera(GameObject go, float addX, float addY)
    {
        Camera cam = GetCamera();
        Vector3 diff = go.transform.position - transform.position;
        // Compares centre offsets with the half view plus margin and ignores the object's size.
        // The view comes from the live camera, not the cached distanceToDisplay.
        return Mathf.Abs(diff.x) <= cam.orthographicSize * cam.aspect + addX
            && Mathf.Abs(diff.y) <= cam.orthographicSize + addY;
    }
}
