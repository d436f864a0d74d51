/*
 * Holds one player's run state (energy, floor, kill and loot counters, invincibility timing) and a
 * three-slot power-up table, and pushes each change to the PlayerUI, PlayerView and PlayerAttack
 * references it is given. SetPlayerUI, SetPlayerAttack and SetGlobalData have to run before Reset
 * or any energy or power method, because those methods use the references without null checks.
 * Reset redraws the current floor's jump and plant UI from the shared PlayersGlobalData per-floor
 * values, then rebuilds energy, then creates the slots if they are missing. Slot entries are
 * mutable PowerUpData objects that stay in place: emptying a slot resets its fields rather than
 * removing its key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerData : MonoBehaviour
{
    private PlayersGlobalData playersGlobalData;
    private PlayerAttack playerAttack;
    private PlayerUI playerUI;
    private PlayerView playerView;

    public int nbrPlaneAvailable;
    public const int NBR_MAX_REBIRTH = 3;
    public const int NBR_MAX_PLANE_AVAILABLE = 1;
    public int currentFloor = 1;
    public int currentBaseEnergy = 3;
    public int currentEnergy = 3;
    public int currentEnergySlot = 0;
    public int currentEnemyKilled = 0;
    public int currentPieceOfLifeLooted = 0;
    public int currentCoinLooted = 0;
    public int currentNbrBuying = 0;
    /// <summary>
    /// Restored to NBR_MAX_REBIRTH by Reset.
    /// </summary>
    public int nbrRebirthRemain = 3;
    public float currentTimeElapsedBeforeCanBeHurted;
    /// <summary>
    /// Starts at TIME_ORIGINAL_INVINCIBILITY, and ResetInvincibilityTime restores it to that value.
    /// </summary>
    public float timeInvincible = PlayerData.TIME_ORIGINAL_INVINCIBILITY;
    public int currentShield = 0;

    public const int TIME_ORIGINAL_INVINCIBILITY = 2;
    public const int TIME_INVINCIBILITY = 20;
    public const int TIME_INVINCIBILITY_HURT = 20;
    public const int TIME_INVINCIBILITY_SENDBACK = 20;
    public const int TIME_INVINCIBILITY_SENDBACK_SHIELD = 10;
    /// <summary>
    /// Keys 0, 1 and 2 once InitPowerUpSlots has run, and null before that. Most methods here index
    /// it directly and throw if it is still null; only RemovePowerUp and GetPowerUpInSlot check for
    /// null first.
    /// </summary>
    private Dictionary<int, PowerUpData> slotsPowerUp;

    public void SetPlayerUI(PlayerUI playerUI)
    {
        this.playerUI = playerUI;
    }

    public PlayerView GetPlayerView()
    {
        return playerView;
    }

    public void SetPlayerAttack(PlayerAttack playerAttack, PlayerView playerView)
    {
        this.playerAttack = playerAttack;
        this.playerView = playerView;
    }

    public void SetGlobalData(PlayersGlobalData playersGlobalData)
    {
        this.playersGlobalData = playersGlobalData;
    }

    /// <summary>
    /// The bonus slot count is stored first because SetEnergy clamps against base plus bonus slots.
    /// For example, with base 3, nbrSlot 2 and nbrEnergy 9, there are 5 slots and energy is 5; the
    /// UI slots are then rebuilt for that count and refilled.
    /// </summary>
    public void ResetEnergyData(int nbrSlot, int nbrEnergy)
    {
        currentEnergySlot = nbrSlot;
        SetEnergy(nbrEnergy);
        playerUI.ResetSlotFromNbrCurrentSlot(GetCurrentNbrSlot());
        playerUI.UpdateEnergyUI(currentEnergy);
    }

    /// <summary>
    /// Only the upper bound is enforced here; a negative nbrEnergy is stored as is.
    /// </summary>
    private void SetEnergy(int nbrEnergy)
    {
        if(nbrEnergy <= GetCurrentNbrSlot())
        {
            currentEnergy = nbrEnergy;
        } else
        {
            currentEnergy = GetCurrentNbrSlot();
        }
    }

    /// <summary>
    /// Usable energy capacity, for example 3 base plus 2 bonus gives 5.
    /// </summary>
    int GetCurrentNbrSlot()
    {
        return currentBaseEnergy + currentEnergySlot;
    }

    /// <summary>
    /// Base plus the seven bonus slots that UpdatePowerUpSlotEnergy allows at most.
    /// </summary>
    int GetMaxNbrSlot()
    {
        return currentBaseEnergy + 7;
    }

    /// <summary>
    /// A gain that would pass capacity is dropped whole rather than clamped: at 4 of 5, an amount
    /// of +2 leaves energy at 4, yet the loot effect still plays because that check is separate.
    /// Losses stop at zero, and the returned flag tells the caller that energy has run out.
    /// </summary>
    public bool UpdateEnergyData(int amount, bool playAnim = true)
    {
        if (currentEnergy + amount <= GetCurrentNbrSlot())
        {
            currentEnergy = Mathf.Max(0, currentEnergy + amount);
        }
        
        if(amount > 0)
        {
            playerView.CreateLootEffect(TypeReward.LootEnergy);
        }

        // Read after the update, so a call with amount 0 while already at zero also returns true.
        bool isDead = currentEnergy == 0;
        playerUI.UpdateEnergyUI(currentEnergy);
        return isDead;
    }

    public bool IsFullEnergy()
    {
        return currentEnergy == GetCurrentNbrSlot();
    }

    //Permet d'augmenter le nombre de slot max, lors de la collecte d'un item "Renouvellement" ou autre
    public void UpdatePowerUpSlotEnergy()
    {
        // Bonus slots stop at seven. The new slot's UI index is base plus the old bonus count:
        // with base 3 and 0 bonus slots, index 3, the fourth slot, is added. currentEnergy is not
        // raised, so the extra capacity starts unfilled.
        if(currentEnergySlot < 7)
        {
            currentEnergySlot = currentEnergySlot + 1;
            Debug.Log("New slot energy : " + currentEnergySlot);
            playerUI.AddEnergySlot(currentBaseEnergy + (currentEnergySlot - 1));
            playerUI.UpdateEnergyUI(currentEnergy);
        }
    }

    /// <summary>
    /// Mise à jour de l'affichage de l'ui du saut
    /// </summary>
    /// <param name="nbrFloors"></param>
    public void SetPowerJumpData(int nbrFloors)
    {
        currentFloor = nbrFloors;
        // The UI receives the stored per-floor value minus one, so a stored 3 passes 2. A floor
        // with no entry passes 0.
        if (playersGlobalData.playerfloorsPowerJumpData.ContainsKey(currentFloor))
        {
            playerUI.SetNbrPowerJumpSlotEnable(playersGlobalData.playerfloorsPowerJumpData[currentFloor] - 1,true);
        }
        else
        {
            playerUI.SetNbrPowerJumpSlotEnable(0, true);
        }
    }


    public void UpPowerJumpData(int currentFloor, bool isPlayerConcentrate)
    {
        // Refreshes only when the floor given is the one this player is on. Unlike
        // SetPowerJumpData, it indexes without ContainsKey, so the floor must already have an
        // entry. The slots show as enabled only while the player is not concentrating.
        if (currentFloor == this.currentFloor)
        {
            playerUI.SetNbrPowerJumpSlotEnable(playersGlobalData.playerfloorsPowerJumpData[currentFloor] - 1, !isPlayerConcentrate);
        }
    }

    /// <summary>
    /// Mise ajour de l'affichage de l'ui des attaques spéciales
    /// </summary>
    /// <param name="nbrFloors"></param>
    public void SetPowerPlantData(int nbrFloors)
    {
        currentFloor = nbrFloors;
        // Same pattern as SetPowerJumpData, but reading the plant values and updating the plant
        // UI.
        if (playersGlobalData.playerfloorsPowerPlantData.ContainsKey(currentFloor))
        {
            playerUI.SetNbrPowerPlantSlotEnable(playersGlobalData.playerfloorsPowerPlantData[currentFloor] - 1, true);
        }
        else
        {
            playerUI.SetNbrPowerPlantSlotEnable(0, true);
        }
    }


    public void UpPowerPlantData(int currentFloor, bool isPlayerConcentrate)
    {
        // Same floor check and same direct indexing as UpPowerJumpData, applied to the plant data.
        if (currentFloor == this.currentFloor)
        {
            playerUI.SetNbrPowerPlantSlotEnable(playersGlobalData.playerfloorsPowerPlantData[currentFloor] - 1, !isPlayerConcentrate);
        }
    }

    /// <summary>
    /// mise à jour de l'affichage de l'ui des attaques spéciales
    /// </summary>
    /// <param name="currentPowerAttack"></param>
    public void SetPowerAttackData(int currentPowerAttack)
    {
        // The display is set first, then PlayerAttack's attack data is reset.
        playerUI.SetNbrPowerAttackSlotEnable(currentPowerAttack,true);
        playerAttack.ResetAllAttackData();
    }

    public void UpdatePowerAttackData(int amount, bool isPlayerConcentrate)
    {

        // The UI count comes from PlayersGlobalData.currentPowerAttack, not from amount. amount is
        // only used to decide whether to play the loss effect and is passed on to
        // UpdateBulletHitCrossing.
        if (amount < 0)
        {
            playerAttack.CreatePowerAttackLoose("powerattack");
        }

        playerUI.SetNbrPowerAttackSlotEnable(playersGlobalData.currentPowerAttack, !isPlayerConcentrate);
        playerAttack.UpdateBulletHitCrossing(amount);

    }


    //Gestion des slots de power up

    public void CleanPowerUpDico()
    {
        // Empties each slot in place by resetting type and level. isActivated is left untouched,
        // unlike in RemovePowerUp. Only values change, not keys, so changing entries while
        // enumerating does not throw.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            PowerUpData powerUpData2 = slotsPowerUp[currentIndex];
            powerUpData2.type = TypePowerUp.NONE;
            powerUpData2.level = 0;
        }
    }

    /// <summary>
    /// Returns the live dictionary, so any edit a caller makes changes this player's slots.
    /// </summary>
    public Dictionary<int, PowerUpData> GetPowerUpDico()
    {
        return slotsPowerUp;
    }

    /// <summary>
    /// Reset calls this each time; existing slots and their contents are kept, and CleanPowerUpDico
    /// is what empties them.
    /// </summary>
    public void InitPowerUpSlots()
    {
        if (slotsPowerUp == null)
        {
            slotsPowerUp = new Dictionary<int, PowerUpData>() { { 0, new PowerUpData() },
            { 1, new PowerUpData() },
            { 2, new PowerUpData() } };
        }
    }

    //Regarde s'il y a un slot dispo pour prendre un power up (slot vide)
    public bool ThereIsSlotPowerUpAvailable()
    {
        // A slot counts as free when its level is 0, whatever its type.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            PowerUpData powerUpDataTemp = slotsPowerUp[currentIndex];
            if (powerUpDataTemp.level == 0)
            {
                return true;
            }
        }
        return false;
    }
    #region -- MANAGE POWER DATA --

    public bool ThereIsPowerUpInSlot(int indexSlot)
    {
        if (slotsPowerUp[indexSlot].level != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Permet de regarder s'il y a le même power up dans les slots
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int ThereIsSlotWithSamePowerType(TypePowerUp type)
    {
        // Returns the first matching key in enumeration order, or -1 when none matches.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            if (slotsPowerUp[currentIndex].type == type)
            {
                return currentIndex;
            }
        }
        return -1;
    }

    /// <summary>
    /// Permet d'obtenir le premier slot disponible 
    /// </summary>
    /// <returns></returns>
    public int GetFirstSlotAvailable()
    {
        // Uses the same level-0 test as ThereIsSlotPowerUpAvailable, so one call both checks for
        // room and gives the index to fill.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            PowerUpData powerUpDataTemp = slotsPowerUp[currentIndex];
            if (powerUpDataTemp.level == 0)
            {
                return currentIndex;
            }
        }

        return -1;
    }

    /// <summary>
    /// Permet de reset le power up du slot en question. Type = none et level = 0
    /// </summary>
    public PowerUpData RemovePowerUp(int index)
    {
        // The slot's values are copied into a fresh object before clearing, because the stored
        // object is reused. For a missing index, a null table or a slot already of type NONE, the
        // caller gets a new default PowerUpData. Here emptiness is judged by type, not level.
        PowerUpData powerUpOut = new PowerUpData();
        if (slotsPowerUp != null && slotsPowerUp.ContainsKey(index))
        {
            if (slotsPowerUp[index].type != TypePowerUp.NONE)
            {
                powerUpOut.type = slotsPowerUp[index].type;
                powerUpOut.level = slotsPowerUp[index].level;
                powerUpOut.isActivated = slotsPowerUp[index].isActivated;
                slotsPowerUp[index].type = TypePowerUp.NONE;
                slotsPowerUp[index].level = 0;
                slotsPowerUp[index].isActivated = false;
            }
        }
        return powerUpOut;

    }

    public void UpdatePowerUpSlot(int index, TypePowerUp type, int level)
    {
        // Each setter checks the key again; an unknown index is ignored without error.
        if (slotsPowerUp.ContainsKey(index))
        {
            UpdatePowerUpSlotType(index, type);
            UpdatePowerUpSlotLevel(index, level);
        }
    }

    public void UpdatePowerUpSlotType(int index, TypePowerUp type)
    {
        if (slotsPowerUp.ContainsKey(index))
        {
            slotsPowerUp[index].type = type;
        }
    }

    public void UpdatePowerUpSlotLevel(int index, int level)
    {
        if (slotsPowerUp.ContainsKey(index))
        {
            slotsPowerUp[index].level = level;
        }
    }

    public void UpdatePowerUpSlotActivated(int index, bool isActivated)
    {
        if (slotsPowerUp.ContainsKey(index))
        {
            slotsPowerUp[index].isActivated = isActivated;
        }
    }

    public PowerUpData GetPowerUpInSlot(int indexSlot)
    {
        // Returns the stored object itself, so changes made through it write into the slot.
        // Returns null when the table or key is missing.
        if (slotsPowerUp != null && slotsPowerUp.ContainsKey(indexSlot))
        {
            return slotsPowerUp[indexSlot];
        }
        return null;
    }

    /// <summary>
    /// Permet de récupérer le niveau du power up dans un slot
    /// </summary>
    /// <param name="index">Index correspond à notre index d'encapsulation des slots</param>
    /// <returns></returns>
    public int GetSlotLevel(int index)
    {
        // -1 marks an unknown index, kept apart from an empty slot's level 0.
        if (slotsPowerUp.ContainsKey(index))
        {
            return slotsPowerUp[index].level;
        }

        return -1;
    }

    /// <summary>
    /// type du power en fct de l'index du slot
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public TypePowerUp GetSlotPowerType(int index)
    {
        if (slotsPowerUp.ContainsKey(index))
        {
            return slotsPowerUp[index].type;
        }
        return TypePowerUp.NONE;
    }

    /// <summary>
    /// Vérifier si un slot est de même famille, et du même type
    /// </summary>
    /// <param name="index">index du slot source</param>
    /// <returns></returns>
    public int ThereIsAnotherSlotSameFamilyActivated(int index)
    {
        int indexOutput = -1;
        // Looks for another slot whose type is in the same family as the slot at index, is an
        // active type and is currently activated. The first match in enumeration order wins.
        // Reading slotsPowerUp[index] throws KeyNotFoundException when index is not a key.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            if (currentIndex != index && PlayerPowerUp.IsSameFamily(slotsPowerUp[index].type, slotsPowerUp[currentIndex].type)
                && PlayerPowerUp.IsActifType(slotsPowerUp[currentIndex].type) && slotsPowerUp[currentIndex].isActivated)
            {
                return currentIndex;
            }
        }
        return indexOutput;
    }

    /// <summary>
    /// Vérifier si un slot est de même famille, et du même type
    /// </summary>
    /// <param name="index">index du slot source</param>
    /// <returns></returns>
    public int ThereIsAnotherSlotSameFamilyNotActivated(int index)
    {
        // Same search as ThereIsAnotherSlotSameFamilyActivated, but matching slots that are not
        // activated.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            if (currentIndex != index && PlayerPowerUp.IsSameFamily(slotsPowerUp[index].type, slotsPowerUp[currentIndex].type)
                && PlayerPowerUp.IsActifType(slotsPowerUp[currentIndex].type) && !slotsPowerUp[currentIndex].isActivated)
            {
                return currentIndex;
            }
        }
        return -1;
    }

    /// <summary>
    /// Vérifier si un slot est de même famille, et du même type
    /// </summary>
    /// <param name="index">index du slot source</param>
    /// <returns></returns>
    public int ThereIsAnotherSlotSameFamilyNotActivated(int index, PowerUpData testSameExist)
    {
        // The family is compared against testSameExist.type instead of the slot at index, so the
        // candidate need not be stored yet; index only excludes that slot from the search.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            if (currentIndex != index && PlayerPowerUp.IsSameFamily(testSameExist.type, slotsPowerUp[currentIndex].type)
                && PlayerPowerUp.IsActifType(slotsPowerUp[currentIndex].type) && !slotsPowerUp[currentIndex].isActivated)
            {
                return currentIndex;
            }
        }
        return -1;
    }

    /// <summary>
    /// Vérifier si c'est que un seul power up activé de cette famille
    /// </summary>
    /// <param name="prefixShield"></param>
    /// <returns></returns>
    public int GetSlotPowerUpByFamilyAndActif(string prefixShield)
    {
        // Family is matched by prefix through PlayerPowerUp.IsFamilyTypeByPrefix; returns the
        // first activated match, or -1.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            if (PlayerPowerUp.IsFamilyTypeByPrefix(slotsPowerUp[currentIndex].type, prefixShield)
                && slotsPowerUp[currentIndex].isActivated)
            {
                return currentIndex;
            }
        }
        return -1;
    }

    /// <summary>
    /// Pas l'idée d'avoir de doublon de la même arme actif.
    /// ça serait chiant à gérer niveau effets
    /// </summary>
    /// <param name="power"></param>
    /// <returns></returns>
    public int GetSlotIndexByType(TypePowerUp power)
    {
        // First slot holding exactly this type, or -1; this is the same result as
        // ThereIsSlotWithSamePowerType.
        foreach (int currentIndex in slotsPowerUp.Keys)
        {
            if (slotsPowerUp[currentIndex].type == power)
            {
                return currentIndex;
            }
        }
        return -1;
    }
    #endregion
    public void ResetInvincibilityTime()
    {
        currentTimeElapsedBeforeCanBeHurted = -1;
        timeInvincible = PlayerData.TIME_ORIGINAL_INVINCIBILITY;
    }

    public void Reset(int nbrSlot, int nbrEnergy, int startFloor = 1)
    {
        // currentCoinLooted, currentNbrBuying, currentShield and the invincibility fields are not
        // reset here. nbrPlaneAvailable is set to the literal 1, which equals
        // NBR_MAX_PLANE_AVAILABLE.
        currentFloor = startFloor;
        currentEnemyKilled = 0;
        currentPieceOfLifeLooted = 0;
        nbrRebirthRemain = PlayerData.NBR_MAX_REBIRTH;
        nbrPlaneAvailable = 1;

        // Unlike SetPowerJumpData and SetPowerPlantData, a floor with no entry leaves that UI
        // untouched instead of passing 0.
        if (playersGlobalData.playerfloorsPowerJumpData.ContainsKey(currentFloor))
        {
            playerUI.SetNbrPowerJumpSlotEnable(playersGlobalData.playerfloorsPowerJumpData[currentFloor] - 1, true);
        }

        if (playersGlobalData.playerfloorsPowerPlantData.ContainsKey(currentFloor))
        {
            playerUI.SetNbrPowerPlantSlotEnable(playersGlobalData.playerfloorsPowerPlantData[currentFloor] - 1, true);
        }

        // Energy is rebuilt after the power UI. The slots come last and are created only if
        // absent, so power-ups carry over across a Reset.
        ResetEnergyData(nbrSlot, nbrEnergy);
        InitPowerUpSlots();
    }
}
