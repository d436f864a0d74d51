/*
 * Builds the game's level input in memory. That is the RootLevel with its Bloc and Square
 * templates, plus a LevelData object whose containers hold the level, enemy, platform, loot and,
 * optionally, challenge rules. It also registers every prefab those rules load, each in Resources
 * under the path the game loads it from. BuildDataScene registers the prefabs first and then fills
 * the containers. Rule fills the fields every platform floor rule shares. SkinPrefab gives each
 * platform type a skin that lists every combination of five faces, plus a few special directions.
 */
using static GameTest;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The level input as the game scene and the level data scene hold it, and the prefabs its rules load from Resources.
public static class LevelData
{
    /// <summary>
    /// Shared by the rules and the prefab paths, which must agree, as in "Level/T/Door" and
    /// "Type/Platform/Sol/Block/T".
    /// </summary>
    public const string Skin = "T";
    /// <summary>
    /// Each enemy type name is also the prefab name under "Type/Enemy/" that EnemyPrefab registers.
    /// </summary>
    public const string GroundEnemy = "Walker", FlyingEnemy = "Flyer";

    static GameObject Prefab(string path, string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // Registered under path so Resources.Load finds this object; the object itself also exists
        // in the scene being built.
        Resources.Register(path, go);
        return go;
    }

    // RootLevel of the game scene: Level with its Bloc and Square templates.
    public static GameObject BuildRootLevel()
    {
        GameObject root = new GameObject("RootLevel", typeof(Level));
        Child(root, "Bloc");
        Child(root, "Square");
        return root;
    }

    /// <summary>
    /// Every platform object uses the one skin and priority 1; only type and element vary.
    /// </summary>
    static TypeRulePlatformObject Type(string type, string element) { return new TypeRulePlatformObject { type = type, element = element, skin = Skin, priority = 1 }; }

    // The level data scene: one object with the five containers, and the prefabs their rules load.
    public static GameObject BuildDataScene(bool challenges = true, bool move = true, int floors = 3)
    {
        // Prefabs are registered before the containers are filled.
        RegisterPrefabs(challenges);
        GameObject data = new GameObject("LevelData");
        LevelDataContainer ldc = data.AddComponent<LevelDataContainer>();
        ldc.nameLevel = "Test";
        // With the default 3 floors, nombrePwJump is 3, and its per-floor minimum and maximum are
        // both 1.
        ldc.rulesLevel.Add(new RuleLevel
        {
            nombreEtage = floors, nbrBlockWidthByFloor = 5, nbrSquareHeightByFloor = 7, coefWidthGobalGrid = 1, skinLevel = Skin,
            nombrePwJump = floors, minPwJumpParEtage = 1, maxPwJumpParEtage = 1,
            tricksRocks = new List<string>(), startStep = new List<string>(), stepsTutoriels = new List<string>(),
            rulePlatform = new List<RulePlatformWall> { new RulePlatformWall { listTypeSolSkin = new List<TypeRulePlatformObject> { Type("Wall", "Block") }, ruleDeco = new List<RulePlatformDeco>() } },
        });
        EnemyDataContainer edc = data.AddComponent<EnemyDataContainer>();
        // The rule lists both enemy types with equal priority; their difficulties, 5 and 10, are
        // set on the prefabs by EnemyPrefab.
        edc.rulesEnemy.Add(new RuleEnemy
        {
            totalDiffEnnemi = 20, minCoefDiff = 1, maxCoefDiff = 1, nbrPalier = 2,
            listEnemies = new List<TypeRuleObject> { new TypeRuleObject { type = GroundEnemy, priority = 1 }, new TypeRuleObject { type = FlyingEnemy, priority = 1 } },
        });
        PlatformDataContainer pdc = data.AddComponent<PlatformDataContainer>();
        // The trap data is left at its defaults.
        pdc.trapAvailable = new PlatformTrapData();
        pdc.rulePlatformBlock.Add(Rule(new RulePlatformBlock { listSolSkin = new List<TypeRulePlatformObject> { Type("Sol", "Block") } }));
        pdc.ruleOneWay.Add(Rule(new RulePlatformOneWayT { listOneWaySkin = new List<TypeRulePlatformObject> { Type("OneWay", "Block") } }));
        pdc.ruleOneWayAccessEnemy.Add(Rule(new RulePlatformOneWayT { listOneWaySkin = new List<TypeRulePlatformObject> { Type("OneWay", "Block") } }));
        // With move false, ruleMove stays empty, but the move skin prefab is still registered.
        if (move) pdc.ruleMove.Add(Rule(new RulePlatformMove { listOneWaySkin = new List<TypeRulePlatformObject> { Type("Move", "Block") } }));
        LootDataContainer lootDc = data.AddComponent<LootDataContainer>();
        lootDc.ruleLoots.Add(Rule(new RuleLoot()));
        if (challenges)
        {
            ChallengeDataContainer cdc = data.AddComponent<ChallengeDataContainer>();
            // One challenge per floor, a seller on floor 1, two secret-door challenges and one
            // secret square. HiddenSquaresForThePowerAttack raises the square count to six.
            cdc.minChallengeParEtage = 1; cdc.maxChallengeParEtage = 1; cdc.sellerInLevel = true; cdc.indexFloorSeller = 1;
            cdc.thereIsSercretSlot = true; cdc.nbrChallengeSecretDoorOB = 2; cdc.nbrSecretSquare = 1;
            cdc.typesPowerUpSecretAttackRoom = new List<TypePowerUp>();
            cdc.ruleLootSecretDoor = new List<RuleLoot> { Rule(new RuleLoot()) };
        }
        return data;
    }

    /// <summary>
    /// The constraint lets Rule return the concrete rule type, so the result can be added to each
    /// container's typed list.
    /// </summary>
    static T Rule<T>(T rule) where T : RulePlatformFloor
    {
        rule.rulePriority = 1;
        rule.canBeUsedInEnemyAccess = true;
        // Empty lists rather than nulls, and a one-way skin for reaching platforms.
        rule.rulesDeco = new List<RulePlatformFloorDeco>();
        rule.listOneWaySkinReach = new List<TypeRulePlatformObject> { Type("OneWay", "Block") };
        return rule;
    }

    // A platform skin: one sprite for every combination of empty faces, plus the one-way and move ones.
    static void SkinPrefab(string path, GameObject prefab = null)
    {
        PlatformSkin skin = Prefab(path + "/Skin", "Skin", typeof(PlatformSkin)).GetComponent<PlatformSkin>();
        skin.path = path;
        SkinElement element = new SkinElement { skinSpriteElements = new List<Sprite>(), skinPrefabElements = new List<GameObject>(), skinNameAllow = new List<SkinElementDirection>() };
        // With a prefab (the mover) the element uses it instead of the sprite loaded from path
        // plus "/sprite".
        if (prefab != null) element.skinPrefabElements.Add(prefab); else element.skinSpriteElements.Add(Resources.Load<Sprite>(path + "/sprite"));
        Direction[] faces = { Direction.Top, Direction.Right, Direction.Bottom, Direction.Left, Direction.Move };
        // Bit i of mask selects faces[i]. Worked: mask 0 gives no faces, mask 5 (binary 00101)
        // gives Top and Bottom, and mask 31 gives all five. With the three single directions and
        // Move with Front, the skin has 36 entries.
        for (int mask = 0; mask < 32; mask++)
            element.skinNameAllow.Add(new SkinElementDirection { directions = faces.Where((d, i) => (mask & (1 << i)) != 0).ToList() });
        foreach (Direction d in new[] { Direction.None, Direction.Oneway, Direction.Empty })
            element.skinNameAllow.Add(new SkinElementDirection { directions = new List<Direction> { d } });
        element.skinNameAllow.Add(new SkinElementDirection { directions = new List<Direction> { Direction.Move, Direction.Front } });
        skin.skinElements.Add(element);
    }

    static void RegisterPrefabs(bool challenges)
    {
        GameObject door = Prefab("Level/" + Skin + "/Door", "Door");
        Child(door, "Spine", typeof(Spine.Unity.SkeletonAnimation));
        // The door gets a sound channel with "opening" and "closing".
        PlayerPrefab.Channel(door, "Sound", "opening", "closing");
        Prefab("Level/" + Skin + "/OneWayExit", "OneWayExit", typeof(BoxCollider2D));
        GameObject outline = Prefab("Level/" + Skin + "/Outline", "Outline", typeof(SpriteRenderer));
        GameObject decoContainer = Child(outline, "DecoContainer");
        Child(decoContainer, "Dummy1"); Child(decoContainer, "Dummy2");
        Prefab("Level/" + Skin + "/OutlineDeco", "OutlineDeco", typeof(Outline)).GetComponent<Outline>().listDecoOutline = new List<Sprite> { Resources.Load<Sprite>("OutlineDeco/a") };

        Prefab("Global/TutorialRock", "TutorialRock");
        GameObject portal = Prefab("Global/Portal", "Portal", typeof(Portal));
        portal.GetComponent<Portal>().initStartByStart = false;
        Child(portal, "SpineGo", typeof(Spine.Unity.SkeletonAnimation));
        Child(portal, "SpineGoBack", typeof(Spine.Unity.SkeletonAnimation));
        Child(portal, "SpineGoFront", typeof(Spine.Unity.SkeletonAnimation));
        GameObject closed = Child(portal, "Crystal_Closed"), open = Child(portal, "Crystal_Open");
        // Each crystal kind has five numbered closed crystals under Crystal_Closed and one open
        // crystal under Crystal_Open.
        foreach (string kind in new[] { "PWJ_Crystal", "PWP_Crystal" })
        {
            GameObject c = Child(closed, kind);
            for (int i = 1; i <= 5; i++) Child(c, "Crystal" + i, typeof(Spine.Unity.SkeletonAnimation));
            Child(open, kind, typeof(Spine.Unity.SkeletonAnimation));
        }
        foreach (string name in new[] { "BlockPlayer", "PortalDetector", "PlatformCollider", "TopCollider", "BlockEnemyCollider" }) Child(portal, name, typeof(BoxCollider2D));
        Child(portal, "SquareExitPortal", typeof(SquareExitPortal), typeof(BoxCollider2D));

        Prefab("Type/Enemy/Specific/PowerJump", "PowerJump", typeof(PowerJump), typeof(Spine.Unity.SkeletonAnimation), typeof(MeshRenderer));
        EnemyPrefab(GroundEnemy, 5, false);
        EnemyPrefab(FlyingEnemy, 10, true);

        // These paths match the Type("Wall"/"Sol"/"OneWay", "Block") entries used in the rules.
        foreach (string type in new[] { "Wall", "Sol", "OneWay" }) SkinPrefab("Type/Platform/" + type + "/Block/" + Skin);
        GameObject mover = Prefab("Platforms/Mover", "Mover", typeof(SpineEntity), typeof(BoxCollider2D));
        mover.GetComponent<SpineEntity>().initStartByStart = false;
        Child(mover, "SpineGo", typeof(Spine.Unity.SkeletonAnimation), typeof(MeshRenderer));
        SkinPrefab("Type/Platform/Move/Block/" + Skin, mover);
        SkinPrefab("Type/Platform/Platform");

        // LootPieceOfLife is always registered. The other rewards whose names start with "Loot"
        // are registered only with challenges, and the exclusion below keeps this one from being
        // registered twice.
        LootPrefab(TypeReward.LootPieceOfLife);
        if (challenges)
        {
            // One collider prefab per ChallengeObject value, named as the value. SellerPrefabs,
            // SecretSquarePrefab and SecretDoorPrefab load some of these back and add to them, so
            // they must run after this loop.
            foreach (ChallengeObject c in System.Enum.GetValues(typeof(ChallengeObject))) Prefab("Challenge/" + c, c.ToString(), typeof(BoxCollider2D));
            foreach (TypeReward r in System.Enum.GetValues(typeof(TypeReward)))
                if (r.ToString().StartsWith("Loot") && r != TypeReward.LootPieceOfLife) LootPrefab(r);
            SellerPrefabs();
            SecretSquarePrefab(Resources.Load<GameObject>("Challenge/" + ChallengeObject.HiddenObject));
            SecretDoorPrefab(Resources.Load<GameObject>("Challenge/" + ChallengeObject.SecretDoor));
        }
    }

    // A loot: the tag names the reward, the player's trigger is a child on the Loot layer (PlayerPhysics, CmdPlayerLoot).
    static void LootPrefab(TypeReward reward)
    {
        GameObject loot = Prefab("Loot/" + reward, reward.ToString(), typeof(Loot));
        loot.tag = reward.ToString();
        Child(loot, "SpineGo", typeof(Spine.Unity.SkeletonAnimation));
        // GameEventTests.Loot sends this child to the player as the loot's collider.
        Child(loot, "ColliderLoot", typeof(BoxCollider2D)).layer = LayerMask.NameToLayer("Loot");
    }

    // The seller's entrance and room (InitSellerRoom): interact squares tagged with what they do, the prices in their Text.
    static void SellerPrefabs()
    {
        // The seller door and the room's door, heart, PWA and first inventory slot are squares
        // tagged with their InteractElement. The two items also carry a Price Text.
        Square(Resources.Load<GameObject>("Challenge/SellerDoor"), "SquareExit", InteractElement.SellerDoor);
        GameObject room = Resources.Load<GameObject>("Challenge/SellerRoom");
        Square(Child(room, "Door"), "SquareExit", InteractElement.GoToLevelDoor);
        Child(Square(room, "Hearth", InteractElement.SellerItemHearth), "Price", typeof(UnityEngine.UI.Text));
        Child(Square(room, "PWA", InteractElement.SellerItemPWA), "Price", typeof(UnityEngine.UI.Text));
        Square(room, "Inventory_0", InteractElement.InventorySlot);
    }

    static GameObject Square(GameObject parent, string name, InteractElement tag)
    {
        // The tag is the InteractElement's name, so each square says what using it does.
        GameObject square = Child(parent, name, typeof(BoxCollider2D), typeof(SquareExit));
        square.tag = tag.ToString();
        return square;
    }

    // A hidden square (SecretSquare): solid once found, the power jump's trigger "BodyCollider", a shot hits its skeleton's BodyCollider box.
    static void SecretSquarePrefab(GameObject square)
    {
        // The hidden square's own collider starts disabled.
        square.GetComponent<BoxCollider2D>().enabled = false;
        square.AddComponent<SecretSquare>();
        Child(square, "SpineGo", typeof(Spine.Unity.SkeletonAnimation)).GetComponent<Spine.Unity.SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(true).FindSlot(SpineManager.BODY_COLLIDER_NAME);
        // The trigger is named with SpineManager.BODY_COLLIDER_NAME, tagged "SecretSquare" and put
        // on the Loot layer.
        GameObject trigger = Child(square, SpineManager.BODY_COLLIDER_NAME, typeof(BoxCollider2D));
        trigger.tag = "SecretSquare";
        trigger.layer = LayerMask.NameToLayer("Loot");
    }

    // A challenge door (SecretDoor): its "DoorEnter" and "DoorFalling" colliders, the interact square tagged SecretDoor, its sounds.
    static void SecretDoorPrefab(GameObject door)
    {
        door.AddComponent<SecretDoor>();
        Child(door, "SpineGo", typeof(Spine.Unity.SkeletonAnimation));
        Child(door, "DoorEnter", typeof(BoxCollider2D));
        Child(door, "DoorFalling", typeof(BoxCollider2D));
        Square(door, "SquareExit", InteractElement.SecretDoor);
        // The door's sound channel has "appear", "start", "end_timer" and "fail".
        PlayerPrefab.Channel(door, "Sound", "appear", "start", "end_timer", "fail");
    }

    static void EnemyPrefab(string name, float difficulty, bool flying)
    {
        // Each enemy prefab has an AudioSourceContainer and a SpineGo child with a mesh renderer.
        Enemy enemy = Prefab("Type/Enemy/" + name, name, typeof(Enemy), typeof(AudioSourceContainer)).GetComponent<Enemy>();
        Child(enemy.gameObject, "SpineGo", typeof(Spine.Unity.SkeletonAnimation), typeof(MeshRenderer));
        enemy.difficulty = difficulty;
        enemy.isFlyEntity = flying;
        enemy.initStartByStart = false;
    }
}
