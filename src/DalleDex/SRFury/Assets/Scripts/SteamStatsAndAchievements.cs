/*
 * Keeps the game's achievements and running counters in step with Steam user stats through
 * Steamworks. Init caches the app id, registers the three stats callbacks and requests current
 * stats; the received callback then fills each Achievement_t with its unlocked flag and display
 * text. After a level, ProcessSuccess re-reads which achievements are still locked, unlocks those
 * the level result earns, adds the level's counts to Steam stats and checks tier thresholds, then
 * tests save-derived conditions and commits everything with one StoreStats call. CheckSuccess
 * instead replays the save-derived conditions over every existing save slot. Enum member names
 * double as the Steam API names for achievements and stats.
 */
using UnityEngine;
using Steamworks;
using System.Linq;

internal class SteamStatsAndAchievements : MonoBehaviour
{
    /// <summary>
    /// Each member's ToString() text is the API name sent to Steam, so renaming a member changes
    /// which Steam achievement it targets; the numeric values are never used in this class.
    /// </summary>
    private enum Achievement : int
    {
        CAMPAIGN_NORMAL,
        CAMPAIGN_HARDCORE,
        FIND_STORY,
        UNLOCK_SECRET_LEVEL,
        FINISH_SECRET_LEVEL,
        BEAT_BOSS_FIRST,
        BEAT_BOSS_SECOND,
        BEAT_BOSS_THIRD,
        UNLOCK_RALPH,
        UNLOCK_TANK,

        COOP_END_LEVEL_FIRST,
        COOP_END_LEVEL_SECOND,
        COOP_BEAT_BOSS_FIRST,
        COOP_END_LEVEL_FOURTH,
        COOP_END_LEVEL_FIFTH,
        COOP_BEAT_BOSS_SECOND,
        COOP_END_LEVEL_SEVENTH,
        COOP_END_LEVEL_EIGHTH,
        COOP_BEAT_BOSS_THIRD,

        BOB_BEAT_BOSS_FIRST,
        LOLA_BEAT_BOSS_FIRST,
        RALPH_BEAT_BOSS_FIRST,
        TANK_BEAT_BOSS_FIRST,
        BOB_BEAT_BOSS_SECOND,
        LOLA_BEAT_BOSS_SECOND,
        RALPH_BEAT_BOSS_SECOND,
        TANK_BEAT_BOSS_SECOND,
        BOB_BEAT_BOSS_THIRD,
        LOLA_BEAT_BOSS_THIRD,
        RALPH_BEAT_BOSS_THIRD,
        TANK_BEAT_BOSS_THIRD,

        KILL_FOOS_1,
        KILL_FOOS_2,
        KILL_FOOS_3,

        PICK_YELLOW_CRISTAL_1,
        PICK_YELLOW_CRISTAL_2,
        PICK_YELLOW_CRISTAL_3,

        PICK_UP_COIN_1,
        PICK_UP_COIN_2,
        PICK_UP_COIN_3,

        BUYING_1,
        BUYING_2,
        BUYING_3
    }
    /// <summary>
    /// As with Achievement, each member name is the key passed to GetStat and SetStat, and every
    /// stat here is read and written as an integer.
    /// </summary>
    private enum Statistics : int
    {
        STAT_NUMBER_KILL,
        STAT_NUMBER_YELLOW_CRISTAL,
        STAT_NUMBER_COIN,
        STAT_NUMBER_BUYING,
    }

    /// <summary>
    /// Local cache entry for one achievement. OnUserStatsReceived and GetAllLockAchievments
    /// overwrite m_bAchieved from Steam, and UnlockAchievement sets it to true.
    /// </summary>
    private class Achievement_t
    {
        public Achievement m_eAchievementID;
        /// <summary>
        /// Holds the enum member name until a successful stats receive replaces it with Steam's
        /// "name" display attribute.
        /// </summary>
        public string m_strName;
        /// <summary>
        /// Empty until a successful stats receive fills it from Steam's "desc" display attribute.
        /// </summary>
        public string m_strDescription;
        public bool m_bAchieved;

        /// <summary>
        /// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
        /// </summary>
        /// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
        /// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
        /// <param name="desc">The "Description" that will be shown to players in game and on the Steam Community.</param>
        public Achievement_t(Achievement achievementID, string name, string desc)
        {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            // Every entry starts locked; the real state is only known once Steam answers
            // RequestStats or GetAllLockAchievments queries it.
            m_bAchieved = false;
        }
    }

    /// <summary>
    /// Builds the table with one entry per Achievement member, in declaration order, each named
    /// after its member and with an empty description. The constructor body runs after the field
    /// initializer, so this array replaces the empty one declared below.
    /// </summary>
    public SteamStatsAndAchievements()
    {
        m_Achievements = new Achievement_t[]{
            new Achievement_t(Achievement.CAMPAIGN_NORMAL, Achievement.CAMPAIGN_NORMAL.ToString(), string.Empty),
            new Achievement_t(Achievement.CAMPAIGN_HARDCORE, Achievement.CAMPAIGN_HARDCORE.ToString(), string.Empty),
            new Achievement_t(Achievement.FIND_STORY, Achievement.FIND_STORY.ToString(), string.Empty),
            new Achievement_t(Achievement.UNLOCK_SECRET_LEVEL, Achievement.UNLOCK_SECRET_LEVEL.ToString(), string.Empty),
            new Achievement_t(Achievement.FINISH_SECRET_LEVEL, Achievement.FINISH_SECRET_LEVEL.ToString(), string.Empty),
            new Achievement_t(Achievement.BEAT_BOSS_FIRST, Achievement.BEAT_BOSS_FIRST.ToString(), string.Empty),
            new Achievement_t(Achievement.BEAT_BOSS_SECOND, Achievement.BEAT_BOSS_SECOND.ToString(), string.Empty),
            new Achievement_t(Achievement.BEAT_BOSS_THIRD, Achievement.BEAT_BOSS_THIRD.ToString(), string.Empty),
            new Achievement_t(Achievement.UNLOCK_RALPH, Achievement.UNLOCK_RALPH.ToString(), string.Empty),
            new Achievement_t(Achievement.UNLOCK_TANK, Achievement.UNLOCK_TANK.ToString(), string.Empty),

            new Achievement_t(Achievement.COOP_END_LEVEL_FIRST, Achievement.COOP_END_LEVEL_FIRST.ToString(), string.Empty),
            new Achievement_t(Achievement.COOP_END_LEVEL_SECOND, Achievement.COOP_END_LEVEL_SECOND.ToString(), string.Empty),
            new Achievement_t(Achievement.COOP_BEAT_BOSS_FIRST, Achievement.COOP_BEAT_BOSS_FIRST.ToString(), string.Empty),
            new Achievement_t(Achievement.COOP_END_LEVEL_FOURTH, Achievement.COOP_END_LEVEL_FOURTH.ToString(), string.Empty),
            new Achievement_t(Achievement.COOP_END_LEVEL_FIFTH, Achievement.COOP_END_LEVEL_FIFTH.ToString(), string.Empty),
            new Achievement_t(Achievement.COOP_BEAT_BOSS_SECOND, Achievement.COOP_BEAT_BOSS_SECOND.ToString(), string.Empty),
            new Achievement_t(Achievement.COOP_END_LEVEL_SEVENTH, Achievement.COOP_END_LEVEL_SEVENTH.ToString(), string.Empty),
            new Achievement_t(Achievement.COOP_END_LEVEL_EIGHTH, Achievement.COOP_END_LEVEL_EIGHTH.ToString(), string.Empty),
            new Achievement_t(Achievement.COOP_BEAT_BOSS_THIRD, Achievement.COOP_BEAT_BOSS_THIRD.ToString(), string.Empty),

            new Achievement_t(Achievement.BOB_BEAT_BOSS_FIRST, Achievement.BOB_BEAT_BOSS_FIRST.ToString(), string.Empty),
            new Achievement_t(Achievement.LOLA_BEAT_BOSS_FIRST, Achievement.LOLA_BEAT_BOSS_FIRST.ToString(), string.Empty),
            new Achievement_t(Achievement.RALPH_BEAT_BOSS_FIRST, Achievement.RALPH_BEAT_BOSS_FIRST.ToString(), string.Empty),
            new Achievement_t(Achievement.TANK_BEAT_BOSS_FIRST, Achievement.TANK_BEAT_BOSS_FIRST.ToString(), string.Empty),

            new Achievement_t(Achievement.BOB_BEAT_BOSS_SECOND, Achievement.BOB_BEAT_BOSS_SECOND.ToString(), string.Empty),
            new Achievement_t(Achievement.LOLA_BEAT_BOSS_SECOND, Achievement.LOLA_BEAT_BOSS_SECOND.ToString(), string.Empty),
            new Achievement_t(Achievement.RALPH_BEAT_BOSS_SECOND, Achievement.RALPH_BEAT_BOSS_SECOND.ToString(), string.Empty),
            new Achievement_t(Achievement.TANK_BEAT_BOSS_SECOND, Achievement.TANK_BEAT_BOSS_SECOND.ToString(), string.Empty),

            new Achievement_t(Achievement.BOB_BEAT_BOSS_THIRD, Achievement.BOB_BEAT_BOSS_THIRD.ToString(), string.Empty),
            new Achievement_t(Achievement.LOLA_BEAT_BOSS_THIRD, Achievement.LOLA_BEAT_BOSS_THIRD.ToString(), string.Empty),
            new Achievement_t(Achievement.RALPH_BEAT_BOSS_THIRD, Achievement.RALPH_BEAT_BOSS_THIRD.ToString(), string.Empty),
            new Achievement_t(Achievement.TANK_BEAT_BOSS_THIRD, Achievement.TANK_BEAT_BOSS_THIRD.ToString(), string.Empty),

            new Achievement_t(Achievement.KILL_FOOS_1, Achievement.KILL_FOOS_1.ToString(), string.Empty),
            new Achievement_t(Achievement.KILL_FOOS_2, Achievement.KILL_FOOS_2.ToString(), string.Empty),
            new Achievement_t(Achievement.KILL_FOOS_3, Achievement.KILL_FOOS_3.ToString(), string.Empty),

            new Achievement_t(Achievement.PICK_YELLOW_CRISTAL_1, Achievement.PICK_YELLOW_CRISTAL_1.ToString(), string.Empty),
            new Achievement_t(Achievement.PICK_YELLOW_CRISTAL_2, Achievement.PICK_YELLOW_CRISTAL_2.ToString(), string.Empty),
            new Achievement_t(Achievement.PICK_YELLOW_CRISTAL_3, Achievement.PICK_YELLOW_CRISTAL_3.ToString(), string.Empty),

            new Achievement_t(Achievement.PICK_UP_COIN_1, Achievement.PICK_UP_COIN_1.ToString(), string.Empty),
            new Achievement_t(Achievement.PICK_UP_COIN_2, Achievement.PICK_UP_COIN_2.ToString(), string.Empty),
            new Achievement_t(Achievement.PICK_UP_COIN_3, Achievement.PICK_UP_COIN_3.ToString(), string.Empty),

            new Achievement_t(Achievement.BUYING_1, Achievement.BUYING_1.ToString(), string.Empty),
            new Achievement_t(Achievement.BUYING_2, Achievement.BUYING_2.ToString(), string.Empty),
            new Achievement_t(Achievement.BUYING_3, Achievement.BUYING_3.ToString(), string.Empty)
        };
    }

    /// <summary>
    /// Empty placeholder so the field is never null; the constructor overwrites it.
    /// </summary>
    private Achievement_t[] m_Achievements = new Achievement_t[] { };
    /// <summary>
    /// Set in Init. Every callback compares incoming game ids against it to drop results for other
    /// games, so it must be cached before any callback can fire.
    /// </summary>
    private CGameID m_GameID;
    /// <summary>
    /// The callback handles are held in fields so the registrations stay referenced for as long as
    /// the component lives; an unreferenced Steamworks.NET callback can be collected and stop
    /// firing.
    /// </summary>
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    /// <summary>
    /// Must run once after Steam is up. If SteamManager is not initialized it returns at once,
    /// leaving the callbacks unregistered and m_GameID at its default.
    /// </summary>
    public void Init()
    {
        if (!SteamManager.Initialized)
            return;

        // Cache the GameID for use in the Callbacks
        m_GameID = new CGameID(SteamUtils.GetAppID());

        // Registered before RequestStats so the UserStatsReceived_t answer already has a handler
        // when it arrives.
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

        // Asynchronous; the result arrives later through OnUserStatsReceived.
        RequestStats();
    }

#region request and store
    /// <summary>
    /// Commits pending SetStat and SetAchievement changes to Steam. The outcome is reported later
    /// to OnUserStatsStored and, per achievement, to OnAchievementStored.
    /// </summary>
    private void StoreStats()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.StoreStats();
        }
    }

    private void RequestStats()
    {
        // Is Steam Loaded? if no, can't get stats, obviously
        if (!SteamManager.Initialized)
            return;

        // Asks for the local user's stats and achievements; the answer is handled by
        // OnUserStatsReceived.
        SteamUserStats.RequestCurrentStats();
    }
#endregion

#region unlockAchievement
    /// <summary>
    /// Updates the cached flag and marks the achievement on the Steam client. The change stays
    /// pending until StoreStats runs, which both public entry points do after any unlock.
    /// </summary>
    private void UnlockAchievement(Achievement_t achievement)
    {
        achievement.m_bAchieved = true;

        // mark it down
        SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());
    }
#endregion

#region callback
    /// <summary>
    /// Refreshes every cached entry from the Steam client after RequestStats succeeds, and also
    /// when OnUserStatsStored reports rejected values.
    /// </summary>
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                foreach (Achievement_t ach in m_Achievements)
                {
                    // The out argument writes the unlock state straight into the cached field. A
                    // false return means Steam does not recognise the API name, so the display
                    // text is left unchanged.
                    bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
                    if (ret)
                    {
                        // Display text is fetched only after a successful lookup and replaces the
                        // enum-name default set by the constructor.
                        ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
                        ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    }
                    else
                    {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }
            }
            else
            {
                // On a failed request the cache keeps whatever values it already had.
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    /// <summary>
    /// Handles the result of StoreStats for this game only; the other outcomes are only logged.
    /// </summary>
    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - some failed to validate");
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    /// <summary>
    /// Steam reports m_nMaxProgress as zero for a full unlock and nonzero for a progress
    /// notification; either case is only logged.
    /// </summary>
    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }

    /// <summary>
    /// Re-queries Steam for every cached entry, refreshing m_bAchieved, and returns a new list
    /// holding only the entries Steam reports as locked. Entries whose lookup fails are left out,
    /// so the processing methods can never unlock them. Callers treat the returned list as a
    /// working set and remove entries from it as they unlock them.
    /// </summary>
    private System.Collections.Generic.List<Achievement_t> GetAllLockAchievments()
    {
        System.Collections.Generic.List<Achievement_t> successNotUnlock = new System.Collections.Generic.List<Achievement_t>();
        foreach (Achievement_t ach in m_Achievements)
        {
            bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
            if (ret)
            {
                if (!ach.m_bAchieved)
                {
                    successNotUnlock.Add(ach);
                }
            }
            else
            {
                Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
            }
        }
        return successNotUnlock;
    }

    /// <summary>
    /// Run after a level. Level-result achievements are checked only on a win outside the tutorial,
    /// while stat counters and save-derived checks run on every call. Each unlock removes its entry
    /// from the working list, so later lookups in the same pass skip it.
    /// </summary>
    public void ProcessSuccess(GlobalSaveData globalData, SuccessData successData)
    {
        System.Collections.Generic.List<Achievement_t> successNotUnlock = GetAllLockAchievments();
        // Nothing is locked, so this also skips adding the level's counts to the Steam stats and
        // skips StoreStats.
        if (successNotUnlock.Count == 0)
        {
            return;
        }

        Achievement_t ach = null;

        // Only a won, non-tutorial level can unlock level, coop or boss achievements.
        if (successData.isWinLevel && !successData.isTutorial)
        {
            ach = successNotUnlock.Find(delegate(Achievement_t achievment)
            {
                return achievment.m_eAchievementID == Achievement.FINISH_SECRET_LEVEL;
            }
            );
            if (ach != null)
            {
                // Top_Hidden is the only level whose completion unlocks FINISH_SECRET_LEVEL.
                if (successData.levelEnded == LevelMenuButton.Top_Hidden)
                {
                    // Removed first so that any later Find in this pass no longer sees it; the
                    // helper methods follow the same pattern.
                    successNotUnlock.Remove(ach);
                    UnlockAchievement(ach);
                }
            }

            // Each of the nine calls pairs one coop achievement with one level button, so only the
            // call whose button equals levelEnded can unlock anything.
            if (successData.isCoop)
            {
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_END_LEVEL_FIRST, successData.levelEnded, LevelMenuButton.Bottom_1);
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_END_LEVEL_SECOND, successData.levelEnded, LevelMenuButton.Bottom_2);
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_BEAT_BOSS_FIRST, successData.levelEnded, LevelMenuButton.Bottom_3);
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_END_LEVEL_FOURTH, successData.levelEnded, LevelMenuButton.Middle_1);
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_END_LEVEL_FIFTH, successData.levelEnded, LevelMenuButton.Middle_2);
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_BEAT_BOSS_SECOND, successData.levelEnded, LevelMenuButton.Middle_3);
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_END_LEVEL_SEVENTH, successData.levelEnded, LevelMenuButton.Top_1);
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_END_LEVEL_EIGHTH, successData.levelEnded, LevelMenuButton.Top_2);
                ProcessFinishLevelInCoop(ref successNotUnlock, Achievement.COOP_BEAT_BOSS_THIRD, successData.levelEnded, LevelMenuButton.Top_3);
            }

            // Bottom_3, Middle_3 and Top_3 map to the first, second and third boss sets. For the
            // matching set, each character's achievement is tested against the player skins, so
            // one coop win can unlock two of them.
            if (successData.levelEnded == LevelMenuButton.Bottom_3)
            {
                ProcessBeatBoss(ref successNotUnlock, Achievement.BOB_BEAT_BOSS_FIRST, Character.Bob, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.LOLA_BEAT_BOSS_FIRST, Character.Lola, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.RALPH_BEAT_BOSS_FIRST, Character.Ralph, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.TANK_BEAT_BOSS_FIRST, Character.Tank, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
            }
            else if (successData.levelEnded == LevelMenuButton.Middle_3)
            {
                ProcessBeatBoss(ref successNotUnlock, Achievement.BOB_BEAT_BOSS_SECOND, Character.Bob, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.LOLA_BEAT_BOSS_SECOND, Character.Lola, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.RALPH_BEAT_BOSS_SECOND, Character.Ralph, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.TANK_BEAT_BOSS_SECOND, Character.Tank, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
            }
            else if (successData.levelEnded == LevelMenuButton.Top_3)
            {
                ProcessBeatBoss(ref successNotUnlock, Achievement.BOB_BEAT_BOSS_THIRD, Character.Bob, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.LOLA_BEAT_BOSS_THIRD, Character.Lola, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.RALPH_BEAT_BOSS_THIRD, Character.Ralph, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
                ProcessBeatBoss(ref successNotUnlock, Achievement.TANK_BEAT_BOSS_THIRD, Character.Tank, successData.playerSkin1, successData.isCoop, successData.playerSkin2);
            }
        }

        // Pattern for each counter group: the stat is only added to while its third tier is still
        // locked. Once that tier is unlocked, this level's count is not added to the Steam stat,
        // and the lower tiers are not checked here.
        int stats;
        ach = successNotUnlock.Find(delegate(Achievement_t achievment)
        {
            return achievment.m_eAchievementID == Achievement.KILL_FOOS_3;
        }
        );
        if (ach != null)
        {
            // Example: a stored kill count of 95 plus 7 kills this level writes 102, which unlocks
            // KILL_FOOS_1 (100) but not KILL_FOOS_2 (1000).
            stats = UpdateStatSuccess(Statistics.STAT_NUMBER_KILL.ToString(), successData.nbrEnemy);

            ProcessStatSuccess(ref successNotUnlock, Achievement.KILL_FOOS_1, 100, stats);
            ProcessStatSuccess(ref successNotUnlock, Achievement.KILL_FOOS_2, 1000, stats);
            ProcessStatSuccess(ref successNotUnlock, Achievement.KILL_FOOS_3, 10000, stats);
        }

        ach = successNotUnlock.Find(delegate(Achievement_t achievment)
        {
            return achievment.m_eAchievementID == Achievement.PICK_YELLOW_CRISTAL_3;
        }
        );
        if (ach != null)
        {
            // Crystals use the same 100 / 1000 / 10000 tiers as kills, fed by nbrPieceOfLoot.
            stats = UpdateStatSuccess(Statistics.STAT_NUMBER_YELLOW_CRISTAL.ToString(), successData.nbrPieceOfLoot);

            ProcessStatSuccess(ref successNotUnlock, Achievement.PICK_YELLOW_CRISTAL_1, 100, stats);
            ProcessStatSuccess(ref successNotUnlock, Achievement.PICK_YELLOW_CRISTAL_2, 1000, stats);
            ProcessStatSuccess(ref successNotUnlock, Achievement.PICK_YELLOW_CRISTAL_3, 10000, stats);
        }

        ach = successNotUnlock.Find(delegate(Achievement_t achievment)
        {
            return achievment.m_eAchievementID == Achievement.PICK_UP_COIN_3;
        }
        );
        if (ach != null)
        {
            // Coins use lower tiers of 10 / 100 / 1000.
            stats = UpdateStatSuccess(Statistics.STAT_NUMBER_COIN.ToString(), successData.nbrCoin);

            ProcessStatSuccess(ref successNotUnlock, Achievement.PICK_UP_COIN_1, 10, stats);
            ProcessStatSuccess(ref successNotUnlock, Achievement.PICK_UP_COIN_2, 100, stats);
            ProcessStatSuccess(ref successNotUnlock, Achievement.PICK_UP_COIN_3, 1000, stats);
        }

        ach = successNotUnlock.Find(delegate(Achievement_t achievment)
        {
            return achievment.m_eAchievementID == Achievement.BUYING_3;
        }
        );
        if (ach != null)
        {
            // Purchases use tiers of 10 / 50 / 100.
            stats = UpdateStatSuccess(Statistics.STAT_NUMBER_BUYING.ToString(), successData.nbrBuying);

            ProcessStatSuccess(ref successNotUnlock, Achievement.BUYING_1, 10, stats);
            ProcessStatSuccess(ref successNotUnlock, Achievement.BUYING_2, 50, stats);
            ProcessStatSuccess(ref successNotUnlock, Achievement.BUYING_3, 100, stats);
        }

        // Applies the save-based conditions of the current save to whatever is still locked. The
        // returned list is not needed here because the working list is not used afterwards.
        CheckSuccessFromSave(successNotUnlock, globalData);

        // A single commit covers every SetStat and SetAchievement made during this pass.
        StoreStats();
    }

    /// <summary>
    /// Unlocks idAchievment only when the level just ended is idLevel and the achievement is still
    /// in the locked list.
    /// </summary>
    private void ProcessFinishLevelInCoop(ref System.Collections.Generic.List<Achievement_t> successNotUnlock, Achievement idAchievment, LevelMenuButton idLevelEnded, LevelMenuButton idLevel)
    {
        Achievement_t ach = null;
        ach = successNotUnlock.Find(delegate(Achievement_t achievment)
        {
            return achievment.m_eAchievementID == idAchievment;
        }
        );
        if (ach != null)
        {
            if (idLevelEnded == idLevel)
            {
                successNotUnlock.Remove(ach);
                UnlockAchievement(ach);
            }
        }
    }

    /// <summary>
    /// In solo play only player one's skin counts; in coop either skin may match. Example: a coop
    /// win at Bottom_3 with skins Lola and Tank unlocks LOLA_BEAT_BOSS_FIRST and
    /// TANK_BEAT_BOSS_FIRST.
    /// </summary>
    private void ProcessBeatBoss(ref System.Collections.Generic.List<Achievement_t> successNotUnlock, Achievement idAchievment, Character skinTested, Character skinP1, bool isCoop, Character skinP2)
    {
        Achievement_t ach = null;
        ach = successNotUnlock.Find(delegate(Achievement_t achievment)
        {
            return achievment.m_eAchievementID == idAchievment;
        }
        );
        if (ach != null)
        {
            if (skinP1 == skinTested || (isCoop && skinP2 == skinTested))
            {
                successNotUnlock.Remove(ach);
                UnlockAchievement(ach);
            }
        }
    }

    /// <summary>
    /// Read-add-write on one Steam stat. It returns the new total so the caller can compare it
    /// against tier thresholds; the write stays pending until StoreStats.
    /// </summary>
    private int UpdateStatSuccess(string idStat, int currentScore)
    {
        int stats = 0;
        SteamUserStats.GetStat(idStat, out stats);

        stats += currentScore;
        SteamUserStats.SetStat(idStat, stats);

        return stats;
    }

    /// <summary>
    /// The comparison uses &gt;=, so reaching a threshold exactly unlocks the tier. Tiers already
    /// unlocked are missing from the list and are skipped.
    /// </summary>
    private void ProcessStatSuccess(ref System.Collections.Generic.List<Achievement_t> successNotUnlock, Achievement idAchievment,int nbrTresholdToSucceed, int currentScore)
    {
        Achievement_t ach = null;
        ach = successNotUnlock.Find(delegate(Achievement_t achievment)
        {
            return achievment.m_eAchievementID == idAchievment;
        }
        );
        if (ach != null)
        {
            if (currentScore >= nbrTresholdToSucceed)
            {
                successNotUnlock.Remove(ach);
                UnlockAchievement(ach);
            }
        }
    }

    /// <summary>
    /// Re-checks the save-derived achievements across every existing save slot, then commits any
    /// unlocks with StoreStats.
    /// </summary>
    public void CheckSuccess(SaveData saveData)
    {
        System.Collections.Generic.List<Achievement_t> successNotUnlock = GetAllLockAchievments();

        CheckSuccess(saveData, successNotUnlock);

        StoreStats();
    }

    /// <summary>
    /// Walks the existing save indices in order and loads each save's global data. Achievements
    /// unlocked by one save are dropped from the working list before the next save is checked, so
    /// none is unlocked twice.
    /// </summary>
    private void CheckSuccess(SaveData saveData, System.Collections.Generic.List<Achievement_t> successNotUnlock)
    {
        System.Collections.Generic.List<int> listIndexSave = saveData.GetIndexSaveExist();
        for (int i = 0; i < listIndexSave.Count; i++)
        {
            // Stops loading further saves once nothing is left locked.
            if (successNotUnlock.Count == 0)
            {
                return;
            }
            GlobalSaveData globalData = saveData.LoadGlobalSaveData2(listIndexSave[i]);
            // The unlocked entries are returned and removed here rather than inside
            // CheckSuccessFromSave, because removing from a List during a foreach over it throws
            // InvalidOperationException.
            System.Collections.Generic.List<Achievement_t> toRemove = CheckSuccessFromSave(successNotUnlock, globalData);
            foreach (Achievement_t ach in toRemove)
            {
                successNotUnlock.Remove(ach);
            }
        }
    }

    /// <summary>
    /// Tests each locked entry against one save's collection and unlocks those that pass.
    /// Achievements without a case below keep isSucces false and are left alone. The caller
    /// receives the unlocked entries to remove them.
    /// </summary>
    private System.Collections.Generic.List<Achievement_t> CheckSuccessFromSave(System.Collections.Generic.List<Achievement_t> successNotUnlock, GlobalSaveData data)
    {
        System.Collections.Generic.List<Achievement_t> achievmentToDelete = new System.Collections.Generic.List<Achievement_t>();
        foreach (Achievement_t ach in successNotUnlock)
        {
            bool isSucces = false;
            switch (ach.m_eAchievementID)
            {
                // CAMPAIGN_NORMAL and UNLOCK_RALPH share the same test, as do CAMPAIGN_HARDCORE
                // and UNLOCK_TANK, so a save holding that character unlocks both achievements of
                // the pair at once.
                case Achievement.CAMPAIGN_NORMAL:
                    isSucces = data.collection.characters.Contains(Character.Ralph);
                    break;
                case Achievement.CAMPAIGN_HARDCORE:
                    isSucces = data.collection.characters.Contains(Character.Tank);
                    break;
                case Achievement.UNLOCK_RALPH:
                    isSucces = data.collection.characters.Contains(Character.Ralph);
                    break;
                case Achievement.UNLOCK_TANK:
                    isSucces = data.collection.characters.Contains(Character.Tank);
                    break;
                case Achievement.FIND_STORY:
                    isSucces = data.collection.IsAllStoryUnlocked();
                    break;
                case Achievement.UNLOCK_SECRET_LEVEL:
                    isSucces = data.collection.HiddenIsUnlock();
                    break;
                // Boss achievements are derived from whether the save's collection reports the
                // matching boss level as unlocked.
                case Achievement.BEAT_BOSS_FIRST:
                    isSucces = data.collection.IsLevelUnlocked(LevelMenuButton.Bottom_3);
                    break;
                case Achievement.BEAT_BOSS_SECOND:
                    isSucces = data.collection.IsLevelUnlocked(LevelMenuButton.Middle_3);
                    break;
                case Achievement.BEAT_BOSS_THIRD:
                    isSucces = data.collection.IsLevelUnlocked(LevelMenuButton.Top_3);
                    break;
            }
            if (isSucces)
            {
                achievmentToDelete.Add(ach);
                UnlockAchievement(ach);
            }
        }
        // Holds only the entries unlocked by this save; the input list is left unchanged.
        return achievmentToDelete;
    }
#endregion
}
