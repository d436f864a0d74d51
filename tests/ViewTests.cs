/*
 * Drives the in-game views built by Views through simulated navigation, key and pad input, and
 * checks what they show and which GameManager commands they issue. StartLevelUI boots the player
 * prefab and builds the loading view, UI scene and sound tree. It then creates a PlayerManager and
 * joins it to a GameEventManager whose command callback only appends to commands, so tests assert
 * on the list instead of running the commands. The player and ui fields are set there and read by
 * the level tests; the cinematic test builds its own scenes. Submit, Selected and In are the
 * probes: they press a named button, read the current selection and read an animator's current
 * state.
 */
using System.Collections.Generic;
using InControl;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ViewTests : GameTest
{
    /// <summary>
    /// xUnit creates a fresh instance for each test, so each test starts with an empty command
    /// list.
    /// </summary>
    readonly List<GameManager.CmdGame> commands = new List<GameManager.CmdGame>();
    PlayerManager player;
    PlayerGlobalUI ui;

    // GameManager.InitGameManager then OnUILoaded: the UI scene, the player initialised (InitPlayerUI), the GameEventManager joined to the views.
    void StartLevelUI()
    {
        PlayerPrefab.Boot();
        Loading loading = LoadingUI();
        PlayerPrefab.LoadUIScene();
        SoundManager sound = SoundTree.Build();
        // The player is built only after one frame has run on the UI scene and the sound tree.
        Frames(1);
        player = PlayerPrefab.Build().GetComponent<PlayerManager>();
        GameEventManager events = new GameEventManager(loading, (cmd, args) => commands.Add(cmd));
        player.InitManager("Bob");
        events.SetPlayer1Manager(player);
        player.SetSoundManager(null);
        events.SetGlobalUI(player.playerGlobalUI);
        events.SetSoundManager(sound);
        // Global data is created and initialised before the player's own data is loaded from
        // GlobalManager's player1 save.
        player.CreateGlobaleData(player, null);
        player.InitializeGlobalDatas(DifficultyMode.NORMAL, 3, 3, 0);
        player.InitializeDatas(GlobalManager.Instance.GetPlayerData().player1Data);
        ui = player.playerGlobalUI;
    }

    static Loading LoadingUI()
    {
        GameObject root = new GameObject("UIRootLoading", typeof(Canvas));
        GameObject fade = Views.Anim(Views.C(root, "Fade"), "FadeIn", "FadeOut");
        RuntimeAnimatorController controller = fade.GetComponent<Animator>().runtimeAnimatorController;
        // Overrides the trigger-to-same-name transitions that Anim sets up, so FadeIn ends in
        // FullDisplay and FadeOut ends in NoDisplay.
        controller.transitions["FadeIn"] = "FullDisplay";
        controller.transitions["FadeOut"] = "NoDisplay";
        // Replaces the StateItemBehavior that Anim put at index 0 with a FadeBehavior.
        controller.behaviours[0] = ScriptableObject.CreateInstance<FadeBehavior>();
        return root.AddComponent<Loading>();
    }

    static GameObject Find(Component root, string name) { return HelperGO.GetGOByNameRecursivlyFromParent(name, root.gameObject); }

    // As a pad does: the button selected by navigation for a frame, then submitted.
    static void Submit(Component root, string name)
    {
        EventSystem.current.SetSelectedGameObject(Find(root, name));
        // One frame runs between selecting and submitting, as when navigation moves focus before
        // the press.
        Frames(1);
        ExecuteEvents.Execute(Find(root, name), new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
    }

    static string Selected() { GameObject go = EventSystem.current.currentSelectedGameObject; return go == null ? null : go.name; }

    /// <summary>
    /// Reads only layer 0's current state, so a transition still in progress reads as its source
    /// state.
    /// </summary>
    static bool In(GameObject go, string state) { return go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

    [Fact]
    public void PauseContinuesConfirmsRetryAndRemapsAKeyOnThePlayerController()
    {
        StartLevelUI();
        PauseView pause = ui.pauseView;
        ui.EnablePause(true, false, true, true);
        Frames(2);
        Assert.True(In(pause.gameObject, "SHOW"));
        Assert.Equal("Continue", Selected());

        Submit(pause, "Retry");
        GameObject popUp = Find(ui.GetUIRoot().transform, "PopUpContainer");
        Assert.True(popUp.activeSelf);
        Assert.Equal("Voulez-vous recommencer le niveau, vous perdrez une vie ?", Find(popUp.transform, "PopUpText").GetComponent<Text>().text);
        // Focus starts on No; declining closes the pop-up, disables its buttons and hands focus
        // back to Retry.
        Assert.Equal("No", Selected());
        Submit(popUp.transform, "No");
        Frames(1);
        Assert.False(popUp.activeSelf);
        Assert.False(Find(popUp.transform, "YesNoButton").GetComponent<CanvasGroup>().interactable);
        Assert.Equal("Retry", Selected());

        // Command opens the controls page, and its ReMap button opens the remap grid.
        Submit(pause, "Command");
        Submit(pause, "ReMap");
        Assert.True(Find(pause, "ReMapContainer").activeSelf);
        Submit(pause, ReMapKey.Fire.ToString());
        Assert.True(Find(pause, "TextPushAKey").activeSelf);
        // F is held for 30 frames before release; the new mapping must then show both on the
        // controller and on the Fire button's InputKeyboard label, and the prompt must close.
        InputManager.SetKeyPressed(Key.F, true);
        Frames(30);
        InputManager.SetKeyPressed(Key.F, false);
        Assert.Equal("F", player.GetPlayerController().GetAllKeyMappedByAction()[ReMapKey.Fire]);
        Assert.Equal("F", Find(Find(pause, ReMapKey.Fire.ToString()).transform, "InputKeyboard").GetComponent<Text>().text);
        Assert.False(Find(pause, "TextPushAKey").activeSelf);

        Submit(pause, "EndReMap");
        Submit(pause, "Continue");
        Frames(1);
        // Over the whole sequence only PauseMenu is recorded; the declined retry and the remap
        // issue no command.
        Assert.Equal(new[] { GameManager.CmdGame.PauseMenu }, commands);
        AssertNoException();
    }

    // The die screen (a life left) restarts the level; the game over screen goes back to the level menu.
    [Theory]
    [InlineData(true, "Die", "Continue", "RegenerateCurrentLevel")]
    [InlineData(false, "GameOver", "MainMenu", "LevelMenu")]
    public void DeathScreensButtonLeadsOn(bool dying, string screen, string button, string outcome)
    {
        StartLevelUI();
        GameOverView view = ui.gameOverView;
        // On the die screen, lives go from 3 before it shows to 2 after it becomes interactive, so
        // the Background text must read 2; the game over screen leaves that text empty.
        if (dying) ui.SetNbrLifeDieScreen(3, false);
        ui.EnableGameOver(true, dying);
        if (dying) ui.GameOverViewSetDeadSprite("Bob", string.Empty);
        ui.EnableGameOverViewInteract();
        if (dying) ui.SetNbrLifeDieScreen(2, true);
        Assert.True(Find(view, screen).activeSelf);
        Assert.Equal(!dying, Find(view, "GameOver").activeSelf);
        Assert.Equal(dying ? "2" : "", Find(Find(view, "Background").transform, "Text").GetComponent<Text>().text);
        Assert.Equal(button, Selected());

        Submit(Find(view, screen).transform, button);
        Frames(10);
        // The die screen's Continue shows up as the RegenerateCurrentLevel command, while game
        // over's MainMenu issues no command and shows up as the active scene becoming LevelMenu.
        Assert.Equal(outcome, commands.Count > 0 ? commands[0].ToString() : SceneManager.GetActiveScene().name);
        AssertNoException();
    }

    [Fact]
    public void ResultsChainToTheMenuThenUnlockPopUpsThenNextLevel()
    {
        StartLevelUI();
        GlobalManager.Instance.SetLevel("Bottom_1");
        EndGameView view = ui.endGameView;
        // Only slot 1 is true in the dictionary, so Slot1 plays Appear and Slot2 plays Disappear.
        ui.EnableEndGame(true, 1, new Dictionary<int, bool> { { 1, true }, { 2, false }, { 3, false }, { 4, false } }, 1, 3, false, false);
        view.SetUnlockEvent(new List<UnlockEvent> { UnlockEvent.UnlockCheckPoint, UnlockEvent.TimeRecordLevel });
        view.EnableTime(true, "00:01:00", "00:00:50");
        view.EnableSpecificPlayer(true, true, 5, 2, "Bob");
        view.EnableSpecificPlayer(false, false);
        view.Launch();
        Frames(10);

        Assert.True(Find(Find(view, "TimeLevel").transform, "New").activeSelf);
        Assert.False(Find(Find(view, "TimeCampaign").transform, "New").activeSelf);
        Assert.True(In(Find(view, "Slot1"), "Appear"));
        Assert.True(In(Find(view, "Slot2"), "Disappear"));
        Assert.Equal("1/3", Find(Find(view, "BonusContainer").transform, "Text").GetComponent<Text>().text);
        Assert.True(In(Find(view, "MenuButtonBackGround"), "SHOW"));
        Assert.Equal("NextLevel", Selected());

        Submit(view, "NextLevel");
        GameObject popUp = Find(ui.GetUIRoot().transform, "PopUpContainer");
        Assert.True(popUp.activeSelf);
        Assert.Equal(GlobalText.GetTextPopUp_EndGame(UnlockEvent.UnlockCheckPoint), Find(popUp.transform, "PopUpText").GetComponent<Text>().text);
        // NextLevel first shows the UnlockCheckPoint pop-up and sends nothing; NextLevel is
        // recorded only after Yes.
        Assert.Empty(commands);
        Submit(popUp.transform, "Yes");
        Frames(3);
        Assert.False(popUp.activeSelf);
        Assert.False(Find(popUp.transform, "YesNoButton").GetComponent<CanvasGroup>().interactable);
        Assert.Equal(new[] { GameManager.CmdGame.NextLevel }, commands);
        AssertNoException();
    }

    // Level start plays two steps (the first timed); a later single timed step must hide when its time is up, not replay the old next step.
    [Fact]
    public void TutorialStepsChainThenATimedStepHides()
    {
        StartLevelUI();
        TutorialGameView view = ui.tutorialView;
        // Move is the first step and is timed; after 60 frames Jump has replaced it.
        view.PlaySteps(new List<string> { "Move", "Jump" }, new List<float> { 1f, -1f }, false);
        Frames(2);
        Assert.True(Find(view, "Move").activeSelf);
        Frames(60);
        Assert.True(Find(view, "Jump").activeSelf);
        Assert.False(Find(view, "Move").activeSelf);

        view.PlayStep(true, "Glide", 1f, true, true, false);
        Frames(2);
        Assert.True(In(view.gameObject, "SHOW"));
        Frames(60);
        // The single Glide step stays active while the view itself moves to HIDE, instead of
        // another step being shown.
        Assert.True(Find(view, "Glide").activeSelf);
        Assert.True(In(view.gameObject, "HIDE"));
        AssertNoException();
    }

    [Fact]
    public void HudShowsHeartsAndPowerJumpSlots()
    {
        StartLevelUI();
        // One energy slot with four energy yields four heart children in SlotContainer.
        player.InitializeDatas(new PlayerSaveData { nbrSlotEnergy = 1, nbrEnergy = 4 });
        Frames(1);
        GameObject hearts = Find(ui.GetUIRoot().transform, "SlotContainer");
        Assert.Equal(4, hearts.transform.childCount);
        // After losing one energy, the third heart's second child is still active and the fourth
        // heart's is not.
        player.playerData.UpdateEnergyData(-1);
        Assert.True(hearts.transform.GetChild(2).GetChild(1).gameObject.activeSelf);
        Assert.False(hearts.transform.GetChild(3).GetChild(1).gameObject.activeSelf);

        // Two increases leave Slot2 on its appear animation and Slot3 on disappear, with Back
        // shown.
        player.playersGlobalData.UpPowerJumpData(1, 5);
        player.playersGlobalData.UpPowerJumpData(1, 5);
        GameObject jump = Find(ui.GetUIRoot().transform, "PowerJumpContainer");
        Assert.Equal("appear", Find(jump.transform, "Slot2").GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0).animation.name);
        Assert.Equal("disappear", Find(jump.transform, "Slot3").GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0).animation.name);
        Assert.True(Find(jump.transform, "Back").activeSelf);
        AssertNoException();
    }

    [Fact]
    public void CinematicSkipsOnTheSecondPressAndReturnsToTheLevelMenu()
    {
        PlayerPrefab.Boot();
        // Loading UILoading rebuilds the view from LoadingUI. IntroCinematic gets a sound tree, a
        // Cinematic animator and a SkipContainer whose Text becomes the manager's skip text.
        UnityPlayer.RegisterScene("UILoading", () => LoadingUI());
        // The IntroCinematic builder sets this, so the loop below can read the skip prompt.
        GameObject skip = null;
        UnityPlayer.RegisterScene("IntroCinematic", () =>
        {
            GameObject root = new GameObject("UIRoot");
            SoundTree.Build(root.transform);
            GameObject cinematic = Views.Anim(Views.C(root, "Cinematic"), "End");
            skip = Views.C(cinematic, "SkipContainer");
            cinematic.AddComponent<CinematicManager>().skiptext = Views.C(skip, "Text", typeof(Text)).GetComponent<Text>();
        });
        // A simulated pad whose Action1 is pressed and released below.
        InputDevice pad = new InputDevice("Pad");
        InputManager.AttachDevice(pad);
        GlobalManager.Instance.StartCampaign();
        Frames(10);
        Assert.Equal("IntroCinematic", SceneManager.GetActiveScene().name);

        // The first press only shows the skip prompt; the second leaves the cinematic, and ten
        // frames later LevelMenu is active.
        for (int press = 0; press < 2; press++)
        {
            Assert.Equal("IntroCinematic", SceneManager.GetActiveScene().name);
            Assert.Equal(press == 1, skip.activeSelf);
            // Each press holds Action1 for two frames and then releases it for two, so the two
            // presses stay separate.
            pad.SetControl(InputControlType.Action1, 1f);
            Frames(2);
            pad.SetControl(InputControlType.Action1, 0f);
            Frames(2);
        }
        Frames(10);
        Assert.Equal("LevelMenu", SceneManager.GetActiveScene().name);
        AssertNoException();
    }
}
