/*
 * Checks that saved progress and level-end counters reach Steam as achievements and stats. Boot
 * clears every stat and achievement, gives MainMenu an empty scene builder and creates a
 * GlobalManager, so each test starts from a blank Steam state. One test writes a global save and
 * lets CheckSteamSuccess run for a frame. The other feeds two players' counters through
 * SaveDataWhenLevelEnded and ProcessSteamSucces. Achieved and Stat read the results back and
 * discard the calls' success flags.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamTests : GameTest
{
    static bool Achieved(string name) { bool achieved; SteamUserStats.GetAchievement(name, out achieved); return achieved; }

    static int Stat(string name) { int value; SteamUserStats.GetStat(name, out value); return value; }

    // The boot object as the host creates it: GlobalManager adds SteamGlobalManager on the in-memory Steam.
    static GlobalManager Boot()
    {
        // The true argument also clears achievements, so unlocks left by an earlier test cannot
        // satisfy these checks.
        SteamUserStats.ResetAllStats(true);
        UnityPlayer.RegisterScene("MainMenu", () => { });
        return new GameObject("GlobalManager").AddComponent<GlobalManager>();
    }

    [Fact]
    public void SavesThatEarnedAchievementsUnlockThemOnSteam()
    {
        GlobalManager global = Boot();
        SaveData save = global.GetSaveData();
        save.LoadGlobalSaveData(2);
        save.GetGlobalSaveData().collection.SetUnlockCharacter(Character.Ralph);
        save.GetGlobalSaveData().collection.SetLevelUnlock(LevelMenuButton.Bottom_3);
        save.Save();

        global.CheckSteamSuccess();
        Frames(1);
        foreach (string earned in new[] { "CAMPAIGN_NORMAL", "UNLOCK_RALPH", "BEAT_BOSS_FIRST" })
            Assert.True(Achieved(earned), earned);
        foreach (string notEarned in new[] { "CAMPAIGN_HARDCORE", "UNLOCK_TANK", "BEAT_BOSS_SECOND", "FIND_STORY", "UNLOCK_SECRET_LEVEL" })
            Assert.False(Achieved(notEarned), notEarned);
        Assert.Contains("Achievement 'UNLOCK_RALPH' unlocked!", log.ToString());
        AssertNoException();
    }

    [Fact]
    public void LevelEndAddsThePlayersCountsToStatsAndUnlocksWhatTheyReached()
    {
        GlobalManager global = Boot();
        global.GetSaveData().LoadGlobalSaveData(1);
        // Two players with skins Bob and Lola on Bottom_3 match the COOP, BOB and LOLA boss
        // achievements expected below.
        global.isTowPlayerGame = true;
        global.SetSkinPlayer1("Bob");
        global.SetSkinPlayer2("Lola");
        global.SetLevel("Bottom_3");
        PlayerData player1 = new GameObject("P1").AddComponent<PlayerData>(), player2 = new GameObject("P2").AddComponent<PlayerData>();
        player1.currentEnemyKilled = 60;
        player2.currentEnemyKilled = 45;
        player1.currentCoinLooted = 12;
        player2.currentNbrBuying = 3;
        // A value already in place shows that stats accumulate: 8 plus player2's 3 purchases gives
        // the 11 checked below.
        SteamUserStats.SetStat("STAT_NUMBER_BUYING", 8);

        List<int> times = new List<int>();
        global.SaveDataWhenLevelEnded(false, false, ref times);
        global.ProcessSteamSucces(player1, player2);
        // Each stat is summed over both players: kills 60 + 45 = 105, coins 12 + 0 = 12, buying 8
        // + 3 = 11, and no yellow crystals.
        Assert.Equal(new[] { 105, 0, 12, 11 }, new[] { Stat("STAT_NUMBER_KILL"), Stat("STAT_NUMBER_YELLOW_CRISTAL"), Stat("STAT_NUMBER_COIN"), Stat("STAT_NUMBER_BUYING") });
        foreach (string earned in new[] { "KILL_FOOS_1", "PICK_UP_COIN_1", "BUYING_1", "COOP_BEAT_BOSS_FIRST", "BOB_BEAT_BOSS_FIRST", "LOLA_BEAT_BOSS_FIRST", "BEAT_BOSS_FIRST" })
            Assert.True(Achieved(earned), earned);
        foreach (string notEarned in new[] { "KILL_FOOS_2", "PICK_UP_COIN_2", "PICK_YELLOW_CRISTAL_1", "RALPH_BEAT_BOSS_FIRST", "COOP_END_LEVEL_FIRST", "BOB_BEAT_BOSS_SECOND", "FINISH_SECRET_LEVEL" })
            Assert.False(Achieved(notEarned), notEarned);

        // A null second player is accepted, and only player1's counters are added again, so kills
        // grow from 105 to 165.
        global.ProcessSteamSucces(player1, null);
        Assert.Equal(165, Stat("STAT_NUMBER_KILL"));
        AssertNoException();
    }
}
