/*
 * Plays a level through its events by calling the game's own trigger handlers and pressing keys,
 * rather than running physics. It covers loot pickup, the portal, a secret square, the seller,
 * death and the exit, a secret door's timed room, and what quitting after a death saves. Each test
 * first calls StartLevel, which caches the GameManager, the PlayerManager and the Level for the
 * helpers. Send delivers a contact by reflection. Interact and Click step frames after acting, so
 * the game's reaction has run before the assertions read state.
 */
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameEventTests : GameTest
{
    /// <summary>
    /// Set by StartLevel; any helper that reads game, player or level needs StartLevel to have run
    /// first.
    /// </summary>
    GameManager game;
    PlayerManager player;
    Level level;

    void StartLevel(DifficultyMode campaign = DifficultyMode.NONE, System.Action<GameObject> data = null)
    {
        game = GameBase.Start(campaign: campaign, data: data);
        player = game.player.GetComponent<PlayerManager>();
        level = game.levelGo.GetComponent<Level>();
    }

    // What the engine sends on a contact.
    static void Send(GameObject go, string message, GameObject other)
    {
        // Every component whose type has a method of that name gets the call, public or not. The
        // argument is the other object's Collider2D, found with GetComponent.
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            // GetMethod is called with a name only, so a component with more than one overload of
            // that name makes it throw AmbiguousMatchException.
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(behaviour, new object[] { other.GetComponent<Collider2D>() });
        }
    }

    void Loot(GameObject loot)
    {
        // One frame first, so a freshly instantiated loot has run its start before the contact.
        Frames(1);
        // The player receives the contact, with the loot's "ColliderLoot" child as the other
        // collider, as LootPrefab builds it.
        Send(game.player, "OnTriggerEnter2D", loot.transform.Find("ColliderLoot").gameObject);
    }

    /// <summary>
    /// Loads the prefab LootPrefab registered under "Loot/" plus the reward name, so it works only
    /// for rewards that have one.
    /// </summary>
    void Loot(TypeReward reward) { Loot(Object.Instantiate(Resources.Load<GameObject>("Loot/" + reward))); }

    void Interact(GameObject square)
    {
        // The square gets the player's contact first. R is then held for one frame and released,
        // and thirty frames let the interaction play out.
        Send(square, "OnTriggerEnter2D", game.player);
        InputManager.SetKeyPressed(Key.R, true);
        Frames(1);
        InputManager.SetKeyPressed(Key.R, false);
        Frames(30);
    }

    static void Click(string view, string button)
    {
        // The button is found by name under the view object, and its onClick is invoked directly
        // rather than through input. Thirty frames follow.
        HelperGO.GetGOByNameRecursivlyFromParent(button, GameObject.Find(view), true).GetComponent<Button>().onClick.Invoke();
        Frames(30);
    }

    // Only solid random platforms, so every floor has Sol sets to hide 2 squares under; a secret door takes at most one challenge
    // of a floor and there is no loot set, so a hidden square of floor 2 is left for the power attack rewards.
    static void HiddenSquaresForThePowerAttack(GameObject data)
    {
        data.GetComponent<PlatformDataContainer>().ruleOneWay.Clear();
        data.GetComponent<PlatformDataContainer>().ruleMove.Clear();
        data.GetComponent<ChallengeDataContainer>().nbrSecretSquare = 6;
        data.GetComponent<LootDataContainer>().nbrLifeInLevel = 0;
    }

    [Fact]
    public void KeysOpenThePortalASecretSquareGivesItsRewardTheSellerSellsDeathRestartsAndTheExitReachesTheResults()
    {
        StartLevel(data: HiddenSquaresForThePowerAttack);
        Floor floor1 = level.floorDictionnary[1];
        Portal portal = floor1.exit.GetComponentInChildren<Portal>();
        // Loots exactly as many jump and plant crystals as floor 1 asks for; the portal is then
        // expected to be open.
        for (int i = 0; i < floor1.nbrPWJump; i++) Loot(TypeReward.LootPowerJump);
        for (int i = 0; i < floor1.nbrPWPlant; i++) Loot(TypeReward.LootPowerPlant);
        Assert.True(portal.IsOpen());
        GameObject portalSquare = portal.GetComponentInChildren<SquareExitPortal>().gameObject;
        // The player gets an upward velocity before the enter and exit contacts on the portal
        // square; floor 2 is expected afterwards.
        game.player.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 5f);
        Send(portalSquare, "OnTriggerEnter2D", game.player);
        Send(portalSquare, "OnTriggerExit2D", game.player);
        Assert.Equal(2, player.playerData.currentFloor);

        // Takes the floor-2 secret square whose challenge rewards a power attack. First throws if
        // there is none, and the data edits of HiddenSquaresForThePowerAttack leave room for one.
        SecretSquare square = level.floorDictionnary[2].lootContainer.GetComponentsInChildren<SecretSquare>(true).First(s => s.GetComponent<ChallengeObjectProperties>().GetChallenge().GetChallengeReward() == TypeReward.LootPowerAttack);
        Challenge challenge = square.GetComponent<ChallengeObjectProperties>().GetChallenge();
        int attacks = player.playersGlobalData.currentPowerAttack;
        // X held for one frame fires a shot. The newest Bullet is the last one under the player's
        // parent, taken with the index-from-end [^1].
        InputManager.SetKeyPressed(Key.X, true);
        Frames(1);
        InputManager.SetKeyPressed(Key.X, false);
        Bullet shot = game.player.transform.parent.GetComponentsInChildren<Bullet>()[^1];
        // The shot's contact goes to the child holding the PolygonCollider2D, the square's hit
        // box.
        Send(shot.gameObject, "OnTriggerEnter2D", square.GetComponentInChildren<PolygonCollider2D>().gameObject);
        Assert.True(challenge.isCompleted);
        // Completing the challenge spawns a power attack loot under the level; Single requires
        // there to be exactly one.
        Loot(level.GetComponentsInChildren<Loot>().Single(l => l.name.StartsWith("LootPowerAttack")).gameObject);
        Assert.Equal(attacks + 1, player.playersGlobalData.currentPowerAttack);

        // With 10 money, every SellerDoor of floor 1 is used and the seller state is expected.
        // Energy is lowered by one before the heart is bought.
        player.playersGlobalData.UpdateMoneyData(10);
        foreach (Transform child in floor1.outlineContainer.transform)
            if (child.name.StartsWith("SellerDoor")) Interact(child.Find("SquareExit").gameObject);
        Assert.Equal(GameManager.GAME_STATE.IN_SELLER, game.currentGameState);
        player.playerData.UpdateEnergyData(-1, false);
        Interact(GameObject.Find("Hearth"));
        // Worked: the money left is 10 minus the heart's price from GetCostObject, and one
        // purchase is counted.
        Assert.Equal(10 - ChallengeDataContainer.GetCostObject(InteractElement.SellerItemHearth), player.playersGlobalData.currentMoney);
        Assert.Equal(1, player.playerData.currentNbrBuying);

        int lives = player.playersGlobalData.currentLife;
        // After a death, sixty frames bring up the game over view. Continue then returns to
        // IN_WORLD with one life fewer, both in the player's data and in GlobalManager's saved
        // player data.
        player.UpdateState(CmdPlayer.Die);
        Frames(60);
        Assert.True(GameObject.Find("GameOverView").activeSelf);
        Click("GameOverView", "Continue");
        Assert.Equal(GameManager.GAME_STATE.IN_WORLD, game.currentGameState);
        Assert.Equal(lives - 1, player.playersGlobalData.currentLife);
        Assert.Equal(lives - 1, GlobalManager.Instance.GetPlayerData().nbrLife);

        // Using the level's exit ends in END_MENU and records a minTime above zero for the level
        // in the save.
        Interact(level.GetExit());
        Assert.Equal(GameManager.GAME_STATE.END_MENU, game.currentGameState);
        Assert.True(GameObject.Find("EndGameView").activeSelf);
        Assert.True(GlobalManager.Instance.GetSaveData().GetGlobalSaveData().collection.GetLevelData(GameBase.LevelName).minTime > 0);
        AssertNoException();
    }

    // A challenge of floor 1 rewarded by a secret door: its room is a floor hidden until the player takes the door (Level.canUndisplay).
    [Fact]
    public void CompletedChallengeOpensASecretDoorToItsTimedRoom()
    {
        Random.InitState(3); // a level whose floor-1 secret-door challenge is a loot one
        StartLevel();
        ChallengeObjectProperties[] objects = level.floorDictionnary[1].lootContainer.GetComponentsInChildren<ChallengeObjectProperties>();
        // Takes the first floor-1 challenge rewarded by a secret door, then loots every object
        // belonging to that same challenge.
        Challenge challenge = objects.Select(p => p.GetChallenge()).First(c => c.GetChallengeReward() == TypeReward.SecretDoor);
        foreach (ChallengeObjectProperties loot in objects.Where(p => p.GetChallenge() == challenge)) Loot(loot.gameObject);
        Assert.True(challenge.isCompleted);
        AssertNoException();
        SecretDoor door = level.floorDictionnary[1].lootContainer.GetComponentInChildren<SecretDoor>();
        // Thirty frames let the door appear before the player interacts with its square. The 120
        // frames that follow cover the move into the room.
        Frames(30);
        Interact(door.GetComponentInChildren<SquareExit>().gameObject);
        Frames(120);
        Assert.Equal(GameManager.GAME_STATE.IN_CHALLENGE, game.currentGameState);
        // GetChallengeDoor gives the room's own door, whose indexFloor names the room floor. That
        // floor must be shown and must be the player's current floor.
        SecretDoor roomDoor = door.GetChallengeDoor().GetComponent<SecretDoor>();
        Assert.True(level.floorDictionnary[roomDoor.indexFloor].floorGO.activeSelf);
        Assert.Equal(roomDoor.indexFloor, player.playerData.currentFloor);
        Assert.True(GameObject.Find("TimerContainer").activeSelf);
        AssertNoException();
    }

    // Quitting from the die screen keeps the lives left (SaveState.Continue), from the game over screen the level's gains (SaveState.Win),
    // and a campaign's game over sends it back to its checkpoint (none in HARDCORE); a free level leaves the campaign where it is.
    [Theory]
    [InlineData(3, DifficultyMode.NORMAL, 2, 0, LevelMenuButton.Middle_2)]
    [InlineData(1, DifficultyMode.NONE, 0, 5, LevelMenuButton.Middle_2)]
    [InlineData(1, DifficultyMode.NORMAL, 0, 5, LevelMenuButton.Middle_1)]
    [InlineData(1, DifficultyMode.HARDCORE, 0, 5, LevelMenuButton.Bottom_1)]
    public void QuittingAfterADeathSavesWhatTheScreenAllows(int lives, DifficultyMode campaign, int savedLives, int savedMoney, LevelMenuButton savedLevel)
    {
        // Worked rows: with 3 lives a death leaves 2, so the die screen saves 2 lives and no
        // money, and the campaign stays at Middle_2. With 1 life the game over screen saves 0
        // lives and the 5 money. A NORMAL campaign goes back to Middle_1, a HARDCORE one to
        // Bottom_1.
        StartLevel(campaign);
        // Set after the start, so a move back to a checkpoint shows up as a change from Middle_2.
        GlobalManager.Instance.GetSaveData().GetGlobalSaveData().campaign.currentLevel = LevelMenuButton.Middle_2;
        player.playersGlobalData.currentLife = lives;
        player.playersGlobalData.UpdateMoneyData(5);
        player.UpdateState(CmdPlayer.Die);
        Frames(60);
        Click("GameOverView", "MainMenu");
        GlobalPlayersSaveData saved = GlobalManager.Instance.GetPlayerData();
        Assert.Equal(savedLives, saved.nbrLife);
        Assert.Equal(savedMoney, saved.nbrMoney);
        // A fresh SaveData reads slot 1 back, so the check is on what was written, not on
        // GlobalManager's copy.
        Assert.Equal(savedLevel, new SaveData().LoadGlobalSaveData2(1).campaign.currentLevel);
        Assert.Equal("LevelMenu", SceneManager.GetActiveScene().name);
        AssertNoException();
    }
}
