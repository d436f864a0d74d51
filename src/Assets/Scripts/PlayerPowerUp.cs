/*
 * Manages the player's power-up inventory and its effects. A pickup fills or upgrades a slot in
 * PlayerData, mirrors the slot in PlayerUI, and switches the effect on through PlayerAttack,
 * PlayerPhysics, PlayerView or the shield and invincibility Spine objects. Kinds are told apart by
 * the text of their TypePowerUp names: the part before the first underscore is the family (C, AT,
 * G, S, A, M, PO), and later parts are parsed into bullet, bomber and blast enums. Only one active
 * type per family runs at a time, while passive types apply at once. InitPlayerPowerUp and
 * SetGameEvent must run first, and Update drives the shield's random idle and regen timers.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

/// <summary>
/// Player power up.
/// </summary>
public class PlayerPowerUp : MonoBehaviour
{
    /// <summary>
    /// Seconds UpdateTimeCanBeRegen accumulates from Time.deltaTime before it restores one shield
    /// level; regen is switched off afterwards whether or not the restore happened.
    /// </summary>
    public const float TIME_CAN_BE_REGEN = 9f;

    #region variable
    /// <summary>
    /// Collaborators handed in by InitPlayerPowerUp. PlayerData holds the slot state that every
    /// method reads and writes; the others receive the effects.
    /// </summary>
    private PlayerData          playerData;
    private PlayerUI            playerUI;
    /// <summary>
    /// Assigned only through SetGameEvent and invoked without a null check, so pickups, discards
    /// and loot creation need it set first.
    /// </summary>
    private OnGameEvent         OnGameEvent;
    private PlayerAttack        playerAttack;
    private PlayerView          playerView;
    private PlayerPhysics       playerPhysics;
    private PlayerManager       playerManager;

    /// <summary>
    /// Child objects found by name in InitPlayerPowerUp. The shield and invincibility visuals start
    /// hidden and are toggled by the shield and invincibility methods.
    /// </summary>
    private GameObject          rootUIPowerUp;
    private GameObject          shieldSpineGo;
    private GameObject          bomberShieldGo;
    private GameObject          invincibiltyGo;

    /// <summary>
    /// Instantiated by CreatePowerUpLoot whenever a slot is discarded as loot.
    /// </summary>
    public GameObject           prefabLootPowerUp;

    /// <summary>
    /// Elapsed seconds of the regen countdown; every EnableCanBeRegen call sets it back to 0.
    /// </summary>
    private float               currentCanBeRegen;

    /// <summary>
    /// Non-null only while regen is armed. Update invokes it every frame, so assigning
    /// UpdateTimeCanBeRegen starts the countdown and setting it to null stops it.
    /// </summary>
    private OnUpdateStateEvent  OnUpdateTimeCanBeRegen;

    //Invincibilty
    private TypePowerUp                     typeInvincibility;
    public enum TypeInvincibilty : int
    {
        NONE,
        Invincibility,
        Invincibility_Hurt,
        Invincibility_SendBack,
    };

    /// <summary>
    /// -1 means no regen is pending; otherwise it is the shield level that regen aims for, taken
    /// from the level before a hit. UpdateTimeCanBeRegen acts only when it is 2 or 3.
    /// </summary>
    private int                             levelToRegen            = -1;
    /// <summary>
    /// Objects that already triggered the send-back burst or boss damage during the current
    /// invincibility; ProcessInvincibily clears it on every call.
    /// </summary>
    private List<GameObject>                alreadyProcessedInvincibility   = new List<GameObject>();

    /// <summary>
    /// -1 stops the random-idle timer. EnableShield sets it to 0 to restart the timer, and
    /// DisableShield sets it back to -1.
    /// </summary>
    private float                           currentTimeBeforeNextRand   = -1f;
    /// <summary>
    /// The first wait is 4 s; after each random idle, Update rolls a new wait between 4 and 6 s.
    /// </summary>
    private float                           TimeBeforeNextRand          =  4f;
    #endregion variable

    /// <summary>
    /// Inits the player power up.
    /// </summary>
    /// <param name="playerAttack">Player attack.</param>
    public void InitPlayerPowerUp(PlayerData playerData, PlayerUI playerUI, PlayerAttack playerAttack, PlayerView playerView, PlayerPhysics playerPhysics, PlayerManager playerManager)
    {
        this.playerData     = playerData;
        this.playerUI       = playerUI;
        this.playerAttack   = playerAttack;
        this.playerView     = playerView;
        this.playerPhysics  = playerPhysics;
        this.playerManager  = playerManager;

        // Hierarchy lookups done once. The bomb visual is searched only under the shield object.
        // The power-up UI root is hidden here, and within this class only SetLayer touches it
        // again.
        rootUIPowerUp   = HelperGO.GetGOByNameRecursivlyFromParent("PowerUpUI", gameObject);
        rootUIPowerUp.SetActive(false);

        shieldSpineGo   = HelperGO.GetGOByNameRecursivlyFromParent("Shield", gameObject);
        bomberShieldGo  = HelperGO.GetGOByNameRecursivlyFromParent("Bomb", shieldSpineGo);

        invincibiltyGo  = HelperGO.GetGOByNameRecursivlyFromParent("Invincibility", gameObject);

        shieldSpineGo.SetActive(false);
        invincibiltyGo.SetActive(false);
    }

     /// <summary>
     /// When the timer reaches TimeBeforeNextRand, "rand-idle" plays once on track 1 above the
     /// level animation on track 0, and a new 4–6 s wait starts. If the shield has no
     /// SkeletonAnimation, the timer is parked at -1 instead, so the lookup is not retried every
     /// frame.
     /// </summary>
     void Update()
    {
        if(currentTimeBeforeNextRand != -1)
        {
            if(currentTimeBeforeNextRand < TimeBeforeNextRand)
            {
                currentTimeBeforeNextRand += Time.deltaTime;
            }
            else
            {
                SkeletonAnimation skeletonAnimation = shieldSpineGo.GetComponent<SkeletonAnimation>();
                if(skeletonAnimation)
                {
                    skeletonAnimation.AnimationState.SetAnimation(1, "rand-idle", false);
                    TimeBeforeNextRand = RandomToolUtil.GenBetweenTwoValue(4f, 6f);
                    currentTimeBeforeNextRand = 0f;
                }
                else
                {
                    currentTimeBeforeNextRand = -1f;
                }
            }

        }

        // Per-frame hook for the regen countdown; it stays null when no regen is armed.
        if(OnUpdateTimeCanBeRegen != null)
        {
            OnUpdateTimeCanBeRegen();
        }
    }

    /// <summary>
    /// Sets the game event.
    /// </summary>
    /// <returns>The game event.</returns>
    /// <param name="OnGameEvent">On game event.</param>
    public void SetGameEvent(OnGameEvent OnGameEvent)
    {
        this.OnGameEvent    = OnGameEvent;
    }

    /// <summary>
    /// Gets the loot power up prefab.
    /// </summary>
    /// <returns>The loot power up prefab.</returns>
    public GameObject GetLootPowerUpPrefab()
    {
        return prefabLootPowerUp;
    }

    /// <summary>
    /// Sets the layer.
    /// </summary>
    public void SetLayer()
    {
        // Moves the whole power-up UI tree, children included, to the "UIPlayer2" layer.
        HelperGO.SetLayerRecursivly("UIPlayer2", rootUIPowerUp);
    }

    public bool ThereIsSlotAvailable()
    {
        return playerData.ThereIsSlotPowerUpAvailable();
    }

    /// <summary>
    /// Powers up taked.
    /// </summary>
    /// <param name="powerUpObject">Power up object.</param>
    public LootPowerUp PowerUpTaked(GameObject powerUpObject)
    {
        // The LootPowerUp component may sit on the object or on its parent. When neither has it,
        // nothing is granted, no event is raised and null is returned.
        LootPowerUp lootPowerUp  = HelperGO.SearchComponentOnParentAndOnGO<LootPowerUp>(powerUpObject);

        if(lootPowerUp != null)
        {
            PowerUpTaked(lootPowerUp.powerUpType, lootPowerUp.level);

            // Raised after the slot has been filled; this needs SetGameEvent to have run.
            OnGameEvent(GameEvent.PowerUpTaked, powerUpObject);
        }

        return lootPowerUp;
    }

    /// <summary>
    /// Adds levelPowerType levels of powerType to the inventory. Cumulable types (max above 1)
    /// stack into a slot PlayerData reports for the same type. Anything else takes
    /// GetFirstSlotAvailable, which relies on the caller having checked CanTakeThisPowerUp or
    /// ThereIsSlotAvailable.
    /// </summary>
    public void PowerUpTaked(TypePowerUp powerType, int levelPowerType = 1)
    {
        int     indexSlot           = -1;

        bool    isAlreadyPresent    = false;
        bool    isCumulable         = IsCumulableType(powerType);
        if(isCumulable)
        {
            indexSlot           = playerData.ThereIsSlotWithSamePowerType(powerType);
        }

        isAlreadyPresent    = indexSlot == -1 ? false : true;

        if(!isAlreadyPresent)
        {
            indexSlot = playerData.GetFirstSlotAvailable();

            playerUI.EnablePowerUpSlot(indexSlot, powerType);
        }

        // Adds the picked levels to whatever the slot stores; previousLevel keeps this sum before
        // clamping.
        int     level       = playerData.GetSlotLevel(indexSlot) + levelPowerType;
        int     previousLevel = level;

        bool    isMax       = false;

        // Clamps to the type's cap. Example for A_Range (cap 5): a slot at 4 plus 1 gives 5 with
        // isMax true, and a slot at 2 plus 1 gives 3 with isMax false.
        level               = VerifyIfLevelExceedMaxLevel(level, powerType, ref isMax);
        // Non-cumulable types have cap 1, so any level hits it; isMax is cleared so the UI is not
        // told they are at max.
        if(!isCumulable)
        {
            isMax = false;
        }

        playerData.UpdatePowerUpSlot(indexSlot, powerType, level);

        // Cumulable level 2 gives "level2"; non-cumulable types always give "no_level".
        playerUI.UpdatePowerUpSlotLevel(indexSlot, GetAnimationNameFromProperties(isCumulable, level), isMax);

        // A stacked slot refreshes its running effect with the new level; a fresh slot starts its
        // effect.
        if(isAlreadyPresent)
        {
            UpgradeExistingType(indexSlot, previousLevel, level);
        }
        else
        {
            EnablePowerUpType(indexSlot, powerType);
        }
    }

    /// <summary>
    /// For a newly filled slot, an active type starts only when no other slot of its family is
    /// activated. Otherwise it waits until UsePowerUp or a sibling's removal turns it on. Passive
    /// types apply at once; consumables do nothing until used.
    /// </summary>
    private void EnablePowerUpType(int indexSlot, TypePowerUp powerType)
    {
        if(IsActifType(powerType))
        {
            if(playerData.ThereIsAnotherSlotSameFamilyActivated(indexSlot) == -1)
            {
                PowerUpData powerUpData  = playerData.GetPowerUpInSlot(indexSlot);
                EnableActifType(indexSlot, powerUpData);
            }
        }
        else if(IsPassifType(powerType))
        {
            PowerUpData powerUpData  = playerData.GetPowerUpInSlot(indexSlot);
            EnablePassifType(indexSlot, powerUpData);
        }
    }

    /// <summary>
    /// Only an activated active slot reapplies its effect here. An inactive one just keeps the
    /// higher stored level until it is activated, and passives always reapply.
    /// </summary>
    private void UpgradeExistingType(int indexSlot, int previouslevel, int level)
    {
        PowerUpData powerUpData  = playerData.GetPowerUpInSlot(indexSlot);

        if(IsActifType(powerUpData.type) && powerUpData.isActivated)
        {
            UpgradeActifType(indexSlot, powerUpData);
        }
        else if(IsPassifType(powerUpData.type))
        {
            UpgradePassifType(indexSlot, powerUpData);
        }
    }

    /// <summary>
    /// Discards the power up event.
    /// </summary>
    /// <returns>The power up event.</returns>
    /// <param name="indexSlot">Index slot.</param>
    public LootPowerUp DiscardPowerUpEvent(int indexSlot)
    {
        PowerUpData     powerUpData     = playerData.GetPowerUpInSlot(indexSlot);
        LootPowerUp     loot            = null;

        // An empty slot (type NONE) returns null and changes nothing.
        if(powerUpData.type != TypePowerUp.NONE)
        {
            playerUI.DiscardPowerUp(indexSlot);

            // The loot is built while the slot still holds its type and level. It is dropped at
            // the player on the player's current floor.
            loot = CreatePowerUpLoot(powerUpData, playerData.currentFloor);

            // Undoes the effect and frees the slot; for an activated active type this may promote
            // a waiting sibling of the same family.
            RemovePowerUpEffect(indexSlot, powerUpData);
        }

        return loot;
    }

    /// <summary>
    /// Removes the effect without create loot.
    /// </summary>
    /// <param name="indexSlot">Index slot.</param>
    public void RemoveEffectWithoutCreateLoot(int indexSlot)
    {
        // Tolerates a call before InitPlayerPowerUp and a missing or empty slot. Unlike
        // DiscardPowerUpEvent, it leaves the UI and drops nothing.
        if(playerData != null)
        {
            PowerUpData     powerUpData     = playerData.GetPowerUpInSlot(indexSlot);

            if(powerUpData != null && powerUpData.type != TypePowerUp.NONE)
            {
                RemovePowerUpEffect(indexSlot, powerUpData);
            }
        }
    }

    public LootPowerUp CreatePowerUpLoot(PowerUpData powerUp, int indexFloor)
    {
        GameObject          lootPowerUp         = GameObject.Instantiate(prefabLootPowerUp);
        // The Vector2 cast drops z, so the loot is placed at the player's x and y with z 0.
        Vector2             offsetPosition      = (Vector2) gameObject.transform.position;

        lootPowerUp.transform.position          = offsetPosition;

        // Copies type and level onto the loot, turns off its appear sound and calls
        // EnableRemove(true).
        LootPowerUp loot    = InitPowerUpGo(lootPowerUp, powerUp, true);

        // The game is asked to parent the loot under the given floor and register it as a
        // LootPowerUp interact element.
        OnGameEvent(GameEvent.SetParentObjectInLevel, lootPowerUp, indexFloor);

        OnGameEvent(GameEvent.AddInteractElement, InteractElement.LootPowerUp, false, lootPowerUp);

        return loot;
    }

    /// <summary>
    /// Player-triggered use of a slot. A consumable fires its effect and vacates the slot, and an
    /// active type that is not running becomes its family's running one. Running actives and
    /// passives are left as they are, and an empty slot (null data) is ignored.
    /// </summary>
    public void UsePowerUp(int indexPowerUp)
    {
        PowerUpData     powerUpData         = playerData.GetPowerUpInSlot(indexPowerUp);

        if(powerUpData != null)
        {
            if(IsConsumableType(powerUpData.type))
            {
                playerManager.CmdPlayerPlaySound(CmdPlayer.PlayPWUI, "PwUp_use_cunsomable");
                UseConsumable(indexPowerUp, powerUpData);
            }
            else if(IsActifType(powerUpData.type) && !powerUpData.isActivated)
            {
                playerManager.CmdPlayerPlaySound(CmdPlayer.PlayPWUI, "PwUP_activating");
                EnableActifType(indexPowerUp, powerUpData);
            }
            else
            {
                //rien a faire
            }
        }
    }

    /// <summary>
    /// C_Energy adds 1 to energy. Blast consumables go through ProcessBlast, and invincibility
    /// consumables start a 20-second invincibility. The slot is then freed in both data and UI for
    /// every type.
    /// </summary>
    private void UseConsumable(int indexPowerUp, PowerUpData powerUpData)
    {
        switch(powerUpData.type)
        {
            case TypePowerUp.C_Energy : 
            playerData.UpdateEnergyData(1, true);
            break;


            case TypePowerUp.C_Blast_Normal:
            case TypePowerUp.C_Blast_Poison:
            case TypePowerUp.C_Blast_Stun:
            case TypePowerUp.C_Blast_Chicken:
            case TypePowerUp.C_Blast_SlowDown:
            ProcessBlast(powerUpData.type);
            break;

            case TypePowerUp.C_Invincibility:
            case TypePowerUp.C_Invincibility_Hurt:
            case TypePowerUp.C_Invincibility_SendBack:
            ProcessInvincibily(true, powerUpData.type);
            break;
        }

        playerData.RemovePowerUp(indexPowerUp);

        playerUI.UsePowerUp(indexPowerUp);
    }

    /// <summary>
    /// Reverts the effect before freeing the slot. An active type has a live effect only while
    /// activated; passives are always reverted, and consumables have nothing to undo.
    /// </summary>
    private void RemovePowerUpEffect(int indexPowerUp, PowerUpData powerUpData)
    {
        if(!IsConsumableType(powerUpData.type))
        {
            if(IsActifType(powerUpData.type) && powerUpData.isActivated)
            {
                // forceEnableOther true lets a waiting slot of the same family take over once this
                // one stops.
                DisableActifType(indexPowerUp, powerUpData, true);
            }
            else if(IsPassifType(powerUpData.type))
            {
                DisablePassifType(indexPowerUp, powerUpData);
            }
        }

        playerData.RemovePowerUp(indexPowerUp);
    }

    #region active
    /// <summary>
    /// Keeps at most one activated slot per family. The running sibling is turned off first with
    /// forceEnableOther false, so it does not look for another slot to promote.
    /// </summary>
    private void EnableActifType(int indexPowerUp, PowerUpData powerUpData)
    {
        int     indexAlreadyPresent     = playerData.ThereIsAnotherSlotSameFamilyActivated(indexPowerUp);
        if(indexAlreadyPresent !=  -1)
        {
            //disable power type
            PowerUpData anotherPowerUpData  = playerData.GetPowerUpInSlot(indexAlreadyPresent);
            DisableActifType(indexAlreadyPresent, anotherPowerUpData, false);
        }

        playerData.UpdatePowerUpSlotActivated(indexPowerUp, true);

        playerUI.ActivatePowerUp(indexPowerUp);

        string prefix = GetPrefixPowerType(powerUpData.type);

        // Shields pass changeSkin true so a newly activated shield gets its skin, appear sound and
        // bomb overlay.
        switch(prefix)
        {
            case "AT" : EnableAttackType(powerUpData); break;
            case "G"  : EnableGlideActif(powerUpData); break;
            case "S"  : EnableShield(powerUpData, true); break;
            default : Debug.LogError("EnableActifType not exist for type : " + powerUpData.type); break;
        }
    }

    /// <summary>
    /// Reapplies the running effect with the new level. Shields skip the skin change and play the
    /// gain sound, which also feeds a pending regen.
    /// </summary>
    private void UpgradeActifType(int indexPowerUp, PowerUpData powerUpData)
    {
        string prefix = GetPrefixPowerType(powerUpData.type);

        switch(prefix)
        {
            case "AT"   : EnableAttackType(powerUpData); break;
            case "G"    : EnableGlideActif(powerUpData); break;
            case "S"    : EnableShield(powerUpData); break;
            default : Debug.LogError("EnableActifType not exist for type : " + powerUpData.type); break;
        }
    }

    /// <summary>
    /// Clears the activated flag and UI highlight, then reverts the family effect. With
    /// forceEnableOther, a not-activated slot of the same family reported by PlayerData is
    /// activated instead; for example, discarding a running AT_Laser while an AT_Wave waits
    /// switches bullets to Wave.
    /// </summary>
    private void DisableActifType(int indexPowerUp, PowerUpData powerUpData, bool forceEnableOther)
    {
        playerData.UpdatePowerUpSlotActivated(indexPowerUp, false);
        playerUI.ResetActivateOrUsePowerUp(indexPowerUp);

        string prefix = GetPrefixPowerType(powerUpData.type);

        switch(prefix)
        {
            case "AT"   : DisableAttackType(powerUpData); break;
            case "G"    : DisableGlideActif(powerUpData); break;
            case "S"    : DisableShield(powerUpData); break;
            default : Debug.LogError("DisableActifType not exist for type : " + powerUpData.type); break;
        }

        if(forceEnableOther)
        {
            int indexNotActivated = playerData.ThereIsAnotherSlotSameFamilyNotActivated(indexPowerUp);

            if(indexNotActivated != -1)
            {
                PowerUpData powerUpDataToEnable = playerData.GetPowerUpInSlot(indexNotActivated);
                EnableActifType(indexNotActivated, powerUpDataToEnable);
            }
        }
    }
    #endregion active

    #region passif
    /// <summary>
    /// Passive effects are chosen by family prefix: M movement, G glide, A attack.
    /// </summary>
    private void EnablePassifType(int indexPowerUp, PowerUpData powerUpData)
    {
        string prefix = GetPrefixPowerType(powerUpData.type);

        switch(prefix)
        {
            case "M" : EnableMove(powerUpData); break;
            case "G" : EnableGlidePassif(powerUpData); break;
            case "A" : EnableAttackPassif(powerUpData); break;
            default : Debug.LogError("EnablePassifType not exist for type : " + powerUpData.type); break;
        }
    }

    private void DisablePassifType(int indexPowerUp, PowerUpData powerUpData)
    {
        string prefix = GetPrefixPowerType(powerUpData.type);

        switch(prefix)
        {
            case "M" : DisableMovePassif(powerUpData); break;
            case "G" : DisableGlidePassif(powerUpData); break;
            case "A" : DisableAttackPassif(powerUpData); break;
            default : Debug.LogError("DisablePassifType not exist for type : " + powerUpData.type); break;
        }
    }

    /// <summary>
    /// Upgrading calls the same setters as enabling, passing the updated level.
    /// </summary>
    private void UpgradePassifType(int indexPowerUp, PowerUpData powerUpData)
    {
        string prefix = GetPrefixPowerType(powerUpData.type);

        switch(prefix)
        {
            case "M" : EnableMove(powerUpData); break;
            case "G" : EnableGlidePassif(powerUpData); break;
            case "A" : EnableAttackPassif(powerUpData); break;
            default : Debug.LogError("UpgradePassifType not exist for type : " + powerUpData.type); break;
        }
    }
    #endregion passif

    #region attack
    /// <summary>
    /// The last name part is parsed as a TypeBullet, e.g. AT_Laser selects Laser. Enum.Parse throws
    /// ArgumentException when no bullet has that name.
    /// </summary>
    public void EnableAttackType(PowerUpData powerUpData)
    {
        string[] allKey       = powerUpData.type.ToString().Split('_');

        if(allKey.Length >= 2)
        {
            string suffix   = allKey[allKey.Length - 1];

            playerAttack.SetTypeBullet((TypeBullet) System.Enum.Parse(typeof(TypeBullet), suffix));
        }
    }

    public void DisableAttackType(PowerUpData powerUpData)
    {
        playerAttack.ResetTypeBullet();
    }
    #endregion attack

    #region glide
    public void EnableGlideActif(PowerUpData powerUpData)
    {
        string[] allKey       = powerUpData.type.ToString().Split('_');

        if(allKey.Length >= 2)
        {
            // The last two name parts give the bomber and the blast. G_OnPlace_Stun gives OnPlace
            // and Stun; G_FallAndBlastWhenContact_Poison gives FallAndBlastWhenContact and Poison.
            string typeBomber   = allKey[allKey.Length - 2];
            string typeBlast    = allKey[allKey.Length - 1];

            playerAttack.SetBomberGlideType(
                                            (TypeBomber) System.Enum.Parse(typeof(TypeBomber), typeBomber),
                                            (TypeBlast) System.Enum.Parse(typeof(TypeBlast), typeBlast),
                                            powerUpData.level
                                            );
        }
    }

    public void DisableGlideActif(PowerUpData powerUpData)
    {
        playerAttack.ResetBomberGlideType();
    }
    #endregion glide

    #region shield
    /// <summary>
    /// Shows the shield and plays "level" plus the slot level on track 0. It also restarts the
    /// random-idle timer and stores the level in playerData.currentShield.
    /// </summary>
    private void EnableShield(PowerUpData powerUpData, bool changeSkin = false)
    {
        shieldSpineGo.SetActive(true);

        SkeletonAnimation   skeletonAnimation   = shieldSpineGo.GetComponent<SkeletonAnimation>();

        if(changeSkin)
        {
            // The skin is the type name with "S_" removed, lowercased, e.g. S_Blast_Poison becomes
            // "blast_poison" and S_Regen becomes "regen".
            skeletonAnimation.skeleton.SetSkin(GetPowerTypeWithoutFamily(powerUpData.type).ToLower());
            skeletonAnimation.skeleton.SetToSetupPose();

            playerManager.CmdPlayerPlaySound(CmdPlayer.PlayPWShield, "PwUP_shield1_appear");

            // Only blast shields get the bomb overlay, whose skin is the last name part
            // (S_Blast_Stun gives "Stun"). The other three shields turn the overlay off.
            switch(powerUpData.type)
            {
                case TypePowerUp.S_Blast_Normal:
                case TypePowerUp.S_Blast_Poison:
                case TypePowerUp.S_Blast_Stun:
                case TypePowerUp.S_Blast_Chicken:
                case TypePowerUp.S_Blast_SlowDown:
                EnableBomberShield(skeletonAnimation, true, GetSuffixPowerType(powerUpData.type));
                break;

                case TypePowerUp.S_Normal:
                case TypePowerUp.S_Regen:
                case TypePowerUp.S_SendBack:
                EnableBomberShield(skeletonAnimation, false);
                break;
            }
        }
        else
        {
            // This path runs on upgrade, on a hit that leaves levels, and on a regen restore.
            playerManager.CmdPlayerPlaySound(CmdPlayer.PlayPWShield, "PwUP_shield1_gain");
            if(powerUpData.type == TypePowerUp.S_Regen)
            {
                // A pending regen target rises by one up to 3, and the 9 s countdown restarts.
                // Example: a level 2 shield is hit to 1, so the target is 2. Picking another
                // S_Regen brings it back to 2, the target becomes 3, and the restore later gives
                // 3. If the target is already 3, regen is cancelled.
                if(levelToRegen != -1)
                {
                    if(levelToRegen < 3)
                    {
                        levelToRegen ++;

                        EnableCanBeRegen(true);
                    }
                    else
                    {
                        levelToRegen = -1;
                        EnableCanBeRegen(false);
                    }
                }
            }
        }

        skeletonAnimation.AnimationState.SetAnimation(0, "level" + powerUpData.level, false);

        currentTimeBeforeNextRand = 0f;

        playerData.currentShield = powerUpData.level;
    }

    /// <summary>
    /// On: sets the bomb skin, plays "appear" then loops "idle", loops "bomber" on shield track 2
    /// and subscribes to shield events. Off: unsubscribes and clears track 2; removing a handler
    /// that was never added does nothing in C#.
    /// </summary>
    private void EnableBomberShield(SkeletonAnimation skeletonShield, bool enable, string skinBomb = "")
    {
        bomberShieldGo.SetActive(true);

        SkeletonAnimation   skeletonBomb    = bomberShieldGo.GetComponent<SkeletonAnimation>();

        if(enable)
        {
            skeletonBomb.skeleton.SetSkin(skinBomb);
            skeletonBomb.skeleton.SetToSetupPose();

            skeletonBomb.state.SetAnimation(0, "appear", false);
            skeletonBomb.state.AddAnimation(0, "idle", true, 0f);

            skeletonShield.state.SetAnimation(2, "bomber", true);
            skeletonShield.state.Event += ProcessEventShieldBomber;
        }
        else
        {
            skeletonShield.state.Event -= ProcessEventShieldBomber;
            skeletonShield.state.ClearTrack(2);
        }

        // The bomb object ends up active only when enable is true.
        bomberShieldGo.SetActive(enable);
    }

    /// <summary>
    /// Reacts only to "switch_bomber" on track 2, setting the bomb renderer's sortingOrder to 4
    /// when the event string is "front" and -4 otherwise.
    /// </summary>
    private void ProcessEventShieldBomber(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if(trackIndex == 2 && e.Data.name == "switch_bomber")
        {
            MeshRenderer    meshRenderer    = bomberShieldGo.GetComponent<MeshRenderer>();
            meshRenderer.sortingOrder   = e.String == "front" ? 4 : -4;
        }
    }

    /// <summary>
    /// Plays "die" on track 0 and clears the random idle on track 1 along with its timer. The
    /// shield object is made active so the animation shows, and it is not hidden here.
    /// </summary>
    private void DisableShield(PowerUpData powerUpData)
    {
        shieldSpineGo.SetActive(true);

        SkeletonAnimation       skeletonAnimation   = shieldSpineGo.GetComponent<SkeletonAnimation>();

        skeletonAnimation.AnimationState.ClearTrack(1);
        skeletonAnimation.AnimationState.SetAnimation(0, "die", false);

        currentTimeBeforeNextRand = -1f;

        EnableBomberShield(skeletonAnimation, false);
        // Only S_Regen cancels a pending regen, because only that type arms one.
        if(powerUpData.type == TypePowerUp.S_Regen)
        {
            EnableCanBeRegen(false);
        }
    }

    /// <summary>
    /// Processes the shield hurt.
    /// </summary>
    /// <returns><c>true</c> if no active shield absorbed the hit.</returns>
    public bool ProcessShieldHurt(GameObject go)
    {
        // With no activated shield the hit goes through and the method returns true. Otherwise the
        // shield absorbs it: above level 1 it drops one level and replays its level animation, and
        // at level 1 it is removed, which lets a waiting shield activate.
        int index = playerData.GetSlotPowerUpByFamilyAndActif("S");
        if(index != -1)
        {
            PowerUpData     powerUpData     = playerData.GetPowerUpInSlot(index);
            int             previousLevel   = powerUpData.level;
            TypePowerUp     typePowerUp     = powerUpData.type;

            if(powerUpData.level > 1)
            {
                playerManager.CmdPlayerPlaySound(CmdPlayer.PlayPWShield, "PwUP_shield1_lost");

                playerData.UpdatePowerUpSlotLevel(index, powerUpData.level - 1);

                bool isMax = VerifyIfLevelEqualMaxLevel(powerUpData.level, powerUpData.type);

                playerUI.UpdatePowerUpSlotLevel(index, GetAnimationNameFromProperties(true, powerUpData.level), isMax);

                EnableShield(powerUpData);
            }
            else
            {
                playerManager.CmdPlayerPlaySound(CmdPlayer.PlayPWShield, "PwUP_shield1_disappear");
                RemovePowerUpEffect(index, powerUpData);
                playerData.RemovePowerUp(index);

                playerUI.RemovePowerUp(index);
            }

            // Type and level were saved before any removal, so the side effect still runs after
            // the slot is emptied.
            ProcessShieldHurtSpecificEffect(go, typePowerUp, previousLevel);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Processs the shield hurt.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="typePowerUp">Type power up.</param>
    /// <param name="previousLevel">Previous level.</param>
    public void ProcessShieldHurtSpecificEffect(GameObject go, TypePowerUp typePowerUp, int previousLevel)
    {
        // Blast shields release their blast on every absorbed hit. S_Regen arms a regen back to
        // the pre-hit level only when it had more than one level, e.g. 3 hit to 2 returns to 3
        // after 9 s. S_SendBack grants a 10 s send-back invincibility and fires its burst at once
        // for the hitting object.
        switch(typePowerUp)
        {
            case TypePowerUp.S_Blast_Normal:
            case TypePowerUp.S_Blast_Poison:
            case TypePowerUp.S_Blast_Stun:
            case TypePowerUp.S_Blast_Chicken:
            case TypePowerUp.S_Blast_SlowDown:
            ProcessBlast(typePowerUp);
            break;

            case TypePowerUp.S_Regen:
            if(previousLevel > 1)
            {
                StartRegen(previousLevel);
            }
            break;

            case TypePowerUp.S_SendBack:
            ProcessInvincibily(true, typePowerUp);
            ProcessInvincibilityHurtEffect(go);
            break;
        }
    }

    /// <summary>
    /// Mirrors only the shield, by forcing the sign of its x scale while keeping its magnitude; 1.5
    /// becomes -1.5 when facing left.
    /// </summary>
    public void SetFacingRight(bool facingRight)
    {
        Vector3 scale    = shieldSpineGo.transform.localScale;
        scale.x          = Mathf.Abs(scale.x) * (facingRight ? 1 : -1);
        shieldSpineGo.transform.localScale   = scale;
    }

    private void StartRegen(int currentLevel)
    {
        levelToRegen = currentLevel;
        EnableCanBeRegen(true);
    }

    /// <summary>
    /// The last name part is the blast, so C_Blast_Stun and S_Blast_Stun both give TypeBlast Stun.
    /// </summary>
    private void ProcessBlast(TypePowerUp type)
    {
        string  typeName    = GetSuffixPowerType(type);
        TypeBlast    blast    = HelperGO.GetEnumFromString<TypeBlast>(typeName);
        playerAttack.CreateBlast(blast, 4f);
    }

    /// <summary>
    /// The countdown always restarts from 0. Enabling loops "regen" on shield track 2 and hooks the
    /// per-frame updater; disabling plays "regen_die" once, unhooks it and forgets the target.
    /// </summary>
    public void EnableCanBeRegen(bool enable)
    {
        SkeletonAnimation   skeletonAnimation   = shieldSpineGo.GetComponent<SkeletonAnimation>();

        currentCanBeRegen  = 0f;

        if(enable)
        {
            skeletonAnimation.state.SetAnimation(2, "regen", true);

            OnUpdateTimeCanBeRegen = new OnUpdateStateEvent(UpdateTimeCanBeRegen);
        }
        else
        {
            skeletonAnimation.state.SetAnimation(2, "regen_die", false);

            OnUpdateTimeCanBeRegen      = null;
            levelToRegen                = -1;
        }
    }

    /// <summary>
    /// Once 9 s of frame time has passed, the S_Regen slot gains one level from its current level
    /// rather than jumping to levelToRegen. This needs the target to be 2 or 3 and the slot to
    /// exist and be activated. The countdown then ends in every case.
    /// </summary>
    private void UpdateTimeCanBeRegen()
    {
        if(currentCanBeRegen < TIME_CAN_BE_REGEN)
        {
            currentCanBeRegen += Time.deltaTime;
        }
        else
        {
            if(levelToRegen > 1 && levelToRegen <= 3) //on s'assure que le level a regen est correct, sinon on ne fait l'operation
            {
                int indexSlot = playerData.GetSlotIndexByType(TypePowerUp.S_Regen);
                if(indexSlot != -1)
                {
                    PowerUpData powerUpData = playerData.GetPowerUpInSlot(indexSlot);
                    if(powerUpData.isActivated)
                    {
                        //Regen
                        playerData.UpdatePowerUpSlotLevel(indexSlot, powerUpData.level + 1);

                        // Example: a shield at 1 with target 2 returns to 2; if the new level
                        // equals the cap of 3, the UI shows max.
                        bool isMax = VerifyIfLevelEqualMaxLevel(powerUpData.level, powerUpData.type);

                        playerUI.UpdatePowerUpSlotLevel(indexSlot, GetAnimationNameFromProperties(true, powerUpData.level), isMax);

                        EnableShield(powerUpData);
                        levelToRegen    = -1;
                    }
                    else
                    {
                        Debug.LogError("[UpdateTimeCanBeRegen] Rengen sur un power up REGEN non actif");
                    }
                }
                else
                {
                    Debug.LogError("[UpdateTimeCanBeRegen] Rengen pas possible pour car pas de power up REGEN");
                }
            }
            else
            {
                Debug.LogError("[UpdateTimeCanBeRegen] Rengen pas possible pour car pas de power up regen : " + levelToRegen);
            }

            EnableCanBeRegen(false);
        }
    }
    #endregion shield

    #region passif
    private void EnableAttackPassif(PowerUpData powerUpData)
    {
        switch(powerUpData.type)
        {
            // A_Mirror takes no level; the other three pass the slot level.
            case TypePowerUp.A_Range    : playerAttack.SetRangeBullet(powerUpData.level); break;
            case TypePowerUp.A_Mirror   : playerAttack.SetMirrorBullet(); break;
            case TypePowerUp.A_Speed    : playerAttack.SetBulletSpeed(powerUpData.level); break;
            case TypePowerUp.A_Gust     : playerAttack.SetNbrGustBullet(powerUpData.level); break;
        }
    }

    private void DisableAttackPassif(PowerUpData powerUpData)
    {
        switch(powerUpData.type)
        {
            case TypePowerUp.A_Range    : playerAttack.ResetNbrRangeBullet(); break;
            case TypePowerUp.A_Mirror   : playerAttack.ResetMirrorBullet(); break;
            case TypePowerUp.A_Speed    : playerAttack.ResetBulletSpeed(); break;
            case TypePowerUp.A_Gust     : playerAttack.ResetNbrGustBullet(); break;
        }
    }

    private void EnableGlidePassif(PowerUpData powerUpData)
    {
        switch(powerUpData.type)
        {
            case TypePowerUp.G_TimeIncrease : playerPhysics.UpdateTimeCanGlide(powerUpData.level); break;
        }
    }

    private void DisableGlidePassif(PowerUpData powerUpData)
    {
        switch(powerUpData.type)
        {
            case TypePowerUp.G_TimeIncrease : playerPhysics.ResetTimeGlide(); break;
        }
    }

    /// <summary>
    /// M_Quick applies its level both to the view's move effect and to the maximum velocity.
    /// Disabling resets both, passing level 1 to the effect.
    /// </summary>
    private void EnableMove(PowerUpData powerUpData)
    {
        switch(powerUpData.type)
        {
            case TypePowerUp.M_Quick : 
            playerView.EnableMoveffect(true, powerUpData.level);
            playerPhysics.UpdateMaxVelocity(powerUpData.level);
            break;
        }
    }

    private void DisableMovePassif(PowerUpData powerUpData)
    {
        switch(powerUpData.type)
        {
            case TypePowerUp.M_Quick : 
            playerView.EnableMoveffect(false, 1);
            playerPhysics.ResetMaxVelocity();
            break;
        }
    }
    #endregion passif

    #region invincibility
    /// <summary>
    /// Every call resets the current type, shows or hides the effect and forgets the processed
    /// objects, so calling it with false ends invincibility.
    /// </summary>
    public void ProcessInvincibily(bool enable, TypePowerUp type = TypePowerUp.NONE)
    {
        typeInvincibility  = TypePowerUp.NONE;

        invincibiltyGo.SetActive(enable);
        alreadyProcessedInvincibility.Clear();

        if(enable)
        {
            // Durations go to playerData.timeInvincible: 20 for the consumables, 10 for the
            // S_SendBack shield, and 1 with the plain skin for any other type.
            float   timeInvincible = 1;
            TypePowerUp simpleTupe = type;
            string  skin = "invincibility";

            switch(type)
            {
                case TypePowerUp.C_Invincibility :
                timeInvincible  = 20;
                break;

                case TypePowerUp.C_Invincibility_Hurt :
                skin            = "hurt";
                timeInvincible  = 20;
                break;

                case TypePowerUp.C_Invincibility_SendBack :
                skin            = "sendback";
                timeInvincible  = 20;
                break;

                case TypePowerUp.S_SendBack :
                skin            = "sendback";
                timeInvincible  = 10;
                // Stored as C_Invincibility_SendBack so ProcessInvincibilityHurtEffect treats both
                // kinds alike; PlayerManager still receives the original type.
                simpleTupe      = TypePowerUp.C_Invincibility_SendBack;
                break;
            }

            typeInvincibility = simpleTupe;
            playerManager.EnableInvincibility(type);

            playerData.timeInvincible  = timeInvincible;

            SkeletonAnimation   skeletonAnimation   = invincibiltyGo.GetComponent<SkeletonAnimation>();
            // The alpha is restored to 1 because SetAlphaInvincibility may have faded a previous
            // effect.
            skeletonAnimation.skeleton.a = 1;
            skeletonAnimation.skeleton.SetSkin(skin);
            skeletonAnimation.skeleton.SetToSetupPose();
            skeletonAnimation.state.SetAnimation(0, "idle", true);
        }
    }

    /// <summary>
    /// Send-back fires eight projectiles at 45° steps, with diagonals given as (±0.5, ±0.5), once
    /// per object per invincibility. Hurt deals an ordinary enemy damage equal to its current life
    /// on every contact, and a boss 5 only on its first contact. Other types do nothing.
    /// </summary>
    public void ProcessInvincibilityHurtEffect(GameObject go)
    {
        switch(typeInvincibility)
        {
            case TypePowerUp.C_Invincibility_SendBack :
            if(!alreadyProcessedInvincibility.Contains(go))
            {
                alreadyProcessedInvincibility.Add(go);

                Vector3     dir     = Vector3.zero;

                //droite
                dir             = Vector2.right;
                playerAttack.CreateDirectionnalAttackProjectile(dir);

                dir.x           = 0.5f;
                dir.y           = 0.5f;
                playerAttack.CreateDirectionnalAttackProjectile(dir);

                //haut
                dir             = Vector2.up;
                playerAttack.CreateDirectionnalAttackProjectile(dir);

                dir.x           = -0.5f;
                dir.y           = 0.5f;
                playerAttack.CreateDirectionnalAttackProjectile(dir);

                //gauche
                dir             = Vector2.left;
                playerAttack.CreateDirectionnalAttackProjectile(dir);

                dir.x           = -0.5f;
                dir.y           = -0.5f;
                playerAttack.CreateDirectionnalAttackProjectile(dir);

                //bas
                dir             = Vector2.down;
                playerAttack.CreateDirectionnalAttackProjectile(dir);

                dir.x           = 0.5f;
                dir.y           = -0.5f;
                playerAttack.CreateDirectionnalAttackProjectile(dir);
            }
            break;

            case TypePowerUp.C_Invincibility_Hurt :
                Enemy           enemy       = HelperGO.SearchComponentOnParentAndOnGOAndChilds<Enemy>(go);
                if(enemy != null)
                {
                    if(enemy is Boss)
                    {
                        if(!alreadyProcessedInvincibility.Contains(go))
                        {
                            enemy.OnEnemyIsHurt(5, true);
                            alreadyProcessedInvincibility.Add(go);
                        }
                    }
                    else
                    {
                        enemy.OnEnemyIsHurt(enemy.life, true);
                    }
                }
            break;
        }
    }

    /// <summary>
    /// Sets the invincibility skeleton's alpha; ProcessInvincibily sets it back to 1 on enable.
    /// </summary>
    public void SetAlphaInvincibility(float value)
    {
        SkeletonAnimation   skeletonAnimation   = invincibiltyGo.GetComponent<SkeletonAnimation>();

        skeletonAnimation.skeleton.a = value;
    }

    /// <summary>
    /// The type is cleared only by ProcessInvincibily, so this stays true until that method is
    /// called again.
    /// </summary>
    public bool ThereIsInvincibilityActivated()
    {
        return typeInvincibility != TypePowerUp.NONE;
    }

    public TypePowerUp GetInvincibilityType()
    {
        return typeInvincibility;
    }
    #endregion invincibility

    #region die
    public void ResolvePowerUpWhenDie()
    {
    }
    #endregion die
    #region power

    /// <summary>
    /// Determines whether this instance can take this power up the specified powerUpObject.
    /// </summary>
    /// <returns><c>true</c> if this instance can take this power up the specified powerUpObject; otherwise, <c>false</c>.</returns>
    /// <param name="powerUpObject">Power up object.</param>
    public bool CanTakeThisPowerUp(GameObject powerUpObject, ref string nameStep, ref bool isInventory)
    {
        // Fills nameStep with the loot's type name and isInventory with its flag, then decides
        // from the type alone.
        LootPowerUp lootPowerUp  = HelperGO.SearchComponentOnParentAndOnGO<LootPowerUp>(powerUpObject);
        nameStep        = lootPowerUp.powerUpType.ToString();
        isInventory     = lootPowerUp.isInventory;
        return CanTakeThisPowerUp(lootPowerUp.powerUpType);
    }

    /// <summary>
    /// Determines whether this instance can take this power up the specified powerUpObject.
    /// </summary>
    /// <returns><c>true</c> if this instance can take this power up the specified powerUpObject; otherwise, <c>false</c>.</returns>
    /// <param name="typePowerUp">Type power up.</param>
    public bool CanTakeThisPowerUp(TypePowerUp typePowerUp)
    {
        // A held non-consumable is accepted only while below its cap and needs no free slot,
        // because it stacks; e.g. A_Range at 4 of 5 is accepted, and M_Quick at 3 of 3 is refused.
        // A held non-cumulable type has cap 1, so a second one is refused. Consumables and types
        // not yet held need a free slot.
        if(!IsConsumableType(typePowerUp))
        {
            //we test if there is already a powerUpSameFamily
            int     slotIndexSameFamily     = playerData.ThereIsSlotWithSamePowerType(typePowerUp);

            if(slotIndexSameFamily != -1)
            {
                //on compare le niveau maximum qu'on peut atteindre pour ce type de power up avec le level actuel pour avoir
                //le type autorise ou non
                if(GetNumberCumulMaxByType(typePowerUp) > playerData.GetSlotLevel(slotIndexSameFamily))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        //sinon, comme un power up autre ou du meme type n'est pas present on test s'il y a une place de disponible
        return playerData.ThereIsSlotPowerUpAvailable();
    }
    #endregion power

    #region static
    /// <summary>
    /// Determines whether this instance is same family the specified powerUpType1 powerUpType2.
    /// </summary>
    /// <returns><c>true</c> if this instance is same family the specified powerUpType1 powerUpType2; otherwise, <c>false</c>.</returns>
    /// <param name="powerUpType1">Power up type1.</param>
    /// <param name="powerUpType2">Power up type2.</param>
    public static bool IsSameFamily(TypePowerUp powerUpType1, TypePowerUp powerUpType2)
    {
        // Compares the text before the first underscore, so AT_Laser and AT_Wave match, while
        // A_Range and AT_Laser do not.
        return GetPrefixPowerType(powerUpType1) == GetPrefixPowerType(powerUpType2);
    }

    public static bool IsConsumableType(TypePowerUp powerUpType)
    {
        return powerUpType.ToString().StartsWith("C_");
    }

    /// <summary>
    /// A plain text prefix test: "A" matches both A_Range and AT_Laser, while "A_" matches only
    /// A_Range.
    /// </summary>
    public static bool IsFamilyTypeByPrefix(TypePowerUp powerUpType, string prefix)
    {
        return powerUpType.ToString().StartsWith(prefix);
    }

    /// <summary>
    /// The AT, G and S kinds EnableActifType can run. G_TimeIncrease shares the G prefix but is
    /// passive.
    /// </summary>
    public static bool IsActifType(TypePowerUp powerUpType)
    {
        switch(powerUpType)
        {
            case TypePowerUp.AT_Shuriken :
            case TypePowerUp.AT_Wave :
            case TypePowerUp.AT_Laser :
            case TypePowerUp.G_FallAndBlastWhenContact_Normal :
            case TypePowerUp.G_FallAndBlastWhenContact_Poison :
            case TypePowerUp.G_FallAndBlastWhenContact_Stun :
            case TypePowerUp.G_FallAndBlastWhenContact_Chicken :
            case TypePowerUp.G_FallAndBlastWhenContact_SlowDown :
            case TypePowerUp.G_OnPlace_Normal :
            case TypePowerUp.G_OnPlace_Poison :
            case TypePowerUp.G_OnPlace_Stun :
            case TypePowerUp.G_OnPlace_Chicken :
            case TypePowerUp.G_OnPlace_SlowDown :
            case TypePowerUp.S_Normal :
            case TypePowerUp.S_Regen :
            case TypePowerUp.S_SendBack :
            case TypePowerUp.S_Blast_Normal :
            case TypePowerUp.S_Blast_Poison :
            case TypePowerUp.S_Blast_Stun :
            case TypePowerUp.S_Blast_Chicken :
            case TypePowerUp.S_Blast_SlowDown :
            return true;
        }

        return false;
    }

    /// <summary>
    /// Passive kinds. The PO types are listed here, although the passive prefix switches handle
    /// only M, G and A.
    /// </summary>
    public static bool IsPassifType(TypePowerUp powerUpType)
    {
        switch(powerUpType)
        {
            case TypePowerUp.A_Range :
            case TypePowerUp.A_Speed :
            case TypePowerUp.A_Mirror :
            case TypePowerUp.A_Gust :

            case TypePowerUp.M_Quick :

            case TypePowerUp.PO_PapyVentillo :
            case TypePowerUp.PO_Compass :

            case TypePowerUp.G_TimeIncrease :
            return true;
        }

        return false;
    }

    /// <summary>
    /// Cumulable means the cap is above 1; AT_, C_ and A_Mirror types are not.
    /// </summary>
    public static bool IsCumulableType(TypePowerUp powerUpType)
    {
        return GetNumberCumulMaxByType(powerUpType) > 1;
    }

    /// <summary>
    /// Below the cap the level is returned unchanged with isMax false. At or above the cap, the cap
    /// is returned with isMax true, so 5 of 5 also reports max.
    /// </summary>
    public static int VerifyIfLevelExceedMaxLevel(int level, TypePowerUp powerUpType, ref bool isMax)
    {
        int     maxLevel    = GetNumberCumulMaxByType(powerUpType);

        if(level < maxLevel)
        {
            isMax = false;
            return level;
        }
        else
        {
            isMax = true;
            return maxLevel;
        }
    }

    /// <summary>
    /// Exact equality; callers use it after a level has moved by one.
    /// </summary>
    public static bool VerifyIfLevelEqualMaxLevel(int level, TypePowerUp powerUpType)
    {
        return level == GetNumberCumulMaxByType(powerUpType);
    }

    /// <summary>
    /// 5 for range, glide time and every glide bomber; 3 for speed, gust, quick and every shield; 1
    /// for anything else.
    /// </summary>
    public static int GetNumberCumulMaxByType(TypePowerUp powerUpType)
    {
        switch(powerUpType)
        {
            case TypePowerUp.A_Range :
            case TypePowerUp.G_TimeIncrease :

            //blast
            case TypePowerUp.G_FallAndBlastWhenContact_Normal :
            case TypePowerUp.G_FallAndBlastWhenContact_Poison :
            case TypePowerUp.G_FallAndBlastWhenContact_Stun :
            case TypePowerUp.G_FallAndBlastWhenContact_Chicken :
            case TypePowerUp.G_FallAndBlastWhenContact_SlowDown :

            case TypePowerUp.G_OnPlace_Normal :
            case TypePowerUp.G_OnPlace_Poison :
            case TypePowerUp.G_OnPlace_Stun :
            case TypePowerUp.G_OnPlace_Chicken :
            case TypePowerUp.G_OnPlace_SlowDown :
            return 5;
            case TypePowerUp.A_Speed :
            case TypePowerUp.A_Gust :
            case TypePowerUp.M_Quick :

            case TypePowerUp.S_Normal :
            case TypePowerUp.S_Regen :
            case TypePowerUp.S_SendBack :

            case TypePowerUp.S_Blast_Normal :
            case TypePowerUp.S_Blast_Poison :
            case TypePowerUp.S_Blast_Stun :
            case TypePowerUp.S_Blast_Chicken :
            case TypePowerUp.S_Blast_SlowDown :
            return 3;

            default : return 1;
        }
    }

    /// <summary>
    /// Gets the number cost type.
    /// </summary>
    /// <returns>The number cost type.</returns>
    /// <param name="powerUpType">Power up type.</param>
    public static int GetNumberCostByType(TypePowerUp powerUpType)
    {
        // Costs come in tiers of 20, 15, 10 and 5. Any type not listed, such as the PO types or
        // NONE, logs an error and costs 1.
        switch(powerUpType)
        {
            //attack
            case TypePowerUp.AT_Shuriken :
            case TypePowerUp.AT_Wave :
            case TypePowerUp.AT_Laser :

            //invicibility
            case TypePowerUp.C_Invincibility_Hurt :

            //special shield
            case TypePowerUp.S_Regen :
            case TypePowerUp.S_SendBack :
            case TypePowerUp.C_Invincibility_SendBack :
            return 20;

            //blast chicken
            case TypePowerUp.C_Blast_Chicken :
            case TypePowerUp.G_FallAndBlastWhenContact_Chicken :
            case TypePowerUp.G_OnPlace_Chicken :
            case TypePowerUp.S_Blast_Chicken :
            return 15;

            case TypePowerUp.C_Blast_Poison :
            case TypePowerUp.C_Blast_Stun :
            case TypePowerUp.C_Blast_SlowDown :

            case TypePowerUp.C_Invincibility :

            //glide
            case TypePowerUp.A_Mirror :
            case TypePowerUp.G_FallAndBlastWhenContact_Normal :
            case TypePowerUp.G_FallAndBlastWhenContact_Poison :
            case TypePowerUp.G_FallAndBlastWhenContact_Stun :
            case TypePowerUp.G_FallAndBlastWhenContact_SlowDown :

            case TypePowerUp.G_OnPlace_Normal :
            case TypePowerUp.G_OnPlace_Poison :
            case TypePowerUp.G_OnPlace_Stun :
            case TypePowerUp.G_OnPlace_SlowDown :


            //shield
            case TypePowerUp.S_Blast_Normal :
            case TypePowerUp.S_Blast_Poison :
            case TypePowerUp.S_Blast_Stun :
            case TypePowerUp.S_Blast_SlowDown :
            return 10;

            case TypePowerUp.A_Range :
            case TypePowerUp.A_Speed :
            case TypePowerUp.A_Gust :

            //consumable
            case TypePowerUp.C_Energy :
            case TypePowerUp.C_Blast_Normal :

            case TypePowerUp.G_TimeIncrease :
            case TypePowerUp.M_Quick :
            case TypePowerUp.S_Normal :
            return 5;
        }

        Debug.LogError("Cost is not defined for : " + powerUpType);
        return 1;
    }

    /// <summary>
    /// Removes only "S_"; EnableShield uses it, lowercased, as the shield skin name.
    /// </summary>
    public static string GetPowerTypeWithoutFamily(TypePowerUp powerUpType)
    {
        return powerUpType.ToString().Replace("S_", string.Empty);
    }

    /// <summary>
    /// The text before the first underscore, or the whole name when there is none ("NONE").
    /// </summary>
    public static string GetPrefixPowerType(TypePowerUp powerUpType)
    {
        string[] allMember  = powerUpType.ToString().Split('_');
        return allMember[0];
    }

    /// <summary>
    /// The text after the last underscore, e.g. S_Regen gives "Regen" and NONE gives "NONE".
    /// </summary>
    public static string GetSuffixPowerType(TypePowerUp powerUpType)
    {
        string[] allMember  = powerUpType.ToString().Split('_');

        if(allMember.Length > 0)
        {
            return allMember[allMember.Length - 1];
        }
        else
        {
            return allMember[0];
        }
    }

    /// <summary>
    /// Creates the blast.
    /// </summary>
    /// <returns>The blast.</returns>
    /// <param name="prefabBlast">Prefab blast.</param>
    /// <param name="position">Position.</param>
    /// <param name="OnUpdateState">Call back for the blast state.</param>
    public static GameObject CreateBlast(TypeBlast typeBlast, GameObject prefabBlast, Vector3 position, float size, OnUpdatePlayerStateEvent OnUpdateState, int nbrHurt = 2, Transform parent = null)
    {
        // The prefab needs a Blast component on its root. The local scale is multiplied by size
        // after parenting, and nbrHurt goes to InitBlast.
        GameObject clone    = GameObject.Instantiate(prefabBlast);

        Blast      blast    = clone.GetComponent<Blast>();

        if(parent != null)
        {
            clone.transform.SetParent(parent);
        }

        clone.transform.position   = position;

        blast.InitBlast(typeBlast, nbrHurt);
        blast.OnUpdateState = OnUpdateState;

        blast.transform.localScale *= size;

        return clone;
    }

    /// <summary>
    /// Inits the power up go.
    /// </summary>
    /// <param name="lootPowerUp">Loot power up.</param>
    /// <param name="powerUp">Power up.</param>
    /// <param name="isRemoveState">If set to <c>true</c> is remove state.</param>
    public static LootPowerUp InitPowerUpGo(GameObject lootPowerUp, PowerUpData powerUp, bool isRemoveState = false)
    {
        // Copies type and level onto the loot script, which may sit on the object or its parent.
        // CreatePowerUpLoot passes isRemoveState true.
        LootPowerUp lootPowerUpScript   = HelperGO.SearchComponentOnParentAndOnGO<LootPowerUp>(lootPowerUp);
        lootPowerUpScript.SetPowerUpType(powerUp.type);
        lootPowerUpScript.SetLevel(IsCumulableType(powerUp.type),powerUp.level);

        if(isRemoveState)
        {
            lootPowerUpScript.SetLaunchSoundAppear(false);
            lootPowerUpScript.EnableRemove(true);
        }

        return lootPowerUpScript;
    }

    /// <summary>
    /// Example: (true, 3) gives "level3"; any level with false gives "no_level".
    /// </summary>
    public static string GetAnimationNameFromProperties(bool isCumulableType, int level)
    {
        return (isCumulableType ? "level" + level : "no_level");
    }

    /// <summary>
    /// Gets the type power up from string.
    /// </summary>
    /// <returns>The type power up from string.</returns>
    /// <param name="namePowerUp">Name power up.</param>
    public static TypePowerUp GetTypePowerUpFromString(string namePowerUp)
    {
        // Unknown or null names return NONE instead of throwing. Matching is case-sensitive, so
        // "s_regen" also returns NONE, while a numeric string parses to that value.
        TypePowerUp ret = TypePowerUp.NONE;

        try
        {
            return (TypePowerUp) System.Enum.Parse(typeof(TypePowerUp), namePowerUp);
        }
        catch
        {
            return ret;
        }
    }
    #endregion static
}
