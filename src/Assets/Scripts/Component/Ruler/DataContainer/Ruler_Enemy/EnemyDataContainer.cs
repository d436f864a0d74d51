/*
 * Holds the enemy rules offered to the generator. It is valid only when available with at least
 * one rule, and GetCurrentRuleEnemy serves the first rule or logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyDataContainer : DataContainer
{
	public List<RuleEnemy> rulesEnemy;

	public EnemyDataContainer()
	{
        rulesEnemy = new List<RuleEnemy>();
	}

	// Returns the current rule enemy at the top of the list
	public RuleEnemy GetCurrentRuleEnemy()
	{
		if (rulesEnemy != null && rulesEnemy.Count > 0)
		{
			return rulesEnemy[0];
		}
		Debug.LogError("THERE IS NO RULE ENEMY IN ENEMY CONTAINER");
		return null;
	}

    public override bool IsValid()
    {
        if (isAvailable && rulesEnemy != null && rulesEnemy.Count > 0)
        {
            return true;
        }
        return false;
    }
}
