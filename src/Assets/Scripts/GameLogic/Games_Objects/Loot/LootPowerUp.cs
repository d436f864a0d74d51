/*
 * Drives a dropped power-up pickup through its spine states. It appears, then drops under physics
 * into an idle state, and is destroyed once it reaches REMOVE or DIE. SetPowerUpType and SetLevel
 * must run before Start or EnableLevel, because EnableLevel reads powerUpType, level and
 * isCumulableType to pick its animations. EnableRemove(true) arms a countdown that UpdateState
 * ticks on every update through the OnUpdateToBeRemove hook. After TIME_LOOT_POWERUP_BE_REMOVE
 * seconds it calls EnableRemove(false), which plays REMOVE and so leads to destruction.
 * SetInventoryState cancels that countdown and makes the later physics body kinematic.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class LootPowerUp : Loot {

    /// <summary>
    /// Seconds the armed countdown runs before the pickup removes itself; at 60 frames per second
    /// that is about 480 updates.
    /// </summary>
    public const float TIME_LOOT_POWERUP_BE_REMOVE = 8f;

    private bool isCumulableType = false;
    public bool isInventory = false;
    public int level = 1;
    /// <summary>
    /// -1 means no countdown is running; 0 or more is the number of seconds elapsed since
    /// EnableRemove(true).
    /// </summary>
    private float currentTimeToRemove = -1f;

    /// <summary>
    /// Null while no countdown runs, so UpdateState does no per-frame removal work.
    /// </summary>
    private OnUpdateStateEvent OnUpdateToBeRemove;

    public TypePowerUp powerUpType
    {
        get;
        set;
    }

    public override void Start()
    {
        if (initStartByStart)
        {
            //Init
            InitStateEntity();
            InitSpecificState();
            InitEntity();
            SetCurrentState(STATE.APPEAR);
            EnableLevel();

        }
    }

    public void InitSpecificState()
    {
        // OnChangeState reacts to the end of APPEAR, so APPEAR is set here not to loop. The check
        // skips prefabs that have no APPEAR behavior.
        if (dicoBehaviorComponent.ContainsKey(STATE.APPEAR))
        {
            dicoBehaviorComponent[STATE.APPEAR].isLoopAnimationState = false;
            dicoBehaviorComponent[STATE.APPEAR].isTrackAnimationState = false;
        }

    }

    public void InitFall()
    {
        GameObject colliderGO = HelperGO.GetGOByNameRecursivlyFromParent("ColliderLoot", this.gameObject);
        colliderGO.GetComponent<Collider2D>().enabled = true;
        // The body is added only after APPEAR has ended, so the pickup holds its place during the
        // appear animation and falls afterwards.
        Rigidbody2D rigid = this.gameObject.AddComponent<Rigidbody2D>();
        rigid.angularDrag = 0f;
        rigid.freezeRotation = true;
        rigid.mass = 2f;

        if (isInventory)
        {
            // Inventory pickups stay where they are, because a kinematic body is not moved by
            // gravity.
            rigid.isKinematic = true;
        }
    }

    #region override
    public override void UpdateState(Abstract_Behavior currentStateBehavior)
    {
        base.UpdateState(currentStateBehavior);
        //SPECIAL TO POWERUP 
        if (OnUpdateToBeRemove != null)
        {
            OnUpdateToBeRemove();
        }


    }

    protected override void OnChangeState()
    {

        switch (currentStateBehavior.behaviorState)
        {
            case STATE.APPEAR:
                // A countdown armed during APPEAR selects IDLE_LOW instead of IDLE. For example,
                // EnableRemove(true) set currentTimeToRemove to 0, which is not -1.
                SetCurrentState((currentTimeToRemove == -1f) ? STATE.IDLE : STATE.IDLE_LOW);
                InitFall();
                break;
            case STATE.REMOVE:
            case STATE.DIE:
                Destroy(this.gameObject);
                break;

            default:
                Debug.LogError("coucou error state : " + currentStateBehavior.behaviorState);
                break;
        }
        this.OnChangeStateEvent = null;

    }
    #endregion


    #region special

    public void SetInteractionIsActif(bool enable, bool isPlayerOne)
    {
        if (enable)
        {
            spineManager.SetIDSortingLayer(SortingLayer.NameToID("Center_Foreground_1"));

            spineManager.GetSkeletonAnimation().state.SetAnimation(2, "selected-loop", true);
        }
        else
        {
            SquareExit exit = this.gameObject.GetComponentInChildren<SquareExit>();

            // Leaving the selection only takes effect when the SquareExit allows it for this
            // player.
            if (exit.CanDisableInteraction(isPlayerOne))
            {
                spineManager.SetIDSortingLayer(SortingLayer.NameToID("Loot"));

                SkeletonAnimation anim = spineManager.GetSkeletonAnimation();
                TrackEntry entry = anim.state.GetCurrent(2);
                // The end animation plays only when selected-loop is actually on track 2, so
                // deselecting a pickup that was never selected plays nothing.
                if (entry != null && entry.animation != null && entry.animation.name == "selected-loop")
                {
                    spineManager.GetSkeletonAnimation().state.SetAnimation(2, "selected-end", false);
                }
            }

        }
    }

    public void SetPowerUpType(TypePowerUp powerUp_Type)
    {

        this.powerUpType = powerUp_Type;
        GetSpineManagerComponent().SetSkin(powerUp_Type.ToString());
    }

    public void SetLevel(bool enable, int level)
    {
        this.isCumulableType = enable;
        this.level = level;

    }

    public void EnableLevel()
    {
        string animLevelName = PlayerPowerUp.GetAnimationNameFromProperties(isCumulableType, level);
        GetSpineManagerComponent().AddParallelAnimation(animLevelName, false, 1, false, 2);

        bool isMaxLevel = false;
        string animLevelEnd = "level_nomax";
        if (isCumulableType)
        {
            // Only cumulable types can show level_max; every other type keeps level_nomax.
            isMaxLevel = PlayerPowerUp.VerifyIfLevelEqualMaxLevel(level, powerUpType);
            if (isMaxLevel)
            {
                animLevelEnd = "level_max";
            }

        }
        GetSpineManagerComponent().AddParallelAnimation(animLevelName, false, 1, false, 2);
        GetSpineManagerComponent().AddParallelAnimation(animLevelEnd, false, 1, false, 3);
    }

    public void EnableRemove(bool enable)
    {
        if (enable)
        {
            // Starting at exactly 0 lets UpdateToBeRemove detect its first tick and start the
            // dying sound once.
            this.currentTimeToRemove = 0;
            OnUpdateToBeRemove = UpdateToBeRemove;
        }
        else
        {
            SquareExit exit = this.gameObject.GetComponentInChildren<SquareExit>();
            if (exit != null)
            {
                exit.RemoveObject();
            }
            // REMOVE leads to Destroy in OnChangeState once its animation ends. The timer is reset
            // and the hook dropped so the countdown cannot call this branch again.
            SetCurrentState(STATE.REMOVE);
            this.currentTimeToRemove = -1f;
            OnUpdateToBeRemove = null;
            if (audioSourceContainer != null)
            {
                audioSourceContainer.PlayAudioSource("PwUP_disappear", true, 1f, false);
            }
        }


    }

    private void UpdateToBeRemove()
    {
        if (currentTimeToRemove < TIME_LOOT_POWERUP_BE_REMOVE)
        {
            // True only on the first tick, before any deltaTime has been added.
            if (currentTimeToRemove == 0f)
            {
                GetComponent<AudioSourceContainer>().PlayAudioSource("PwUP_dying", true, 1f, true);
            }
            currentTimeToRemove += Time.deltaTime;
        }
        else
        {
            EnableRemove(false);
        }

    }

    public void SetInventoryState()
    {
        // This also cancels any armed countdown, so the timer never removes an inventory pickup.
        this.isInventory = true;
        this.currentTimeToRemove = -1f;
        this.OnUpdateToBeRemove = null;
    }



    #endregion
}
