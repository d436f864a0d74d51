/*
 * Drives the menu scenes that Menus builds through GlobalManager with two attached InControl pads.
 * It selects objects through the EventSystem and sends them submit events or timed pad presses. It
 * then checks the selection, popups, save data, PlayerPrefs, mixer values and GlobalManager state.
 * Tests that need an existing save write it with Menus.SaveSlot before Menus.Boot. Until waits
 * frame by frame for a condition. ToLevelMenu is the shared route from the start screen through
 * save slot 1 to the level menu.
 */
using System;
using InControl;
using Steamworks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu (save slots, options) and the level menu (free mode, tutorial, campaign, character choice) up to GlobalManager.StartGame.
public class MenuTests : GameTest
{
    /// <summary>
    /// Two pads let the character choice test a second player joining.
    /// </summary>
    readonly InputDevice pad1 = new InputDevice("Pad1"), pad2 = new InputDevice("Pad2");

    /// <summary>
    /// xUnit creates a new instance for each test, so both pads are attached before every test.
    /// </summary>
    public MenuTests()
    {
        InputManager.AttachDevice(pad1);
        InputManager.AttachDevice(pad2);
    }

    /// <summary>
    /// Returns null when there is no EventSystem or nothing is selected.
    /// </summary>
    static string Selected() { GameObject go = EventSystem.current?.currentSelectedGameObject; return go == null ? null : go.name; }

    /// <summary>
    /// Looks under MainMenuInteract, or under UILevelMenu when the main menu object is not found.
    /// </summary>
    static GameObject Find(string name) { return HelperGO.GetGOByNameRecursivlyFromParent(name, GameObject.Find("MainMenuInteract") ?? GameObject.Find("UILevelMenu")); }

    /// <summary>
    /// Steps at most 1000 frames, then asserts, so a condition that never comes true fails the test
    /// instead of hanging it.
    /// </summary>
    static void Until(Func<bool> done) { for (int i = 0; i < 1000 && !done(); i++) UnityPlayer.Step(); Assert.True(done()); }

    // What the UI input module does on validate: submit to the selected button.
    static void Submit() { ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler); Frames(1); }

    static void Press(string button, string within = null)
    {
        // within narrows the search to one parent where a name occurs twice: Options is both a
        // MenuButton child and the options panel, so Press("Options", "MenuButton") reaches the
        // button.
        EventSystem.current.SetSelectedGameObject(within == null ? Find(button) : HelperGO.GetGOByNameRecursivlyFromParent(button, Find(within)));
        Submit();
    }

    // After the menus' input lock (0.25 s), one frame pressed.
    static void Tap(InputDevice pad, InputControlType control) { Frames(15); pad.SetControl(control, 1); Frames(1); pad.SetControl(control, 0); Frames(1); }

    static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

    static string PopUpText() { return Find("PopUpText").GetComponent<Text>().text; }

    /// <summary>
    /// Start, then StartCampaign, opens the save slots; the third Submit loads the selected slot,
    /// SaveSlot1, and the level menu opens with Campaign selected.
    /// </summary>
    static void ToLevelMenu()
    {
        Until(() => Selected() == "Start"); Submit();
        Until(() => Selected() == "StartCampaign"); Submit();
        Submit();
        Until(() => Selected() == "Campaign");
    }

    [Fact]
    public void MainMenuOptionsAndLevelMenuReachStartGame()
    {
        // A French Steam UI language makes the game start in French; the finally block puts
        // English back for the other tests.
        SteamUtils.SteamUILanguage = "french";
        try
        {
            // Unlocking Bottom_2 in slot 1 lets the character choice open for that level.
            Menus.SaveSlot(1, g => g.collection.SetLevelUnlock(LevelMenuButton.Bottom_2));
            GlobalManager gm = Menus.Boot();
            Until(() => Selected() == "Start");
            Assert.True(GlobalText.IsFrenchLanguage());
            Submit();
            Until(() => Selected() == "StartCampaign");

            Press("Options", "MenuButton");
            // Opening Options selects Language and plays the Validated UI sound.
            Assert.Equal("Language", Selected());
            Assert.Equal("Validated", GameObject.Find("RootSound").GetComponent<SoundManager>().GetUIButtonSouce(SoundManager.TypeSound.UIButton).lastOneShot.name);
            Submit();
            // Submitting on Language switches the button to English.
            Assert.Equal("ENGLISH", GameObject.Find("buttonLanguage").GetComponent<Text>().text);
            // Six presses on Sound and one on Music; the next assertion fixes the PlayerPrefs and
            // mixer values that result.
            for (int i = 0; i < 6; i++) Press("Sound");
            Press("Music");
            AudioMixer mixer = GameObject.Find("RootSound").GetComponent<SoundManager>().master;
            mixer.GetFloat("sfxVol", out float sfx);
            mixer.GetFloat("musicVol", out float music);
            Assert.Equal((0, 6, -55f, -17f), (PlayerPrefs.GetInt("Sound"), PlayerPrefs.GetInt("Music"), sfx, music));
            // Action2 backs out of the options to StartCampaign.
            Tap(pad1, InputControlType.Action2);
            Assert.Equal("StartCampaign", Selected());

            Submit();
            Assert.Equal("SaveSlot1", Selected());
            Submit();
            Until(() => Selected() == "Campaign");

            Press("Bottom_2");
            // Pad 1 confirms its character, and pad 2's first Action1 brings in a second player.
            Tap(pad1, InputControlType.Action1);
            Tap(pad2, InputControlType.Action1);
            Tap(pad2, InputControlType.Action1);
            // Confirming pad 2 again without moving does not show LaunchGame; once pad 2 moves
            // right and confirms, it does.
            Assert.False(Find("LaunchGame").activeSelf);
            Tap(pad2, InputControlType.LeftStickRight);
            Tap(pad2, InputControlType.Action1);
            Assert.True(Find("LaunchGame").activeSelf);
            // Pad 1 then launches, and the GameBase scene loads with Bob and Lola.
            Tap(pad1, InputControlType.Action1);
            Until(() => Loaded("GameBase"));

            Assert.True(gm.startGame && gm.isTowPlayerGame && !gm.IsTutorial());
            Assert.Equal(("Bob", "Lola", LevelMenuButton.Bottom_2, "Bottom"), (gm.GetSkinPlayer1(), gm.GetSkinPlayer2(), gm.levelLaunch, gm.GetPartNameCurrentLevel()));
            Assert.False(Loaded("LevelMenu"));
            AssertNoException();
        }
        finally { SteamUtils.SteamUILanguage = "english"; }
    }

    [Fact]
    public void ErasingASaveSlotAsksFirst()
    {
        // The edit changes nothing, but SaveSlot still writes slot 2 to disk.
        Menus.SaveSlot(2, g => { });
        Menus.Boot();
        Until(() => Selected() == "Start"); Submit();
        Until(() => Selected() == "StartCampaign"); Submit();
        EventSystem.current.SetSelectedGameObject(Find("SaveSlot2"));
        // Selecting an existing slot shows the Suppress prompt.
        Assert.True(Find("Suppress").activeSelf);

        Tap(pad1, InputControlType.Action4);
        // Action4 opens the erase popup with No selected; answering No keeps the save.
        Assert.Equal("No", Selected());
        Submit();
        Assert.True(new SaveData().IsIndexSaveExist(2));

        Tap(pad1, InputControlType.Action4);
        Press("Yes");
        Assert.False(new SaveData().IsIndexSaveExist(2));
        Assert.Equal("SaveSlot2", Selected());
        Assert.False(Find("Suppress").activeSelf);
        AssertNoException();
    }

    [Theory]
    [InlineData("Yes", DifficultyMode.NORMAL, 3)]
    [InlineData("No", DifficultyMode.HARDCORE, 1)]
    public void NewCampaignTakesTheChosenDifficulty(string answer, DifficultyMode mode, int lives)
    {
        GlobalManager gm = Menus.Boot();
        ToLevelMenu();
        // With no campaign in the slot, submitting Campaign asks for the difficulty.
        Submit();
        Assert.Equal(GlobalText.GetTextPopUpLevelMenu(LevelMenuState.PopUpChooseDifficulty, 0), PopUpText());
        Press(answer);
        // A new campaign goes to the intro cinematic, and the save then holds the chosen
        // difficulty and life count.
        Until(() => Loaded("IntroCinematic"));

        CampaignMode saved = new SaveData().LoadGlobalSaveData2(1).campaign;
        Assert.Equal((mode, lives, LevelMenuState.Campaign), (saved.difficultyMode, saved.globalPlayersData.nbrLife, gm.currentLevelGameState));
        AssertNoException();
    }

    [Fact]
    public void ContinuedCampaignOpensOnlyItsCurrentLevel()
    {
        Menus.SaveSlot(1, g => { g.CreateNewCampaign(DifficultyMode.NORMAL); g.campaign.currentLevel = LevelMenuButton.Middle_1; });
        GlobalManager gm = Menus.Boot();
        ToLevelMenu();
        Submit();
        // An existing campaign is offered to continue, with Yes preselected; accepting selects its
        // current level.
        Assert.Equal("Yes", Selected());
        Submit();
        Until(() => Selected() == "Middle_1");
        Assert.Equal(LevelMenuState.Campaign, gm.currentLevelGameState);
        Assert.False(Find("Top_Hidden").activeSelf);

        // Bottom_3 and Top_1 open no character choice in this campaign; only Middle_1 does, and it
        // sets levelLaunch.
        Press("Bottom_3");
        Press("Top_1");
        Assert.False(Find("PopUpChoosePlayer").activeSelf);
        Press("Middle_1");
        Assert.True(Find("PopUpChoosePlayer").activeSelf);
        Assert.Equal(LevelMenuButton.Middle_1, gm.levelLaunch);
        AssertNoException();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ErasingTheCampaignAsksFirst(bool confirm)
    {
        Menus.SaveSlot(1, g => g.CreateNewCampaign(DifficultyMode.NORMAL));
        Menus.Boot();
        ToLevelMenu();
        Submit();
        // Declining to continue leads to the erase prompt, with No preselected.
        Press("No");
        Assert.Equal(GlobalText.GetTextPopUpLevelMenu(LevelMenuState.PopUpEraseCampaign, 0), PopUpText());
        Assert.Equal("No", Selected());

        Press(confirm ? "Yes" : "No");
        // Confirming resets the difficulty to NONE and returns to Campaign; declining keeps NORMAL
        // and reselects Yes.
        Assert.Equal(confirm ? DifficultyMode.NONE : DifficultyMode.NORMAL, new SaveData().LoadGlobalSaveData2(1).campaign.difficultyMode);
        Assert.Equal(confirm ? "Campaign" : "Yes", Selected());
        AssertNoException();
    }

    [Theory]
    [InlineData("Yes", true)]
    [InlineData("No", false)]
    public void BottomOneAsksForTheTutorial(string answer, bool tutorial)
    {
        Menus.SaveSlot(1, g => g.collection.SetLevelUnlock(LevelMenuButton.Bottom_1));
        GlobalManager gm = Menus.Boot();
        ToLevelMenu();
        Press("Bottom_1");
        Assert.Equal(GlobalText.GetTextPopUpLevelMenu(LevelMenuState.PopUpLaunchTutorial, 0), PopUpText());
        Press(answer);
        // After the answer, the YesNo group stops being interactable.
        Assert.False(Find("YesNoButton").GetComponent<CanvasGroup>().interactable);

        // One tap picks the character and the next starts the game, with a single player as Bob.
        Tap(pad1, InputControlType.Action1);
        Tap(pad1, InputControlType.Action1);
        Until(() => Loaded("GameBase"));
        Assert.Equal((tutorial, false, "Bob", LevelMenuButton.Bottom_1), (gm.IsTutorial(), gm.isTowPlayerGame, gm.GetSkinPlayer1(), gm.levelLaunch));
        AssertNoException();
    }

    [Fact]
    public void LockedLevelDoesNotStart()
    {
        // No save slot is written here, so Bottom_2 is not unlocked in this test.
        GlobalManager gm = Menus.Boot();
        ToLevelMenu();
        Press("Bottom_2");
        // Pressing the locked level opens no character choice and leaves levelLaunch at None.
        Assert.False(Find("PopUpChoosePlayer").activeSelf);
        Assert.Equal(LevelMenuButton.None, gm.levelLaunch);
        AssertNoException();
    }
}
