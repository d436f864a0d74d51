/*
 * Serializable base class for generation rules, with an editor priority clamped to 1–100.
 * LoadResources and OnValidate hand the rule and the method's own name to
 * HelperReflection.LaunchMethodOnFieldObject. TypeRuleObject pairs the same 1–100 priority with a
 * read-only type string.
 */
using System;
using UnityEngine;

[Serializable]
public class Rule
{
    [RangeCustom(1, 100)]
    [Header("Propriétés de Rule")]
    public int rulePriority;

    public virtual void LoadResources()
    {
        HelperReflection.LaunchMethodOnFieldObject(this, "LoadResources");
    }

    public virtual void OnValidate()
    {
        HelperReflection.LaunchMethodOnFieldObject(this, "OnValidate");
    }

    public virtual T GetTypeObject<T>()
    {
        return HelperReflection.GetObjectType<T>(this);
    }

    /// <summary>
    /// Returns null here for any enum value; the method is virtual so a subclass can return an
    /// object instead.
    /// </summary>
    public virtual GameObject GetRessources<T>(T enumType) where T : struct, IConvertible
    {
        return null;
    }
}

[Serializable]
public class TypeRuleObject
{
    [RangeCustom(1, 100)]
    public int priority;
    [ReadOnly]
    public string type;
}
