/*
 * Keeps game progress in three binary save slots under Application.persistentDataPath, with one
 * slot's data held in memory at a time. Loading deserializes a slot file through a binder that
 * accepts only the listed save types, primitives, enums, arrays and Lists of them. It then
 * upgrades data stored at version 0, or creates and writes fresh data when the file is missing.
 * Saving overwrites the slot file with the in-memory tree. The Serializable classes below make up
 * that tree: campaign and collection progress, each with shared player data, per-player power
 * slots and an inventory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveData
{
    public const int PLAYER_ENERGY_START_BOB = 3;
    public const int PLAYER_ENERGY_START_LOLA = 4;
    public const int PLAYER_ENERGY_START_RALPH = 2;
    public const int PLAYER_LIFE_START = 3;
    public const int PLAYER_MAX_POWER_ATTACK = 5;
    public const int NBR_LIFE_LOOT_FOR_ONE_LIFE = 150;
    public const int NBR_MAX_LOOT_MONEY = 999;
    public const int NBR_MAX_LOOT_LIFE = 99;
    public const int NBR_MAX_LOOT_MYSTERY = 4;
    public const int NBR_MAX_SLOT_ENERGY = 7;
    public const int NBR_MAX_ENERGY = 10;
    /// <summary>
    /// Subtracted from stored slot counts when ProcessVersionData upgrades version 0 data.
    /// </summary>
    public const int NBR_START_SLOT_ENERGY = 3;
    public const int PLAYER_LIFE_START_HARDCORE = 1;

    private const string keySoundValue = "SoundValue";
    private const string keyMusicValue = "MusicValue";

    private const string nameFileSaveData = "saveData";
    private const string extensionsSaveData = ".data";
    /// <summary>
    /// The loaded slot's data; it is null until a load and again after RemoveGlobalSaveData, and
    /// its indexFile tells Save which slot to write.
    /// </summary>
    private GlobalSaveData currentLoadedData;

    private OnStateEvent OnSaveDataLoaded;
    private OnStateEvent OnSaveDataVersionChange;
    private OnStateEvent OnSaveData;

    public SaveData()
    {

    }

    /// <summary>
    /// Writes back to the slot the data came from; when nothing is loaded it only logs a warning.
    /// </summary>
    public void Save()
    {
        if (this.currentLoadedData != null)
        {
            SaveGlobalSaveData(this.currentLoadedData.indexFile);
        }
        else
        {
            Debug.LogWarning("Want Save - CurrentLoadedData empty !");
        }
    }

    /// <summary>
    /// Accepts slots 1 to 3 only; File.Create truncates any existing file, so the whole previous
    /// content is replaced by the current tree.
    /// </summary>
    public void SaveGlobalSaveData(int indexSave)
    {
        if (indexSave > 0 && indexSave <= 3)
        {
            if (this.currentLoadedData != null)
            {
                // No binder is set for writing; the type restriction applies only when loading.
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Create(GetFilePathFromIndex(indexSave));
                string pathTemp = GetFilePathFromIndex(indexSave);
                Debug.Log("Save - " + indexSave + " - " + pathTemp);
                if (file != null)
                {
                    bf.Serialize(file, this.currentLoadedData);
                    file.Close();
                }
            }
            else
            {
                Debug.LogWarning("Want Save - " + indexSave + " but currentLoadedData empty !");
            }
        }
        else
        {
            Debug.LogError("SaveGlobalSaveData - index save Impossible : " + indexSave + " !");
        }
    }

    /// <summary>
    /// When the slot has no file, fresh data is created and written immediately so the slot exists
    /// on disk. Otherwise the loaded tree replaces the current one and is upgraded.
    /// </summary>
    public void LoadGlobalSaveData(int indexSave)
    {
        if (indexSave > 0 && indexSave <= 3)
        {
            GlobalSaveData loadGlobalSaveData = LoadGlobalSaveData2(indexSave);
            if (loadGlobalSaveData != null)
            {
                currentLoadedData = loadGlobalSaveData;
                // The upgrade changes only memory; the file keeps its old content until the next
                // save.
                ProcessVersionData();
            }
            else
            {
                this.currentLoadedData = new GlobalSaveData(indexSave);
                SaveGlobalSaveData(indexSave);
            }
        }
        else
        {
            Debug.LogError("LoadGlobalSaveData - index load Impossible : " + indexSave + " !");
        }
    }

    /// <summary>
    /// Moves version 0 data to 0.1. Slot counts drop by NBR_START_SLOT_ENERGY for both collection
    /// players, and for campaign players only outside NORMAL difficulty; for example 5 becomes 2.
    /// Lola is appended to the collection characters without checking whether she is already there.
    /// </summary>
    private void ProcessVersionData()
    {
        // Setting version to 0.1 first means this block runs at most once per loaded tree.
        if (this.currentLoadedData.version == 0f)
        {
            this.currentLoadedData.version = 0.1f;
            if (this.currentLoadedData.campaign.difficultyMode != DifficultyMode.NORMAL)
            {
                this.currentLoadedData.campaign.globalPlayersData.player1Data.nbrSlotEnergy = (this.currentLoadedData.campaign.globalPlayersData.player1Data.nbrSlotEnergy - NBR_START_SLOT_ENERGY);
                this.currentLoadedData.campaign.globalPlayersData.player2Data.nbrSlotEnergy = (this.currentLoadedData.campaign.globalPlayersData.player2Data.nbrSlotEnergy - NBR_START_SLOT_ENERGY);
            }
            this.currentLoadedData.collection.globalPlayersData.player1Data.nbrSlotEnergy = (this.currentLoadedData.collection.globalPlayersData.player1Data.nbrSlotEnergy - NBR_START_SLOT_ENERGY);
            this.currentLoadedData.collection.globalPlayersData.player2Data.nbrSlotEnergy = (this.currentLoadedData.collection.globalPlayersData.player2Data.nbrSlotEnergy - NBR_START_SLOT_ENERGY);
            this.currentLoadedData.collection.characters.Add(Character.Lola);
        }
    }

    /// <summary>
    /// Returns null only when the file is missing; binding or deserialization failures throw to the
    /// caller, and the index is not range-checked here.
    /// </summary>
    public GlobalSaveData LoadGlobalSaveData2(int indexSave)
    {
        string path = GetFilePathFromIndex(indexSave);
        Debug.Log("Load - " + indexSave + " - " + path);
        if (File.Exists(path))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(path, FileMode.Open);
            if (file != null)
            {
                GlobalSaveData gsdTemp = (GlobalSaveData)bf.Deserialize(file);
                file.Close();
                return gsdTemp;
            }
        }
        return null;
    }

    /// <summary>
    /// Resolves every type named in the stream and throws SerializationException for any type that
    /// cannot be found or is not accepted, which aborts the whole load.
    /// </summary>
    private sealed class SaveDataBinder : SerializationBinder
    {
        private static readonly HashSet<Type> allowedTypes = new HashSet<Type>
        {
            typeof(GlobalSaveData), typeof(CampaignMode), typeof(CollectionMode), typeof(GlobalPlayersSaveData),
            typeof(LevelSaveData), typeof(PlayerSaveData), typeof(InventorySaveData), typeof(PowerUpSaveData), typeof(string)
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for names it cannot resolve, and such names are rejected
            // like disallowed ones.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Type not allowed in save data: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Checks types recursively. Examples: List&lt;LevelSaveData&gt; passes as a List of a
        /// listed class, and an int array passes through its element type. Dictionary&lt;string,
        /// int&gt; fails because its generic definition is not List.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() != typeof(List<>))
                {
                    return false;
                }
                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsAllowed(arg))
                    {
                        return false;
                    }
                }
                return true;
            }
            // string is listed explicitly because it is not a primitive type in .NET.
            return type.IsPrimitive || type.IsEnum || allowedTypes.Contains(type);
        }
    }

    /// <summary>
    /// Deletes the slot file if present and clears the in-memory data, even when a different slot
    /// was the one loaded.
    /// </summary>
    public void RemoveGlobalSaveData(int indexSave)
    {
        if (indexSave > 0 && indexSave <= 3)
        {
            string path = GetFilePathFromIndex(indexSave);
            Debug.Log("Remove - " + indexSave + " - " + path);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            this.currentLoadedData = null;
        }
    }

    /// <summary>
    /// Falls back to slot 1 when nothing is loaded, creating slot 1 on disk if needed, so the
    /// result is set whenever that load does not throw.
    /// </summary>
    public GlobalSaveData GetGlobalSaveData()
    {
        if (this.currentLoadedData == null)
        {
            Debug.LogWarning("Force Load Data !");
            LoadGlobalSaveData(1);
        }
        return this.currentLoadedData;
    }

    /// <summary>
    /// Checks only slots 1 to 3, in ascending order.
    /// </summary>
    public List<int> GetIndexSaveExist()
    {
        List<int> toReturn = new List<int>();
        for (int i = 1; i <= 3; i++)
        {
            if (File.Exists(GetFilePathFromIndex(i)))
            {
                toReturn.Add(i);
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Builds a path for any index without a range check.
    /// </summary>
    public bool IsIndexSaveExist(int indexSave)
    {
        if (File.Exists(GetFilePathFromIndex(indexSave)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// For example, index 2 gives persistentDataPath + "/saveData2.data".
    /// </summary>
    public string GetFilePathFromIndex(int indexSave)
    {
        return Application.persistentDataPath + "/" + nameFileSaveData + indexSave + extensionsSaveData;
    }

    /// <summary>
    /// Goes through GetGlobalSaveData, so it may trigger the slot 1 fallback load.
    /// </summary>
    public GlobalPlayersSaveData GetPlayerData(bool isCampaign)
    {
        if (isCampaign)
        {
            return GetGlobalSaveData().campaign.globalPlayersData;
        }
        return GetGlobalSaveData().collection.globalPlayersData;
    }
}

#region SaveClass
[Serializable]
public class GlobalSaveData
{
    public float version;
    public int indexFile = 1;
    public CampaignMode campaign;
    public CollectionMode collection;

    /// <summary>
    /// New data is written at version 0.1, so ProcessVersionData leaves it untouched.
    /// </summary>
    public GlobalSaveData(int indexFile)
    {
        this.version = 0.1f;
        this.indexFile = indexFile;
        this.campaign = new CampaignMode();
        this.collection = new CollectionMode();
    }

    public void UnlockAllLevel()
    {
        foreach (LevelSaveData level in this.collection.levels)
        {
            level.isUnlock = true;
        }
    }

    /// <summary>
    /// Clears first so that the list ends with exactly these four characters and no duplicates.
    /// </summary>
    public void UnlockAllCharacter()
    {
        this.collection.characters.Clear();
        this.collection.characters.Add(Character.Bob);
        this.collection.characters.Add(Character.Lola);
        this.collection.characters.Add(Character.Ralph);
        this.collection.characters.Add(Character.Tank);
    }

    public void UnlockAllStory()
    {
        foreach (LevelSaveData level in this.collection.levels)
        {
            level.bonusUnlock = true;
        }
    }

    /// <summary>
    /// Replaces the whole campaign, discarding its progress; difficulties other than NORMAL and
    /// HARDCORE keep the nbrLife initializer value of PLAYER_LIFE_START.
    /// </summary>
    public void CreateNewCampaign(DifficultyMode difficultyMode)
    {
        campaign = new CampaignMode();
        campaign.difficultyMode = difficultyMode;
        if (difficultyMode == DifficultyMode.NORMAL)
        {
            campaign.globalPlayersData.nbrLife = SaveData.PLAYER_LIFE_START;
        }
        else if (difficultyMode == DifficultyMode.HARDCORE)
        {
            campaign.globalPlayersData.nbrLife = SaveData.PLAYER_LIFE_START_HARDCORE;
        }
    }
}

[Serializable]
public class CampaignMode
{
    public int currentTime;
    public DifficultyMode difficultyMode;
    public LevelMenuButton currentLevel = LevelMenuButton.Bottom_1;
    public GlobalPlayersSaveData globalPlayersData;

    public CampaignMode()
    {
        this.globalPlayersData = new GlobalPlayersSaveData();
        this.currentLevel = LevelMenuButton.Bottom_1;
    }

    /// <summary>
    /// Accepts levels from Bottom_1 to Top_3 by enum order; any other value is logged and replaced
    /// by Bottom_1.
    /// </summary>
    public void SaveCurrentLevel(LevelMenuButton level)
    {
        if (level >= LevelMenuButton.Bottom_1 && level <= LevelMenuButton.Top_3)
        {
            this.currentLevel = level;
        }
        else
        {
            Debug.Log("Error to Save current level : " + level);
            this.currentLevel = LevelMenuButton.Bottom_1;
        }
    }

    /// <summary>
    /// Resets to the first level of the current tier, relying on the enum order Bottom, Middle,
    /// Top. Examples: Middle_2 becomes Middle_1, Top_3 becomes Top_1 and Bottom_2 becomes Bottom_1.
    /// HARDCORE always returns to Bottom_1.
    /// </summary>
    public void ResetCurrentLevelToCheckPoint()
    {
        if (this.currentLevel >= LevelMenuButton.Bottom_1 && this.currentLevel <= LevelMenuButton.Top_3)
        {
            if (difficultyMode != DifficultyMode.HARDCORE)
            {
                if (currentLevel <= LevelMenuButton.Middle_3 && currentLevel > LevelMenuButton.Bottom_3)
                {
                    this.currentLevel = LevelMenuButton.Middle_1;
                }
                else if (currentLevel <= LevelMenuButton.Top_3 && currentLevel > LevelMenuButton.Middle_3)
                {
                    this.currentLevel = LevelMenuButton.Top_1;
                }
                else
                {
                    this.currentLevel = LevelMenuButton.Bottom_1;
                }
            }
            else
            {
                this.currentLevel = LevelMenuButton.Bottom_1;
            }
        }
        else
        {
            Debug.LogWarning("Error to Save current level : " + currentLevel);
            this.currentLevel = LevelMenuButton.Bottom_1;
        }
    }
}

[Serializable]
public class GlobalPlayersSaveData
{
    public int nbrPowerAttack;
    public int nbrMoney;
    public int nbrPieceOfLife;
    /// <summary>
    /// Starting lives default; CreateNewCampaign overrides it for HARDCORE.
    /// </summary>
    public int nbrLife = SaveData.PLAYER_LIFE_START;
    public PlayerSaveData player1Data;
    public PlayerSaveData player2Data;
    public InventorySaveData inventory;

    public GlobalPlayersSaveData()
    {
        this.player1Data = new PlayerSaveData();
        this.player2Data = new PlayerSaveData();
        this.inventory = new InventorySaveData();
    }
}

[Serializable]
public class CollectionMode
{
    public int minTimeCampaign;
    public List<LevelSaveData> levels;
    public List<Character> characters;
    public GlobalPlayersSaveData globalPlayersData;
    public int previousMinTimeCampaign;

    /// <summary>
    /// Creates ten levels, Top_Hidden included, and unlocks Bob and Lola from the start;
    /// IsAllStoryUnlocked compares against this count of ten.
    /// </summary>
    public CollectionMode()
    {
        this.levels = new List<LevelSaveData>();
        this.levels.Add(new LevelSaveData(LevelMenuButton.Bottom_1));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Bottom_2));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Bottom_3));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Middle_1));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Middle_2));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Middle_3));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Top_1));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Top_2));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Top_3));
        this.levels.Add(new LevelSaveData(LevelMenuButton.Top_Hidden));
        this.characters = new List<Character>();
        this.characters.Add(Character.Bob);
        this.characters.Add(Character.Lola);
        this.globalPlayersData = new GlobalPlayersSaveData();
    }

    /// <summary>
    /// Substring match, so any name containing a character's enum name counts; for example,
    /// "Player_Bob" matches Bob.
    /// </summary>
    public bool IsUnlockCharacter(string name)
    {
        foreach (var char1 in characters)
        {
            if (name.Contains(char1.ToString()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only when the level changes from locked to unlocked; an already unlocked level
    /// returns false, and a missing one is also logged.
    /// </summary>
    public bool SetLevelUnlock(LevelMenuButton level)
    {
        LevelSaveData data = GetLevelData(level);
        if (data != null)
        {
            if (!data.isUnlock)
            {
                data.isUnlock = true;
                return true;
            }
        }
        else
        {
            Debug.LogError("Error Level Data Not exist : " + level);
        }
        return false;
    }

    public bool IsLevelUnlocked(LevelMenuButton level)
    {
        // GetLevelData returns null for a level not in the list, and dereferencing it then throws
        // NullReferenceException.
        return GetLevelData(level).isUnlock;
    }

    public LevelSaveData GetLevelData(LevelMenuButton level)
    {
        return levels.Find(l => l.levelName == level);
    }

    public LevelSaveData GetLevelData(string name)
    {
        // Compares against the enum value's name text.
        return levels.Find(l => l.levelName.ToString() == name);
    }

    public Boolean SetUnlockCharacter(Character character)
    {
        if (!characters.Contains(character))
        {
            characters.Add(character);
            return true;
        }
        return false;
    }

    public bool HiddenIsUnlock()
    {
        LevelSaveData levelSaveHidden = GetLevelData(LevelMenuButton.Top_Hidden);
        if (levelSaveHidden != null)
        {
            return levelSaveHidden.isUnlock;
        }
        return false;
    }

    /// <summary>
    /// Unlocks the hidden level when every level from Bottom_1 to Top_3 that is found has
    /// mysteryUnlock; the first one without it stops the scan. Returns true only when the scan
    /// passes while the hidden level is still locked. If it is already unlocked, or no level is
    /// found, the result is false.
    /// </summary>
    public bool SetUnlockHiddenLevel()
    {
        LevelSaveData levelSaveHidden = GetLevelData(LevelMenuButton.Top_Hidden);
        bool isAllMysteryCageUnlock = false;
        if (levelSaveHidden != null)
        {
            if (!levelSaveHidden.isUnlock)
            {
                for (LevelMenuButton level = LevelMenuButton.Bottom_1; level <= LevelMenuButton.Top_3; level++)
                {
                    LevelSaveData levelSave = GetLevelData(level);
                    if (levelSave != null)
                    {
                        if (levelSave.mysteryUnlock)
                        {
                            isAllMysteryCageUnlock = true;
                        }
                        else
                        {
                            isAllMysteryCageUnlock = false;
                            break;
                        }
                    }
                }
                levelSaveHidden.isUnlock = isAllMysteryCageUnlock;
            }
        }

        return isAllMysteryCageUnlock;
    }

    public bool TimeIsEmpty()
    {
        // A value of 0 counts as no time recorded.
        return (this.minTimeCampaign == 0);
    }

    public int GetNumberUnlockStory()
    {
        int numberUnlock = 0;
        foreach (LevelSaveData lsd in this.levels)
        {
            if (lsd.bonusUnlock)
            {
                numberUnlock++;
            }
        }
        return numberUnlock;
    }

    public bool IsAllStoryUnlocked()
    {
        // Ten is the number of levels created by the constructor, Top_Hidden included, so every
        // one of them needs its bonus.
        return (10 == GetNumberUnlockStory());
    }
}

[Serializable]
public class LevelSaveData
{
    public LevelMenuButton levelName;
    public bool isUnlock;
    public bool mysteryUnlock;
    public bool bonusUnlock;
    public int minTime;
    public int previousMinTime;

    public LevelSaveData(LevelMenuButton levelName)
    {
        this.levelName = levelName;
    }

    /// <summary>
    /// Returns true only on the first unlock; later calls change nothing and return false.
    /// </summary>
    public bool SetMysteryUnlock()
    {
        if (!this.mysteryUnlock)
        {
            this.mysteryUnlock = true;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Like SetMysteryUnlock, returns true only when the flag actually changes.
    /// </summary>
    public bool SetBonusUnlock()
    {
        if (!this.bonusUnlock)
        {
            this.bonusUnlock = true;
            return true;
        }
        return false;
    }
}

[Serializable]
public class PlayerSaveData
{
    public int nbrSlotEnergy;
    public int nbrEnergy;
    public PowerUpSaveData powerSlot1;
    public PowerUpSaveData powerSlot2;
    public PowerUpSaveData powerSlot3;

    /// <summary>
    /// Each of the three slots starts as NONE with level 0 and index 0 rather than null.
    /// </summary>
    public PlayerSaveData()
    {
        this.powerSlot1 = new PowerUpSaveData(TypePowerUp.NONE, 0, 0);
        this.powerSlot2 = new PowerUpSaveData(TypePowerUp.NONE, 0, 0);
        this.powerSlot3 = new PowerUpSaveData(TypePowerUp.NONE, 0, 0);
    }
}

[Serializable]
public class InventorySaveData
{
    public List<PowerUpSaveData> inventoryData;

    public InventorySaveData()
    {
        this.inventoryData = new List<PowerUpSaveData>();
    }
}

[Serializable]
public class PowerUpSaveData
{
    public TypePowerUp type;
    public int level;
    public int index;

    public PowerUpSaveData(TypePowerUp type = TypePowerUp.NONE, int level = 0, int index = 0)
    {
        this.type = type;
        this.level = level;
        this.index = index;
    }
}
#endregion
