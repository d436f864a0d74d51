using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameEventTests : GameTest
{
    GameManager game;
    PlayerManager player;
    Level level;

    void StartLevel()
    {
        game = GameBase.Start();
        player = game.player.GetComponent<PlayerManager>();
        level = game.levelGo.GetComponent<Level>();
    }

    // What the engine sends on a contact.
    static void Send(GameObject go, string message, GameObject other)
    {
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(behaviour, new object[] { other.GetComponent<Collider2D>() });
        }
    }

    void Loot(string tag)
    {
        GameObject loot = new GameObject(tag, typeof(Loot));
        loot.tag = tag;
        LevelData.Child(loot, "SpineGo", typeof(Spine.Unity.SkeletonAnimation));
        GameObject trigger = LevelData.Child(loot, "ColliderLoot", typeof(BoxCollider2D));
        trigger.layer = LayerMask.NameToLayer("Loot");
        Frames(1);
        Send(game.player, "OnTriggerEnter2D", trigger);
    }

    void Interact(GameObject square)
    {
        Send(square, "OnTriggerEnter2D", game.player);
        InputManager.SetKeyPressed(Key.R, true);
        Frames(1);
        InputManager.SetKeyPressed(Key.R, false);
        Frames(30);
    }

    static void Click(string view, string button)
    {
        HelperGO.GetGOByNameRecursivlyFromParent(button, GameObject.Find(view), true).GetComponent<Button>().onClick.Invoke();
        Frames(30);
    }

    [Fact]
    public void KeysOpenThePortalTheSellerSellsDeathRestartsAndTheExitReachesTheResults()
    {
        StartLevel();
        Floor floor1 = level.floorDictionnary[1];
        Portal portal = floor1.exit.GetComponentInChildren<Portal>();
        for (int i = 0; i < floor1.nbrPWJump; i++) Loot("LootPowerJump");
        for (int i = 0; i < floor1.nbrPWPlant; i++) Loot("LootPowerPlant");
        Assert.True(portal.IsOpen());
        GameObject portalSquare = portal.GetComponentInChildren<SquareExitPortal>().gameObject;
        game.player.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 5f);
        Send(portalSquare, "OnTriggerEnter2D", game.player);
        Send(portalSquare, "OnTriggerExit2D", game.player);
        Assert.Equal(2, player.playerData.currentFloor);

        player.playersGlobalData.UpdateMoneyData(10);
        foreach (Transform child in floor1.outlineContainer.transform)
            if (child.name.StartsWith("SellerDoor")) Interact(child.Find("SquareExit").gameObject);
        Assert.Equal(GameManager.GAME_STATE.IN_SELLER, game.currentGameState);
        player.playerData.UpdateEnergyData(-1, false);
        Interact(GameObject.Find("Hearth"));
        Assert.Equal(10 - ChallengeDataContainer.GetCostObject(InteractElement.SellerItemHearth), player.playersGlobalData.currentMoney);
        Assert.Equal(1, player.playerData.currentNbrBuying);

        int lives = player.playersGlobalData.currentLife;
        player.UpdateState(CmdPlayer.Die);
        Frames(60);
        Assert.True(GameObject.Find("GameOverView").activeSelf);
        Click("GameOverView", "Continue");
        Assert.Equal(GameManager.GAME_STATE.IN_WORLD, game.currentGameState);
        Assert.Equal(lives - 1, player.playersGlobalData.currentLife);
        Assert.Equal(lives - 1, GlobalManager.Instance.GetPlayerData().nbrLife);

        Interact(level.GetExit());
        Assert.Equal(GameManager.GAME_STATE.END_MENU, game.currentGameState);
        Assert.True(GameObject.Find("EndGameView").activeSelf);
        Assert.True(GlobalManager.Instance.GetSaveData().GetGlobalSaveData().collection.GetLevelData(GameBase.LevelName).minTime > 0);
        AssertNoException();
    }

    // Quitting from the die screen keeps the lives left (SaveState.Continue), from the game over screen the level's gains (SaveState.Win).
    [Theory]
    [InlineData(3, 2, 0)]
    [InlineData(1, 0, 5)]
    public void QuittingAfterADeathSavesWhatTheScreenAllows(int lives, int savedLives, int savedMoney)
    {
        StartLevel();
        player.playersGlobalData.currentLife = lives;
        player.playersGlobalData.UpdateMoneyData(5);
        player.UpdateState(CmdPlayer.Die);
        Frames(60);
        Click("GameOverView", "MainMenu");
        GlobalPlayersSaveData saved = GlobalManager.Instance.GetPlayerData();
        Assert.Equal(savedLives, saved.nbrLife);
        Assert.Equal(savedMoney, saved.nbrMoney);
        Assert.Equal("LevelMenu", SceneManager.GetActiveScene().name);
        AssertNoException();
    }
}
