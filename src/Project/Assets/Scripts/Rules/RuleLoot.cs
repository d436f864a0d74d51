/*
 * Places collectible loot on a floor. GenerateLootSet runs the inherited set generation, whose
 * SetElement calls spawn the loaded prefab on each chosen square and record it in currentLootSet.
 * A set is kept only if it reaches nbrSquareMinimum squares. ProcessAccessNeeded later works out
 * how high a kept set sits and, if needed, adds one-way platforms beneath it. currentLootSet is
 * shared by these steps and the lock overrides, and is cleared to null when each entry method
 * ends.
 */
#define UNITY
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class RuleLoot : RulePlatformFloor
{

    // ====================================== VARIABLES ======================================

    public const RuleType ruleType = RuleType.Loot;


	//Le set de spawn
	private SetLoots currentLootSet;

	//le prefab à instancier
	private GameObject lootPrefab;

	//True si le prefab doi etre afficher au debut de l'été    	
	[Header("Debug : Affiche les ennemis au start")]
	public bool viewIsEnableAtStart = false;

	private string LOOT_NAME_PREFIX = "Loot_";


	// ====================================== INIT ======================================

	public override void OnInitRuleObject()
	{
		startRuleObject = RuleObject.Loot;
		startRuleObjects = new RuleObject[]{RuleObject.Loot};
		ruleObjects = new RuleObject[]{RuleObject.Loot};
		currentRuleObject = startRuleObject;

		// Loads the prefab from Resources at Loot/LootPieceOfLife. A failed load is only logged,
		// so later spawns receive a null prefab.
		string path = RuleType.Loot.ToString()+"/";
		path+="LootPieceOfLife";
		lootPrefab = Resources.Load<GameObject>(path);

		if(lootPrefab==null)
			Debug.LogError("[RuleLoot] Impossible de charger l'élément : "+path);

		aConstraint_Base_X = new Sprite_Dico[0];
		aConstraint_StartTop = new Sprite_Dico[0];
		aConstraint_StartBottom = new Sprite_Dico[0];    
	}

	protected override void CreateCurrentSetProcessed()
	{
		currentLootSet = new SetLoots(this);
	}

	public SetLoots GenerateLootSet(IntPosition position, bool isRequired = false)
	{
		SetLoots finalSetSpawn = null;

		GenerateSet(position, isRequired);
		// A set that is too small is removed again through DestroySetCreated and null is returned.
		// Either way currentLootSet is dropped, so the next call starts fresh.
		if(currentLootSet.dicoLoot.Count >= nbrSquareMinimum)
		{
			finalSetSpawn = currentLootSet;
		}
		else
		{
			DestroySetCreated();
		}
		currentLootSet = null;
		return finalSetSpawn;
	}

	public override bool SetElement (IntPosition position, Color colorDebug, bool isAccessibility = false)
	{
		// Normal placement spawns loot on the square returned by SuperBlocksManager and fails when
		// none comes back. Accessibility placement uses the platform behaviour of the base class.
		if(!isAccessibility)
		{
			var sqT = floor.SuperBlocksManager.GetOrCreateSquareType(position, false);
			if(sqT!=null)
			{
				GameObject lootGO = GenerateLootGO(sqT);
				currentLootSet.AddLoot(position, lootGO);
				return true;
			}
			else 
				return false;
		}
		else
			return base.SetElement(position, colorDebug, isAccessibility);
	}

	private GameObject GenerateLootGO(SquareType sqT)
	{
		GameObject go = SquareUtil.SetObjectSquare(sqT.originSquare, lootPrefab, "Default", 0);
		go.transform.localPosition = Vector3.zero;
		// The object is zeroed on the square, then reparented with its world position kept, so it
		// sits under the floor's loot container.
		go.transform.SetParent(floor.lootContainer.transform, true);
		go.name = LOOT_NAME_PREFIX+sqT.position.keyPosition;

		//Debug : affiche la sphère
		if(!viewIsEnableAtStart)
			HelperGO.AddCameraDetectView (go, false);

		return go;
	}

	// ====================================== PROCESS ACCESS ======================================

	public void ProcessAccessNeeded(SetLoots setSqT, int start, List<SetSquareType> processed)
	{        
		// The lock overrides write into currentLootSet, so it points at the set being processed
		// until this method ends.
		currentLootSet = setSqT;

		string keyFounded = string.Empty;
		bool needOneUnder = false;
		setSqT.heightNeededToBeReach = GetHeightNotAccessibleRightAndLeft(setSqT.positionToReach, true, ref needOneUnder, ref keyFounded);

		bool goodProcess = true;
		if(!string.IsNullOrEmpty(keyFounded))
		{
			// Another processed set already holds the blocking square, so its access power is
			// reused as both the in-set power and the reach power.
			var found = processed != null ? processed.Find (s => s.squareTypeSetDico.ContainsKey(keyFounded)) : null;
			if(found!=null)
			{
				setSqT.keyToReach = keyFounded;
				setSqT.powerAccessInSet = found.powerAccessInSet;
				setSqT.powerAccessReach = found.powerAccessInSet;
			}
			else
			{
				IntPosition posFounded = IntPosition.GetIntPositionFromKey(keyFounded);
				// When no set owns the key, a key at or below ground is reached from row 0 with
				// the start power. A key higher up makes the method generate nothing.
				if(posFounded.yPosition<=0)
				{
					posFounded.SetYPos(0);
					setSqT.keyToReach = posFounded.keyPosition;
					setSqT.powerAccessInSet = start;
					setSqT.powerAccessReach = start;
				}
				else
				{
					goodProcess = false;
				}
			}

			if(goodProcess)
			{
				GenAccessibilityOnReachSet(setSqT, needOneUnder);
			}
		}

		currentLootSet = null;
	}

	protected void GenAccessibilityOnReachSet(SetLoots setSqT, bool needOneUnder)
	{
		IntPosition pos = null;

		// Rows still missing after the reach power, and the step between added platforms. E.g.
		// heightNeededToBeReach 8 with powerAccessReach 2 gives heighNeeded 6 and heightJump 3. A
		// platform goes one row under positionToReach, then the loop places rows 5 and 2 under it.
		int heighNeeded = setSqT.heightNeededToBeReach - setSqT.powerAccessReach;

		//On prend en compte la position initial du set
		int heightJump = setSqT.powerAccessReach+1;

		if(heighNeeded>0)
		{
			// While this ladder is built, elements are one-way platforms in a fresh SetSquareType.
			// At the end the set is saved to the floor's platforms and the rule switches back to
			// Loot.
			currentRuleObject = RuleObject.PlatformOneWay;
			setSqT.squareSet = new SetSquareType(this);
			currentSquareSet = setSqT.squareSet;
			currentSquareSet.skinAccess = GetRandomSolSkin(listOneWaySkinReach);

			pos = setSqT.positionToReach.GetCopyWithAdd(0, -1);

			currentGenDirection = Direction.Center;
			SetElement(pos, ACCESS_START_ADDED_debugColor, true);
			currentGenDirection = Direction.Right;
			GenOnSideRandomly(pos, true, true);

			currentGenDirection = Direction.Left;
			GenOnSideRandomly(pos, false, true);

			heighNeeded--;

			for (int i = heighNeeded; i > 0; i-=heightJump)
			{
				pos = setSqT.positionToReach.GetCopyWithAdd(0, -i);

				currentGenDirection = Direction.Center;
				SetElement(pos, ACCESS_debugColor, true);
				currentGenDirection = Direction.Right;
				GenOnSideRandomly(pos, true, true);
				currentGenDirection = Direction.Left;
				GenOnSideRandomly(pos, false, true);
			}

			floor.Plaforms.SaveSetSquareType(setSqT.squareSet);
			currentSquareSet = null;
			currentRuleObject = RuleObject.Loot;
		}
	}

	// ====================================== OVERRIDE ======================================


	protected override void AddKeyToLockStartSet(List<string> positionToLock)
	{
		// These lock hooks collect blocked keys in the loot set and need currentLootSet to be
		// non-null.
		currentLootSet.AddKeysToLock(positionToLock);
	}

	protected override void AddKeyToLockGenOnSide (string keyTop, string keyBottom, List<string> positionToTest)
	{
		currentLootSet.AddKeyToLock(keyTop);
		currentLootSet.AddKeyToLock(keyBottom);
		currentLootSet.AddKeysToLock(positionToTest);
	}

	protected override void AddKeyToLockGenVertical (string key, List<string> positionToTest, bool isTop)
	{
		currentLootSet.AddKeyToLock(key);
		currentLootSet.AddKeysToLock(positionToTest);
	}

	protected override void AddKeyToLockGenVerticalSide(string key, string key2, bool isTop)
	{
		currentLootSet.AddKeyToLock(key);
		currentLootSet.AddKeyToLock(key2);
	}


}
