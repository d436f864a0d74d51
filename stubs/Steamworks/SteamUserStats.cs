// Stand-in for Steamworks.NET's SteamUserStats: the user's stats and achievements kept in memory; requests and stores answer by callback.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static Dictionary<string, int> intStats = new Dictionary<string, int>();
        private static HashSet<string> achieved = new HashSet<string>();
        private static List<string> unlockedSinceStore = new List<string>();

        private static ulong GameID { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.IsRunning)
                return false;
            CallbackDispatcher.Post(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool StoreStats()
        {
            if (!SteamAPI.IsRunning)
                return false;
            CallbackDispatcher.Post(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            foreach (string name in unlockedSinceStore)
                CallbackDispatcher.Post(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name });
            unlockedSinceStore.Clear();
            return true;
        }

        /// <summary>
        /// Any non-empty name gives true, even one never configured for the app; Steamworks returns
        /// false for unknown achievements.
        /// </summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return !string.IsNullOrEmpty(pchName);
        }

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName))
                return false;
            if (achieved.Add(pchName))
                unlockedSinceStore.Add(pchName);
            return true;
        }

        // "name" gives the API name back, other keys an empty string.
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return pchKey == "name" ? pchName : string.Empty;
        }

        /// <summary>
        /// An unknown stat reads as 0 with true here, where Steamworks returns false.
        /// </summary>
        public static bool GetStat(string pchName, out int pData)
        {
            intStats.TryGetValue(pchName, out pData);
            return !string.IsNullOrEmpty(pchName);
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (string.IsNullOrEmpty(pchName))
                return false;
            intStats[pchName] = nData;
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            intStats.Clear();
            if (bAchievementsToo)
            {
                achieved.Clear();
                unlockedSinceStore.Clear();
            }
            return true;
        }
    }
}
