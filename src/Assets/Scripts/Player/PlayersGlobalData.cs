/*
 * Holds one level's shared counters and keeps them in step with the save data, the players and the
 * shared UI. SetPlayerUI and SetGlobalRef must come before InitializeGlobalDatas, which resets
 * per-floor power levels and loads counters from the save. SaveGlobalData writes back everything
 * on a win, and only lives otherwise. Counter methods clamp their values, update the UI and
 * forward power changes to each player's data. Inventory slots are keyed by the number at the end
 * of the slot object's name.
 */
using System.Collections.Generic;
using UnityEngine;

// Données partagées par les deux joueurs dans un niveau : vies, argent, loot, objets mystère et bonus,
// power attack, niveaux de power jump / power plant par étage, inventaire de power up
public class PlayersGlobalData
{
    private const int LEVEL_START_POWER_KEY = 1;   //1 = aucun slot de power jump / power plant
    private const int MAX_LEVEL_POWER_PLANT = 6;   //5 slots d'UI

    private PlayerGlobalUI playerGlobalUI;
    /// <summary>
    /// Player 1 comes first, and player 2 only in two-player games. players[0] is saved as player
    /// 1.
    /// </summary>
    private List<PlayerManager> players = new List<PlayerManager>();
    private DifficultyMode difficulty;

    public int currentLife;
    public int currentMoney;
    public int currentLoot;
    public int currentPowerAttack;
    public int currentMysteryObject;
    public int currentBonusObject;
    public int totalBonusObject;

    public Dictionary<int, bool> dicoDataMystery = new Dictionary<int, bool>();
    /// <summary>
    /// Maps each floor number to a power level, starting at LEVEL_START_POWER_KEY.
    /// </summary>
    public Dictionary<int, int> playerfloorsPowerJumpData = new Dictionary<int, int>();
    public Dictionary<int, int> playerfloorsPowerPlantData = new Dictionary<int, int>();

    //Inventaire du grenier du marchand : index du slot -> power up déposé
    private Dictionary<int, PowerUpData> inventoryPowerUp = new Dictionary<int, PowerUpData>();
    /// <summary>
    /// Reverse lookup from each stored loot object to its slot index, so DisInventoryPowerUp can
    /// find the slot from the object.
    /// </summary>
    private Dictionary<GameObject, int> inventoryLoot = new Dictionary<GameObject, int>();

    public void SetPlayerUI(PlayerGlobalUI playerGlobalUI)
    {
        this.playerGlobalUI = playerGlobalUI;
    }

    public void SetGlobalRef(PlayerManager refPlayer1, PlayerManager refPlayer2)
    {
        players.Clear();
        players.Add(refPlayer1);
        if (refPlayer2 != null)
        {
            players.Add(refPlayer2);
        }
    }

    public void InitializeGlobalDatas(DifficultyMode difficulty, int nbrFloors, int nbrBonus, int nbrChallengeRoom, bool resetSpecialObject = true)
    {
        this.difficulty = difficulty;

        //Etage 0 = marchand, puis les étages du niveau et les salles de challenge
        playerfloorsPowerJumpData.Clear();
        playerfloorsPowerPlantData.Clear();
        // Example: 3 floors and 5 challenge rooms give keys 0 to 5, the larger count plus merchant
        // floor 0.
        for (int floor = 0; floor <= Mathf.Max(nbrFloors, nbrChallengeRoom); floor++)
        {
            playerfloorsPowerJumpData.Add(floor, LEVEL_START_POWER_KEY);
            playerfloorsPowerPlantData.Add(floor, LEVEL_START_POWER_KEY);
        }

        totalBonusObject = nbrBonus;
        // With resetSpecialObject false, the found mystery and bonus objects are kept while the
        // bonus total still changes.
        if (resetSpecialObject)
        {
            currentMysteryObject = 0;
            currentBonusObject = 0;
            dicoDataMystery.Clear();
            // Mystery objects are keyed from 1, not 0.
            for (int i = 1; i <= SaveData.NBR_MAX_LOOT_MYSTERY; i++)
            {
                dicoDataMystery.Add(i, false);
            }
        }

        LoadGlobalData();
    }

    //Retour aux données sauvegardées (mort pendant le boss)
    public void ResetGlobalData()
    {
        LoadGlobalData();
    }

    void LoadGlobalData()
    {
        GlobalPlayersSaveData data = GlobalManager.Instance.GetPlayerData();
        currentLife = data.nbrLife;
        // A saved life count of zero or less restarts at the difficulty's starting lives.
        if (currentLife <= 0)
        {
            currentLife = GetLifeStart();
        }
        currentMoney = data.nbrMoney;
        currentLoot = data.nbrPieceOfLife;
        currentPowerAttack = data.nbrPowerAttack;

        inventoryPowerUp.Clear();
        // Save entries are stored by slot index, and a repeated index keeps the last entry.
        foreach (PowerUpSaveData powerUpSave in data.inventory.inventoryData)
        {
            inventoryPowerUp[powerUpSave.index] = new PowerUpData(powerUpSave.type, powerUpSave.level);
        }

        //Les power up des joueurs seront restaurés depuis la sauvegarde (PlayerManager.InitializeDatas)
        foreach (PlayerManager player in players)
        {
            // Each player's power-ups are cleared and their power attack is set to the loaded
            // shared value.
            player.CleanPowerUp();
            player.playerData.SetPowerAttackData(currentPowerAttack);
            player.playerData.UpdatePowerAttackData(currentPowerAttack, false);
        }

        playerGlobalUI.UpdateLifeUIText(currentLife.ToString());
        playerGlobalUI.UpdateMoneyUIText(currentMoney.ToString());
        playerGlobalUI.UpdateLootUIText(currentLoot.ToString());
        // Mystery and bonus counts are not loaded from the save, so they show the in-level counts.
        playerGlobalUI.UpdateMysteryObjectUIText(currentMysteryObject + "/" + SaveData.NBR_MAX_LOOT_MYSTERY);
        playerGlobalUI.UpdateBonusObjectUIText(currentBonusObject + "/" + totalBonusObject);
    }

    int GetLifeStart()
    {
        return difficulty == DifficultyMode.HARDCORE ? SaveData.PLAYER_LIFE_START_HARDCORE : SaveData.PLAYER_LIFE_START;
    }

    public void SaveGlobalData(SaveState saveState)
    {
        GlobalPlayersSaveData data = GlobalManager.Instance.GetPlayerData();
        switch (saveState)
        {
            //Niveau gagné : tout est gardé
            case SaveState.Win:
                data.nbrLife = currentLife;
                data.nbrMoney = currentMoney;
                data.nbrPieceOfLife = currentLoot;
                data.nbrPowerAttack = currentPowerAttack;
                SavePlayerData(players[0], data.player1Data);
                if (players.Count > 1)
                {
                    SavePlayerData(players[1], data.player2Data);
                }
                // The saved inventory is rebuilt from scratch so removed power-ups do not stay in
                // the save.
                data.inventory.inventoryData.Clear();
                foreach (int index in inventoryPowerUp.Keys)
                {
                    data.inventory.inventoryData.Add(new PowerUpSaveData(inventoryPowerUp[index].type, inventoryPowerUp[index].level, index));
                }
                break;
            //Mort : seule la vie perdue est gardée, le niveau reprend avec les données du début
            default:
                data.nbrLife = currentLife;
                break;
        }
        // Saves in both cases, so a death writes the lost life at once.
        GlobalManager.Instance.Save();
    }

    void SavePlayerData(PlayerManager player, PlayerSaveData playerSaveData)
    {
        playerSaveData.nbrEnergy = player.playerData.currentEnergy;
        playerSaveData.nbrSlotEnergy = player.playerData.currentEnergySlot;

        Dictionary<int, PowerUpData> slotsPowerUp = player.playerData.GetPowerUpDico();
        // Requires slots 0, 1 and 2 in the player's dictionary; a missing one throws.
        playerSaveData.powerSlot1 = new PowerUpSaveData(slotsPowerUp[0].type, slotsPowerUp[0].level, 0);
        playerSaveData.powerSlot2 = new PowerUpSaveData(slotsPowerUp[1].type, slotsPowerUp[1].level, 1);
        playerSaveData.powerSlot3 = new PowerUpSaveData(slotsPowerUp[2].type, slotsPowerUp[2].level, 2);
    }

    #region Counters
    public void UpdateLifeData(int amount)
    {
        // Lives stay between 0 and NBR_MAX_LOOT_LIFE, and any gain past the cap is lost.
        currentLife = Mathf.Clamp(currentLife + amount, 0, SaveData.NBR_MAX_LOOT_LIFE);
        playerGlobalUI.UpdateLifeUIText(currentLife.ToString());
    }

    public void UpdateMoneyData(int amount)
    {
        currentMoney = Mathf.Clamp(currentMoney + amount, 0, SaveData.NBR_MAX_LOOT_MONEY);
        playerGlobalUI.UpdateMoneyUIText(currentMoney.ToString());
    }

    //Les morceaux de vie : NBR_LIFE_LOOT_FOR_ONE_LIFE donnent une vie
    public void UpdateLootData(int amount)
    {
        currentLoot += amount;
        // Gives at most one life per call. With N as the threshold, N-1 plus 2 gives a life and
        // leaves 1, while a gain pushing the total past 2N still gives one life and leaves N or
        // more.
        if (currentLoot >= SaveData.NBR_LIFE_LOOT_FOR_ONE_LIFE)
        {
            currentLoot -= SaveData.NBR_LIFE_LOOT_FOR_ONE_LIFE;
            UpdateLifeData(1);
        }
        playerGlobalUI.UpdateLootUIText(currentLoot.ToString());
    }

    //index : numéro de l'objet mystère trouvé (1 à 4)
    public void UpdateMysteryObjectData(int index)
    {
        // Counts up on every call, even for an index already found, while dicoDataMystery just
        // stays true.
        currentMysteryObject++;
        dicoDataMystery[index] = true;
        playerGlobalUI.UpdateMysteryObjectUIText(currentMysteryObject + "/" + SaveData.NBR_MAX_LOOT_MYSTERY);
    }

    public void UpdateBonusObjectData(int amount)
    {
        currentBonusObject += amount;
        playerGlobalUI.UpdateBonusObjectUIText(currentBonusObject + "/" + totalBonusObject);
    }

    public void AddPowerAttackData(int amount)
    {
        int previousPowerAttack = currentPowerAttack;
        // The players receive the change actually applied after clamping. One short of the max
        // plus 5 sends +1, and a change of zero sends nothing.
        currentPowerAttack = Mathf.Clamp(currentPowerAttack + amount, 0, SaveData.PLAYER_MAX_POWER_ATTACK);
        if (currentPowerAttack != previousPowerAttack)
        {
            foreach (PlayerManager player in players)
            {
                player.playerData.UpdatePowerAttackData(currentPowerAttack - previousPowerAttack, player.buttonAttackIsPressed);
            }
        }
    }

    public bool IsFullPowerAttack()
    {
        return currentPowerAttack >= SaveData.PLAYER_MAX_POWER_ATTACK;
    }
    #endregion

    #region Power jump / Power plant par étage
    //Un cristal de power jump ramassé : un niveau de plus pour l'étage, true s'il compte pour le portail
    public bool UpPowerJumpData(int floor, int maxLvl)
    {
        // The maxLvl cap comes from the caller, while power plant uses the fixed
        // MAX_LEVEL_POWER_PLANT.
        if (playerfloorsPowerJumpData[floor] < maxLvl)
        {
            // The shared level is raised first, then each player's data is told about the floor.
            playerfloorsPowerJumpData[floor]++;
            foreach (PlayerManager player in players)
            {
                player.playerData.UpPowerJumpData(floor, player.buttonPowerJumpIsPressed);
            }
            return true;
        }
        return false;
    }

    public bool UpPowerPlantData(int floor)
    {
        if (playerfloorsPowerPlantData[floor] < MAX_LEVEL_POWER_PLANT)
        {
            playerfloorsPowerPlantData[floor]++;
            foreach (PlayerManager player in players)
            {
                player.playerData.UpPowerPlantData(floor, player.buttonPowerPlantIsPressed);
            }
            return true;
        }
        return false;
    }

    //Les joueurs passent à cet étage
    public void SetPowerJumpPlayerData(int floor)
    {
        foreach (PlayerManager player in players)
        {
            player.playerData.SetPowerJumpData(floor);
        }
    }

    public void SetPowerPlantPlayerData(int floor)
    {
        foreach (PlayerManager player in players)
        {
            player.playerData.SetPowerPlantData(floor);
        }
    }

    public void CleanPowerJumpData(int floor)
    {
        // The floor drops back to level 1 (no slots), and each player is notified with no button
        // held.
        playerfloorsPowerJumpData[floor] = LEVEL_START_POWER_KEY;
        foreach (PlayerManager player in players)
        {
            player.playerData.UpPowerJumpData(floor, false);
        }
    }

    public void CleanPowerPlantData(int floor)
    {
        playerfloorsPowerPlantData[floor] = LEVEL_START_POWER_KEY;
        foreach (PlayerManager player in players)
        {
            player.playerData.UpPowerPlantData(floor, false);
        }
    }

    //Le portail reste plein si l'autre joueur est encore à cet étage ou au dessus
    public bool GetPositionOtherPlayerForPortal(bool isPlayerOne, int floor)
    {
        foreach (PlayerManager player in players)
        {
            // Only the other player counts, so in a one-player game the loop finds none and
            // returns false.
            if (player.IsPlayerOne() != isPlayerOne && player.playerData.currentFloor >= floor)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Inventaire
    //Les slots d'inventaire se nomment "<nom>_<index>"
    int GetIndexInventorySlot(string nameSlot)
    {
        // Example: "Slot_3" gives 3. A name with no number after its last underscore makes
        // int.Parse throw FormatException.
        string[] split = nameSlot.Split('_');
        return int.Parse(split[split.Length - 1]);
    }

    public void InventoryPowerUp(GameObject inventorySlot, LootPowerUp loot, PowerUpData powerUpData)
    {
        // A slot that already holds a power-up is overwritten.
        inventoryPowerUp[GetIndexInventorySlot(inventorySlot.name)] = powerUpData;
        PlacePowerUpLootInGo(inventorySlot, loot);
    }

    public void PlacePowerUpLootInGo(GameObject inventorySlot, LootPowerUp loot)
    {
        loot.SetInventoryState();
        loot.transform.position = inventorySlot.transform.position;
        // Can be called alone, which places the loot and records its slot without touching
        // inventoryPowerUp.
        inventoryLoot[loot.gameObject] = GetIndexInventorySlot(inventorySlot.name);
    }

    public void DisInventoryPowerUp(GameObject lootGo)
    {
        // lootGo must have been placed through PlacePowerUpLootInGo, or the lookup throws.
        inventoryPowerUp.Remove(inventoryLoot[lootGo]);
        inventoryLoot.Remove(lootGo);
    }

    public PowerUpData GetPowerUpDataInventory(string nameSlot)
    {
        int index = GetIndexInventorySlot(nameSlot);
        // An empty slot returns null rather than throwing.
        return inventoryPowerUp.ContainsKey(index) ? inventoryPowerUp[index] : null;
    }
    #endregion
}
