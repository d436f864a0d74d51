/*
 * Drives enemies built by Enemies through whole frames: a patrolling Goupil shoots and dies, a
 * projectile duplicates once, status effects end, a chicken stands in for its enemy, Create_Foo
 * respects its cap, a boss changes phase, and a bat returns home. Record stores the events the
 * game raises in raised. Every generated enemy and projectile lands under floor, so counts are
 * read from it.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;
using STATE = SpineEntity.STATE;

public class EnemyTests : GameTest
{
    readonly GameObject floor = new GameObject("EnemyContainer");
    readonly List<string> raised = new List<string>();

    /// <summary>
    /// Gives strings such as "ChallengeUpdated:KillEnemy" with an argument, or "BossIntroEnded"
    /// without one.
    /// </summary>
    void Record(GameEvent e, params object[] args) { raised.Add(args.Length > 0 ? e + ":" + args[0] : e.ToString()); }

    // EnemiesGenerator.GenerateEnemyWay: the enemy's square first, then its squares along its floor from xMin to xMax.
    static void Path(Enemy enemy, int xMin, int xMax)
    {
        // With the enemy on square 3, Path(enemy, 3, 7) gives six squares: 3, then 3 through 7 on
        // row 0. Every Move_Behavior1 gets the same list.
        List<IntPosition> path = new List<IntPosition> { IntPosition.GetIntPositionFromVector2(enemy.transform.position) };
        for (int x = xMin; x <= xMax; x++) path.Add(new IntPosition(x, 0));
        foreach (Move_Behavior1 move in enemy.GetBehaviorsByType<Move_Behavior1>()) move.CreateTrajectory(path, null, true);
    }

    static float Moved(Enemy enemy, int frames)
    {
        // Distance covered regardless of direction; used as a speed measure.
        float x = enemy.transform.position.x;
        Frames(frames);
        return Mathf.Abs(enemy.transform.position.x - x);
    }

    [Fact]
    public void EnemyFromRuleEnemyPatrolsShootsTheDetectedPlayerAndDies()
    {
        Resources.Register("Type/Enemy/Goupil", Enemies.Goupil().gameObject);
        RuleEnemy rule = new RuleEnemy { listEnemies = new List<TypeRuleObject> { new TypeRuleObject { type = "Goupil" } }, viewIsEnableAtStart = true };
        rule.LoadResources();
        int order = 0;
        Enemy enemy = rule.GenerateEnemy(1, "Goupil", floor, false, new IntPosition(3, 0), ref order).GetComponent<Enemy>();
        Path(enemy, 3, 7);
        List<float> xs = new List<float>();
        // Sampled every frame; the extremes are expected to reach both path ends, 3 and 7, to two
        // decimal places.
        for (int i = 0; i < 300; i++) { Frames(1); xs.Add(enemy.transform.position.x); }
        Assert.Equal(STATE.MOVE, enemy.GetCurrentState());
        Assert.Equal(3f, xs.Min(), 2);
        Assert.Equal(7f, xs.Max(), 2);

        // The player is at x 12, right of the patrol, so the shot is expected to fly with positive
        // x velocity.
        Enemies.Send(enemy.detectors[0].GetComponent<EnemyEventPlayerDetect>(), "OnTriggerEnter2D", Enemies.Player(12));
        Assert.Equal(STATE.ATTACK_PROJECTILE, enemy.GetCurrentState());
        Assert.True(enemy.transform.Find("DetectSpine").gameObject.activeSelf);
        Frames(15);
        Projectile shot = Assert.Single(floor.GetComponentsInChildren<Projectile>());
        Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x > 0);
        Frames(20);
        Assert.Equal(STATE.MOVE, enemy.GetCurrentState());

        enemy.onGameEvent = Record;
        // A protect hit is expected to return false and change nothing. A body hit returns true
        // and starts the death that raises the kill challenge.
        Assert.False(enemy.OnEnemyIsHurt(1, true, Enemies.Collider(enemy, SpineManager.PROTECT_COLLIDER_NAME)));
        Assert.True(enemy.OnEnemyIsHurt(1, true, Enemies.Collider(enemy, SpineManager.BODY_COLLIDER_NAME)));
        Assert.Equal(STATE.DIE, enemy.GetCurrentState());
        Assert.Contains("ChallengeUpdated:KillEnemy", raised);
        Frames(30);
        // True once the object is destroyed, as with Unity's Object.
        Assert.True(enemy == null);
        AssertNoException();
    }

    // A projectile that keeps its colliders while it dies (isAutoCollider) and is touched three times in a step still dies once: one duplicate.
    [Fact]
    public void ProjectileTouchedAgainWhileDyingDuplicatesOnce()
    {
        Projectile shot = Enemies.Projectile().GetComponent<Projectile>();
        shot.transform.SetParent(floor.transform);
        shot.isAutoCollider = true;
        shot.InitialiseBullet(false);
        shot.SetDuplicateProperties(1, Vector3.right);
        Collider2D player = Enemies.Player(0);
        // All three touches land before any frame runs, in the same step; 60 frames then let the
        // original finish dying.
        for (int i = 0; i < 3; i++) Enemies.Send(shot, "OnTriggerEnter2D", player);
        Frames(60);
        Assert.Single(floor.GetComponentsInChildren<Projectile>());
        AssertNoException();
    }

    /// <summary>
    /// Life lost and speed as a fraction of normal: poison costs 3 life at full speed, stun stops
    /// the enemy, slowdown halves it.
    /// </summary>
    [Theory]
    [InlineData(TypeBlast.Poison, 3, 1f)]
    [InlineData(TypeBlast.Stun, 0, 0f)]
    [InlineData(TypeBlast.SlowDown, 0, 0.5f)]
    public void StatusEffectAppliesThenEndsAfterItsDuration(TypeBlast effect, int lifeLost, float speedRatio)
    {
        Enemy enemy = Enemies.Generate(Enemies.Goupil().gameObject, floor, 30);
        enemy.life = 5;
        Path(enemy, 3, 60);
        float normal = Moved(enemy, 50);
        GameObject view = new GameObject("PowerEffect");
        GameTest.Child(view, "SpineGo", typeof(SkeletonAnimation));
        Resources.Register("Type/Effect", view);
        enemy.SetPrefabTransformation(view);
        enemy.EnableEffect(effect);
        SkeletonAnimation shown = enemy.GetComponentsInChildren<SkeletonAnimation>().Last();
        Assert.Equal(effect.ToString().ToLower(), shown.skeleton.skin.name);
        // 300 frames are six 50-frame spans, so dividing by normal * 6 gives the ratio; SlowDown
        // accepts 0.4 to 0.6.
        Assert.InRange(Moved(enemy, 300) / (normal * 6), speedRatio - 0.1f, speedRatio + 0.1f);
        // After 60 more frames the effect is over: its view is destroyed and the speed is back
        // within 10 percent.
        Frames(60);
        Assert.Equal(5 - lifeLost, enemy.life);
        Assert.True(shown == null);
        Assert.InRange(Moved(enemy, 50) / normal, 0.9f, 1.1f);
        AssertNoException();
    }

    [Fact]
    public void ChickenReplacesTheEnemyForItsDurationAndItsDeathKillsIt()
    {
        Enemy enemy = Enemies.Generate(Enemies.Goupil().gameObject, floor, 5);
        Chicken chickenPrefab = Enemies.Entity<Chicken>("Chicken", STATE.IDLE, STATE.DIE);
        Resources.Register("Type/Enemy/Specific/Chicken", chickenPrefab.gameObject);
        enemy.SetPrefabTransformation(chickenPrefab.gameObject);
        enemy.EnableEffect(TypeBlast.Chicken);
        Chicken chicken = floor.GetComponentInChildren<Chicken>();
        // The enemy is deactivated, not destroyed, and the chicken records it and takes its
        // position.
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Same(enemy.gameObject, chicken.GetEnemyReplaced());
        Assert.Equal(enemy.transform.position, chicken.transform.position);
        Frames(360);
        Assert.True(chicken == null);
        Assert.True(enemy.gameObject.activeSelf);

        enemy.EnableEffect(TypeBlast.Chicken);
        chicken = floor.GetComponentInChildren<Chicken>();
        // Hurting the chicken kills it, and the replaced enemy is destroyed with it.
        Assert.True(chicken.OnEnemyIsHurt());
        Frames(30);
        Assert.True(chicken == null);
        Assert.True(enemy == null);
        AssertNoException();
    }

    [Fact]
    public void CreateFooSpawnsMinionsUpToItsCapAndTheyDieWithIt()
    {
        Enemy foo = Enemies.Entity<Enemy>("Foo", STATE.IDLE, STATE.DIE);
        Resources.Register("Type/Enemy/Foo", foo.gameObject);
        Enemy mother = Enemies.Entity<Enemy>("Mother", STATE.IDLE, STATE.CREATE_FOO, STATE.DIE);
        Enemies.Behaviour<Abstract_Behavior>(mother, STATE.IDLE, true, true, STATE.CREATE_FOO);
        Create_Foo create = Enemies.Behaviour<Create_Foo>(mother, STATE.CREATE_FOO, false, false, STATE.IDLE);
        create.toInstantiatePhase = new List<GameObject> { foo.gameObject };
        // Each cycle makes 3 foos, but at most 4 may live at once: 3 after 40 frames, then 4
        // rather than 6.
        create.nbrFooCreated = 3;
        create.maxFooInSameTime = 4;
        Enemies.Data(mother.gameObject).AddEvent("create_foo", SpineManager.CREATE_FOO_EVENT, 0.2f);
        Resources.Register("Type/Enemy/Mother", mother.gameObject);
        mother = Enemies.Generate(mother.gameObject, floor, 10);
        Frames(40);
        Assert.Equal(3, floor.GetComponentsInChildren<Enemy>().Count(e => e.name.StartsWith("Foo")));
        Frames(200);
        Assert.Equal(4, floor.GetComponentsInChildren<Enemy>().Count(e => e.name.StartsWith("Foo")));
        // The mother's death takes every foo with it, leaving no Enemy under floor.
        mother.SetToDieEnemy();
        Frames(30);
        Assert.Empty(floor.GetComponentsInChildren<Enemy>());
        AssertNoException();
    }

    /// <summary>
    /// A boss with life 3 and two phases. The chained assignment makes the three phase lists one
    /// shared list {1, 2}.
    /// </summary>
    static Boss BossPrefab(bool finalBoss)
    {
        Boss boss = Enemies.Entity<Boss>("Boss", STATE.IDLE, STATE.MOVE, STATE.ACTIVATED, STATE.LOOSE_TOP, STATE.DIE);
        boss.life = 3;
        boss.isFinalBoss = finalBoss;
        boss.currentStateMove = STATE.MOVE;
        boss.thereIsSpecificEventOnJump = true;
        boss.toInstantiatePhases = new List<ListFoosData> { new ListFoosData(), new ListFoosData() };
        boss.nbrCreatedFoosPhases = boss.nbrMaxCreatedFoosPhases = boss.nbrFlipToChangePhases = new List<int> { 1, 2 };
        boss.speedMovePhases = new List<float> { 1.5f, 2f };
        Abstract_Behavior idle = Enemies.Behaviour<Abstract_Behavior>(boss, STATE.IDLE, true, true, STATE.MOVE);
        idle.minTimeWaitingToChange = 2.2f;
        idle.maxTimeWaitingToChange = 2.4f;
        Enemies.Behaviour<MoveJump_Behavior1>(boss, STATE.MOVE, true, true, STATE.IDLE).speed = 4;
        Enemies.Behaviour<Abstract_Behavior>(boss, STATE.ACTIVATED, false, false);
        Enemies.Behaviour<Abstract_Behavior>(boss, STATE.LOOSE_TOP, false, false, STATE.IDLE);
        Enemies.Data(boss.gameObject).FindSkin("phase2");
        Enemies.Data(boss.gameObject).FindSkin("phase3");
        Resources.Register("Type/Boss/Boss", boss.gameObject);
        return boss;
    }

    // As GameEventManager.ProcessBossCreation and ManageEvent_ArriveToBoss drive it.
    [Fact]
    public void BossMovesToItsNextPhaseWhenHurtThenDies()
    {
        Boss boss = (Boss)Enemies.Generate(BossPrefab(false).gameObject, floor, 20);
        boss.OnGameEvent = Record;
        // Wait state first, then the start square, then the intro; the intro is expected to end in
        // IDLE within 60 frames.
        boss.SetWaitIntroState();
        boss.InitStateAtStart(new IntPosition(20, 0), 0, 30);
        boss.InitIntroAnimation();
        Frames(60);
        Assert.Contains("BossIntroEnded", raised);
        Assert.Equal(STATE.IDLE, boss.GetCurrentState());
        Frames(200);
        Assert.Contains("ShakeCamera:True", raised);

        SkeletonAnimation spine = boss.GetComponentInChildren<SkeletonAnimation>();
        // Each non-final hit costs one life and advances the phase: life 2 with skin phase2, then
        // life 1 with skin phase3. A second hit while ACTIVATED costs nothing.
        foreach (int phase in new[] { 1, 2 })
        {
            Assert.False(boss.OnEnemyIsHurt());
            Assert.Equal(phase, boss.currentPhase);
            Assert.Equal(3 - phase, boss.life);
            Assert.Equal("phase" + (phase + 1), spine.skeleton.skin.name);
            Assert.Equal(STATE.ACTIVATED, boss.GetCurrentState());
            Assert.False(boss.OnEnemyIsHurt());
            Assert.Equal(3 - phase, boss.life);
            Frames(60);
            Assert.Equal(STATE.IDLE, boss.GetCurrentState());
        }
        // One reset per phase change, so two; the third hit, at life 1, kills the boss.
        Assert.Equal(2, raised.Count(e => e == "ResetFloorPowerJump"));
        Assert.True(boss.OnEnemyIsHurt());
        Frames(30);
        Assert.Contains("BossKilled", raised);
        Assert.True(boss == null);
        AssertNoException();
    }

    // Boss.cs:793: the final boss teleports between squares set from its start, two squares to the left.
    [Fact]
    public void FinalBossStartsOnItsTeleportSquares()
    {
        Boss prefab = BossPrefab(true);
        Enemies.Behaviour<MoveTeleportBoss_Behavior>(prefab, STATE.APPEAR_DESAPPEAR_ON_SIDE, false, false);
        Boss boss = (Boss)Enemies.Generate(prefab.gameObject, floor, 20);
        boss.InitStateAtStart(new IntPosition(20, 0), 0, 30);
        // Start square 20 puts the boss at x 18, with 14 teleport squares.
        Assert.Equal(18f, boss.transform.position.x);
        Assert.Equal(14, boss.GetComponent<MoveTeleportBoss_Behavior>().GetPosListEnemySol().Count);
        AssertNoException();
    }

    [Fact]
    public void DivingEnemyReturnsToItsOrigin()
    {
        Enemy bat = Enemies.Entity<Enemy>("Bat", STATE.IDLE, STATE.ATTACK_BODY, STATE.DIE);
        bat.isFlyEntity = true;
        Enemies.Behaviour<Abstract_Behavior>(bat, STATE.IDLE, true, true, STATE.ATTACK_BODY);
        Enemies.Behaviour<Attack_Movement>(bat, STATE.ATTACK_BODY, true, false, STATE.IDLE).distanceXAttack = 2f;
        Resources.Register("Type/Enemy/Bat", bat.gameObject);
        bat = Enemies.Generate(bat.gameObject, floor, 5);
        Vector3 origin = bat.transform.position;
        List<STATE> states = new List<STATE>();
        Vector3 back = Vector3.zero;
        // Logs each state change with the position at that moment, until three states are seen or
        // 150 frames pass. back ends as the position on returning to IDLE.
        for (int i = 0; i < 150 && states.Count < 3; i++)
        {
            Frames(1);
            if (states.Count == 0 || states.Last() != bat.GetCurrentState()) { states.Add(bat.GetCurrentState()); back = bat.transform.position; }
        }
        Assert.Equal(new[] { STATE.IDLE, STATE.ATTACK_BODY, STATE.IDLE }, states);
        Assert.Equal(origin, back);
        AssertNoException();
    }
}
