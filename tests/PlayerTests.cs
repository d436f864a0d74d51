/*
 * Drives a player object through keyboard input, contacts, loot, power-ups, a partner's revival
 * and a purchase, then checks the results on its PlayerManager. StartPlayer builds and initializes
 * one or two managers and points their game events at Record, which appends to the events list
 * that Reported and Count search. Press, Send and Loot stand in for the keyboard, the engine's
 * contact messages and a level's drops. Each of them runs frames so the player reacts before the
 * assertions. StartPlayer has to run first in every test, since the other helpers and Counters
 * read manager.
 */
using System.Collections.Generic;
using System.Reflection;
using InControl;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// Each entry holds the reported GameEvent first and its arguments after it; Reported and Count
    /// look only at the first element.
    /// </summary>
    readonly List<object[]> events = new List<object[]>();
    /// <summary>
    /// The first player's manager, set by StartPlayer and read by Counters and most assertions;
    /// manager2 stays null unless two players are started.
    /// </summary>
    PlayerManager manager;

    // As GameManager.OnUILoaded then InitPlayersAfterGenerationLevel/SetPlayer, then LevelStarting lets the player play.
    PlayerManager manager2;

    GameObject StartPlayer(bool twoPlayers = false)
    {
        PlayerPrefab.Boot();
        GameObject player = PlayerPrefab.Build();
        player.SetActive(false);
        PlayerPrefab.LoadUIScene();
        manager = player.GetComponent<PlayerManager>();
        manager.InitManager("Bob");
        // Every game event this player reports lands in events through Record.
        manager.SetGameEvent(Record);
        manager.SetSoundManager(null);
        if (twoPlayers)
        {
            GameObject player2 = Object.Instantiate(player);
            player2.transform.SetParent(player.transform.parent);
            // Instantiate copies the first player's inactive state, so the clone has to be
            // switched on here.
            player2.SetActive(true);
            player2.name = player.name + "J2";
            // GetComponentsInChildren includes the root transform, so the clone itself and its
            // active children all get the Player2 tag.
            foreach (Transform child in player2.GetComponentsInChildren<Transform>()) child.tag = "Player2";
            manager2 = player2.GetComponent<PlayerManager>();
            manager2.InitializeSecondPlayer(manager, "Lola");
            manager2.SetSoundManager(new UnityEngine.Audio.AudioMixer().FindMatchingGroups("Player2")[0]);
            manager2.SetGameEvent(Record);
            // The two managers' rebirth events are crossed: each one calls the other's
            // UpdateState, and this is what lets one player revive the other.
            manager2.SetEventRebith(manager.UpdateState);
            manager.SetEventRebith(manager2.UpdateState);
        }
        // With one player, manager2 is still null when it is passed here.
        manager.CreateGlobaleData(manager, manager2);
        manager.PlacePlayerToStartPosition(Vector3.zero);
        manager.InitializeGlobalDatas(GlobalManager.Instance.GetCurrentDifficulty(), 3, 0, 0, true);
        manager.InitializeDatas(GlobalManager.Instance.GetPlayerData().player1Data, 1);
        manager.SetCanPlayerInteract(true);
        if (twoPlayers)
        {
            manager2.PlacePlayerToStartPosition(Vector3.zero);
            manager2.InitializeDatas(GlobalManager.Instance.GetPlayerData().player2Data, 1);
            manager2.SetCanPlayerInteract(true);
        }
        // Two frames run so the components update before the test acts; the first test expects the
        // player to be grounded already.
        Frames(2);
        return player;
    }

    /// <summary>
    /// Flattens an event and its arguments into one array: an event sent with arguments 1 and "x"
    /// is stored as { event, 1, "x" }.
    /// </summary>
    void Record(GameEvent e, params object[] args) { var entry = new List<object> { e }; entry.AddRange(args); events.Add(entry.ToArray()); }

    /// <summary>
    /// Holds the key for the given number of frames, then releases it and runs one more frame so
    /// the release is seen; Press(Key.LeftArrow, 5) takes six frames in all.
    /// </summary>
    static void Press(Key key, int frames = 1)
    {
        InputManager.SetKeyPressed(key, true);
        Frames(frames);
        InputManager.SetKeyPressed(key, false);
        Frames(1);
    }

    // What the engine sends on a contact.
    static void Send(GameObject go, string message, object arg)
    {
        // As with an engine message, every MonoBehaviour on the object that has an instance method
        // of that name, public or private, is called with the single argument; components without
        // it are skipped.
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(behaviour, new[] { arg });
        }
    }

    /// <summary>
    /// A bare collider on the EnemyAttack layer with no enemy behind it; the tests expect one
    /// contact with it to cost the player one energy.
    /// </summary>
    static Collider2D EnemyAttack()
    {
        GameObject attack = new GameObject("EnemyAttack", typeof(BoxCollider2D));
        attack.layer = LayerMask.NameToLayer("EnemyAttack");
        return attack.GetComponent<Collider2D>();
    }

    bool Reported(GameEvent gameEvent) { return events.Exists(e => (GameEvent)e[0] == gameEvent); }

    int Count(GameEvent gameEvent) { return events.FindAll(e => (GameEvent)e[0] == gameEvent).Count; }

    // A loot as the level drops it: the tag names the reward, the trigger is a child on the Loot layer.
    void Loot(GameObject player, string tag, string name = "Loot")
    {
        GameObject loot = new GameObject(name, typeof(Loot));
        loot.tag = tag;
        GameTest.Child(loot, "SpineGo", typeof(Spine.Unity.SkeletonAnimation));
        GameObject trigger = GameTest.Child(loot, "ColliderLoot", typeof(BoxCollider2D));
        trigger.layer = LayerMask.NameToLayer("Loot");
        // One frame passes so the new loot's components start before the player touches its
        // trigger.
        Frames(1);
        Send(player, "OnTriggerEnter2D", trigger.GetComponent<Collider2D>());
    }

    /// <summary>
    /// Joins the counters in a fixed order: money, power attack, life, mystery objects, energy
    /// slots, loot pieces, energy, then the type in power-up slot 0. After one coin on a fresh
    /// player it reads 1,0,3,0,0,0,3,NONE.
    /// </summary>
    string Counters()
    {
        PlayersGlobalData data = manager.playersGlobalData;
        return string.Join(",", data.currentMoney, data.currentPowerAttack, data.currentLife, data.currentMysteryObject, manager.playerData.currentEnergySlot, data.currentLoot,
            manager.playerData.currentEnergy, manager.playerData.GetPowerUpInSlot(0).type);
    }

    [Fact]
    public void PlayerJumpsShootsUsesAPowerUpIsHurtAndDies()
    {
        GameObject player = StartPlayer();
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        PlayerAttack attack = player.GetComponent<PlayerAttack>();
        Assert.True(manager.grounded);

        // Five frames of LeftArrow turn the player around, and the view shows this with a negative
        // x scale.
        Press(Key.LeftArrow, 5);
        Assert.False(manager.facingRight);
        Assert.True(player.transform.localScale.x < 0);

        Press(Key.Space);
        Assert.True(manager.jumpState);
        // The jump sets vertical velocity to jumpForce times the fixed time step, compared to
        // three decimal places.
        Assert.Equal(manager.GetComponent<PlayerPhysics>().jumpForce * Time.fixedDeltaTime, body.velocity.y, 3);

        // Bullets are counted under the player's parent, where a new shot is expected to appear;
        // one press of X adds one and leaves no bullet remaining.
        int shots = player.transform.parent.GetComponentsInChildren<Bullet>().Length;
        Press(Key.X);
        Assert.Equal(shots + 1, player.transform.parent.GetComponentsInChildren<Bullet>().Length);
        Assert.Equal(0, attack.currentBulletRemain);

        Collider2D enemyAttack = EnemyAttack();
        Send(player, "OnTriggerEnter2D", enemyAttack);
        // Energy falls from 3 to 2, and the player cannot be hurt again straight away.
        Assert.Equal(2, manager.playerData.currentEnergy);
        Assert.False(manager.canBeHurted);

        // A power-up drop built by hand: its Interact child carries the LootPowerUp tag, and the
        // drop holds the C_Energy type the test expects to find in slot 0.
        GameObject loot = new GameObject("PowerUp", typeof(LootPowerUp));
        GameTest.Child(loot, "SpineGo", typeof(Spine.Unity.SkeletonAnimation));
        GameObject interact = GameTest.Child(loot, "Interact", typeof(BoxCollider2D), typeof(SquareExit));
        interact.tag = InteractElement.LootPowerUp.ToString();
        loot.GetComponent<LootPowerUp>().powerUpType = TypePowerUp.C_Energy;
        Frames(30);
        // UpdateState with OnEnterExitDoor puts the player in reach of the interact child, so that
        // R picks the power-up up.
        manager.UpdateState(CmdPlayer.OnEnterExitDoor, interact);
        Press(Key.R);
        Assert.Equal(TypePowerUp.C_Energy, manager.playerData.GetPowerUpInSlot(0).type);
        Assert.True(Reported(GameEvent.LootPowerUp));

        // Key1 uses slot 0: C_Energy brings energy from 2 back to 3 and empties the slot.
        Press(Key.Key1);
        Assert.Equal(TypePowerUp.NONE, manager.playerData.GetPowerUpInSlot(0).type);
        Assert.Equal(3, manager.playerData.currentEnergy);

        // Three hits, 150 frames apart, take energy from 3 to 0.
        for (int i = 0; i < 3; i++)
        {
            Frames(150);
            Send(player, "OnTriggerEnter2D", enemyAttack);
        }
        // Dying is reported at once, while death itself is reported only after another 60 frames.
        Assert.True(manager.currentIsDie);
        Assert.True(Reported(GameEvent.PlayerDying));
        Frames(60);
        Assert.True(Reported(GameEvent.PlayerDie));
        AssertNoException();
    }

    [Fact]
    public void PowerJumpForceFollowsTheFloorsCrystalsAndTheChargeHeld()
    {
        GameObject player = StartPlayer();
        PlayerPhysics physics = player.GetComponent<PlayerPhysics>();
        PlayerView view = player.GetComponent<PlayerView>();
        view.skeletonAnimationPWJUMP.skeleton.data.AddEvent("concentration_lvl2", "CONCENTRATION", 0.1f);

        // With no crystals picked up, holding C for 15 frames gives no power jump.
        Press(Key.C, 15);
        Assert.False(manager.powerJumpState);

        // Two power-jump crystals are expected to make floor 1 count 3 and floor 2 count 1, with
        // one PortalUpdated event for each crystal.
        Loot(player, "LootPowerJump");
        Loot(player, "LootPowerJump");
        Assert.Equal(3, manager.playersGlobalData.playerfloorsPowerJumpData[1]);
        Assert.Equal(1, manager.playersGlobalData.playerfloorsPowerJumpData[2]);
        Assert.Equal(2, Count(GameEvent.PortalUpdated));

        // The same charge, plus one frame, now starts a power jump whose velocity is
        // powerJumpForceTab[1] times the fixed time step.
        Press(Key.C, 15);
        Frames(1);
        Assert.True(manager.powerJumpState);
        Assert.Equal(physics.powerJumpForceTab[1] * Time.fixedDeltaTime, player.GetComponent<Rigidbody2D>().velocity.y, 3);

        // Five more crystals stop the floor 1 count at the length of powerJumpForceTab.
        for (int i = 0; i < 5; i++) Loot(player, "LootPowerJump");
        Assert.Equal(physics.powerJumpForceTab.Length, manager.playersGlobalData.playerfloorsPowerJumpData[1]);
        AssertNoException();
    }

    [Theory]
    [InlineData("LootMoney", "Coin", "1,0,3,0,0,0,3,NONE")]
    [InlineData("LootPowerAttack", "Crystal", "0,1,3,0,0,0,3,NONE")]
    [InlineData("LootLife", "Life", "0,0,4,0,0,0,3,NONE")]
    [InlineData("LootMysteryObject", "Mystery_2", "0,0,3,1,0,0,3,NONE")]
    [InlineData("LootSlotEnergy", "Slot", "0,0,3,0,1,0,3,NONE")]
    [InlineData("LootPieceOfLife", "Piece", "0,0,3,0,0,1,3,NONE")]
    public void LootTagIsParsedIntoItsReward(string tag, string name, string counters)
    {
        GameObject player = StartPlayer();
        // Each loot tag is expected to raise exactly one counter by one, so life goes from 3 to 4.
        // The loot named Mystery_2 also marks entry 3 of dicoDataMystery.
        Loot(player, tag, name);
        Assert.Equal(counters, Counters());
        if (tag == "LootMysteryObject") Assert.True(manager.playersGlobalData.dicoDataMystery[3]);
        AssertNoException();
    }

    // A charged shot that crosses an enemy goes on at the size of a shot one level lower.
    [Fact]
    public void ChargedShotCrossingAnEnemyTakesTheSizeOfTheLevelBelow()
    {
        GameObject player = StartPlayer();
        PlayerAttack attack = player.GetComponent<PlayerAttack>();
        Transform prefab = player.transform.Find("Bullet");
        // The level-1 shot is created only to read its scale; the level-2 shot must shrink to that
        // scale after crossing the enemy.
        Vector3 levelOne = attack.CreateAttackProjectile(prefab, true, 1).transform.localScale;
        Bullet shot = attack.CreateAttackProjectile(prefab, true, 2);
        Enemy enemy = Enemies.Generate(Enemies.Goupil().gameObject, new GameObject("EnemyContainer"), 20);
        Frames(1);
        // The contact comes from the enemy's body collider and is sent to the shot as the engine
        // would send it.
        Send(shot.gameObject, "OnTriggerEnter2D", Enemies.Collider(enemy, SpineManager.BODY_COLLIDER_NAME).GetComponent<Collider2D>());
        Assert.Equal(levelOne, shot.transform.localScale);
        AssertNoException();
    }

    [Fact]
    public void PowerUpsStackToTheirMaxAndOneOfAFamilyIsActive()
    {
        GameObject player = StartPlayer();
        PlayerAttack attack = player.GetComponent<PlayerAttack>();
        // Four speed power-ups leave slot 0 at level 3, so the fourth adds nothing. Bullet speed
        // rises by one threshold per level, here SPEED_BULLET plus three thresholds.
        for (int i = 0; i < 4; i++) manager.playerPowerUp.PowerUpTaked(TypePowerUp.A_Speed);
        // Wave and Laser belong to one family: the first one taken is active, and the laser in
        // slot 2 stays off.
        manager.playerPowerUp.PowerUpTaked(TypePowerUp.AT_Wave);
        manager.playerPowerUp.PowerUpTaked(TypePowerUp.AT_Laser);
        Assert.Equal(3, manager.playerData.GetPowerUpInSlot(0).level);
        Assert.Equal(PlayerAttack.SPEED_BULLET + 3 * PlayerAttack.SPEED_BULLET_THRESHOLD, attack.currentSpeedBullet);
        Assert.Equal(TypeBullet.Wave, attack.typeBullet);
        Assert.False(manager.playerData.GetPowerUpInSlot(2).isActivated);
        // Neither another speed power-up nor an energy one can be taken now.
        Assert.False(manager.playerPowerUp.CanTakeThisPowerUp(TypePowerUp.A_Speed));
        Assert.False(manager.playerPowerUp.CanTakeThisPowerUp(TypePowerUp.C_Energy));

        // Key3 switches the family to the laser and turns off the wave in slot 1.
        Press(Key.Key3);
        Assert.Equal(TypeBullet.Laser, attack.typeBullet);
        Assert.False(manager.playerData.GetPowerUpInSlot(1).isActivated);
        Press(Key.X);
        // The fired shot is found as the bullet whose audio source is playing or has played a
        // one-shot.
        Bullet shot = System.Array.Find(player.transform.parent.GetComponentsInChildren<Bullet>(), b => b.GetComponentInChildren<AudioSource>().isPlaying || b.GetComponentInChildren<AudioSource>().lastOneShot != null);
        Assert.NotNull(shot.GetComponentInChildren<AudioSource>().lastOneShot);

        // Holding Key1 for 60 frames is expected to clear slot 0, put the bullet speed back to its
        // base and report an AddInteractElement event.
        Press(Key.Key1, 60);
        Assert.Equal(TypePowerUp.NONE, manager.playerData.GetPowerUpInSlot(0).type);
        Assert.Equal(PlayerAttack.SPEED_BULLET, attack.currentSpeedBullet);
        Assert.True(Reported(GameEvent.AddInteractElement));
        AssertNoException();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PartnerRevivesWithinTheWindowElseTheDeathStands(bool helped)
    {
        GameObject player = StartPlayer(true);
        // Killing the second player reports one PlayerDie after 60 frames; SetStateCanBeRebirth
        // then shows that player's rebirth square.
        manager2.UpdateState(CmdPlayer.Die);
        Frames(60);
        Assert.Equal(1, Count(GameEvent.PlayerDie));
        manager2.SetStateCanBeRebirth();
        GameObject square = manager2.transform.Find("RebirthInteractGo/SquareExit").gameObject;
        Assert.True(square.activeInHierarchy);

        if (helped)
        {
            // After 200 frames the first player's collider enters the square, and R asks for the
            // rebirth, which is reported. The test then calls Rebirth itself, and 30 frames later
            // the second player is alive and playable.
            Frames(200);
            Send(square, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Press(Key.R);
            Assert.True(Reported(GameEvent.RebirthPlayer));
            manager2.Rebirth();
            Frames(30);
            Assert.False(manager2.currentIsDie);
            Assert.True(manager2.canPlay);
        }
        // Over another 500 frames the helped player does not die again, while the unhelped one
        // gets a second PlayerDie, so that death stands.
        Frames(500);
        Assert.Equal(helped ? 1 : 2, Count(GameEvent.PlayerDie));
        AssertNoException();
    }

    [Theory]
    [InlineData(InteractElement.SellerItemHearth, 3, "0,0,3,0,0,0,3,NONE")]
    [InlineData(InteractElement.SellerItemHearth, 2, "2,0,3,0,0,0,2,NONE")]
    [InlineData(InteractElement.SellerItemPWA, 6, "1,1,3,0,0,0,2,NONE")]
    [InlineData(InteractElement.SellerItemPowerUp, 5, "0,0,3,0,0,0,2,A_Speed")]
    [InlineData(InteractElement.SellerItemPowerUp, 4, "4,0,3,0,0,0,2,NONE")]
    public void SellerSellsOnlyWhatTheMoneyPays(InteractElement item, int money, string counters)
    {
        GameObject player = StartPlayer();
        // The hit lowers energy to 2, which gives a heart something to restore.
        Send(player, "OnTriggerEnter2D", EnemyAttack());
        manager.playersGlobalData.currentMoney = money;
        GameObject seller = new GameObject("SellerItem");
        // The seller's skin names the power-up on sale, A_Speed here, and that power-up's price is
        // read from the seller; other items are priced by their type.
        GameTest.Child(seller, "SpineGo", typeof(Spine.Unity.SkeletonAnimation)).GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.SetSkin("A_Speed");
        int price = item == InteractElement.SellerItemPowerUp ? ChallengeDataContainer.GetCostObjectPowerUp(seller) : ChallengeDataContainer.GetCostObject(item);
        // By the expected counters, 3 money buys a heart (energy 2 back to 3, money 0) and 2 money
        // buys nothing. 6 buys a power attack and leaves 1. 5 buys the speed power-up, and 4 does
        // not.
        manager.CmdPlayerBuySomething(item, price, seller);
        Assert.Equal(counters, Counters());
        AssertNoException();
    }
}
