/*
 * Builds and serves the platform generation rules for a floor, and adds random effects and traps
 * to generated squares. InitContainer gathers the activated rules from the inspector lists into
 * three pools (random, access, one-way enemy access), turns rule priorities into normalized
 * weights, then loads effect and trap prefabs and attaches ProcessSquareEffect and
 * ProcessSquareTrap as callbacks on every pooled rule. The Get methods then pick rules by weight
 * or uniformly, and InitRulesToGenerate prepares every pooled rule for a given Floor.
 * InitContainer must run before any picking, because the pools, the weights and the prefab
 * dictionaries are all filled there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlatformDataContainer : DataContainer
{
	[Header("EFFECT PLATFORM")]
	public PlatformEffectData effectAvailable;
	/// <summary>
	/// Normalized effect weights in the fixed order Sticky, Slide, Speed; they stay null unless the
	/// effect configuration passes the checks in InitEffectAndTrapPaltform.
	/// </summary>
	private List<float> listWeigthPlatformEffect;
	/// <summary>
	/// Holds prefabs only for effect types with a percentage above zero.
	/// </summary>
	private Dictionary<TypeEffect, GameObject> dicoPrefabEffectPlatform;
	/// <summary>
	/// Loaded only when percentSlide is above zero; it is assigned to the square's collider when a
	/// Slide effect is rolled.
	/// </summary>
	private PhysicsMaterial2D slideMaterial;
	[Header("TRAP")]
	public PlatformTrapData trapAvailable;
	/// <summary>
	/// Normalized trap weights in the fixed order Wind, Pike, Poison.
	/// </summary>
	private List<float> listWeigthPlatformTrap;
	private Dictionary<TypeTrap, GameObject> dicoPrefabTrapPlatform;
	[Range(0, 100)]
	public int percentFullFilled = 50;

	[Header("RULE RANDOM")]
	public List<RulePlatformBlock> rulePlatformBlock = new List<RulePlatformBlock>();
	public List<RulePlatformOneWayT> ruleOneWay = new List<RulePlatformOneWayT>();
	public List<RulePlatformSolOneWay> ruleSolAndOneWay = new List<RulePlatformSolOneWay>();
	public List<RulePlatformMove> ruleMove = new List<RulePlatformMove>();

	[Header("ENEMY ACCESS")]
	public List<RulePlatformOneWayT> ruleOneWayAccessEnemy = new List<RulePlatformOneWayT>();

	/// <summary>
	/// Pool for GetRandomRuleByPriority; its indices line up one-to-one with
	/// listWeightsRandomRules.
	/// </summary>
	private List<RulePlatformFloor> allRandomRulePlatforms = new List<RulePlatformFloor>();
	/// <summary>
	/// Activated rules from the block, one-way and solid/one-way lists that allow enemy access;
	/// move rules never enter this pool.
	/// </summary>
	private List<RulePlatformFloor> allAccessRulePlatforms = new List<RulePlatformFloor>();
	/// <summary>
	/// Pool picked uniformly, with no weights; a rule present in both ruleOneWayAccessEnemy and
	/// ruleOneWay is added twice and so is twice as likely to be picked.
	/// </summary>
	private List<RulePlatformFloor> allOneWayAccessRulePlatforms = new List<RulePlatformFloor>();

	private List<float> listWeightsRandomRules = new List<float>();
	private List<float> listWeightsAccessRules = new List<float>();

	[Header("Debug Gen")]
	public bool canGenererateEnemyAccess = true;
	public bool canGenererateAccess = true;
	public bool canGenererateRandom = true;
	[Header("Debug Skin")]
	public bool canGenerateSkin = true;

	/// <summary>
	/// Valid only when the inherited isAvailable is set and at least one of the four random rule
	/// lists is non-empty. Activation is not checked here, so lists holding only deactivated rules
	/// still count. The enemy access list does not count.
	/// </summary>
	public override bool IsValid()
	{
		if (isAvailable)
		{
			if ((rulePlatformBlock != null && rulePlatformBlock.Count > 0) ||
				(ruleOneWay != null && ruleOneWay.Count > 0) ||
				(ruleSolAndOneWay != null && ruleSolAndOneWay.Count > 0) ||
				(ruleMove != null && ruleMove.Count > 0))
			{
				return true;
			}
		}
		return false;
	}

	public override void InitContainer()
	{
		base.InitContainer();
		// Clearing first lets InitContainer run again without duplicating rules. The effect and
		// trap step at the end must come after the pools are built, since it attaches callbacks to
		// the rules already in them.
		allRandomRulePlatforms.Clear();
		allAccessRulePlatforms.Clear();
		allOneWayAccessRulePlatforms.Clear();

		//Add rules in all list for rules Random
		AddRules<RulePlatformBlock>(rulePlatformBlock, ref allRandomRulePlatforms);
		// Insertion order matters: the weight lists built below are matched to these pools by
		// index.
		AddRules<RulePlatformOneWayT>(ruleOneWay, ref allRandomRulePlatforms);
		AddRules<RulePlatformSolOneWay>(ruleSolAndOneWay, ref allRandomRulePlatforms);
		AddRules<RulePlatformMove>(ruleMove, ref allRandomRulePlatforms);

		//Add access from rules random
		AddRulesRandomToAccess<RulePlatformBlock>(rulePlatformBlock);
		// The same rule instances can sit in both the random and access pools, so state set on one
		// is shared by both.
		AddRulesRandomToAccess<RulePlatformOneWayT>(ruleOneWay);
		AddRulesRandomToAccess<RulePlatformSolOneWay>(ruleSolAndOneWay);

		//Add rules special need one way access (Enemy)
		AddRules<RulePlatformOneWayT>(ruleOneWayAccessEnemy, ref allOneWayAccessRulePlatforms);
		// Regular one-way rules also count as one-way access, whether or not
		// canBeUsedInEnemyAccess is set.
		AddRules<RulePlatformOneWayT>(ruleOneWay, ref allOneWayAccessRulePlatforms);

		//Calculate Weight For rules
		InitWeightRules(allRandomRulePlatforms, ref listWeightsRandomRules);
		// The one-way access pool gets no weights because GetAccessRuleAllowOneWayRandom picks
		// from it uniformly.
		InitWeightRules(allAccessRulePlatforms, ref listWeightsAccessRules);

		// Init Effect and Trap
		InitEffectAndTrapPaltform();


	}

	/// <summary>
	/// Adds only activated rules, keeping their list order. The ref is not needed for Add, but it
	/// keeps the call form uniform.
	/// </summary>
	private void AddRules<T>(List<T> rules, ref List<RulePlatformFloor> rulePlatforms) where T : RulePlatformFloor
	{
		foreach (var rule in rules)
		{
			if (rule.isActivated)
			{
				rulePlatforms.Add(rule);
			}
		}
	}

	private void AddRulesRandomToAccess<T>(List<T> rules) where T : RulePlatformFloor
	{
		foreach (var rule in rules)
		{
			if (rule.isActivated && rule.canBeUsedInEnemyAccess)
			{
				allAccessRulePlatforms.Add(rule);
			}
		}
	}


	/// <summary>
	/// Each weight is the rule's priority divided by the sum of all priorities. For example,
	/// priorities 1 and 3 give 0.25 and 0.75. If the sum is zero or less, the list stays empty,
	/// which changes how the picking methods behave.
	/// </summary>
	public void InitWeightRules(List<RulePlatformFloor> rulePlatforms, ref List<float> listWeights)
	{
		int totalPriority = 0;
		listWeights.Clear();
		foreach (var rule in rulePlatforms)
		{
			totalPriority += rule.rulePriority;
		}

		// Guards against dividing by zero when every priority is 0.
		if (totalPriority > 0)
		{
			foreach (var rule in rulePlatforms)
			{
				listWeights.Add((float)rule.rulePriority / (float)totalPriority);
			}

		}
	}

	/// <summary>
	/// A rule in more than one pool is initialized once per pool it belongs to.
	/// </summary>
	public void InitRulesToGenerate(Floor floor, bool deconnectTrapAndEffect = false)
	{
		foreach (var rulePlatform in allRandomRulePlatforms)
		{
			rulePlatform.InitRuleToProcessFloor(floor, deconnectTrapAndEffect);
		}

		foreach (var rulePlatform in allAccessRulePlatforms)
		{
			rulePlatform.InitRuleToProcessFloor(floor, deconnectTrapAndEffect);
		}

		foreach (var rulePlatform in allOneWayAccessRulePlatforms)
		{
			rulePlatform.InitRuleToProcessFloor(floor, deconnectTrapAndEffect);
		}

	}

	/// <summary>
	/// Picks by weight when weights exist. If every priority was zero, it falls back to the first
	/// rule. It returns null only when the pool is empty.
	/// </summary>
	public RulePlatformFloor GetRandomRuleByPriority()
	{
		if (listWeightsRandomRules.Count > 0)
		{
			//Choose a rule
			int index = RandomToolUtil.CalculateIndexFromListWeight(listWeightsRandomRules, 1f);
			// An index beyond the pool falls back to the first rule instead of throwing.
			if (allRandomRulePlatforms.Count > index)
			{
				var rule = allRandomRulePlatforms[index];
				return rule;
			}

			return allRandomRulePlatforms[0];
		}
		else
		{
			if (allRandomRulePlatforms.Count > 0)
			{
				//Choose a rule
				int index = 0;
				var rule = allRandomRulePlatforms[index];
				return rule;
			}
		}

		return null;
	}

	/// <summary>
	/// Unlike the random picker, this has no zero-priority fallback: if the access weights are
	/// empty, it returns null even when access rules exist.
	/// </summary>
	public RulePlatformFloor GetAccessRuleByPriority()
	{
		if (listWeightsAccessRules.Count > 0)
		{
			//Choose a rule
			int index = RandomToolUtil.CalculateIndexFromListWeight(listWeightsAccessRules, 1f);
			if (allAccessRulePlatforms.Count > index)
			{
				var rule = allAccessRulePlatforms[index];
				return rule;
			}

			return allAccessRulePlatforms[0];
		}
		return null;
	}

	/// <summary>
	/// Uniform pick from the one-way access pool, ignoring priorities.
	/// </summary>
	public RulePlatformFloor GetAccessRuleAllowOneWayRandom()
	{
		if (allOneWayAccessRulePlatforms != null && allOneWayAccessRulePlatforms.Count > 0)
		{
			int index = RandomToolUtil.GenBetweenTwoValueIntExclude(0, allOneWayAccessRulePlatforms.Count);
			if (allOneWayAccessRulePlatforms.Count > index)
			{
				var rule = allOneWayAccessRulePlatforms[index];
				return rule;
			}
			return allOneWayAccessRulePlatforms[0];
		}

		return null;
	}

	/// <summary>
	/// Only rules from the random pool whose IsStartRuleObject accepts the given object are
	/// candidates. One of them is picked uniformly, and null is returned when none match.
	/// </summary>
	public RulePlatformFloor GetRuleByRuleObjectRandom(RuleObject needRuleObject)
	{
		var findRules = allRandomRulePlatforms.FindAll(r => r.IsStartRuleObject(needRuleObject));
		if (findRules != null && findRules.Count > 0)
		{
			int index = RandomToolUtil.GenBetweenTwoValueIntExclude(0, findRules.Count);
			if (findRules.Count > index)
			{
				var rule = findRules[index];
				return rule;
			}
			return findRules[0];
		}
		return null;
	}

	public void ChangeColorDebug()
	{
		foreach (var ruleFloor in allRandomRulePlatforms)
		{
			ruleFloor.ChangeColorDebug();
		}
	}

	public void ResetColorDebug()
	{
		foreach (var ruleFloor in allRandomRulePlatforms)
		{
			ruleFloor.ResetColorDebug();
		}
	}

	/// <summary>
	/// Matches the exact runtime type only, so a subclass of the requested type is not returned. It
	/// gives the first match or null.
	/// </summary>
	public RulePlatformFloor GetRuleByType(System.Type type)
	{
		if (allRandomRulePlatforms.Count > 0)
		{
			return allRandomRulePlatforms.Find(rule => rule.GetType() == type);
		}

		return null;
	}

	/// <summary>
	/// Returns the internal list itself, so any change a caller makes alters the container's random
	/// pool.
	/// </summary>
	public List<RulePlatformFloor> GetAllRule()
	{
		return allRandomRulePlatforms;
	}

	private void InitEffectAndTrapPaltform()
	{

		// Effects are set up only when the global chance is above zero. The per-type percentages
		// are then normalized among themselves. For example, Sticky 20, Slide 0 and Speed 60 give
		// a total of 80 and weights 0.25, 0 and 0.75.
		if (effectAvailable != null && effectAvailable.percentEffectGlobal > 0)
		{

			if (effectAvailable.percentSlide > 0 ||
			effectAvailable.percentSpeed > 0 ||
			effectAvailable.percentSticky > 0)
			{
				float totalWeight = effectAvailable.percentSticky;
				totalWeight += effectAvailable.percentSlide;
				totalWeight += effectAvailable.percentSpeed;

				// GetEffectFromWeight casts the chosen index straight to TypeEffect, so this
				// Sticky, Slide, Speed order is what that index is read against.
				listWeigthPlatformEffect = new List<float>();
				listWeigthPlatformEffect.Add(effectAvailable.percentSticky / totalWeight);
				listWeigthPlatformEffect.Add(effectAvailable.percentSlide / totalWeight);
				listWeigthPlatformEffect.Add(effectAvailable.percentSpeed / totalWeight);

				// load prefab effect
				dicoPrefabEffectPlatform = new Dictionary<TypeEffect, GameObject>();
				// Indexing [0] throws when LoadResources finds nothing at the path, so each
				// enabled type needs at least one prefab there.
				if (effectAvailable.percentSticky > 0)
					dicoPrefabEffectPlatform.Add(TypeEffect.Sticky, LoadData.LoadResources("PlatformEffect/" + TypeEffect.Sticky.ToString())[0]);
				if (effectAvailable.percentSlide > 0)
				{
					dicoPrefabEffectPlatform.Add(TypeEffect.Slide, LoadData.LoadResources("PlatformEffect/" + TypeEffect.Slide.ToString())[0]);
					//create slide material
					slideMaterial = Resources.Load<PhysicsMaterial2D>("PhysicMaterial2D/Slide");
				}
				if (effectAvailable.percentSpeed > 0)
					dicoPrefabEffectPlatform.Add(TypeEffect.Speed, LoadData.LoadResources("PlatformEffect/" + TypeEffect.Speed.ToString())[0]);

				// Effect callbacks are attached only when this setup succeeds; otherwise this
				// class leaves OnProcessEffect unassigned.
				foreach (var ruleFloor in allRandomRulePlatforms)
				{
					ruleFloor.OnProcessEffect = new OnStateEvent(ProcessSquareEffect);
				}
				foreach (var ruleFloor in allAccessRulePlatforms)
				{
					ruleFloor.OnProcessEffect = new OnStateEvent(ProcessSquareEffect);
				}
				foreach (var ruleFloor in allOneWayAccessRulePlatforms)
				{
					ruleFloor.OnProcessEffect = new OnStateEvent(ProcessSquareEffect);
				}
			}
			else
			{
				// Logs an error when the global chance is set but every type percentage is zero.
				// No weights, prefabs or callbacks are set up then.
				Debug.LogError("There are effect but no effect type percent setted");
			}
		}
		// Trap setup mirrors the effect setup, with the weight order Wind, Pike, Poison read back
		// by GetTrapFromWeight.
		if (trapAvailable != null && trapAvailable.percentTrapGlobal > 0)
		{
			if (trapAvailable.percentPike > 0 ||
			trapAvailable.percentPoison > 0 ||
			trapAvailable.percentWind > 0)
			{
				float totalWeight = trapAvailable.percentWind;
				totalWeight += trapAvailable.percentPike;
				totalWeight += trapAvailable.percentPoison;

				listWeigthPlatformTrap = new List<float>();
				listWeigthPlatformTrap.Add(trapAvailable.percentWind / totalWeight);
				listWeigthPlatformTrap.Add(trapAvailable.percentPike / totalWeight);
				listWeigthPlatformTrap.Add(trapAvailable.percentPoison / totalWeight);

				// load prefab trap
				dicoPrefabTrapPlatform = new Dictionary<TypeTrap, GameObject>();
				if (trapAvailable.percentWind > 0)
					dicoPrefabTrapPlatform.Add(TypeTrap.Wind, LoadData.LoadResources("Trap/" + TypeTrap.Wind.ToString())[0]);
				if (trapAvailable.percentPike > 0)
					dicoPrefabTrapPlatform.Add(TypeTrap.Pike, LoadData.LoadResources("Trap/" + TypeTrap.Pike.ToString())[0]);
				if (trapAvailable.percentPoison > 0)
					dicoPrefabTrapPlatform.Add(TypeTrap.Poison, LoadData.LoadResources("Trap/" + TypeTrap.Poison.ToString())[0]);

				foreach (var ruleFloor in allRandomRulePlatforms)
				{
					ruleFloor.OnProcessTrap = new OnStateEvent(ProcessSquareTrap);
				}
				foreach (var ruleFloor in allAccessRulePlatforms)
				{
					ruleFloor.OnProcessTrap = new OnStateEvent(ProcessSquareTrap);
				}
				foreach (var ruleFloor in allOneWayAccessRulePlatforms)
				{
					ruleFloor.OnProcessTrap = new OnStateEvent(ProcessSquareTrap);
				}
			}
			else
			{
				Debug.LogError("There are effect but no effect type percent setted");
			}

		}

	}

	/// <summary>
	/// Maps a weighted random index onto TypeEffect by its numeric value. It relies on
	/// listWeigthPlatformEffect having been built.
	/// </summary>
	public TypeEffect GetEffectFromWeight()
	{
		TypeEffect outputEffect = (TypeEffect)RandomToolUtil.CalculateIndexFromListWeight(listWeigthPlatformEffect, 0f);
		return outputEffect;
	}

	public TypeTrap GetTrapFromWeight()
	{
		TypeTrap outputTrap = (TypeTrap)RandomToolUtil.CalculateIndexFromListWeight(listWeigthPlatformTrap, 0f);
		return outputTrap;
	}

	#region effect square

	/// <summary>
	/// Rule callback for placing an effect. It first rolls percentEffectGlobal to decide whether
	/// the square gets an effect at all. args[0] must be the SquareType and args[1] a boxed float
	/// size; unboxing a boxed int as float throws InvalidCastException.
	/// </summary>
	public void ProcessSquareEffect(params object[] args)
	{
		if (RandomToolUtil.CalculateRandFromPercent(effectAvailable.percentEffectGlobal))
		{
			var effectType = GetEffectFromWeight();
			SquareType originSquare = (SquareType)args[0];
			float sizeBros = (float)args[1];

			GameObject firstGoEffect = null;

			int direction = 1;

			switch (effectType)
			{
				case TypeEffect.Sticky:
					firstGoEffect = SquareUtil.SetEffectPlatformCollider(originSquare.originSquare, dicoPrefabEffectPlatform[effectType], effectType, true, sizeBros);
					HelperGO.AddCameraDetectView(firstGoEffect);
					break;
				case TypeEffect.Speed:
					firstGoEffect = SquareUtil.SetEffectPlatformCollider(originSquare.originSquare, dicoPrefabEffectPlatform[effectType], effectType, true, sizeBros);
					HelperGO.AddCameraDetectView(firstGoEffect);
					// One random direction is chosen per call and reused for the extra copies
					// below, so the whole strip of Speed effects faces the same way.
					direction = RandomToolUtil.GenRandBool() ? 1 : -1;
					Vector3 localScale = firstGoEffect.transform.GetChild(0).localScale;
					localScale.x *= direction;
					firstGoEffect.transform.GetChild(0).localScale = localScale;
					break;
				// Slide swaps the physics material of the square's own collider, falling back to a
				// collider on a child. Because sharedMaterial is changed, the collider's material
				// reference is replaced rather than copied.
				case TypeEffect.Slide:
					// Create Go but send the first created to see if there are more than one effect
					firstGoEffect = SquareUtil.CreateGoChild(originSquare.originSquare, dicoPrefabEffectPlatform[effectType]);

					//Change collider material
					Collider2D colliderComponent = originSquare.originSquare.GetComponent<Collider2D>();
					if (colliderComponent == null)
					{
						colliderComponent = originSquare.originSquare.GetComponentInChildren<Collider2D>();
					}
					HelperGO.AddCameraDetectView(firstGoEffect);
					colliderComponent.sharedMaterial = slideMaterial;
					break;
			}
			// Adds one extra effect object per additional unit of size, each shifted one unit
			// further along x. For example, sizeBros 3 adds copies at x+1 and x+2 next to the
			// first object.
			if (firstGoEffect != null && sizeBros >= 2)
			{
				for (int i = 2; i <= sizeBros; i++)
				{
					GameObject goEffect = SquareUtil.CreateGoChild(originSquare.originSquare, dicoPrefabEffectPlatform[effectType]);
					HelperGO.AddCameraDetectView(goEffect);
					Vector3 pos = goEffect.transform.position;
					pos.x += (i - 1);
					goEffect.transform.position = pos;

					if (effectType == TypeEffect.Speed)
					{
						var goScale = goEffect.transform.GetChild(0).localScale;
						goScale.x *= direction;
						goEffect.transform.GetChild(0).localScale = goScale;
					}

				}
			}
		}
	}
	#endregion

	#region traps squares

	/// <summary>
	/// Rule callback for placing a trap, gated by a roll on percentTrapGlobal. args[0] is the
	/// SquareType, args[1] a boxed int cast to Direction, and args[2] the GameObject to parent the
	/// trap under.
	/// </summary>
	public void ProcessSquareTrap(params object[] args)
	{
		if (RandomToolUtil.CalculateRandFromPercent(trapAvailable.percentTrapGlobal))
		{
			var trapType = GetTrapFromWeight();
			SquareType originSquare = (SquareType)args[0];
			Direction dir = (Direction)(int)args[1];
			GameObject parentSquare = (GameObject)args[2];

			switch (trapType)
			{
				case TypeTrap.Wind:
				case TypeTrap.Pike:
				case TypeTrap.Poison:
					// Every trap type is placed the same way: created under the origin square,
					// re-parented with its world position kept, then registered on the square for
					// that side.
					GameObject goTrap = SquareUtil.CreateGoChild(originSquare.originSquare, dicoPrefabTrapPlatform[trapType]);
					HelperGO.AddCameraDetectView(goTrap);
					goTrap.transform.SetParent(parentSquare.transform, true);
					originSquare.AddTrap(dir, goTrap);
					Vector3 posTrap = goTrap.transform.position;
					Vector3 rotationTrap = Vector3.zero;
					// Moves the trap a quarter unit toward its side and turns it about z: Top 0,
					// Bottom 180, Right 270, Left 90. The position is set in world space, while
					// the rotation is set relative to the new parent.
					switch (dir)
					{
						case Direction.Top:
							posTrap.y += 0.25f;
							break;
						case Direction.Bottom:
							posTrap.y -= 0.25f;
							rotationTrap.z = 180;
							break;
						case Direction.Right:
							posTrap.x += 0.25f;
							rotationTrap.z = 270;
							break;
						case Direction.Left:
							posTrap.x -= 0.25f;
							rotationTrap.z = 90;
							break;
					}
					goTrap.transform.position = posTrap;
					goTrap.transform.localRotation = Quaternion.Euler(rotationTrap);
					break;
			}

		}
	}
	#endregion
}
