/*
 * Holds loot rules, picks among them at random in proportion to each rule's priority, and spreads
 * a level's loot budget over its floors. InitContainer must run before GetRandomRuleByPriority to
 * build the weights; until then, or when all priorities are 0, the first rule is returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootDataContainer : DataContainer
{
    private List<float> listNbrLootByFloor;

    public Dictionary<int, float> dicoNbrLootByFloor;


    [Header("Loot")]
    [Range(0, 10)]
    public float nbrLifeInLevel = 2;

    public float coefPower = 1.75f;

    [Range(0, 100)]
    public int percentFullFilled = 50;

    private List<float> listWeightsRandomRules = new List<float>();
    public List<RuleLoot> ruleLoots = new List<RuleLoot>();

    public LootDataContainer()
    {
    }

    public override bool IsValid()
    {
        if (isAvailable && ruleLoots != null && ruleLoots.Count > 0)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Do Initisation of each rule at lauching
    /// </summary>
    public override void InitContainer()
    {
        base.InitContainer();
        InitWeightRules(ruleLoots, ref listWeightsRandomRules);
    }

    /// <summary>
    /// Normalises priorities into weights summing to 1: priorities 1 and 3 give 0.25 and 0.75. The
    /// list is cleared first so a second call does not stack weights, and a total of 0 leaves it
    /// empty.
    /// </summary>
    public void InitWeightRules(List<RuleLoot> rulesLoot, ref List<float> listWeights)
    {
        int totalPriority = 0;
        listWeights.Clear();
        foreach (RuleLoot rule in rulesLoot)
        {
            totalPriority += rule.rulePriority;
        }

        if (totalPriority > 0)
        {
            foreach (RuleLoot rule in rulesLoot)
            {
                listWeights.Add((float)rule.rulePriority / (float)totalPriority);
            }
        }
    }

    /// <summary>
    ///  Do power progression chart fill.
    /// </summary>

    public void GenerateLootData(int nombreEtage)
    {
        dicoNbrLootByFloor = new Dictionary<int, float>();
        // Means number of Power Ups * (PowerUp Power average: 150)
        int nbrTotalPowerUp = (int)(nbrLifeInLevel * 150);
        dicoNbrLootByFloor = RandomToolUtil.GenerateRepartitionPW(nbrTotalPowerUp, nombreEtage, coefPower);
        listNbrLootByFloor = new List<float>();
        // Also keeps the per-floor values as a list, in the dictionary's key order.
        foreach (int nFloor in dicoNbrLootByFloor.Keys)
        {
            listNbrLootByFloor.Add(dicoNbrLootByFloor[nFloor]);
        }
    }

    /// <summary>
    ///  Called on Pyramide generaiton for each rules
    /// </summary>
    public void InitRulesToGenerate(Floor floor)
    {
        foreach (RuleLoot ruleLoot in ruleLoots)
        {
            ruleLoot.InitRuleToProcessFloor(floor, false);
        }
    }
    
	public RuleLoot GetRandomRuleByPriority()
    {
        if (listWeightsRandomRules.Count > 0)
        {
            // Calcul de l'index grâce au poids
            int indexRule = RandomToolUtil.CalculateIndexFromListWeight(listWeightsRandomRules, 1f);

            // Falls back to the first rule when the drawn index is beyond the rule list, such as
            // when rules were removed after the weights were built.
            if (ruleLoots.Count > indexRule)
                return ruleLoots[indexRule];
            else
                return ruleLoots[0];
        }
        else if (ruleLoots.Count > 0)
        {
            return ruleLoots[0];
        }
        else
            return null;
    }

}
