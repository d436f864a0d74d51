/*
 * Holds three settings per block for every RuleObject value: a lock flag, a count of places
 * allowed and a weight. The constructor starts them as locked, zero places and zero weight.
 * Callers change the count with SetNbrPlaceAllow or UpdateNbrPlaceAllow. The lock follows the
 * count only when asked, through SetNbrPlaceAllow with updateLock or a subclass calling
 * UpdateLock.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class AbstractBlock
{
    protected Dictionary<RuleObject, bool> dicoLocked = new Dictionary<RuleObject, bool>();
    protected Dictionary<RuleObject, int> dicoNbrPlaceAllow = new Dictionary<RuleObject, int>();
    protected Dictionary<RuleObject, float> dicoWeightBlock = new Dictionary<RuleObject, float>();

    protected AbstractBlock()
    {
        InitializeData();
    }

    /* locked, no place and no weight for every rule object */
    public void InitializeData()
    {
        // Enum.GetValues gives an entry for every RuleObject, so the getters below always find
        // their key; calling this again resets all three tables.
        foreach (RuleObject ruleObject in (RuleObject[])Enum.GetValues(typeof(RuleObject)))
        {
            dicoLocked[ruleObject] = true;
            dicoNbrPlaceAllow[ruleObject] = 0;
            dicoWeightBlock[ruleObject] = 0f;
        }
    }

    public void SetLock(RuleObject ruleObject, bool isLock)
    {
        dicoLocked[ruleObject] = isLock;
    }

    public bool IsLock(RuleObject ruleObject)
    {
        return dicoLocked[ruleObject];
    }

    public bool IsUnlock(RuleObject ruleObject)
    {
        return !IsLock(ruleObject);
    }

    /* return if locked : lock when there is no more place */
    protected virtual bool UpdateLock(RuleObject ruleObject)
    {
        // This only closes a lock: an open object with 0 places becomes locked, but a locked
        // object that still has places stays locked.
        if (IsLock(ruleObject) == false && dicoNbrPlaceAllow[ruleObject] <= 0)
        {
            dicoLocked[ruleObject] = true;
        }
        return dicoLocked[ruleObject];
    }

    public void SetNbrPlaceAllow(RuleObject ruleObject, int nbrPlace, bool updateLock)
    {
        dicoNbrPlaceAllow[ruleObject] = nbrPlace;
        if (updateLock)
        {
            // Here the lock follows the count both ways: 0 or less locks, 1 or more unlocks.
            SetLock(ruleObject, nbrPlace <= 0);
        }
    }

    public int GetNbrPlacesAllow(RuleObject ruleObject)
    {
        return dicoNbrPlaceAllow[ruleObject];
    }

    /* return true if the number of places changed (never under 0) */
    public bool UpdateNbrPlaceAllow(RuleObject ruleObject, int addValue)
    {
        // The count is clamped at 0: with 2 places and addValue -5 it becomes 0 and true is
        // returned; already at 0, -1 leaves it at 0 and returns false. The lock is left as it is.
        int newValue = Mathf.Max(0, dicoNbrPlaceAllow[ruleObject] + addValue);
        bool isChanged = newValue != dicoNbrPlaceAllow[ruleObject];
        dicoNbrPlaceAllow[ruleObject] = newValue;
        return isChanged;
    }

    public void SetWeightBlock(RuleObject ruleObject, float weight)
    {
        dicoWeightBlock[ruleObject] = weight;
    }

    public float GetWeight(RuleObject ruleObject)
    {
        return dicoWeightBlock[ruleObject];
    }

    public void AddWeight(RuleObject ruleObject, float weight)
    {
        // Adds to the current weight, which InitializeData sets to 0.
        dicoWeightBlock[ruleObject] += weight;
    }

    public void ForceWeightBlock(RuleObject ruleObject, float weight)
    {
        SetWeightBlock(ruleObject, weight);
    }
}
