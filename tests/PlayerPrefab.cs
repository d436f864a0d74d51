/*
 * Builds the objects the player and HUD code expects, named as that code finds them. Build creates
 * the player under RootPlayer, fills in PlayerPhysics, PlayerView, PlayerAttack and PlayerPowerUp,
 * registers a loot prefab and can add a ground collider. BuildUI creates the game HUD, and
 * LoadUIScene loads it as UIGameScene through GlobalManager.Instance, so Boot must run first.
 * Child comes from GameTest through using static.
 */
using static GameTest;
using System;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The player prefab under "RootPlayer", the "UIGameScene" HUD, and the GlobalManager with save slot 1.
public static class PlayerPrefab
{
    /// <summary>
    /// One AudioSourceContainer child is created under the player's Sound object for each name.
    /// </summary>
    public static readonly string[] SoundChannels = { "BodySound", "PWASound", "PWASoundCon", "PWJSound", "PWPSound", "PWUpInvincibility", "PWUpInvincibilityActivate", "PWShield", "PWUI", "EffectSound" };

    static SkeletonAnimation Spine(GameObject parent, string name)
    {
        return Child(parent, name, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
    }

    // A sound channel: AudioSource + AudioSourceContainer knowing the clips of these names.
    public static AudioSourceContainer Channel(GameObject parent, string name, params string[] clips)
    {
        AudioSourceContainer container = Child(parent, name, typeof(AudioSourceContainer)).GetComponent<AudioSourceContainer>();
        // Each clip is one sample long, mono, at 44100 Hz and not streamed, and is known only by
        // its name.
        foreach (string clip in clips) container.audioClips.Add(AudioClip.Create(clip, 1, 1, 44100, false));
        return container;
    }

    // A shot: Bullet with its body, its Spine child and its sound.
    static GameObject Shot(GameObject parent, string name)
    {
        GameObject shot = Child(parent, name, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Bullet));
        Spine(shot, "SpineGo");
        // Every shot carries the same five clip names on its Sound channel.
        Channel(shot, "Sound", "projectile_start", "PwUP_fire_shuriken", "PwUP_fire_wave", "PwUP_fire_laser", "PwUP_invincibility_sendback");
        return shot;
    }

    // What the host does first: the GlobalManager kept across scenes, then the main menu; a save slot chosen as in MainMenu.
    public static void Boot()
    {
        new GameObject("GlobalManager").AddComponent<GlobalManager>();
        // Two frames pass before GlobalManager.Instance is used to load slot 1.
        for (int i = 0; i < 2; i++) UnityPlayer.Step();
        GlobalManager.Instance.GetSaveData().LoadGlobalSaveData(1);
    }

    public static GameObject Build(string ground = "Ground")
    {
        GameObject root = new GameObject("RootPlayer");
        GameObject player = Child(root, "Character_Main", typeof(Rigidbody2D), typeof(BoxCollider2D));
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");

        GameObject startCheck = Child(player, "Start_Ground_Check"), startCheck2 = Child(player, "Start_Ground_Check2"), startConsiderate = Child(player, "Start_Jump_Check");
        GameObject check = Child(player, "Ground_Check"), check2 = Child(player, "Ground_Check2"), considerate = Child(player, "Jump_Check");
        // The ground checks sit half a unit below the player; the ground made below spans y -0.6
        // to -0.4, so with the player at the origin both checks fall inside it.
        check.transform.localPosition = check2.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        // The jump check sits a full unit below, under the ground top.
        considerate.transform.localPosition = new Vector3(0f, -1f, 0f);
        Child(player, "BottomCollider", typeof(BoxCollider2D));
        Shot(player, "AttackFly");
        Shot(player, "Bullet");
        Spine(Child(player, "LoosePowerAttack"), "Spine");
        Spine(player, "BomberPack");
        Child(player, "PowerUpUI");
        Spine(Spine(player, "Shield").gameObject, "Bomb");
        Spine(player, "Invincibility");
        Child(Child(player, "Feedback"), "Line", typeof(MeshRenderer));
        GameObject rebirth = Child(player, "RebirthInteractGo");
        Child(rebirth, "Counter", typeof(Text));
        GameObject square = Child(rebirth, "SquareExit", typeof(BoxCollider2D), typeof(SquareExit));
        // The tag is the InteractElement name, as for the loot's Interact child below.
        square.tag = InteractElement.PlayerDead.ToString();
        GameObject sound = Child(player, "Sound");
        foreach (string channel in SoundChannels) Channel(sound, channel);
        // BodySound goes to the first mixer group that matches Player1.
        sound.transform.Find("BodySound").GetComponent<AudioSource>().outputAudioMixerGroup = new AudioMixer().FindMatchingGroups("Player1")[0];
        GameObject plant = Child(player, "PowerPlant", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PowerPlantProjectile));
        Spine(plant, "Spine");

        PlayerManager manager = player.AddComponent<PlayerManager>();
        player.AddComponent<PlayerPowerUp>();
        player.AddComponent<PlayerGlobalUI>();

        // PlayerPhysics, PlayerView and PlayerAttack are not added here; the code relies on them
        // being on the player once the three components above are added, and a missing one makes
        // the field assignments throw.
        PlayerPhysics physics = player.GetComponent<PlayerPhysics>();
        physics.startGroundCheck = startCheck;
        physics.startGroundCheck2 = startCheck2;
        physics.startGroundCheckJumpConsiderate = startConsiderate;
        physics.groundCheckJumpConsiderate = considerate.transform;

        PlayerView view = player.GetComponent<PlayerView>();
        GameObject container = Child(player, "SpineContainer");
        view.spineContainerGO = container;
        view.skeletonAnimationBODY = Spine(container, "Body");
        view.skeletonAnimationPWA = Spine(container, "PWA");
        // The PWA and PWJump skeletons also get a BoneFollower.
        view.skeletonAnimationPWA.gameObject.AddComponent<BoneFollower>();
        view.skeletonAnimationPWJUMP = Spine(container, "PWJump");
        view.skeletonAnimationPWJUMP.gameObject.AddComponent<BoneFollower>();
        view.skeletonAnimationPWPLANT = Spine(container, "PWPlant");
        view.skeletonSmokeJump = Spine(container, "SmokeJump");
        view.skeletonEffectLoot = Spine(container, "EffectLoot");

        player.GetComponent<PlayerAttack>().prefabPowerPlant = plant;
        GameObject lootPrefab = new GameObject("LootPowerUp", typeof(LootPowerUp), typeof(AudioSourceContainer));
        Spine(Child(lootPrefab, "SpineContainer"), "SpineGo");
        Child(lootPrefab, "Interact", typeof(BoxCollider2D), typeof(SquareExit)).tag = InteractElement.LootPowerUp.ToString();
        // The same loot prefab is registered under the Player/LootPowerUp path and set directly on
        // PlayerPowerUp.
        Resources.Register("Player/LootPowerUp", lootPrefab);
        player.GetComponent<PlayerPowerUp>().prefabLootPowerUp = lootPrefab;

        // Passing null skips the ground; otherwise its name is also used as the layer name.
        if (ground != null)
        {
            GameObject floor = new GameObject(ground, typeof(BoxCollider2D));
            floor.layer = LayerMask.NameToLayer(ground);
            floor.transform.position = new Vector3(0f, -0.5f, 0f);
            // A floor 20 units wide and 0.2 thick, centred at y -0.5.
            floor.GetComponent<BoxCollider2D>().size = new Vector2(20f, 0.2f);
        }
        return player;
    }

    // The HUD hierarchy PlayerUI and PlayerGlobalUI look for, plus the views.
    public static GameObject BuildUI()
    {
        GameObject ui = new GameObject("UIRoot", typeof(RectTransform));
        GameObject hud = Child(ui, "PlayerContainer", typeof(RectTransform));
        GameObject hearts = Child(hud, "HearthContainer", typeof(RectTransform));
        GameObject slot = Child(Child(hearts, "SlotContainer"), "Slot");
        Child(slot, "Back");
        Child(slot, "Full");
        Child(hearts, "Head", typeof(Image));
        GameObject keys = Child(hud, "PowerKeyContainer", typeof(RectTransform));
        Child(keys, "PowerKeySource", typeof(SkeletonGraphic));
        PowerSlots(Child(keys, "PowerJumpContainer"));
        PowerSlots(Child(keys, "PowerPlantContainer"));
        GameObject attack = Child(hud, "PowerAttackContainer", typeof(RectTransform));
        PowerSlots(attack);
        Child(attack, "PowerAttackSource", typeof(SkeletonGraphic));
        GameObject powerUps = Child(hud, "PowerUpContainer", typeof(RectTransform));
        foreach (string name in new[] { "SlotLeft", "SlotTop", "SlotRight" })
        {
            GameObject powerUpSlot = Child(powerUps, name);
            Child(powerUpSlot, "PowerUp", typeof(SkeletonGraphic));
            Child(powerUpSlot, "SlotFront", typeof(SkeletonGraphic));
        }
        GameObject indicator = Child(hud, "PositionIndicator", typeof(RectTransform));
        Child(indicator, "PortalIndicator", typeof(RectTransform));
        Child(indicator, "PlayerIndicator", typeof(RectTransform));

        GameObject sliders = Child(ui, "SlidersContainer", typeof(RectTransform));
        foreach (string name in new[] { "MoneySlider", "LifeSlider", "LootSlider", "MysterySlider", "BonusSlider" })
            Child(Child(sliders, name, typeof(Animator)), "Text", typeof(Text));
        Child(Child(ui, "TimerContainer"), "Text", typeof(Text));
        Child(Child(ui, "ChronoContainer"), "Text", typeof(Text));
        Child(ui, "TitleLevel", typeof(Text));
        // The views are added to the UI root, with PopUpContainer as their popup parent.
        Views.AddTo(ui, Child(ui, "PopUpContainer"));
        return ui;
    }

    static void PowerSlots(GameObject container)
    {
        Child(container, "Flux", typeof(SkeletonGraphic));
        Child(container, "Back", typeof(Image));
        // Each power container has Flux, Back and five slots, Slot1 to Slot5.
        for (int i = 1; i <= 5; i++) Child(container, "Slot" + i, typeof(SkeletonGraphic));
    }

    // As GameManager: the "UIGameScene" loaded additively, then the player initialised from OnUILoaded.
    public static void LoadUIScene()
    {
        // The lambda drops BuildUI's return value so it fits the registration delegate.
        UnityPlayer.RegisterScene("UIGameScene", () => BuildUI());
        bool loaded = false;
        GlobalManager.Instance.LaunchLoadScene("UIGameScene", LoadSceneMode.Additive, () => loaded = true);
        // At most five steps; the method returns whether or not the load callback has set loaded.
        for (int i = 0; i < 5 && !loaded; i++) UnityPlayer.Step();
    }
}
