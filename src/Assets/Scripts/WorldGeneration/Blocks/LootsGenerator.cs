/*
 * Places loot sets on a floor. It repeatedly takes a rule, asks the SuperBlocksManager for a
 * random start place, and lets the rule build a SetLoots there. Each accepted set marks its loot
 * squares and its extra locked squares as not valid for loot, records the force-locked ones so
 * RestorePlaceLootLocked can reopen them, and is stored by its center key. Generation stops once
 * the loot count exceeds the target, or the manager reports no room, or no rule is available, or
 * 20 placements have failed. InitializeData must be called first, since it creates the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LootsGenerator
{
    private Floor floor;
    private LootDataContainer newlootDataContainer = null;

    private Dictionary<string, SetLoots> dicoSetLoots = null;
    public LootsGenerator(Floor floor)
    {
        this.floor = floor;
    }

    public void InitializeData(LootDataContainer lootDataContainer)
    {
        newlootDataContainer = lootDataContainer;
        dicoSetLoots = new Dictionary<string, SetLoots>();
    }

    public Dictionary<string, SetLoots> GetSetsLoot()
    {
        return dicoSetLoots;
    }

    /// <summary>
    /// Counts loot placed by this instance across both generation methods. It is never reset, so a
    /// second call continues from the earlier total.
    /// </summary>
    private int currentFullFilled = 0;
    /// <summary>
    /// Counts all failed placements in a run, not consecutive ones, since a success does not reset
    /// it.
    /// </summary>
    private int currentNbrAllowGenerationNotFoundPlace = 0;
    private int nbrAllowGenerationNotFoundPlace = 20;

    private bool canContinueGen = true;

    public void GenerateLoot()
    {
        currentNbrAllowGenerationNotFoundPlace = 0;
        forceLocked = new List<string>();
        canContinueGen = true;

        newlootDataContainer.InitRulesToGenerate(floor);

        // The manager's force reset of locks is enabled only while this loop runs.
        floor.SuperBlocksManager.canForceResetUnlock = true;
        // Uses <=, so the last set can overshoot: a target of 10 with sets of 3 loops at 0, 3, 6
        // and 9 and stops at 12.
        while (currentFullFilled <= newlootDataContainer.dicoNbrLootByFloor[floor.indexFloor])
        {
            RuleLoot ruleGenerate = newlootDataContainer.GetRandomRuleByPriority();
            if (ruleGenerate != null)
            {
                ruleGenerate.SetRandomStartRuleObject();
                IntPosition indexPos = floor.SuperBlocksManager.ChooseRandomPlace(ruleGenerate.GetStartRuleObject(), ref canContinueGen, 1f);
                // canContinueGen is filled in by ChooseRandomPlace, and false there means the
                // floor has no place left for this start object.
                if (canContinueGen)
                {
                    if (indexPos != null)
                    {
                        SetLoots setLoot = ruleGenerate.GenerateLootSet(indexPos);

                        if (setLoot != null)
                        {
                            AddLootSet(setLoot);
                        }
                        else
                        {
                            currentNbrAllowGenerationNotFoundPlace++;
                            if (currentNbrAllowGenerationNotFoundPlace >= nbrAllowGenerationNotFoundPlace)
                            {
                                Debug.Log("position END GENERATION : Floor Full ! PLATFORMS");
                                break; // Already generated 20 times and nothing found in place
                            }
                        }
                    }
                    else
                    {
                        currentNbrAllowGenerationNotFoundPlace++;
                        if (currentNbrAllowGenerationNotFoundPlace >= nbrAllowGenerationNotFoundPlace)
                        {
                            Debug.Log("position END GENERATION : Floor Full ! PLATFORMS");
                            break; // Already generated 20 times and nothing found in place
                        }
                    }
                }
                else
                {
                    Debug.Log("END GENERATION : Floor Full ! LOOT");
                    break;
                }
            }
            else
            {
                Debug.LogError("END GENERATION : No Rule Available ! LOOT");
                break;
            }
        }
        floor.SuperBlocksManager.canForceResetUnlock = false;
    }

    /// <summary>
    /// Each loot key is passed to RemoveKeyLocked before the keyLocked pass below. Only keys whose
    /// SetPlaceNotValid returns true are recorded for later restore.
    /// </summary>
    void AddLootSet(SetLoots setLoot)
    {
        currentFullFilled += setLoot.dicoLoot.Count;
        // Process Loot
        foreach (string key in setLoot.dicoLoot.Keys)
        {
            SquareType placeLoot = floor.SuperBlocksManager.GetOrCreateSquareType(key);
            floor.SuperBlocksManager.SetPlaceNotValid(placeLoot, RuleObject.Loot);
            setLoot.RemoveKeyLocked(key);
        }

        // Process Force Locked
        foreach (string key in setLoot.keyLocked)
        {
            SquareType forceLockedLoot = floor.SuperBlocksManager.GetOrCreateSquareType(key);
            if(floor.SuperBlocksManager.SetPlaceNotValid(forceLockedLoot, RuleObject.Loot))
            {
                forceLocked.Add(key);
            }
        }

        // Refreshes the manager's data after all marks. Dictionary.Add throws if two sets share a
        // center key.
        floor.SuperBlocksManager.UpdateDataSuperBlocks();
        dicoSetLoots.Add(setLoot.keyCenterPosition, setLoot);
    }

    /// <summary>
    /// Reopens every recorded square for loot, clears the record, and recalculates availability
    /// once at the end.
    /// </summary>
    public void RestorePlaceLootLocked()
    {
        if (forceLocked.Count > 0)
        {
            foreach (string key in forceLocked)
            {
                SquareType forceLockedLoot = floor.SuperBlocksManager.GetOrCreateSquareType(key);
                if (forceLockedLoot != null)
                {
                    forceLockedLoot.block.SetPlaceValid(RuleObject.Loot, forceLockedLoot.indexPosBlock);
                }
            }

            forceLocked.Clear();
            floor.SuperBlocksManager.ForceRecalculatePlaceAvailable(RuleObject.Loot);
        }
    }

    List<string> forceLocked = new List<string>();

    /// <summary>
    /// Follows the same loop as GenerateLoot but with one fixed rule and a caller-given total.
    /// Afterwards each generated set gets its access needs computed with the given jump power.
    /// </summary>
    public void GenerateChallengeLoot(RuleLoot ruleLoot, int nbrTotalLoot, int nbrPowerJump)
    {
        currentNbrAllowGenerationNotFoundPlace = 0;

        if (ruleLoot != null)
        {
            forceLocked = new List<string>();
            canContinueGen = true;
            ruleLoot.InitRuleToProcessFloor(floor, false);
            floor.SuperBlocksManager.canForceResetUnlock = true;
            while (currentFullFilled <= nbrTotalLoot)
            {
                if (ruleLoot != null)
                {
                    ruleLoot.SetRandomStartRuleObject();
                    IntPosition indexPos = floor.SuperBlocksManager.ChooseRandomPlace(ruleLoot.GetStartRuleObject(), ref canContinueGen, 1f);
                    if (canContinueGen)
                    {
                        if (indexPos != null)
                        {
                            SetLoots setLoot = ruleLoot.GenerateLootSet(indexPos);

                            if (setLoot != null)
                            {
                                AddLootSet(setLoot);
                            }
                            else
                            {
                                currentNbrAllowGenerationNotFoundPlace++;
                                if (currentNbrAllowGenerationNotFoundPlace >= nbrAllowGenerationNotFoundPlace)
                                {
                                    Debug.Log("position END GENERATION : Floor Full ! PLATFORMS");
                                    break; // Already generated 20 times and nothing found in place
                                }
                            }
                        }
                        else
                        {
                            currentNbrAllowGenerationNotFoundPlace++;
                            if (currentNbrAllowGenerationNotFoundPlace >= nbrAllowGenerationNotFoundPlace)
                            {
                                Debug.Log("position END GENERATION : Floor Full ! PLATFORMS");
                                break; // Already generated 20 times and nothing found in place
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("[GenerateChallengeLoot] END GENERATION : Floor Full ! LOOT");
                        break;
                    }
                }
                else
                {
                    Debug.LogError("[GenerateChallengeLoot] END GENERATION : No Rule Available ! LOOT");
                    break;
                }
            }
            floor.SuperBlocksManager.canForceResetUnlock = false;

            GenerateFullAccessibility(nbrPowerJump);
        }
    }

    /// <summary>
    /// Each set's own rule works out the access it needs, using the jump power and all processed
    /// floors.
    /// </summary>
    void GenerateFullAccessibility(int powerJump)
    {
        if (dicoSetLoots.Count > 0)
        {
            foreach (string key in dicoSetLoots.Keys)
            {
                dicoSetLoots[key].ruleLoot.ProcessAccessNeeded(dicoSetLoots[key], powerJump, floor.Plaforms.GetAllProccessedFloor());
            }
        }
    }
}

/// <summary>
/// A group of loot objects placed by one rule around a center square, keyed by square position.
/// </summary>
public class SetLoots : AbstractSet
{
    public int nbrLoot = 0;

    public int levelSet;

    public int centerPositionX;
    public int centerPositionY;
    public IntPosition centerPosition = null;
    public string keyCenterPosition = string.Empty;

    public RuleLoot ruleLoot;

    public Dictionary<string, GameObject> dicoLoot = new Dictionary<string, GameObject>();

    public IntPosition positionToReach = null;
    public bool isRight;

    public int heightNeededToBeReach;

    public int powerAccessInSet;
    public int powerAccessReach;

    public string keyToReach; 

    public IntPosition notFound;

    public bool notNeedAccess = false;

    private List<LineSquareType> allList;

    public SetSquareType squareSet;

    public SetLoots(RuleLoot rule)
    {
        ruleLoot = rule;
    }

    /// <summary>
    /// The first loot added becomes the center and the first positionToReach. Later loot in the
    /// same column and higher up replaces it: with center (5, 2), adding (5, 4) moves it to (5, 4),
    /// while (6, 7) leaves it unchanged. Dictionary.Add throws on a repeated position key.
    /// </summary>
    public void AddLoot(IntPosition position, GameObject lootGO)
    {
        if (centerPosition == null)
        {
            centerPosition = position;
            positionToReach = centerPosition;
            keyCenterPosition = position.keyPosition;
        }
        if (position.xPosition == positionToReach.xPosition && position.yPosition > positionToReach.yPosition)
        {
            positionToReach = position;
        }

        nbrLoot++;
        dicoLoot.Add(position.keyPosition, lootGO);
    }
    
    /// <summary>
    /// An unknown key is ignored. Otherwise the loot's GameObject is destroyed and both nbrLoot and
    /// the dictionary drop it.
    /// </summary>
    public void RemoveLoot(string key)
    {
        if (dicoLoot.ContainsKey(key))
        {
            nbrLoot--;
            UnityEngine.Object.Destroy(dicoLoot[key]);
            dicoLoot.Remove(key);
        }
    }
}
