/*
 * Picks the sprite or prefab a platform square shows. LoadResources fills a table of skins per
 * TypeRulePlatformObject and loads a default skin. The GetObjectRulePlatform overloads pick a skin
 * and ask it for the object that matches the faces listed as empty. When the skin returns null, or
 * any step throws, they fall back to GetDefault. Subclasses choose the skin type by overriding
 * GetCurrentRuleObject, which returns null here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class RulePlatform : Rule
{
	protected Dictionary<TypeRulePlatformObject, List<PlatformSkin>> platformByTypeObject;
	protected PlatformSkin defaultTypeRuleObject;

	protected string sortingLayerId = "Center_Foreground_1";

	public override void LoadResources ()
	{
		base.LoadResources ();
		// Must run before any lookup, because every GetObjectRulePlatform path reads these two
		// fields.
		platformByTypeObject = LoadData.LaunchLoadPlatformRuleType(this);
		defaultTypeRuleObject = LoadData.LoadTypeRuleFromPath(RuleType.Platform.ToString());
	}

	/// <summary>
	/// Any exception, including a skin type with no entry in the table, is logged and answered with
	/// the default object for ruleObject.
	/// </summary>
	public UnityEngine.Object GetObjectRulePlatform(List<Direction> isEmptyFace, RuleObject ruleObject = RuleObject.PlatformSolid)
	{
		try
		{
			if(isEmptyFace!=null)
			{
				UnityEngine.Object finalObject = GetCurrentPlatform(ruleObject).GetObjectFromDirection(isEmptyFace);
				if(finalObject!=null)
				{
					return finalObject;
				}
			}
			return GetDefault(ruleObject);
		}
		catch
		{
			Debug.LogError ("EXCEPTION : Erreur de chargement de l'élément graphique ruleObject : "+ruleObject+", rule : "+GetType().Name);
			return GetDefault(ruleObject);
		}	
	}

	/// <summary>
	/// Same lookup with the faces given inline, e.g.
	/// GetObjectRulePlatform(RuleObject.PlatformSolid, Direction.Top, Direction.Left). Failures
	/// fall back to the default without logging.
	/// </summary>
	public UnityEngine.Object GetObjectRulePlatform(RuleObject ruleObject = RuleObject.PlatformSolid, params Direction[] isEmptyFace)
	{
		try
		{
			if(isEmptyFace!=null)
			{
				UnityEngine.Object finalObject = GetCurrentPlatform(ruleObject).GetObjectFromDirection(isEmptyFace);
				if(finalObject!=null)
					return finalObject;
			}
			return GetDefault(ruleObject);
		}
		catch
		{   return GetDefault(ruleObject);
		}
	}

	private PlatformSkin GetCurrentPlatform(RuleObject ruleObject = RuleObject.PlatformSolid)
	{ return GetPlatformFromTypeRuleObject(GetCurrentRuleObject(ruleObject));
	}

    protected PlatformSkin GetPlatformFromTypeRuleObject(TypeRulePlatformObject typeObject)
	{   if (platformByTypeObject.ContainsKey(typeObject))
		{
			// Only the first skin registered for a type is used. An unknown type yields null, so
			// the callers' dereference throws and their catch returns the default.
			return platformByTypeObject[typeObject][0];
		}
		else return null;
	}

	public virtual UnityEngine.Object GetObjectRulePlatform(TypeRulePlatformObject typeObject, List<Direction> isEmptyFace, RuleObject ruleObject = RuleObject.PlatformSolid)
	{
		try
		{
			if(isEmptyFace!=null)
			{   UnityEngine.Object finalObject = GetPlatformFromTypeRuleObject(typeObject).GetObjectFromDirection(isEmptyFace);
				if(finalObject!=null)
				{
					return finalObject;
				}
			}
			return GetDefault(ruleObject);
		}
		catch
		{   if(platformByTypeObject.Count>0)
				Debug.LogError ("EXCEPTION : Erreur de chargement de l'élément graphique ruleObject : "+ruleObject+", rule : "+GetType().Name);
			return GetDefault(ruleObject);	
		}			
	}

	public virtual UnityEngine.Object GetDefault(RuleObject ruleObject = RuleObject.PlatformSolid, Direction direDefault = Direction.None)
	{
		// PlatformOneWay and Empty both take the Oneway face of the default skin; every other
		// ruleObject uses direDefault as passed.
		switch(ruleObject)
		{
			case RuleObject.PlatformOneWay:
				direDefault = Direction.Oneway;
			break;
			case RuleObject.Empty:
				direDefault = Direction.Oneway;
			break;
		}

		return defaultTypeRuleObject != null ? defaultTypeRuleObject.GetObjectFromDirection (direDefault) : null;
	}


	protected virtual TypeRulePlatformObject GetCurrentRuleObject(RuleObject ruleObject = RuleObject.PlatformSolid)
	{
		return null;
	}

	public virtual TypeRulePlatformObject GetRandomTypeRulePlatformObject()
	{
		return null;
	}

	public virtual RulePlatformDeco GetCurrentRuleDeco()
	{
		return null;
	}

	public static List<T> ParamToList<T>(params T[] enumParams)
	{
		return enumParams.ToList();
	}
}
