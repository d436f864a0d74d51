/*
 * Tests the level generator. Generate builds the root and data scenes, lets an optional callback
 * edit the data scene, and runs LevelManager through InitScene and GenerateLevel. Each test then
 * checks the Level it returns. Played narrows most checks to floors 1 to endGeneratedFloor,
 * leaving out the ground, exit and secret-room floors that share floorDictionnary. Tests that pass
 * Tall get taller floors, more power-jump enemies and no moving platforms. Tests that seed Unity's
 * Random do so before Generate, or before GenerateRuleData, so the draws made during generation
 * follow the seed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LevelGenerationTests : GameTest
{
    // As GameManager.OnLevelDataLoaded: InitScene, the game event manager takes the challenges' events, GenerateLevel.
    static LevelManager Generate(bool challenges = true, System.Action<GameObject> tune = null)
    {
        GameObject root = LevelData.BuildRootLevel();
        GameObject data = LevelData.BuildDataScene(challenges);
        // The callback runs after the data scene exists and before InitScene, so any change it
        // makes is already in place when the manager is set up and the level generated.
        tune?.Invoke(data);
        LevelManager lm = new GameObject("GameManager").AddComponent<LevelManager>();
        lm.InitScene(root);
        // Set only when challenges were built, because GetLevel().challenges is only used then;
        // the handler ignores every event it receives.
        if (challenges) lm.GetLevel().challenges.OnGameEvent = (e, args) => { };
        lm.GenerateLevel();
        return lm;
    }

    /// <summary>
    /// With endGeneratedFloor 3 this yields the floors keyed 1, 2 and 3, in that order.
    /// </summary>
    static IEnumerable<Floor> Played(Level level) { return Enumerable.Range(1, level.endGeneratedFloor).Select(i => level.floorDictionnary[i]); }

    [Fact]
    public void GenerateLevelBuildsFloorsWallsDoorsPlatformsEnemiesLootAndChallenges()
    {
        Level level = Generate().GetLevel();

        AssertNoException();
        // The default data scene gives three played floors.
        Assert.Equal(3, level.endGeneratedFloor);
        Assert.Equal(7, level.floorDictionnary.Count); // ground, 3 played floors, exit floor, 2 secret rooms
        foreach (Floor f in level.floorDictionnary.Values)
        {
            // Every floor object, played or not, must hang directly under the level and carry the
            // name Floor_ plus its index.
            Assert.Equal(level.transform, f.floorGO.transform.parent);
            Assert.Equal("Floor_" + f.indexFloor, f.floorGO.name);
            // Wall squares are required on all seven floors, the secret rooms and exit floor
            // included.
            Assert.NotEmpty(f.Plaforms.GetDictionnarySpriteType(Sprite_Dico.Wall));
        }
        Assert.NotNull(level.GetEntrance(1));
        GameObject exit = level.GetExit();
        Assert.NotNull(exit.GetComponent<SquareExit>());
        Assert.Equal("ExitDoor", exit.tag);
        foreach (Floor f in Played(level))
        {
            // Seven squares high under the default rules; Tall raises this to 13.
            Assert.Equal(7, f.HeightFloor);
            Assert.NotNull(f.exit.GetComponentInChildren<Portal>());
            // Standing platforms are the Sol squares plus the OneWay squares of the floor's
            // PlatformsGenerator.
            var platforms = f.Plaforms.GetDictionnarySpriteType(Sprite_Dico.Sol).Values.Concat(f.Plaforms.GetDictionnarySpriteType(Sprite_Dico.OneWay).Values).ToList();
            Assert.NotEmpty(platforms);
            Assert.Contains(platforms, p => p.GetComponentInChildren<Collider2D>() != null);
            Assert.Contains(platforms, p => p.GetComponentInChildren<SpriteRenderer>()?.sprite != null);
            // A floor holds at least as many enemies as its nbrPWJump, so every power-jump slot
            // has an enemy.
            Assert.True(f.Enemies.enemiesDicoByName.Count >= f.nbrPWJump);
            Assert.All(f.Enemies.enemiesDicoByName.Values, e => Assert.Equal(f.enemyContainer.transform, e.transform.parent));
            // The true argument includes inactive children when searching for loot named with the
            // Loot_ prefix.
            Assert.Contains(f.lootContainer.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("Loot_"));
        }
        Assert.Equal(2, level.challenges.dicoChallengebySecretRoom.Count);
        Assert.Contains(level.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("SellerRoom"));
        Assert.Contains(level.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("SellerDoor"));
    }

    // Every set a rule gave up (e.g. a moving platform under its 2 squares) leaves its squares free again.
    [Fact]
    public void RejectedPlatformSetsLeaveNoOwnedSquares()
    {
        Level level = Generate(false).GetLevel();
        // Reads the private listAllSetSquare by reflection; if the field is renamed, GetField
        // returns null and the later GetValue throws.
        FieldInfo keptField = typeof(PlatformsGenerator).GetField("listAllSetSquare", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (Floor f in Played(level))
        {
            var kept = (List<SetSquareType>)keptField.GetValue(f.Plaforms);
            // Null squares and squares outside any set are skipped; any other square must point to
            // a set the generator kept, so a dropped set that did not release its squares fails
            // here.
            Assert.All(f.SuperBlocksManager.dicoSquareType.Values.Where(q => q != null && q.IsInSet()), q => Assert.Contains(q.GetOwnedSet(), kept));
        }
    }

    // The difficulty budget of each floor is spent, by tier: the first floors only get the easy type (3 floors, 2 tiers).
    [Fact]
    public void EnemyBudgetIsSpentPerFloorAndTierByTier()
    {
        Level level = Generate(false).GetLevel();
        RuleEnemy rule = level.CurrentRuleEnemy;
        // Ten seeds rerun GenerateRuleData on the same level, checking the budget rules across ten
        // different sets of draws.
        for (int seed = 1; seed <= 10; seed++)
        {
            Random.InitState(seed);
            rule.GenerateRuleData(level);
            float spent = 0;
            foreach (Floor f in Played(level))
            {
                var byType = rule.enemiesByFloor[f.indexFloor];
                // The enemy count on each floor, summed over all types, must cover the floor's
                // power-jump count.
                Assert.True(byType.Values.Sum() >= f.nbrPWJump);
                // Each type adds count times that type's difficulty; for example 2 enemies of
                // difficulty 3 add 6.
                spent += byType.Sum(p => p.Value * rule.GetDiffcultyEnemy(p.Key));
                if (f.indexFloor <= 2) Assert.Equal(0, byType.GetValueOrDefault(LevelData.FlyingEnemy));
            }
            // Total spending may meet the budget exactly or exceed it by at most 30.
            Assert.InRange(spent, rule.totalDiffEnnemi, rule.totalDiffEnnemi + 3 * 10);
        }
    }

    // From the entrance a jump rises 1 + the keys of the power-jump enemies reached so far and spans 4 squares (the access one-ways
    // are spaced by powerAccessReach + 1, NBR_WIDTH_MAX_ACCESSIBILITY): every ground enemy is in reach.
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    public void GroundEnemiesCanBeReachedFromTheEntrance(int seed)
    {
        Random.InitState(seed);
        foreach (Floor f in Played(Generate(false, Tall).GetLevel()))
        {
            PlatformsGenerator p = f.Plaforms;
            // All three enemy dictionaries are keyed by position, so merging them gives every
            // enemy with its square.
            var enemies = f.Enemies.enemiesDicoReachable.Concat(f.Enemies.enemiesDicoNotReachable).Concat(f.Enemies.enemiesFlyingDicoNotReachable).ToList();
            var ground = enemies.Where(e => !e.Value.GetComponent<Enemy>().isFlyEntity).Select(e => IntPosition.GetIntPositionFromKey(e.Key)).ToList();
            var spots = new HashSet<(int x, int y)>();
            for (int x = f.startX; x <= f.endX; x++)
                for (int y = 0; y < f.HeightFloor; y++)
                    if (p.IsNotSquareType(x + "_" + y, Sprite_Dico.Wall, Sprite_Dico.Sol) && (y == 0 || p.IsOneOfSquareType(x + "_" + (y - 1), Sprite_Dico.Wall, Sprite_Dico.Sol, Sprite_Dico.OneWay))) spots.Add((x, y));
            // Starting power below keys makes the outer loop run at least once.
            int power = -1, keys = 0;
            var reached = new HashSet<(int x, int y)>();
            // Fixed point: each pass floods from the entrance with the power found by the last
            // pass, and the loop stops once a pass finds no new keys. Example: pass one rises at
            // most 1 and reaches 2 power-jump enemies; pass two rises at most 3 and still finds 2,
            // so it stops.
            while (power < keys)
            {
                power = keys;
                reached = new HashSet<(int x, int y)> { (f.entranceX, 0) };
                var todo = new Queue<(int x, int y)>(reached);
                while (todo.Count > 0)
                {
                    var s = todo.Dequeue();
                    // A neighbour is within 4 columns and at most 1 + power rows higher; drops of
                    // any height pass. reached.Add also serves as the visited check, so a spot is
                    // queued once.
                    foreach (var n in spots.Where(n => System.Math.Abs(n.x - s.x) <= 4 && n.y - s.y <= 1 + power && reached.Add(n)).ToList()) todo.Enqueue(n);
                }
                // Only power-jump enemies standing on a reached square count as keys.
                keys = enemies.Count(e => e.Value.GetComponent<Enemy>().IsPowerJumpEnemy() && reached.Contains((IntPosition.GetXPositionFromKey(e.Key), IntPosition.GetYPositionFromKey(e.Key))));
            }
            Assert.All(ground, e => Assert.Contains((e.xPosition, e.yPosition), reached));
        }
    }

    // Floors of two superblocks with two power-jump enemies each: the upper base zone is reached with one power key. No moving platforms.
    static void Tall(GameObject d)
    {
        // Clearing ruleMove removes moving platforms from these floors.
        d.GetComponent<PlatformDataContainer>().ruleMove.Clear();
        RuleLevel r = d.GetComponent<LevelDataContainer>().rulesLevel[0];
        // Only the first RuleLevel is changed; equal min and max fix each floor at two power-jump
        // enemies.
        r.nbrSquareHeightByFloor = 13; r.nombrePwJump = 6; r.minPwJumpParEtage = r.maxPwJumpParEtage = 2;
    }

    [Fact]
    public void RegenerateGivesAFreshLevelWithoutLeftovers()
    {
        LevelManager lm = Generate(false);
        Level level = lm.GetLevel();
        // Enemy objects from the first generation are kept to check their destruction after
        // Regenerate.
        List<GameObject> first = Played(level).SelectMany(f => f.Enemies.enemiesDicoByName.Values).ToList();
        lm.Regenerate();
        // Destruction takes effect at the end of the frame, and Unity's overloaded == then reports
        // destroyed objects as null, so the check below uses e == null.
        Frames(1);
        AssertNoException();
        Assert.All(first, e => Assert.True(e == null));
        Assert.Equal(level.floorDictionnary.Count, level.transform.Cast<Transform>().Count(t => t.name.StartsWith("Floor_")));
        // A floor left over from the first generation would make a second Floor_1 here.
        Assert.Equal(1, level.transform.Cast<Transform>().Count(t => t.name == "Floor_1"));
        Assert.All(Played(level), f => Assert.NotEmpty(f.Enemies.enemiesDicoByName));
    }

    // Moving platforms (an animated skin) start on their square and travel along their path over the frames.
    [Fact]
    public void MovingPlatformsStartOnTheirSquareAndMove()
    {
        Level level = Generate(false).GetLevel();
        MovePlatform[] moving = level.GetComponentsInChildren<MovePlatform>();
        Assert.NotEmpty(moving);
        // Floors with no SuperBlocksManager are skipped; the positions collected are the origin
        // squares of every square whose set rule is PlatformMove.
        var moveSquares = level.floorDictionnary.Values.Where(f => f.SuperBlocksManager != null).SelectMany(f => f.SuperBlocksManager.dicoSquareType.Values)
            .Where(q => q != null && q.IsInSet() && q.ruleObjectContains == RuleObject.PlatformMove).Select(q => q.originSquare.transform.position).ToList();
        Assert.All(moving, m => Assert.Contains(m.transform.position, moveSquares));
        Vector3[] start = moving.Select(m => m.transform.position).ToArray();
        Frames(300);
        // Passes if at least one platform has left its start after 300 frames; the others may stay
        // still.
        Assert.Contains(Enumerable.Range(0, moving.Length), i => moving[i].transform.position != start[i]);
        AssertNoException();
    }
}
