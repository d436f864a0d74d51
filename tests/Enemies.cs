using static GameTest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Spine;
using Spine.Unity;
using UnityEngine;
using STATE = SpineEntity.STATE;

// Enemy prefabs as the game's Resources hold them: the behaviours of the STATE mask, the "SpineGo" skeleton with the slots, animations and events the flows read.
public static class Enemies
{
    /// <summary>
    /// Each state sets the bit at its enum value: states 0 and 2 give 1 | 4 = 5. Duplicates change
    /// nothing, and no states give 0. An int shift count is taken modulo 32, so a value of 32 or
    /// more lands on a low bit again.
    /// </summary>
    public static STATE Mask(params STATE[] states)
    {
        int mask = 0;
        foreach (STATE state in states) mask |= 1 << (int)state;
        return (STATE)mask;
    }

    // An engine message (OnTrigger*, ...) called as the engine would.
    public static void Send(Component c, string message, params object[] args)
    {
        // The message must name exactly one instance method, public or not, on the runtime type.
        // None leaves a null MethodInfo, and overloads throw AmbiguousMatchException. The method's
        // own exceptions arrive wrapped in TargetInvocationException.
        c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(c, args);
    }

    public static SkeletonData Data(GameObject entity)
    {
        // Inactive children count too, so a hidden SpineGo is still found.
        return entity.GetComponentInChildren<SkeletonAnimation>(true).skeletonDataAsset.GetSkeletonData(true);
    }

    // Root with T (Enemy, Boss, Chicken) for these states and its AudioSourceContainer, SpineGo with Body/Attack/ProtectCollider slots and one animation per state.
    public static T Entity<T>(string name, params STATE[] states) where T : Enemy
    {
        GameObject root = new GameObject(name);
        T enemy = root.AddComponent<T>();
        enemy.currentEntityState = Mask(states);
        SkeletonData data = Child(root, "SpineGo", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>().skeletonDataAsset.GetSkeletonData(true);
        foreach (string slot in new[] { SpineManager.BODY_COLLIDER_NAME, SpineManager.ATTACK_COLLIDER_NAME, SpineManager.PROTECT_COLLIDER_NAME }) data.FindSlot(slot);
        foreach (STATE state in states) data.FindAnimation(SpineEntity.GetStateNameAnimation(state));
        // The clip name must stay equal to the string the "SoundEvent" on "move" carries.
        root.AddComponent<AudioSourceContainer>().audioClips.Add(AudioClip.Create("detect_player", 1, 1, 44100, false));
        data.AddEvent("move", "SoundEvent", 0.1f, "detect_player");
        return enemy;
    }

    // A behaviour for a state: loop or one-shot, the states it goes to next, waiting a short random time first when waits.
    public static B Behaviour<B>(Enemy enemy, STATE state, bool loop, bool waits, params STATE[] next) where B : Abstract_Behavior
    {
        B b = enemy.gameObject.AddComponent<B>();
        b.behaviorState = state;
        b.isLoopAnimationState = loop;
        b.isWaitingToChangeBehavior = waits;
        // Waiting states pick between 0.2 and 0.3 s; a caller that needs longer sets these
        // afterwards.
        b.minTimeWaitingToChange = 0.2f;
        b.maxTimeWaitingToChange = 0.3f;
        // No next states give an empty mask.
        b.GoToWhenIsWaitField = Mask(next);
        return b;
    }

    public static GameObject Projectile()
    {
        GameObject go = Child(null, "Projectile", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Projectile));
        go.layer = LayerMask.NameToLayer("EnemyAttack");
        Child(go, "SpineGo", typeof(SkeletonAnimation));
        return go;
    }

    // "Goupil": patrols (MOVE), shoots at a detected player (ATTACK_PROJECTILE on the "Attack" event), dies; DetectCollider/DetectSpine children.
    public static Enemy Goupil()
    {
        Enemy enemy = Entity<Enemy>("Goupil", STATE.IDLE, STATE.MOVE, STATE.ATTACK_PROJECTILE, STATE.DIE);
        enemy.difficulty = 10;
        Behaviour<Abstract_Behavior>(enemy, STATE.IDLE, true, true, STATE.MOVE);
        Move_Behavior1 move = Behaviour<Move_Behavior1>(enemy, STATE.MOVE, true, false);
        move.isStartState = true;
        move.speed = 2;
        Attack_Projectile attack = Behaviour<Attack_Projectile>(enemy, STATE.ATTACK_PROJECTILE, false, false, STATE.MOVE);
        attack.detectForceFlipEntity = true;
        attack.prefabProjectile = Projectile();
        // The same object the behaviour holds is registered at this path, so the field and a load
        // by the path agree.
        Resources.Register("Projectile/Goupil", attack.prefabProjectile);
        Data(enemy.gameObject).AddEvent("attack_projectile", SpineManager.ATTACK_EVENT, 0.2f);
        GameObject detector = Child(enemy.gameObject, SpineManager.DETECT_COLLIDER_NAME, typeof(BoxCollider2D), typeof(EnemyEventPlayerDetect));
        detector.GetComponent<EnemyEventPlayerDetect>().stateToUp = STATE.ATTACK_PROJECTILE;
        detector.GetComponent<EnemyEventPlayerDetect>().speedMult = 1;
        enemy.detectors = new List<GameObject> { detector };
        // This starts inactive; detecting the player turns it on.
        Child(enemy.gameObject, "DetectSpine").SetActive(false);
        return enemy;
    }

    // A player body as EnemyEventPlayerDetect and Projectile test it: tag and layer "Player", a collider.
    public static Collider2D Player(float x)
    {
        GameObject player = new GameObject("Character_Main", typeof(BoxCollider2D));
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        player.transform.position = new Vector3(x, 0, 0);
        return player.GetComponent<Collider2D>();
    }

    // The enemy's collider of a Spine slot (body, attack, protect), as SpineManager names it.
    public static GameObject Collider(Enemy enemy, string slot)
    {
        // This matches by substring of the collider's name, inactive ones included. First throws
        // when nothing matches.
        return enemy.GetComponentsInChildren<PolygonCollider2D>(true).First(c => c.name.Contains(slot)).gameObject;
    }

    // An instance as RuleEnemy.GenerateEnemyStatic makes it (EnemiesGenerator, Create_Foo, Chicken), under a floor container.
    public static Enemy Generate(GameObject prefab, GameObject container, int x)
    {
        int order = 0;
        return RuleEnemy.GenerateEnemyStatic(1, prefab, container, false, null, new IntPosition(x, 0), ref order, true).GetComponent<Enemy>();
    }
}
