/*
 * Attaches a RuleType to the field it marks, kept in ruleType.
 */
using UnityEngine;

public class PopupPathAttribute : PropertyAttribute
{
    public RuleType ruleType;

    public PopupPathAttribute(RuleType ruleType)
    {
        this.ruleType = ruleType;
    }
}
