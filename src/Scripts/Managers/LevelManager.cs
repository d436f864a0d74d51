/*
 * Finds the level's data containers in the loaded scenes and runs the procedural generation of a
 * Level from them. InitScene must come first: it takes the Level from the given object and sorts
 * each valid DataContainer into a slot by its rule type, the last one found winning when two share
 * a type. GenerateLevel then resets the containers and drives the Level through floors, enemies,
 * sizes, grid, loot and a fixed series of grid passes. Only the challenge container is optional;
 * the level, enemy, platform and loot ones are used without a null check.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {
	
	private Level level;
	
	private LevelDataContainer levelDataContainer;
	private EnemyDataContainer enemyDataContainer;
	private PlatformDataContainer platformDataContainer;
	private LootDataContainer lootDataContainer;
	private ChallengeDataContainer challengeDataContainer;
	
	public void InitScene(GameObject levelGo)
	{
		level = levelGo.GetComponentInChildren<Level>();
		
		//Containers of the level data scene : the type is given by the name of the container
		DataContainer[] containers = FindObjectsOfType<DataContainer>();
		foreach(DataContainer container in containers)
		{
			if(container.IsValid())
			{
				switch(DataContainer.GetRuleTypeFromDataContainer(container))
				{
					case RuleType.Level:
						levelDataContainer = (LevelDataContainer)container;
						break;
					case RuleType.Enemy:
						enemyDataContainer = (EnemyDataContainer)container;
						break;
					case RuleType.Platform:
						platformDataContainer = (PlatformDataContainer)container;
						break;
					case RuleType.Loot:
						lootDataContainer = (LootDataContainer)container;
						break;
					case RuleType.Challenge:
						challengeDataContainer = (ChallengeDataContainer)container;
						break;
				}
			}
		}
		
		//Before the generation : the GameEventManager connects itself to the challenges
		if(challengeDataContainer != null)
		{
			level.SetChallengeDataContainer(challengeDataContainer);
		}
	}
	
	public void GenerateLevel()
	{
		//Also restarts the tricks and tutorial steps of the rule level
		levelDataContainer.InitContainer();
		enemyDataContainer.InitContainer();
		platformDataContainer.InitContainer();
		lootDataContainer.InitContainer();
		if(challengeDataContainer != null)
		{
			challengeDataContainer.InitContainer();
		}
		
		RuleLevel ruleLevel = levelDataContainer.GetCurrentRuleLevel();
		RuleEnemy ruleEnemy = enemyDataContainer.GetCurrentRuleEnemy();
		
		//Floors, then enemies by floor (needs the power jumps), then sizes (needs the enemies)
		level.GenerateFloors(ruleLevel);
		ruleEnemy.GenerateRuleData(level);
		level.GenerateHeightAndWidthFloors(ruleEnemy);
		
		// A new Grid is built on every generation, so Regenerate never reuses the previous grid.
		Grid grid = new Grid();
		grid.InitializeGrid();
		level.GenerateGridLevel(grid);
		
		// Loot data depends on the last generated floor, so it is built after the grid.
		lootDataContainer.GenerateLootData(level.endGeneratedFloor);
		
		// The grid passes run in this fixed order; SetSolPlatform and SetLoot also receive their
		// data container.
		level.ParseAllGrid(Floor.CmdFloor.SetWayInFloor);
		level.ParseAllGrid(Floor.CmdFloor.SetFloorProperties);
		level.ParseAllGrid(Floor.CmdFloor.SetSuperBlockModel);
		level.ParseAllGrid(Floor.CmdFloor.SetEnemy);
		level.ParseAllGrid(Floor.CmdFloor.SetSolPlatform, platformDataContainer);
		level.ParseAllGrid(Floor.CmdFloor.SetLoot, lootDataContainer);
		
		//Challenges add sets (access, secret rooms) : before skins
		if(level.IsContainChallenges())
		{
			level.GenerateLevelChallenge();
		}
		
		level.ParseAllGrid(Floor.CmdFloor.SetSkinPlatform);
		level.ParseAllGrid(Floor.CmdFloor.SetEnemyMove);
		
		//Seller entrances avoid the traps : after skins
		if(level.IsContainChallenges())
		{
			level.challenges.GenerateSeller();
		}
	}
	
	public void Regenerate()
	{
		// Clears the built world and reruns the whole generation with the same containers, which
		// InitContainer resets first.
		level.ClearWorld();
		GenerateLevel();
	}
	
	public void ClearLevelManager()
	{
		level.ClearWorld();
		
		// After this, GenerateLevel needs InitScene again, since the containers are null.
		levelDataContainer = null;
		enemyDataContainer = null;
		platformDataContainer = null;
		lootDataContainer = null;
		challengeDataContainer = null;
	}
	
	public Level GetLevel()
	{
		return level;
	}
	
	public string GetLevelName()
	{
		return levelDataContainer.GetNameLevel();
	}
	
	public bool HaveToLaunchBoss(int indexFloorPlayerOne, int indexFloorPlayerTwo)
	{
		// A boss starts only when the rule level has one and both players' floor indices equal
		// startSpecialFloor.
		return level.CurrentRuleLevel.ThereIsBoss() && indexFloorPlayerOne == level.startSpecialFloor && indexFloorPlayerTwo == level.startSpecialFloor;
	}
	
	public AudioClip GetIntroSound()
	{
		return levelDataContainer.introClip;
	}
	
	public AudioClip GetLoopSound()
	{
		return levelDataContainer.loopClip;
	}
	
	public AudioClip GetIntroSoundBoss()
	{
		return levelDataContainer.introBossClip;
	}
	
	public AudioClip GetLoopSoundBoss()
	{
		return levelDataContainer.loopBossClip;
	}
	
	public GameObject GetBackground()
	{
		return levelDataContainer.GetBackground();
	}
}
