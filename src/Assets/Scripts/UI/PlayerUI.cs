/*
 * Sets up and animates one player's HUD inside a UI hierarchy found by child names. InitUIFromRoot
 * (or InitUIFromGlobalRoot) finds the energy hearts, three power gauges (jump and plant share one
 * source skeleton, attack has its own), three power-up slots and two off-screen position
 * indicators, and caches half of the root's size. The gauge wrappers call shared private helpers
 * that drive Spine SkeletonGraphic animations on up to five slots, a source skeleton, a flux
 * effect and a back image scaled by the slot count. Energy slots are cloned from the first child
 * of the slot container. The indicators are placed against the cached half-extents, which
 * SetWidthUIForSplitScreen recomputes for split screen.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    /// <summary>
    /// Child names looked up inside every power-up slot: the power-up icon skeleton and the front
    /// frame drawn over it.
    /// </summary>
    private const string POWER_UP_SLOT_POWERUP = "PowerUp";
    private const string POWER_UP_SLOT_SLOT_FRONT = "SlotFront";

    private GameObject uiRoot;

    private GameObject powerKeyRoot;
    private SkeletonGraphic powerKeySource;
    private Image powerJumpBack;
    private SkeletonGraphic powerJumpFlux;
    /// <summary>
    /// Gauge slot skeletons keyed 1 to 5 from children named "Slot1" to "Slot5". A child that is
    /// missing has no key, and the helpers that index these dictionaries directly would then fail.
    /// </summary>
    private Dictionary<int, SkeletonGraphic> powerJumpSlots;
    private Image powerPlantBack;
    private SkeletonGraphic powerPlantFlux;
    private Dictionary<int, SkeletonGraphic> powerPlantSlots;
    private Image powerAttackBack;
    private SkeletonGraphic powerAttackSource;
    private SkeletonGraphic powerAttackFlux;
    private Dictionary<int, SkeletonGraphic> powerAttackSlots;

    private GameObject uiEnergy;
    private GameObject uiSlotEnergy;
    /// <summary>
    /// Energy slots keyed from 0. Key 0 is the template object itself, while every other value is
    /// the second child of a clone and not the clone root.
    /// </summary>
    private Dictionary<int, GameObject> uiSlotsEnergy;

    private GameObject uiPowerUp;
    /// <summary>
    /// Keys 0, 1 and 2 map to SlotLeft, SlotTop and SlotRight.
    /// </summary>
    private Dictionary<int, GameObject> uiSlotsPowerUp;

    private GameObject uiPositionIndicator;
    private GameObject uiPortalIndicator;
    private GameObject uiPlayerIndicator;

    /// <summary>
    /// Half of the root's width and height, used by EnableUIIndicator as the bounds for its edge
    /// placement. In split screen, width becomes a quarter of the full root width.
    /// </summary>
    private float width;
    private float heigth;

    /// <summary>
    /// First child of SlotContainer. It acts both as the clone template and as energy slot 0, and
    /// ResetSlotFromNbrCurrentSlot never destroys it.
    /// </summary>
    private GameObject savePrefabSlotEnergy;

    /// <summary>
    /// Finds "PlayerContainer" and sets it up with the default player-one layout.
    /// </summary>
    public void InitUIFromGlobalRoot(GameObject globalUiRoot, string skin)
    {
        uiRoot = HelperGO.GetGOByNameRecursivlyFromParent("PlayerContainer", globalUiRoot);
        InitUIFromRoot(uiRoot, skin);
    }
    /// <summary>
    /// uiRoot is assigned first because InitUIEnergy, InitUIPowerUp and InitUIIndicator search from
    /// uiRoot and ignore their root argument. The attack gauge is searched under uiRoot rather than
    /// under powerKeyRoot, and its source is then looked up inside the container that gauge
    /// returns. A null root leaves everything uninitialised.
    /// </summary>
    public void InitUIFromRoot(GameObject root, string skin, bool isPlayerOne = true)
    {
        uiRoot = root;
        if (uiRoot != null)
        {
            InitUIEnergy(uiRoot, skin, isPlayerOne);

            powerKeyRoot = HelperGO.GetGOByNameRecursivlyFromParent("PowerKeyContainer", uiRoot);
            InitUIPowerSource("PowerKeySource", powerKeyRoot, ref powerKeySource);
            InitUIPowerContainer("PowerJumpContainer", powerKeyRoot, ref powerJumpFlux, ref powerJumpBack, ref powerJumpSlots);
            InitUIPowerContainer("PowerPlantContainer", powerKeyRoot, ref powerPlantFlux, ref powerPlantBack, ref powerPlantSlots);
            GameObject powerAttackRoot = InitUIPowerContainer("PowerAttackContainer", uiRoot, ref powerAttackFlux, ref powerAttackBack, ref powerAttackSlots);
            InitUIPowerSource("PowerAttackSource", powerAttackRoot, ref powerAttackSource);

            InitUIPowerUp(uiRoot);
            InitUIIndicator(uiRoot);

            // Half-extents: a 1920×1080 root gives width 960 and heigth 540.
            RectTransform rootUi = uiRoot.GetComponent<RectTransform>();
            Rect rect = rootUi.rect;
            width = rect.width / 2f;
            heigth = rect.height / 2f;
        }
    }

    public GameObject GetUIRoot()
    {
        return uiRoot;
    }

    /// <summary>
    /// Searches from uiRoot, not from the argument, and starts with both indicators hidden.
    /// </summary>
    public void InitUIIndicator(GameObject root)
    {
        uiPositionIndicator = HelperGO.GetGOByNameRecursivlyFromParent("PositionIndicator", uiRoot);
        uiPortalIndicator = HelperGO.GetGOByNameRecursivlyFromParent("PortalIndicator", uiPositionIndicator);
        uiPlayerIndicator = HelperGO.GetGOByNameRecursivlyFromParent("PlayerIndicator", uiPositionIndicator);

        uiPortalIndicator.SetActive(false);
        uiPlayerIndicator.SetActive(false);
    }

    public void EnableUIIndicatorByType(TypePositionIndicator indicator, bool enable, Vector3 directionBetween)
    {
        switch (indicator)
        {
            case TypePositionIndicator.Portal:
                EnableUIIndicator(uiPortalIndicator, enable, directionBetween);
                break;
            case TypePositionIndicator.Player:
                EnableUIIndicator(uiPlayerIndicator, enable, directionBetween);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moves the indicator from the centre along the direction until it sits just inside the nearer
    /// edge of the cached half-size box. The size of the indicator's own rect is then taken off so
    /// it stays on screen.
    /// </summary>
    private void EnableUIIndicator(GameObject indicatorGo, bool enable, Vector3 directionBetween)
    {
        indicatorGo.SetActive(enable);
        if (enable)
        {
            float myWidth = width;
            float myHeigth = heigth;
            RectTransform indicatorTrans = indicatorGo.GetComponent<RectTransform>();
            Vector3 localPosition = indicatorTrans.localPosition;

            // After normalising, multiplying by the half-extents puts the point on an ellipse
            // inscribed in the box.
            directionBetween.Normalize();
            localPosition.x = directionBetween.x * myWidth;
            localPosition.y = directionBetween.y * myHeigth;

            // w and h are the gaps left to the vertical and horizontal edges; the smaller gap
            // tells which edge is closer.
            float w = myWidth - Mathf.Abs(localPosition.x);
            float h = myHeigth - Mathf.Abs(localPosition.y);

            // Example with half-size 400×300 and direction (0.6, 0.8): the point is (240, 240), w
            // = 160 and h = 60, so the else branch runs. Both axes are pushed out by 60 to (300,
            // 300). Then y drops by the indicator height (say 50) to 250. widthLimit = 400 − 350 =
            // 50, so x is not clamped.
            if (w < h)
            {
                localPosition.x += Mathf.Sign(localPosition.x) * w;
                localPosition.y += Mathf.Sign(localPosition.y) * w;

                // Pulls the indicator in by its full width from the vertical edge, then clamps y
                // if the indicator's height would pass the top or bottom.
                localPosition.x -= Mathf.Sign(localPosition.x) * indicatorTrans.rect.width;

                float heigthLimit = myHeigth - (Mathf.Abs(localPosition.y) + indicatorTrans.rect.height);
                if(heigthLimit < 0f )
                {
                    localPosition.y += Mathf.Sign(localPosition.y) * heigthLimit;
                }                
            }
            else
            {
                // Same push as above, but toward the horizontal edge. Here the indicator height is
                // pulled in and x is clamped against the width.
                localPosition.x += Mathf.Sign(localPosition.x) * h;
                localPosition.y += Mathf.Sign(localPosition.y) * h;

                localPosition.y -= Mathf.Sign(localPosition.y) * indicatorTrans.rect.height;

                float widthLimit = myWidth - (Mathf.Abs(localPosition.x) + indicatorTrans.rect.width);
                if (widthLimit < 0f)
                {
                    localPosition.x += Mathf.Sign(localPosition.x) * widthLimit;
                }
            }
            indicatorTrans.localPosition = localPosition;
        }
    }
    /// <summary>
    /// Caches the heart container and the slot template, and resets the slot dictionary. It loads
    /// the head sprite from Resources at "Character/HeadProfil/" plus the skin name. For player two
    /// it mirrors the whole container by setting x scale to −1.
    /// </summary>
    public void InitUIEnergy(GameObject root, string skin, bool isPlayerOne = true)
    {
        uiEnergy = HelperGO.GetGOByNameRecursivlyFromParent("HearthContainer", uiRoot);
        uiSlotEnergy = HelperGO.GetGOByNameRecursivlyFromParent("SlotContainer", uiEnergy);
        savePrefabSlotEnergy = uiSlotEnergy.transform.GetChild(0).gameObject;
        uiSlotsEnergy = new Dictionary<int, GameObject>();

        Sprite profilUI = Resources.Load<Sprite>("Character/HeadProfil/" + skin);
        GameObject head = HelperGO.GetGOByNameRecursivlyFromParent("Head", uiEnergy);
        Image img = head.GetComponent<Image>();
        img.sprite = profilUI;

        if(!isPlayerOne)
        {
            Vector3 scaleUi = uiEnergy.transform.localScale;
            scaleUi.x = -1f;
            uiEnergy.transform.localScale = scaleUi;
        }
    }

    /// <summary>
    /// Destroys every energy slot except the template. Children are collected into a list first and
    /// destroyed afterwards. The template is then put back as key 0 and shown, and clones are added
    /// for keys 1 to n−1. Example: 3 gives keys 0, 1 and 2; a value of 1 or less leaves only the
    /// template.
    /// </summary>
    public void ResetSlotFromNbrCurrentSlot(int nbrCurrentSlot)
    {
        uiSlotsEnergy.Clear();
        List<GameObject> slotsToDestroy = new List<GameObject>();
        for (int i = 0; i < uiSlotEnergy.transform.childCount; i++)
        {
            Transform slot = uiSlotEnergy.transform.GetChild(i);
            if (slot.gameObject != savePrefabSlotEnergy)
            {
                slotsToDestroy.Add(slot.gameObject);
            }
        }

        while (slotsToDestroy.Count > 0)
        {
            GameObject slotGo = slotsToDestroy[0];
            slotsToDestroy.RemoveAt(0);
            Destroy(slotGo);
        }

        uiSlotsEnergy.Add(0, savePrefabSlotEnergy);
        uiSlotsEnergy[0].SetActive(true);
        for (int i = 1; i < nbrCurrentSlot; i++)
        {
            AddEnergySlot(i);
        }
    }

    /// <summary>
    /// Shows slots whose key is below the energy count. With 3 slots and energy 2, keys 0 and 1
    /// show and key 2 hides. For clones only the inner child is toggled, so the clone's frame stays
    /// visible.
    /// </summary>
    public void UpdateEnergyUI(int nbrCurrentEnergy)
    {
        foreach (int key in uiSlotsEnergy.Keys)
        {
            uiSlotsEnergy[key].SetActive(key < nbrCurrentEnergy);
        }
    }

    /// <summary>
    /// Clones the template under the slot container and stores the clone's child at index 1, which
    /// is the part UpdateEnergyUI toggles. The template's local scale is copied back because
    /// SetParent keeps world scale by default. An index that already exists is only logged.
    /// </summary>
    public void AddEnergySlot(int index)
    {
        if (!uiSlotsEnergy.ContainsKey(index))
        {
            GameObject slot = Instantiate<GameObject>(savePrefabSlotEnergy);
            slot.transform.SetParent(uiSlotEnergy.transform);
            uiSlotsEnergy.Add(index, slot.transform.GetChild(1).gameObject);
            slot.transform.localScale = savePrefabSlotEnergy.transform.localScale;
        }
        else
        {
            Debug.LogError("error already contain slot energy : " + index);
        }
    }

    /// <summary>
    /// HelperUI resolves the named skeleton into the ref field, and then "idle" loops on track 0.
    /// </summary>
    public void InitUIPowerSource(string nameRootContainer, GameObject parent, ref SkeletonGraphic powerSource)
    {
        HelperUI.SetGraphicsSpine(nameRootContainer, parent, ref powerSource);
        powerSource.AnimationState.SetAnimation(0, "idle", true);
    }

    /// <summary>
    /// Builds a gauge. When the container is found, its slots 1 to 5 start on "disappear" and the
    /// dictionary is replaced. The container is returned even when null, so callers can look up
    /// children in it.
    /// </summary>
    public GameObject InitUIPowerContainer(string nameRootContainer, GameObject parent, ref SkeletonGraphic powerFlux, ref Image powerBack, ref Dictionary<int, SkeletonGraphic> powerSlots)
    {
        GameObject root = HelperGO.GetGOByNameRecursivlyFromParent(nameRootContainer, parent);
        if (root)
        {
            HelperUI.SetGraphicsSpine("Flux", root, ref powerFlux);
            HelperUI.SetImage("Back", root, ref powerBack);

            powerSlots = new Dictionary<int, SkeletonGraphic>();
            for (int i = 1; i <= 5; i++)
            {
                GameObject slot = HelperGO.GetGOByNameRecursivlyFromParent("Slot" + i, root);
                if (slot)
                {
                    SkeletonGraphic skeleton = slot.GetComponent<SkeletonGraphic>();
                    HelperUI.SetAnimation("disappear", ref skeleton, false, 0, 1f, false);
                    powerSlots.Add(i, skeleton);
                }
            }
        }
        return root;
    }

    /// <summary>
    /// The local width and heigth hold half of the full size; the field width becomes half of that,
    /// which is the half-width of one screen half. Example: 1920 wide gives an offset of 960, so
    /// player two's left edge moves to the middle (offsetMin) and player one's right edge is pulled
    /// in (offsetMax). The rect is read before these offsets change.
    /// </summary>
    public void SetWidthUIForSplitScreen(bool isPlayerTwo)
    {
        RectTransform trans = uiRoot.GetComponent<RectTransform>();
        Rect rect = trans.rect;

        float width = rect.width / 2f;
        float heigth = rect.height / 2f;
        this.width = width / 2f;
        this.heigth = heigth;

        if (isPlayerTwo)
            trans.offsetMin = new Vector2(width, 0);
        else
            trans.offsetMax = new Vector2(-width, 0);

        if (isPlayerTwo)
        {
            // Player two pins the energy container to the top-right corner, and the attack gauge
            // and power-ups to the bottom-right corner, with anchor min equal to max. Player one
            // only shifts positions.
            HelperUI.SetAnchorPosition(uiEnergy, 0f, 0f, new Vector2(1, 1), new Vector2(1, 1));
            HelperUI.SetAnchorPosition(powerAttackSource.transform.parent.gameObject, 0f, -heigth, new Vector2(1, 0), new Vector2(1, 0));
            HelperUI.SetAnchorPosition(uiPowerUp, 0f, -heigth, new Vector2(1, 0), new Vector2(1, 0));
            HelperUI.SetPosition(powerKeyRoot, -width / 2f, -heigth);
            HelperUI.SetPosition(uiPositionIndicator, -width / 2f, -heigth / 2f);
        }
        else
        {
            HelperUI.SetPosition(uiEnergy, 0f, heigth);
            HelperUI.SetPosition(powerKeyRoot, width / 2f, 0f);
            HelperUI.SetPosition(uiPositionIndicator, width / 2f, heigth / 2f);
        }
    }

    /// <summary>
    /// Jump and plant gauges share powerKeySource, so a change on either one restarts the same
    /// source animation.
    /// </summary>
    public void SetNbrPowerJumpSlotEnable(int count, bool resetConcentration = true)
    {
        SetNbrPowerSlotEnable(count, ref powerKeySource, ref powerJumpFlux, ref powerJumpBack, ref powerJumpSlots, resetConcentration);
    }
    public void SetSlotPowerJumpConcentration(int slotToUpdate)
    {
        SetSlotPowerConcentration(slotToUpdate, ref powerKeySource, ref powerJumpFlux, ref powerJumpSlots);
    }
    public void SetSlotsPowerJumpConcentration(int slotToUpdate)
    {
        SetSlotsPowerConcentration(slotToUpdate, ref powerKeySource, ref powerJumpFlux, ref powerJumpSlots);
    }

    public void SetNbrPowerPlantSlotEnable(int count, bool resetConcentration = true)
    {
        SetNbrPowerSlotEnable(count, ref powerKeySource, ref powerPlantFlux, ref powerPlantBack, ref powerPlantSlots, resetConcentration);
    }
    public void SetSlotPowerPlantConcentration(int slotToUpdate)
    {
        SetSlotPowerConcentration(slotToUpdate, ref powerKeySource, ref powerPlantFlux, ref powerPlantSlots);
    }
    public void SetSlotsPowerPlantConcentration(int slotToUpdate)
    {
        SetSlotsPowerConcentration(slotToUpdate, ref powerKeySource, ref powerPlantFlux, ref powerPlantSlots);
    }

    /// <summary>
    /// The attack gauge uses its own source skeleton.
    /// </summary>
    public void SetNbrPowerAttackSlotEnable(int count, bool resetConcentration = true)
    {
        SetNbrPowerSlotEnable(count, ref powerAttackSource, ref powerAttackFlux, ref powerAttackBack, ref powerAttackSlots, resetConcentration);
    }
    public void SetSlotPowerAttackConcentration(int slotToUpdate)
    {
        SetSlotPowerConcentration(slotToUpdate, ref powerAttackSource, ref powerAttackFlux, ref powerAttackSlots);
    }
    void Update()
    {

    }

    #region PowerUP UI

    /// <summary>
    /// Searches from uiRoot, registers the three slots under keys 0 to 2, and resets them all.
    /// </summary>
    public void InitUIPowerUp(GameObject root)
    {
        uiPowerUp = HelperGO.GetGOByNameRecursivlyFromParent("PowerUpContainer", uiRoot);
        uiSlotsPowerUp = new Dictionary<int, GameObject>();
        uiSlotsPowerUp.Add(0, HelperGO.GetGOByNameRecursivlyFromParent("SlotLeft", uiPowerUp));
        uiSlotsPowerUp.Add(1, HelperGO.GetGOByNameRecursivlyFromParent("SlotTop", uiPowerUp));
        uiSlotsPowerUp.Add(2, HelperGO.GetGOByNameRecursivlyFromParent("SlotRight", uiPowerUp));

        DisableAllPowerUpUI();
    }

    public void DisableAllPowerUpUI()
    {
        foreach (int index in uiSlotsPowerUp.Keys)
        {
            ResetSlotPowerUp(index);
        }
    }

    /// <summary>
    /// Hides the icon and returns the front frame to "idle" on track 0.
    /// </summary>
    private void ResetSlotPowerUp(int index)
    {
        GameObject PowerUpGo = HelperGO.GetGOByNameRecursivlyFromParent(POWER_UP_SLOT_POWERUP, uiSlotsPowerUp[index]);
        PowerUpGo.SetActive(false);

        GameObject SlotFrontGo = HelperGO.GetGOByNameRecursivlyFromParent(POWER_UP_SLOT_SLOT_FRONT, uiSlotsPowerUp[index]);

        HelperUI.SetAnimation("idle", SlotFrontGo, false, 0, 1f, false);
    }
    /// <summary>
    /// Ignores unknown slot indexes and NONE. The Spine skin name is the enum member's name. A skin
    /// that cannot be set throws, and the exception is caught and logged here.
    /// </summary>
    public void EnablePowerUpSlot(int indexSlot, TypePowerUp powerUpType)
    {
        if (uiSlotsPowerUp.ContainsKey(indexSlot) && powerUpType != TypePowerUp.NONE)
        {
            GameObject SlotPowerUp = HelperGO.GetGOByNameRecursivlyFromParent(POWER_UP_SLOT_POWERUP, uiSlotsPowerUp[indexSlot]);
            SlotPowerUp.SetActive(true);
            HelperUI.SetAnimation("stated", SlotPowerUp, false, 0, 1f, false);

            SkeletonGraphic powerUpSkeleton = SlotPowerUp.GetComponent<SkeletonGraphic>();
            try
            {
                powerUpSkeleton.Skeleton.SetSkin(powerUpType.ToString());
            }
            catch (Exception)
            {
                Debug.LogError("SKin Power UP Introuvable : " + powerUpType);
            }
        }
    }

    public void UpdatePowerUpSlotLevel(int indexSlotUp, string nameLevelAnimation, bool isMax)
    {
        // Tracks 1 and 2 layer the level and max-state animations over the track-0 animation set
        // when the slot was enabled.
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlotUp], POWER_UP_SLOT_POWERUP, nameLevelAnimation, false, 1, 1f, true);
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlotUp], POWER_UP_SLOT_POWERUP, isMax ? "level_max" : "level_nomax", false, 2, 1f, true);
    }

    /////SLOT FRONT
    public void StartDiscardPowerUp(int indexSlot)
    {
        // Discard progress plays on track 1 of the front frame, so it overlays whatever is on
        // track 0.
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_SLOT_FRONT, "discarding", false, 1, 1f, false);
    }
    public void ResetDiscardPowerUp(int indexSlot)
    {
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_SLOT_FRONT, "discarding_reset", false, 1, 1f, false);
    }
    /// <summary>
    /// The icon plays "discard", then both front tracks are reset: track 1 to "discarding_reset"
    /// and track 0 to "idle".
    /// </summary>
    public void DiscardPowerUp(int indexSlot)
    {
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_POWERUP, "discard", false, 0, 1f, false);
        ResetDiscardPowerUp(indexSlot);
        ResetActivateOrUsePowerUp(indexSlot);
    }

    /// <summary>
    /// Same front reset as DiscardPowerUp, but the icon plays "remove".
    /// </summary>
    public void RemovePowerUp(int indexSlot)
    {
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_POWERUP, "remove", false, 0, 1f, false);
        ResetDiscardPowerUp(indexSlot);

        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_SLOT_FRONT, "idle", false, 0, 1f, false);
    }

    /// <summary>
    /// The icon plays "disappear", while the front plays "use" with "idle" queued after it on track
    /// 0.
    /// </summary>
    public void UsePowerUp(int indexSlot)
    {
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_POWERUP, "disappear", false, 0, 1f, false);
        ResetDiscardPowerUp(indexSlot);

        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_SLOT_FRONT, "use", false, 0, 1f, false);
        HelperUI.FindObjectAndAddAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_SLOT_FRONT, "idle", false, 0, 1f);
    }

    /// <summary>
    /// The front stays on "activated" until ResetActivateOrUsePowerUp or another track-0 animation
    /// replaces it.
    /// </summary>
    public void ActivatePowerUp(int indexSlot)
    {
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_SLOT_FRONT, "activated", true, 0, 1f, false);
    }
    public void ResetActivateOrUsePowerUp(int indexSlot)
    {
        HelperUI.FindObjectAndSetAnimation(uiSlotsPowerUp[indexSlot], POWER_UP_SLOT_SLOT_FRONT, "idle", false, 0, 1f, false);
    }

    #endregion

    /// <summary>
    /// With resetConcentration, each slot i from 1 to 5 appears if i ≤ count and disappears
    /// otherwise. The back image is scaled and the source goes to "idle", or to "idle_nopower" with
    /// the back hidden when count is 0. The flux is turned off. Without reset, only slot count
    /// appears, so count must be a key from 1 to 5.
    /// </summary>
    private void SetNbrPowerSlotEnable(int count, ref SkeletonGraphic powerSource, ref SkeletonGraphic powerFlux, ref Image powerBack, ref Dictionary<int, SkeletonGraphic> powerSlots, bool resetConcentration = false)
    {
        if (resetConcentration)
        {
            for (int i = 1; i <= 5; i++)
            {
                SetAppearDesappearSlot(powerSlots[i], count >= i);
            }
            if (count > 0)
            {
                SetBackPower(powerBack, count);
                powerSource.AnimationState.SetAnimation(0, "idle", true);
            }
            else
            {
                powerBack.gameObject.SetActive(false);
                powerSource.AnimationState.SetAnimation(0, "idle_nopower", true);
            }

            powerFlux.gameObject.SetActive(false);
        }
        else
        {
            SetAppearDesappearSlot(powerSlots[count], true);
        }
    }

    /// <summary>
    /// Keeps the sign of the x scale, so mirroring survives, and sets its size to 0.2 + 0.15 ×
    /// count: 1 gives 0.35, 5 gives 0.95.
    /// </summary>
    private void SetBackPower(Image back, int count)
    {
        back.gameObject.SetActive(true);
        Vector3 scale = back.transform.localScale;
        scale.x = Mathf.Sign(scale.x) * (0.2f + 0.15f * count);
        back.transform.localScale = scale;
    }

    /// <summary>
    /// Does not restart a slot that is already in its target state. Enabling plays "appear" and
    /// then queues a looping "idle", unless track 0 is already on "idle". Disabling plays
    /// "disappear" unless track 0 is empty or already on "disappear".
    /// </summary>
    private void SetAppearDesappearSlot(SkeletonGraphic slot, bool enable)
    {
        if (enable)
        {
            if (slot.AnimationState.GetCurrent(0) == null || slot.AnimationState.GetCurrent(0).animation.name != "idle")
            {
                slot.AnimationState.SetAnimation(0, "appear", false);
                slot.AnimationState.AddAnimation(0, "idle", true, 0f);
            }
        }
        else
        {
            if (slot.AnimationState.GetCurrent(0) != null && slot.AnimationState.GetCurrent(0).animation.name != "disappear")
                slot.AnimationState.SetAnimation(0, "disappear", false);
        }
    }

    /// <summary>
    /// Starts "concentrate" on one slot; an index without a key is ignored. The source and flux
    /// only start when the source is not already concentrating, so repeated calls do not restart
    /// them.
    /// </summary>
    private void SetSlotPowerConcentration(int slotToUpdate, ref SkeletonGraphic powerSource, ref SkeletonGraphic powerFlux, ref Dictionary<int, SkeletonGraphic> powerSlots)
    {
        if (powerSlots.ContainsKey(slotToUpdate))
        {
            powerSlots[slotToUpdate].AnimationState.SetAnimation(0, "concentrate", true);
            if (powerSource.AnimationState.GetCurrent(0).animation.name != "concentrate")
            {
                powerSource.AnimationState.SetAnimation(0, "concentrate", true);
                powerFlux.gameObject.SetActive(true);
                powerFlux.AnimationState.SetAnimation(0, "idle", true);
            }
        }
    }

    /// <summary>
    /// Every slot from 1 up to slotToUpdate starts concentrating, and higher slots are left as they
    /// are. Unlike the single-slot version, the source and flux restart on every call, including
    /// when slotToUpdate is 0.
    /// </summary>
    private void SetSlotsPowerConcentration(int slotToUpdate, ref SkeletonGraphic powerSource, ref SkeletonGraphic powerFlux, ref Dictionary<int, SkeletonGraphic> powerSlots)
    {
        for (int i = 1; i <= 5; i++)
        {
            if (slotToUpdate >= i)
            {
                powerSlots[i].AnimationState.SetAnimation(0, "concentrate", true);
            }
        }
        powerSource.AnimationState.SetAnimation(0, "concentrate", true);
        powerFlux.gameObject.SetActive(true);
        powerFlux.AnimationState.SetAnimation(0, "idle", true);
    }
}
