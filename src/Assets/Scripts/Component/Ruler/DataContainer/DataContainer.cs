using UnityEngine;
using System;

public class DataContainer : MonoBehaviour
{
    /// <summary>
    /// Allow to know if the container can be selected by the generator
    /// </summary>
    [Header("CONTAINER PROPERTIES")]
	public bool isAvailable = true;

    /// <summary>
	/// Gets called by the generator : do some initialisation on each field objects
	/// </summary>
	public virtual void InitContainer()
    {
        // Runs each field object's LoadResources through reflection.
        HelperReflection.LaunchMethodOnFieldObject(this, "LoadResources");
    }

	/// <summary>
	/// Matches by substring of the class name, so the first RuleType name found in declaration
	/// order wins. The cast from the loop index holds only while RuleType values run 0, 1, 2… in
	/// that order.
	/// </summary>
	public static RuleType GetRuleTypeFromDataContainer(DataContainer container)
    {
        string[] nameRules = Enum.GetNames(typeof(RuleType));
        Type type = container.GetType();
        for (int i = 0; i < nameRules.Length; i++)
        {
            if (type.Name.Contains(nameRules[i]))
                return (RuleType)i;
        }
        return RuleType.None;
    }


    public virtual bool IsValid()
    {
        return isAvailable;
    }

    /// <summary>
    /// Called on Editor change, udpate properties in editor never in play.
    /// </summary>
	public void OnValidate()
    {
        HelperReflection.LaunchMethodOnFieldObject(this, "OnValidate");
    }
}
