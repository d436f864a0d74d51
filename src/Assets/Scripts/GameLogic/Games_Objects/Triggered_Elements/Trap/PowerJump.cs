/*
 * A key carried by an enemy. On DIE it detaches into the world at the enemy's position and plays
 * its death animation at speedDieAnim. When that animation ends, it spawns the lootPowerJump
 * prefab under the container given to SetContainer and then destroys itself. With isPowerPlant
 * set, the spawned loot becomes the power-plant variant through its skin, tag and audio clips.
 * SetForceXPosition and SetForceYPosition pin the death position on either axis.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class PowerJump : SpineEntity {
    public GameObject lootPowerJump;
    private Transform container;
    public bool isPowerPlant = false;
    public List<AudioClip> audioClips;

    private bool isForceXPosition = false;
    private float forceXPosition;

    private bool isForceYPosition = false;
    private float forceYPosition;

    public float speedDieAnim = 2f;
    public override void SetSpineManagerComponent()
    {
        // Reuses an existing PowerJumpSpineManager or adds one, so the entity always has its own
        // spine manager.
        spineManager = gameObject.GetComponent<PowerJumpSpineManager>();
        if (spineManager == null)
        {
            spineManager = gameObject.AddComponent<PowerJumpSpineManager>();
        }
    }

    public void SetContainer(Transform container, Vector3 diePosition)
    {
        this.container = container;
    }

    public override void SetCurrentState(STATE state, SpineManager.OnProcessAnimationStateEvent OnEndAnimationState = null, float timeScale = 1, bool disableEndStateEvent = false, bool isInParallel = false)
    {
        // Only a parented key is relocated; a DIE on an already detached key keeps its position
        // and transform.
        if (state == STATE.DIE && transform.parent != null)
        {
            Transform parentTr = transform.parent;
            Enemy parentEnemy = HelperGO.SearchComponentOnParentAndOnGO<Enemy>(gameObject);
            if (parentEnemy != null)
            {
                transform.position = parentEnemy.transform.position;
            }
            else
            {
                Debug.LogError("PowerJump Entity - No Enemy Component !!");
            }
            transform.parent = null;
            // A uniform scale taken from the z component drops any mirroring from the parent; for
            // example, (-1, 1, 1) becomes (1, 1, 1).
            transform.localScale = new Vector3(transform.localScale.z, transform.localScale.z, transform.localScale.z);
            transform.localRotation = Quaternion.Euler(0, 0, 0);
            timeScale = speedDieAnim;

            if(isForceXPosition)
            {
                Vector3 tempPosition = transform.position;
                tempPosition.x = forceXPosition;
                transform.position = tempPosition;
            }
            if (isForceYPosition)
            {
                Vector3 tempPosition = transform.position;
                tempPosition.y = forceYPosition;
                transform.position = tempPosition;
            }
        }

        // The last two arguments are always passed as false, whatever the caller gave.
        base.SetCurrentState(state, OnEndAnimationState, timeScale, false, false);
    }

    protected override void OnChangeState()
    {
        STATE currentState = currentStateBehavior.behaviorState;
        switch (currentState)
        {
            case STATE.DIE:
                if (lootPowerJump != null)
                {
                    GameObject instantiateGo = Instantiate(lootPowerJump) as GameObject;
                    if (isPowerPlant)
                    {
                        SkeletonAnimation anim = instantiateGo.GetComponentInChildren<SkeletonAnimation>(true);
                        anim.skeleton.SetSkin("powerplant");
                        // Turns a tag containing Jump into the matching tag with Plant in its
                        // place.
                        instantiateGo.tag = instantiateGo.tag.Replace("Jump", "Plant");
                        AudioSourceContainer source = instantiateGo.GetComponent<AudioSourceContainer>();
                        source.audioClips = audioClips;
                    }
                    instantiateGo.transform.position = transform.position;
                    // True keeps the world position set on the previous line while the loot is
                    // parented under the container.
                    instantiateGo.transform.SetParent(container, true);
                }
                Destroy(this.gameObject);
                break;

            default:
                // When any other state ends, the key returns to IDLE.
                SetCurrentState(STATE.IDLE);
                break;


        }

        this.OnChangeStateEvent = null;
    }

    public void SetForceXPosition(float positionX)
    {
        // Forced positions are applied only during the DIE relocation in SetCurrentState.
        isForceXPosition = true;
        forceXPosition = positionX;
    }

    public void SetForceYPosition(float positionY)
    {
        isForceYPosition = true;
        forceYPosition = positionY;
    }
}
