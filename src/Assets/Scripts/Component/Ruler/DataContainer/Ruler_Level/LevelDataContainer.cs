/*
 * Holds a level's rules, display name and intro/loop music clips for normal and boss play. It is
 * valid only when available with at least one rule, and the first rule supplies both the current
 * rule and the background.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDataContainer : DataContainer
{

    public List<RuleLevel> rulesLevel;

    public string nameLevel = "No Name";

    public AudioClip introClip;
    public AudioClip loopClip;

    public AudioClip introBossClip;
    public AudioClip loopBossClip;

    public LevelDataContainer()
    {
        rulesLevel = new List<RuleLevel>();
    }

    public RuleLevel GetCurrentRuleLevel()
    {
        if (rulesLevel != null && rulesLevel.Count > 0)
        {
            return rulesLevel[0];
        }
        else
        {
            Debug.LogError("THERE IS NO RULE LEVEL IN LEVEL CONTAINER");
            return null;
        }
    }

    public override bool IsValid()
    {
        if (isAvailable && rulesLevel != null && rulesLevel.Count > 0)
        {
            return true;
        }
        return false;
    }

    public string GetNameLevel()
    {
        return nameLevel;
    }

    /// <summary>
    /// Returns null without logging when there is no rule, unlike GetCurrentRuleLevel.
    /// </summary>
    public GameObject GetBackground()
    {
        if (rulesLevel != null && rulesLevel.Count > 0)
        {
            return rulesLevel[0].GetBackgroundPrefab();
        }
        return null;
    }
}
