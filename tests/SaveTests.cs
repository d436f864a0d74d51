/*
 * Checks what ending a level writes to the save: the unlock events returned, the times list,
 * campaign progress, level records, and format migration on load. Boot creates a GlobalManager and
 * runs a frame. Campaign starts a new campaign in the current save and stores it. EndLevel runs
 * the level timer for some seconds and then asks for the end-of-level save. To check what was
 * really stored, a test resets the player with UnityPlayer.Reset and boots a fresh manager that
 * reads the save back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    /// <summary>
    /// One frame lets the new manager start before the test uses its save data.
    /// </summary>
    static GlobalManager Boot()
    {
        GlobalManager gm = new GameObject("GlobalManager").AddComponent<GlobalManager>();
        Frames(1);
        return gm;
    }

    // A level played for `seconds` then ended as GameManager.ProcessEndGame does.
    static List<UnlockEvent> EndLevel(GlobalManager gm, string level, int seconds, out List<int> times, bool allMystery = false, bool allBonus = false)
    {
        gm.SetLevel(level);
        gm.EnableUpdateTime(true, true);
        // Fifty frames count as one second of level time here: three seconds run 150 frames and
        // are reported as 3.
        Frames(seconds * 50);
        times = new List<int>();
        // The times list is filled through the ref parameter; its length depends on the mode, as
        // the unlock theory checks.
        return gm.SaveDataWhenLevelEnded(allMystery, allBonus, ref times);
    }

    static GlobalSaveData Campaign(GlobalManager gm, DifficultyMode difficulty)
    {
        GlobalSaveData data = gm.GetSaveData().GetGlobalSaveData();
        // The campaign is saved before the mode is set. The returned object is the live save data,
        // so the tests' later changes to it show up in what the manager saves.
        data.CreateNewCampaign(difficulty);
        gm.Save();
        gm.currentLevelGameState = LevelMenuState.Campaign;
        return data;
    }

    [Fact]
    public void CampaignLevelEndedIsSavedReadBackAndErased()
    {
        GlobalManager gm = Boot();
        // Slot 2 is loaded first, so the campaign and its level end are stored in that slot.
        gm.GetSaveData().LoadGlobalSaveData(2);
        Campaign(gm, DifficultyMode.NORMAL);
        List<UnlockEvent> unlocks = EndLevel(gm, "Bottom_3", 3, out List<int> times, allBonus: true);
        // Ending Bottom_3 with every bonus records a time, a checkpoint and the story, and the
        // times list reads 3, 3, 3, 0.
        Assert.Equal(new[] { UnlockEvent.TimeRecordLevel, UnlockEvent.UnlockCheckPoint, UnlockEvent.UnlockStory }, unlocks);
        Assert.Equal(new[] { 3, 3, 3, 0 }, times);
        Assert.True(gm.winLastLevel);

        // After a reset, only slot 2 exists. The campaign has moved on to Middle_1 with 3 seconds
        // spent, and Bottom_3 is unlocked with its bonus and a best time of 3.
        UnityPlayer.Reset();
        gm = Boot();
        SaveData save = gm.GetSaveData();
        Assert.Equal(new[] { 2 }, save.GetIndexSaveExist());
        save.LoadGlobalSaveData(2);
        GlobalSaveData data = save.GetGlobalSaveData();
        LevelSaveData level = data.collection.GetLevelData(LevelMenuButton.Bottom_3);
        Assert.Equal((DifficultyMode.NORMAL, LevelMenuButton.Middle_1, 3), (data.campaign.difficultyMode, data.campaign.currentLevel, data.campaign.currentTime));
        Assert.True(level.isUnlock && level.bonusUnlock && level.minTime == 3);

        // Erasing the campaign sets its difficulty back to NONE but keeps the collection's best
        // time; removing the slot leaves no saves.
        gm.EraseCampaign();
        save.LoadGlobalSaveData(2);
        Assert.Equal(DifficultyMode.NONE, save.GetGlobalSaveData().campaign.difficultyMode);
        Assert.Equal(3, save.GetGlobalSaveData().collection.GetLevelData(LevelMenuButton.Bottom_3).minTime);
        save.RemoveGlobalSaveData(2);
        Assert.Empty(save.GetIndexSaveExist());
        AssertNoException();
    }

    [Theory]
    [InlineData(LevelMenuState.Campaign, DifficultyMode.NORMAL, "Bottom_2", "TimeRecordLevel", LevelMenuButton.Bottom_3)]
    [InlineData(LevelMenuState.Campaign, DifficultyMode.NORMAL, "Middle_3", "TimeRecordLevel,UnlockCheckPoint", LevelMenuButton.Top_1)]
    [InlineData(LevelMenuState.Campaign, DifficultyMode.HARDCORE, "Bottom_3", "TimeRecordLevel", LevelMenuButton.Middle_1)]
    [InlineData(LevelMenuState.Campaign, DifficultyMode.NORMAL, "Top_3", "TimeRecordLevel,TimeRecordCampaign,UnlockRalph", LevelMenuButton.Bottom_1)]
    [InlineData(LevelMenuState.Campaign, DifficultyMode.HARDCORE, "Top_3", "TimeRecordLevel,TimeRecordCampaign,UnlockTank", LevelMenuButton.Bottom_1)]
    [InlineData(LevelMenuState.Free, DifficultyMode.NORMAL, "Top_3", "TimeRecordLevel", LevelMenuButton.Bottom_1)]
    [InlineData(LevelMenuState.Free, DifficultyMode.NORMAL, "Tutorial", "", LevelMenuButton.Bottom_1)]
    public void LevelEndUnlocksByLevelDifficultyAndMode(LevelMenuState state, DifficultyMode difficulty, string level, string expected, LevelMenuButton campaignLevel)
    {
        GlobalManager gm = Boot();
        GlobalSaveData data = Campaign(gm, difficulty);
        gm.currentLevelGameState = state;
        // Campaign progress moves to the next level, and Top_3 wraps back to Bottom_1. In NORMAL,
        // Middle_3 gives a checkpoint, while HARDCORE Bottom_3 gives none. In free mode the
        // campaign stays at Bottom_1 and the level is not counted as won.
        List<UnlockEvent> unlocks = EndLevel(gm, level, 2, out List<int> times);
        Assert.Equal(expected, string.Join(",", unlocks));
        // The times list has 4 entries in a campaign, 2 in free mode and none for the tutorial.
        Assert.Equal(level == "Tutorial" ? 0 : state == LevelMenuState.Campaign ? 4 : 2, times.Count);
        Assert.Equal(campaignLevel, data.campaign.currentLevel);
        Assert.Equal(state == LevelMenuState.Campaign, gm.winLastLevel);
        // The ?. and ?? make a missing level read as not unlocked, which is what the tutorial case
        // expects.
        Assert.Equal(level != "Tutorial", data.collection.GetLevelData(level)?.isUnlock ?? false);
    }

    [Fact]
    public void CharacterAlreadyUnlockedIsNotUnlockedAgain()
    {
        GlobalManager gm = Boot();
        Campaign(gm, DifficultyMode.NORMAL).collection.SetUnlockCharacter(Character.Ralph);
        // In NORMAL, Top_3 otherwise reports this character's unlock, as the theory above shows.
        Assert.DoesNotContain(UnlockEvent.UnlockRalph, EndLevel(gm, "Top_3", 1, out _));
    }

    [Theory]
    [InlineData(false, true, true)]
    [InlineData(true, true, false)]
    [InlineData(false, false, false)]
    public void StoryOnAllBonusOnlyOnce(bool alreadyUnlocked, bool allBonus, bool unlocked)
    {
        GlobalManager gm = Boot();
        gm.GetSaveData().GetGlobalSaveData().collection.GetLevelData(LevelMenuButton.Middle_2).bonusUnlock = alreadyUnlocked;
        // The story unlocks only when every bonus is found and the level's bonus was not already
        // unlocked; once set, bonusUnlock stays set.
        Assert.Equal(unlocked, EndLevel(gm, "Middle_2", 1, out _, allBonus: allBonus).Contains(UnlockEvent.UnlockStory));
        Assert.Equal(alreadyUnlocked || allBonus, gm.GetSaveData().GetGlobalSaveData().collection.GetLevelData(LevelMenuButton.Middle_2).bonusUnlock);
    }

    [Theory]
    [InlineData(true, true, true)]
    [InlineData(true, false, false)]
    [InlineData(false, true, false)]
    public void HiddenLevelOnAllMysteryOfEveryLevel(bool allMysteryHere, bool othersAllFound, bool unlocked)
    {
        GlobalManager gm = Boot();
        CollectionMode collection = gm.GetSaveData().GetGlobalSaveData().collection;
        // Walks the enum from Bottom_1 to Top_3 in order. Every level except Top_2 has its
        // mysteries found, and Bottom_1 is also left unfound when othersAllFound is false.
        for (LevelMenuButton l = LevelMenuButton.Bottom_1; l <= LevelMenuButton.Top_3; l++)
            collection.GetLevelData(l).mysteryUnlock = l != LevelMenuButton.Top_2 && (othersAllFound || l != LevelMenuButton.Bottom_1);
        // The hidden level unlocks only when Top_2 ends with all its mysteries and every other
        // level has all of theirs.
        Assert.Equal(unlocked, EndLevel(gm, "Top_2", 1, out _, allMystery: allMysteryHere).Contains(UnlockEvent.UnlockHiddenLevel));
        Assert.Equal(unlocked, collection.HiddenIsUnlock());
        Assert.Equal(allMysteryHere, collection.GetLevelData(LevelMenuButton.Top_2).mysteryUnlock);
    }

    [Theory]
    [InlineData(0, 3, true, 3)]
    [InlineData(5, 3, true, 3)]
    [InlineData(2, 3, false, 2)]
    [InlineData(3, 3, false, 3)]
    public void LevelTimeRecord(int record, int played, bool beaten, int newRecord)
    {
        GlobalManager gm = Boot();
        LevelSaveData level = gm.GetSaveData().GetGlobalSaveData().collection.GetLevelData(LevelMenuButton.Middle_1);
        level.minTime = record;
        // A stored 0 counts as no record, so any time beats it; a tie does not. previousMinTime
        // keeps the old record only when it is beaten, and otherwise stays 0.
        Assert.Equal(beaten, EndLevel(gm, "Middle_1", played, out List<int> times).Contains(UnlockEvent.TimeRecordLevel));
        Assert.Equal(new[] { played, newRecord }, times);
        Assert.Equal((newRecord, beaten ? record : 0), (level.minTime, level.previousMinTime));
    }

    [Theory]
    [InlineData(0, true, 12)]
    [InlineData(20, true, 12)]
    [InlineData(10, false, 10)]
    public void CampaignTimeRecordAtTheLastLevel(int record, bool beaten, int newRecord)
    {
        GlobalManager gm = Boot();
        GlobalSaveData data = Campaign(gm, DifficultyMode.NORMAL);
        data.collection.minTimeCampaign = record;
        // The 10 seconds already spent plus 2 played give a campaign time of 12, the third entry
        // in times; a record of 0 or 20 is beaten by it, and 10 is not.
        data.campaign.currentTime = 10;
        Assert.Equal(beaten, EndLevel(gm, "Top_3", 2, out List<int> times).Contains(UnlockEvent.TimeRecordCampaign));
        Assert.Equal(new[] { 2, 2, 12, newRecord }, times);
        Assert.Equal(beaten ? record : 0, data.collection.previousMinTimeCampaign);
    }

    [Theory]
    [InlineData(0f, DifficultyMode.HARDCORE, 2, 1, "Bob,Lola")]
    [InlineData(0f, DifficultyMode.NORMAL, 5, 1, "Bob,Lola")]
    [InlineData(0.1f, DifficultyMode.HARDCORE, 5, 4, "Bob")]
    public void OldSaveFormatIsMigratedOnLoad(float version, DifficultyMode difficulty, int campaignSlots, int freeSlots, string characters)
    {
        GlobalManager gm = Boot();
        GlobalSaveData old = Campaign(gm, difficulty);
        // Builds an old-format save: version changed, energy slots set to 5 and 4, and one
        // character removed, then saved. With no slot loaded beforehand, the test reads it back
        // from slot 1.
        old.version = version;
        old.campaign.globalPlayersData.player1Data.nbrSlotEnergy = 5;
        old.collection.globalPlayersData.player2Data.nbrSlotEnergy = 4;
        old.collection.characters.Remove(Character.Lola);
        gm.Save();

        UnityPlayer.Reset();
        SaveData save = Boot().GetSaveData();
        save.LoadGlobalSaveData(1);
        GlobalSaveData data = save.GetGlobalSaveData();
        // Loading migrates the save to version 0.1. From version 0, the removed character comes
        // back and the free-mode second player gets 1 slot; HARDCORE campaign slots drop to 2,
        // while NORMAL keeps 5. A 0.1 save is left as it was.
        Assert.Equal(0.1f, data.version);
        Assert.Equal(campaignSlots, data.campaign.globalPlayersData.player1Data.nbrSlotEnergy);
        Assert.Equal(freeSlots, data.collection.globalPlayersData.player2Data.nbrSlotEnergy);
        Assert.Equal(characters, string.Join(",", data.collection.characters));
    }
}
