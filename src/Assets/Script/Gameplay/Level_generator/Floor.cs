/*
 * Holds the generation state of one floor of a level and drives its build through ExecuteCmd,
 * which runs one CmdFloor step per call. Positions use two units: blocs (startBlocPositionFloor,
 * nbrBlocLargeur and the relative entrance and exit blocs) and squares, where a square x is a bloc
 * index times LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL plus an offset within that bloc. The way-in step
 * places the floor horizontally and picks an exit bloc. On floor 1 it places the floor around a
 * random entrance, and on later floors under the previous floor's exit. It then carves the
 * interior and walls and derives the square coordinates that later steps read: specific blocks,
 * the trick rock and the exit door. The platform, enemy, loot and super-block generators are each
 * given this instance at construction and are run from the command switch, while the Enable and
 * Disable methods toggle the floor's objects after generation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Floor {
	/// <summary>
	/// Entrance bloc index relative to startBlocPositionFloor; -1 means it has not been set, which
	/// SetExitBlocPosition checks before picking an exit.
	/// </summary>
	public int entranceBlocPosRelative = -1;

	/// <summary>
	/// Number of trailing children of each bloc that DisableAllFloorElementByBloc moves up to
	/// floorGO, so they remain active when the bloc is deactivated.
	/// </summary>
	public const int SIZE_DECO = 3;

	private int nbrBlocLargeur;
	private int height;
	public Grid grid;

	/// <summary>
	/// First bloc, in absolute grid blocs, covered by this floor; the entrance and exit bloc fields
	/// are offsets from it.
	/// </summary>
	private int startBlocPositionFloor;

	/// <summary>
	/// Starts with width 0 and height 1; each generator is handed this instance, so it works on the
	/// floor's fields as they are when it later runs.
	/// </summary>
	public Floor (int indexFloor, Level level)
	{
		Level = level;
		this.indexFloor = indexFloor;
		nbrPWJump = 0;
		nbrPWPlant = 0;
		NnbrBlocLargeur = 0;
		HeightFloor = 1;
		oneWayExits = new List<GameObject>();
		Plaforms = new PlatformsGenerator(this);
		Enemies = new EnemiesGenerator(this);
		Loots = new LootsGenerator (this);
		SuperBlocksManager = new SuperBlocksManager (this);
	}

	public Level Level { get; private set; }

	public PlatformsGenerator Plaforms { get; set; }
	public EnemiesGenerator Enemies { get; set; }
	public LootsGenerator Loots { get; set; }
	public SuperBlocksManager SuperBlocksManager { get; set; }


	public GameObject floorGO;

	/// <summary>
	/// Vertical offset subtracted in GetIntPositionFloorFromGlobal when converting world positions
	/// to floor squares.
	/// </summary>
	public int globalGridFloorPosY;

	public Floor previousFloor;
	public Floor nextFloor;

	public GameObject entrance; // Ou le joueur rentre
	public GameObject exit; // Ou le joueur sort
	public int exitBlocPosRelative;

	public IntPosition entrancePosition; // Ou le joueur rentre
	public IntPosition exitPosition; // Ou le joueur sort

	public int nbrPWJump;
	public int nbrPWPlant;

	public int indexFloor;

	public int oneWayToHelp; // Indique le nombre de One Way possible

	public int limitY;
	public int startX;
	public int endX;
	public int entranceX;
	public int exitX;
	public int entranceY;
	public int exitY;
	public int indexEndBloc;
	public int indexEntranceBloc;
	public int indexExitBloc;
	public int nbrSquareWidth;

	public int limitX;

	public enum CmdFloor
	{
		SetWayInFloor,
		SetFloorProperties,
		SetSuperBlockModel,
		SetSolPlatform,
		SetOneWayPlatform,
		SetEnemy,
		SetLoot,
		SetSkinPlatform,
		SetChallengeFloor,
		Debug_LaunchAll,
		Debug_UpdateSuperBlocks,
		SetEnemyMove
	}

	public enum Floor_Properties
	{
		Height,
		Width,
		NbrPWJump,
		NbrPWPlant
	}

	public enum Operator
	{
		OVERRIDE,
		ADD,
		MULT,
		DIV
	}

	public GameObject enemyContainer;
	public GameObject lootContainer;
	public GameObject trapContainer;
	public GameObject decoContainer;


	public GameObject outlineContainer;
	public GameObject outlineBossContainer;
	private GameObject trickRockGo;

	private List<GameObject> oneWayExits;


	public int NnbrBlocLargeur
	{
		get
		{
			return nbrBlocLargeur;
		}

		set
		{
			nbrBlocLargeur = value;
		}
	}

	public int HeightFloor
	{
		get
		{
			return height;
		}

		set
		{
			height = value;
		}
	}


	 public int StartBlocPositionFloor
	{
		get
		{
			return startBlocPositionFloor;
		}

		set
		{
			startBlocPositionFloor = value;
		}
	}




	public void AddOneWayExit(GameObject oneWayExit)
	{
		oneWayExits.Add(oneWayExit);
	}

	public List<GameObject> GetOneWayExitGos()
	{
		return oneWayExits;
	}

	/// <summary>
	/// Opening plays the ONEWAYOPEN state and enables every collider under each exit, closing does
	/// the reverse; objects without a SpineEntity still get their colliders toggled.
	/// </summary>
	public void EnableOneWayExit(bool enable)
	{
		if (oneWayExits != null)
		{
			SpineEntity.STATE state = enable ? SpineEntity.STATE.ONEWAYOPEN : SpineEntity.STATE.ONEWAYCLOSE;
			foreach (GameObject oneWayExit in oneWayExits)
			{
				SpineEntity spine = oneWayExit.GetComponent<SpineEntity>();
				if (spine != null)
				{
					spine.SetCurrentState(state, null, 1f, !enable, false);
				}
				foreach (Collider2D collider in oneWayExit.GetComponentsInChildren<Collider2D>())
				{
					collider.enabled = enable;
				}
			}
		}
	}

	/// <summary>
	/// Filled on the first DisableAllFloorElementByBloc call; while null,
	/// EnableAllFloorElementByBloc does nothing.
	/// </summary>
	List<Transform> listBloc;
	/// <summary>
	/// On the first call, collects floorGO's direct children whose name contains "Bloc", then for
	/// each moves its last SIZE_DECO children to floorGO and deactivates it. Later calls reuse the
	/// cached list and only deactivate. In both paths the loop stops at the first bloc with
	/// SIZE_DECO or fewer children, leaving the blocs after it in the list untouched.
	/// </summary>
	public void DisableAllFloorElementByBloc()
	{
		if(listBloc == null)
		{
			listBloc = new List<Transform>();
			for (int i = 0; i < floorGO.transform.childCount; i++)
			{
				Transform child = floorGO.transform.GetChild(i);
				if (child.name.Contains("Bloc"))
				{
					listBloc.Add(child);
				}
			}

			foreach(Transform child in listBloc)
			{
				if (child.childCount > SIZE_DECO)
				{
					int index = child.childCount - 1;
					int indexBeginChild = child.childCount - SIZE_DECO;
					// Walks from the last child downward so detaching a child does not shift the
					// indices still to visit; with 5 children and SIZE_DECO 3 it detaches indices
					// 4, 3 and 2.
					for (int j = index; j >= indexBeginChild; j--)
					{
						Transform childToSetParent = child.GetChild(j);
						childToSetParent.SetParent(floorGO.transform);
					}
					child.gameObject.SetActive(false);
				}
				else
				{
					break;
				}
			}
		}
		else
		{
			foreach (Transform child in listBloc)
			{
				// childCount here no longer includes the children moved out on the first call, so
				// a bloc needs more than SIZE_DECO remaining children to be deactivated again.
				if (child.childCount > SIZE_DECO)
				{
					child.gameObject.SetActive(false);
				}
				else
				{
					break;
				}
			}
		}

	}

	/// <summary>
	/// Reactivates the cached blocs with the same stop-at-the-first-small-bloc rule; the detached
	/// children stay under floorGO.
	/// </summary>
	public void EnableAllFloorElementByBloc()
	{
		if (listBloc != null)
		{
			foreach (Transform child in listBloc)
			{
				if (child.childCount > SIZE_DECO)
				{
					child.gameObject.SetActive(true);
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Writes the floor's counts to the generation log instead of returning a string.
	/// </summary>
	public void ToString()
	{
		Logger.DebugLogGeneration(PhaseGeneration.CalculateData_FloorData, "Floor : " + indexFloor + " :  nbrBlocLargeur : " + nbrBlocLargeur + ", heightLevel : " + height + " :  nbrPWJump : " + nbrPWJump + ", nbrPWPlant : " + nbrPWPlant);
	}

	/// <summary>
	/// Applies op to one property. Each PW case then changes the width by value minus the new
	/// count. With OVERRIDE that adds zero. With ADD it subtracts the old count: nbrPWJump 1 plus
	/// value 2 gives 3, and the width changes by 2 - 3 = -1. The Height case recomputes
	/// oneWayToHelp from the PW counts, so that value reflects the counts as they were when the
	/// height was last set.
	/// </summary>
	public void SetPropertyIntFloor(Floor_Properties propertyName, int value, Operator op)
	{
		switch (propertyName) 
		{
			case Floor_Properties.NbrPWJump:
				nbrPWJump = CalculateFromOperator(op, nbrPWJump, value);
				SetPropertyIntFloor(Floor_Properties.Width, (value - nbrPWJump), Operator.ADD); // reduit la largeure en cas de PWJump
				break;
			case Floor_Properties.NbrPWPlant:
				nbrPWPlant = CalculateFromOperator(op, nbrPWPlant, value);
				SetPropertyIntFloor(Floor_Properties.Width, (value - nbrPWPlant), Operator.ADD); // reduit la largeure en cas de PWPlant
				break;
			case Floor_Properties.Width:
				nbrBlocLargeur = CalculateFromOperator(op, nbrBlocLargeur, value);
				break;
			case Floor_Properties.Height:
				height = CalculateFromOperator(op, height, value);
					oneWayToHelp = height - nbrPWJump - nbrPWPlant; // region ou la roche peut bouger
				break;				
		}
	}

	/// <summary>
	/// Only the two PW counts are readable here; Width and Height return 0.
	/// </summary>
	public int GetPropertyIntFloor(Floor_Properties propertyName)
	{
		int value = 0;
		switch (propertyName)
		{
			case Floor_Properties.NbrPWJump:
				value = nbrPWJump;
				break;
			case Floor_Properties.NbrPWPlant:
				value = nbrPWPlant;
				break;
		}

		return value;
	}

	/// <summary>
	/// DIV has no case, so it returns previousValue unchanged, as any unlisted operator would.
	/// </summary>
	public int CalculateFromOperator(Operator op, int previousValue, int value)
	{
		switch (op)
		{
			case Operator.OVERRIDE:
				previousValue = value;
				break;
			case Operator.ADD:
				previousValue += value;
				break;
			case Operator.MULT:
				previousValue *= value;
				break;
		}

		return previousValue;
	}

	/// <summary>
	/// Converts the bloc layout into square coordinates. With 4 squares per bloc, start bloc 2,
	/// width 3, entrance bloc 1 and exit bloc 2, the values are startX 9, endX 19, entranceX 13,
	/// exitX 17, indexEndBloc 4, indexEntranceBloc 3, indexExitBloc 4 and nbrSquareWidth 12. startX
	/// is the first interior column DigFloor leaves, and endX is the wall column just after the
	/// last one. exitX is recomputed here, replacing the value GenerateExit stored.
	/// </summary>
	void SetPositionLevelProperties()
	{
		limitY = HeightFloor;
		limitX = grid.widthSquare;
		startX = StartBlocPositionFloor * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL + 1;
		endX = (StartBlocPositionFloor + NnbrBlocLargeur) * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL - 1;
		entranceX = startX + (entranceBlocPosRelative * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL);
		exitX = startX + (exitBlocPosRelative * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL);
		indexEndBloc = StartBlocPositionFloor + NnbrBlocLargeur - 1;
		indexEntranceBloc = entranceBlocPosRelative + StartBlocPositionFloor;
		nbrSquareWidth = NnbrBlocLargeur * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
		indexExitBloc = StartBlocPositionFloor + exitBlocPosRelative;

		entrancePosition = IntPosition.GetIntPositionFromPosition(entranceX, entranceY);
		exitPosition = IntPosition.GetIntPositionFromPosition(exitX, exitY);
	}

	// Renvoi la position du bloc en X par rapport a son etage;
	public int GetXFloorPosition(GameObject square)
	{
		String[] currentCoord = square.name.Split("_".ToCharArray());
		// Reads the bloc index from the second "_"-separated field of the square's name, giving
		// that bloc's first square relative to the floor start plus one: bloc 3, start bloc 1 and
		// 4 squares per bloc give 3*4 + 1 - 4 = 9.
		return int.Parse(currentCoord[1]) * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL + 1 - (startBlocPositionFloor * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL);
	}

	// Renvoi la position du bloc en Y par rapport a son etage;
	public int GetYFloorPosition(GameObject square)
	{
		String[] currentCoord = square.name.Split("_".ToCharArray());
		// Takes the third name field; GetYSquareFloorPosition takes the sixth. Either throws if
		// the name has too few fields or a non-numeric one.
		return int.Parse(currentCoord[2]);
	}

	// Renvoi la position du bloc en Y par rapport a son sol;
	public int GetYSquareFloorPosition(GameObject square)
	{
		String[] currentCoord = square.name.Split("_".ToCharArray());
		return int.Parse(currentCoord[5]);
	}

	// recupere un carre sur la grille du floor
	public GameObject GetSquareFromFloorGrid(int xPosition, int yPosition, bool isRequired = false)
	{
		// These range checks only log, and only when isRequired is true; the lookup below runs
		// either way.
		if (isRequired && (xPosition >= (LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL * LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL) || xPosition < 0))
		{
			Debug.LogError("Error X Carre position : " + xPosition);
		}

		if (isRequired && (yPosition >= HeightFloor || yPosition < 0))
		{
			Debug.LogError("Error Y Carre position : " + yPosition);
		}


		// For a non-negative x, 9 with 4 squares per bloc gives bloc 2 and square 1 within it; the
		// floor's own index is the vertical grid coordinate and y is passed unchanged.
		int indexBlocGridHorizontal = xPosition / LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL; // division euclidienne : calcul du bloc
		int xPositionSquareBloc = xPosition % LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL; // division euclidienne : calcul du reste
		int indexVertical = indexFloor;
		int heightPositionSquareBloc = yPosition;

		return grid.GetSquareFromPosition(indexBlocGridHorizontal, indexVertical, xPositionSquareBloc, heightPositionSquareBloc, true);
	}

	/// <summary>
	/// Runs one generation step. args[0] is read only by SetSolPlatform (as PlatformDataContainer)
	/// and SetLoot (as LootDataContainer). Most steps act only on floors above 0, and actual
	/// generation runs only up to Level.endGeneratedFloor; floors above it get only physics and
	/// skins, with the flag set to true. SetOneWayPlatform and SetChallengeFloor have no case and
	/// do nothing.
	/// </summary>
	public void ExecuteCmd(CmdFloor cmdFloor, params object[] args)
	{
		switch (cmdFloor)
		{
			case CmdFloor.SetWayInFloor:
				CmdSetWayInFloor();
                break;
			case CmdFloor.SetFloorProperties:
				CmdSetFloorProperties();
				break;
			case CmdFloor.SetSuperBlockModel:
				if (indexFloor > 0)
				{
					SuperBlocksManager.CalculateSuperBlockAndBlock();
				}
				break;
			case CmdFloor.SetEnemy:
				Enemies.InitializeData();
				if (indexFloor > 0 && indexFloor <= Level.endGeneratedFloor)
				{ 

					Enemies.CurrentRuleEnemy = Level.CurrentRuleEnemy;

					if (!Level.CurrentRuleLevel.ThereIsTutorielStep())
					{
						Enemies.GeneratePWJumpEnemies();
					}
					else
					{
						Enemies.GenerateTutorialEnemies();
					}
				}
				break;
			case CmdFloor.SetSolPlatform:
				if (indexFloor > 0)
				{
                    Plaforms.SetDataContainer(args[0] as PlatformDataContainer);
					if (indexFloor <= Level.endGeneratedFloor)
					{
						if (!Level.CurrentRuleLevel.ThereIsTutorielStep())
						{
							Plaforms.GeneratePlatformesFloors();
						}
						else
						{
							Plaforms.GenerateTutorialPlatforms();
						}
					}
				}
				break;
			case CmdFloor.SetLoot:
				Loots.InitializeData(args[0] as LootDataContainer);
				if (indexFloor > 0 && indexFloor <= Level.endGeneratedFloor)
				{
					Loots.GenerateLoot();
				}
				break;
			case CmdFloor.SetSkinPlatform:
				if (indexFloor > 0)
				{
					Plaforms.GeneratePhysicsAndSkinPlatformesFloors((indexFloor > Level.endGeneratedFloor));
				}
				break;
			case CmdFloor.SetEnemyMove:
				if (indexFloor > 0)
				{
					Enemies.GenerateEnemyWay();
				}
				break;
			case CmdFloor.Debug_LaunchAll:
				DebugDisplay();
				Plaforms.DebugDisplay();
				break;
			case CmdFloor.Debug_UpdateSuperBlocks:
				SuperBlocksManager.DebugDisplay();
				break;
		}

	}

	/// <summary>
	/// Only the upper limits are tested: y below the top row (height - 1) and x left of endX.
	/// </summary>
	public bool IsPositionInFloor(IntPosition posToTest)
	{
		if(height - 1 > posToTest.yPosition && posToTest.xPosition < endX)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Subtracts floorGO's world position and globalGridFloorPosY, then floors, so a local -0.5
	/// maps to square -1 rather than 0.
	/// </summary>
	public IntPosition GetIntPositionFloorFromGlobal(float posXFrom, float posYFrom)
	{
		float fromPosX = posXFrom - floorGO.transform.position.x;
		float fromPosY = posYFrom - floorGO.transform.position.y - globalGridFloorPosY;
		return IntPosition.GetIntPositionFromPosition(Mathf.FloorToInt(fromPosX), Mathf.FloorToInt(fromPosY));
	}

	// Generation un etage :
		// Met a jour les proprietes de l etage : 
			// Met a jour la largeur
			// Met a jours le nombre de PWJump
		// Si l etage est le premier de la grille, on le place a gauche de la grille et on fore une entree
		// Si l etage n est pas le dernier, on le fore une sortie

	private void CmdSetWayInFloor()
	{
        if (indexFloor > 0)
        {
            Logger.DebugLogGeneration(PhaseGeneration.CalculateData_PlatformData_Specific, "/// ****************** Generate Specific Floor : " + indexFloor + " ****************** ///");

            if (indexFloor == 1) // premier etage on set l entree
            {
                GenerateEntrance();
            }
            else
            {
                PlaceFoorFromPrevious(previousFloor);
            }

            SetExitBlocPosition();

            // Exits are made only up to Level.startSpecialFloor. With an exit door, the special
            // floor itself gets the end exit; without one, the last two floors up to it get no
            // exit.
            if (indexFloor <= Level.startSpecialFloor)
            {
                if (Level.CurrentRuleLevel.thereIsExitDoor)
                {
                    GenerateExit(indexFloor == Level.startSpecialFloor);
                }
                else if (indexFloor < Level.startSpecialFloor - 1)
                {

                    GenerateExit(false);
                }
            }
        }

        // DigFloor has to follow entrance and exit placement, because it skips Specifics squares
        // and the entrance and exit squares. SetPositionLevelProperties comes last because it
        // needs the final start bloc and relative blocs; it also runs on floor 0.
        DigFloor();
        SetPositionLevelProperties();
    }

    public GameObject GenerateEntrance()
	{
		int entrancePosition = 1;
		int blocHeightPosition = 1;

		// Tutorial levels keep square 1 on row 1. Otherwise x is random in [1, widthSquare - 1)
		// and snapped to its bloc's centre, and the int Random.Range(1, 2) always returns 1.
		// entranceY is assigned only in this branch.
		if (!Level.CurrentRuleLevel.ThereIsTutorielStep())
		{
			entrancePosition = UnityEngine.Random.Range(1, grid.widthSquare - 1);
			entrancePosition = grid.GetCenterBlocPositionFromX(entrancePosition);
			blocHeightPosition = UnityEngine.Random.Range(1, 2);
			entranceY = blocHeightPosition;
		}


		entrance = GetSquareFromFloorGrid(entrancePosition, blocHeightPosition);
		entrance.name += "_Entrance";
		SquareUtil.SetSquareEmpty(entrance);
		if (entrance != null)
		{
			String[] currentCoord = entrance.name.Split("_".ToCharArray());

			// Bounds the start bloc so the floor's blocs include the entrance bloc. With entrance
			// bloc 3, width 3 and LEVEL_NBR_BLOC_HORIZONTAL of 6, min is 1 and max is 5 - 3 = 2.
			// Random.Range's exclusive upper bound then gives start 1 and relative entrance 2.
			int minBlocLargeurEntrance = int.Parse(currentCoord[1]) - (nbrBlocLargeur - 1);
			int maxBlocLargeurEntrance = int.Parse(currentCoord[1]) + (nbrBlocLargeur - 1);

			if (maxBlocLargeurEntrance >= LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL)
			{
				maxBlocLargeurEntrance = LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL;
			}

			maxBlocLargeurEntrance -= nbrBlocLargeur;

			if (minBlocLargeurEntrance < 0)
			{
				minBlocLargeurEntrance = 0;
			}

			startBlocPositionFloor = UnityEngine.Random.Range(minBlocLargeurEntrance, maxBlocLargeurEntrance);
			entranceBlocPosRelative = int.Parse(currentCoord[1]) - startBlocPositionFloor;
		}

		SetEntranceProperties(entrance, entrancePosition, blocHeightPosition);

		return entrance;
	}

	/// <summary>
	/// Reserves a column three squares wide centred on xPosition, from row startYIndex up to but
	/// not including height - 1, capped at row 3 for an entrance. With height 6, an entrance covers
	/// rows 0 to 2 and an exit covers rows startYIndex to 4. Wall or Specifics squares are skipped;
	/// the rest become Specifics, and all but (xPosition, yPosition) are emptied.
	/// </summary>
	public void SetSpecificsBlocks(int xPosition, int yPosition, bool isEntrance, int startYIndex = 0)
	{
		int entranceIndex = HeightFloor - 1;
		if(isEntrance && entranceIndex > 3)
		{
			entranceIndex = 3;
		}

		for (int j = xPosition - 1; j <= xPosition + 1; j++)
		{
			for (int i = startYIndex; i < entranceIndex; i++)
			{
				GameObject goTemp = GetSquareFromFloorGrid(j, i);
				if (!Plaforms.IsSquareType(Sprite_Dico.Wall, goTemp) && !Plaforms.IsSquareType(Sprite_Dico.Specifics, goTemp))
				{
					// On cherche a set uniquement les cases ou il n'y a pas de mur
					Plaforms.AddSquareType(Sprite_Dico.Specifics, goTemp, j, i, PhaseGeneration.CalculateData_PlatformData_Specific); 
					if (j != xPosition || i != yPosition) // On laisse la case ou il y aura la porte comme fantome
					{
						SquareUtil.SetSquareEmpty(goTemp); // On rajoute comme des cases vide pour le moment
					}
				}
			}
		}
	}
    /// <summary>
    /// Instantiates the door prefab on the middle ground square of the floor
    /// </summary>
    /// <param name="prefabDoor"></param>
    /// <returns></returns>
    public GameObject SetExitDoor(GameObject prefabDoor)
    {
        // Uses startX and nbrSquareWidth, so SetPositionLevelProperties must have run first; with
        // startX 9 and width 12 the door goes on square 14 of row 0.
        int xPosition = startX + nbrSquareWidth / 2 - 1;
        int yPosition = 0;

        GameObject currentSquare = GetSquareFromFloorGrid(xPosition, yPosition);
       
        GameObject prop = GameObject.Instantiate(prefabDoor);

        prop.transform.parent = currentSquare.transform; //set the prop as child of the current square

        prop.transform.localPosition = Vector3.zero;

        prop.name = prefabDoor.name + "_" + xPosition + "_" + yPosition;

        return prop;
    }

	/// <summary>
	/// outlineBossContainer is left as is here; EnableOtlineBossFloor toggles it and skips it when
	/// it is null.
	/// </summary>
	public void EnableFloor(bool enableFloor, bool enableOutline, bool enableElement = true)
	{
		floorGO.SetActive(enableFloor);
		outlineContainer.SetActive(enableOutline);
		lootContainer.SetActive(enableElement);
		enemyContainer.SetActive(enableElement);
		trapContainer.SetActive(enableElement);
		decoContainer.SetActive(enableElement);

	}

	public void EnableOtlineBossFloor(bool enable)
	{
		if(outlineBossContainer != null)
		{
			outlineBossContainer.SetActive(enable);
		}
	}

	/// <summary>
	/// A normal exit sits on the top row, one square into the exit bloc, and gets a portal. An end
	/// exit goes three rows below the top. If the rule has a specific door prefab, it instead goes
	/// on row 0 at the first square of the floor's middle bloc, changing exitBlocPosRelative. With
	/// start 2, width 3 and 4 squares per bloc, that is relative bloc 1 at square 12.
	/// </summary>
	public GameObject GenerateExit(bool isEndExit)
	{
		GameObject specificPrefab = null;
		int exitPosition = exitBlocPosRelative + startBlocPositionFloor;
		exitPosition = exitPosition * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL + 1;

		int heightPositionExit = height - 1;
		if (isEndExit)
		{
			heightPositionExit = height - 3;
			// SET door
			specificPrefab = Level.CurrentRuleLevel.prefabSpecificDoor;
			if(specificPrefab != null)
			{
				exitBlocPosRelative = (nbrBlocLargeur / 2);
				exitPosition = startBlocPositionFloor + exitBlocPosRelative;
				exitPosition *= LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;

				heightPositionExit = 0;
			}
		}
		GameObject currentSquare = GetSquareFromFloorGrid(exitPosition, heightPositionExit);
		// DigFloor checks for this "Exit" suffix, as well as the exit reference, to keep the
		// square out of the walls.
		currentSquare.name += "_Exit";
		SquareUtil.SetSquareEmpty(currentSquare);

		if (isEndExit)
		{
			currentSquare.AddComponent<SquareExit>();
			currentSquare.name += "_Level";
			SetExitProperties(currentSquare, exitPosition, heightPositionExit, specificPrefab);
		}
		else
		{
			SetPortalProperties(currentSquare);
		}

		this.exitX = exitPosition;
		this.exitY = heightPositionExit;

		exit = currentSquare;
		return currentSquare;
	}

	/// <summary>
	/// Stores the entrance's absolute bloc index, read from its name, in entranceBlocPosRelative;
	/// with no entrance it only logs an error.
	/// </summary>
	public void SetStartBlocPosition()
	{
		if (entrance != null)
		{
			String[] currentCoord = entrance.name.Split("_".ToCharArray());
			entranceBlocPosRelative = int.Parse(currentCoord[1]);
		}
		else
		{
			Debug.LogError("No Entrance  In this Floor");
		}
	}

	/// <summary>
	/// Outside tutorials the exit bloc comes from RandomToolUtil.GetRandIntAndSkipIndex, given the
	/// width and the entrance index. If the entrance is unset it only logs, keeping the previous
	/// exitBlocPosRelative. In tutorials the exit goes at entrance + width - 1 when the entrance
	/// value equals startBlocPositionFloor, otherwise at the startBlocPositionFloor value.
	/// </summary>
	public void SetExitBlocPosition()
	{
		if (!Level.CurrentRuleLevel.ThereIsTutorielStep())
		{
			if (entranceBlocPosRelative > -1)
			{
				exitBlocPosRelative = RandomToolUtil.GetRandIntAndSkipIndex(nbrBlocLargeur, entranceBlocPosRelative);
			}
			else
			{
				Debug.LogError("No Entrance  In this Floor");
			}
		}
		else
		{
			if(entranceBlocPosRelative == startBlocPositionFloor)
			{
				exitBlocPosRelative = entranceBlocPosRelative + nbrBlocLargeur - 1;
			}
			else
			{
				exitBlocPosRelative = startBlocPositionFloor;
			}
		}
	}

	/// <summary>
	/// Nothing is created or marked when the rule has no Portal object. The portal is initialised
	/// here with initStartByStart false, and its BlockEnemyCollider child is moved under
	/// Level.roofColliderContainer, away from the portal.
	/// </summary>
	public void SetPortalProperties(GameObject currentSquare)
	{
		exit = currentSquare;

        GameObject prefabPortal = Level.CurrentRuleLevel.GetGlobalObject(RuleLevel.GlobalObject.Portal);
        if (prefabPortal != null)
		{
			GameObject portalGo = GameObject.Instantiate(prefabPortal);
			portalGo.transform.parent = exit.transform;
			portalGo.transform.localPosition = Vector3.zero;
            portalGo.transform.localScale = Vector3.one;

			Portal portal = portalGo.GetComponent<Portal>();
			if(portal != null)
			{             
				portal.initStartByStart = false;
				portal.InitStateEntity();
				portal.InitSpecificState();
				portal.InitEntity();

				GameObject blockEnemyCollider = HelperGO.GetGOByNameRecursivlyFromParent("BlockEnemyCollider", portalGo, false);
				blockEnemyCollider.transform.parent = Level.roofColliderContainer.transform;
			}

			Plaforms.AddSquareType(Sprite_Dico.Specifics, currentSquare, GetXFloorPosition(currentSquare), GetYSquareFloorPosition(currentSquare), PhaseGeneration.CalculateData_PlatformData_Specific);
		}
	}

	/// <summary>
	/// Scans every square across the grid width on this floor's rows. Interior squares (rows 0 to
	/// height - 2, columns borneMinX + 1 to borneMaxX - 2) become None and empty unless already
	/// Specifics. Every other square becomes Wall unless it is the entrance, the exit or named with
	/// "Exit"; this includes the top row and columns outside the floor's blocs. With start bloc 2,
	/// width 3 and 4 squares per bloc, the interior is columns 9 to 18.
	/// </summary>
	public void DigFloor()
	{
		int borneMinX = StartBlocPositionFloor * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
		int borneMaxX = borneMinX + NnbrBlocLargeur * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
		int minY = 0;
		int maxY = height - 1;
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < grid.widthSquare; j++)
			{
				GameObject currentSquare = GetSquareFromFloorGrid(j, i);
				if (i >= minY && i < maxY && j >= borneMinX + 1 && j < borneMaxX - 1) // On garde de la place pour les murs de l etage
				{
					if (!Plaforms.IsSquareType(Sprite_Dico.Specifics, currentSquare))
					{
						Plaforms.AddSquareType(Sprite_Dico.None, currentSquare, j, i, PhaseGeneration.CalculateData_PlatformData_Empty); // on caclcul le milieu
						SquareUtil.SetSquareEmpty(currentSquare);
					}
				}
				else if (currentSquare != entrance && currentSquare != exit && !currentSquare.name.Contains("Exit"))
				{
					Plaforms.AddSquareType(Sprite_Dico.Wall, currentSquare, j, i, PhaseGeneration.CalculateData_PlatformData_Wall);
				}
			}
		}
	}

	/// <summary>
	/// Marks the entrance as Specifics and puts the rule's Door object on it. When the entrance is
	/// above row 0, it also empties and marks the square below.
	/// </summary>
	void SetEntranceProperties(GameObject currentSquare, int xPosInFloor, int yPosInFloor)
	{
		entrance = currentSquare;

		Plaforms.AddSquareType(Sprite_Dico.Specifics, currentSquare, xPosInFloor, yPosInFloor, PhaseGeneration.CalculateData_PlatformData_Specific);

		GameObject go = GameObject.Instantiate(Level.CurrentRuleLevel.GetLevelObject(RuleLevel.LevelObject.Door));
		go.transform.SetParent(currentSquare.transform);
		go.transform.localPosition = Vector3.zero;

		if (yPosInFloor > 0)
		{
			GameObject goTemp = GetSquareFromFloorGrid(xPosInFloor, yPosInFloor - 1);
			SquareUtil.SetSquareEmpty(goTemp);
			Plaforms.AddSquareType(Sprite_Dico.Specifics, goTemp, xPosInFloor, yPosInFloor - 1, PhaseGeneration.CalculateData_PlatformData_Specific);
		}
	}

	/// <summary>
	/// Tags the square as the exit door and gives it a base platform collider, then places
	/// prefabDoor, or the rule's Door object when prefabDoor is null.
	/// </summary>
	void SetExitProperties(GameObject currentSquare, int xPosInFloor, int yPosInFloor, GameObject prefabDoor)
	{
		exit = currentSquare;
		exit.tag = InteractElement.ExitDoor.ToString();

		SquareUtil.SetBasePlatformCollider(currentSquare, false, 1, 1, false, true, false, false);

        GameObject door = GameObject.Instantiate(prefabDoor == null ? Level.CurrentRuleLevel.GetLevelObject(RuleLevel.LevelObject.Door) : prefabDoor);
		door.transform.SetParent(currentSquare.transform);
        door.transform.localPosition = Vector3.zero;
        Plaforms.AddSquareType(Sprite_Dico.Specifics, currentSquare, xPosInFloor, yPosInFloor, PhaseGeneration.CalculateData_PlatformData_Specific);

    }

	/// <summary>
	/// Outside tutorials, narrows the random start bloc so this floor overlaps the previous floor's
	/// exit bloc. Take a grid 6 blocs wide, width 3, and a previous floor at start 1, width 3, with
	/// exit bloc 2 (absolute 3). min starts at 0 and max at 3. The exit term 1 + 2 - 3 = 0 raises
	/// min to 1 while max stays 3. The start is then 1 or 2, and the relative entrance 2 or 1.
	/// </summary>
	public void PlaceFoorFromPrevious(Floor previousFloor)
	{
		if (!Level.CurrentRuleLevel.ThereIsTutorielStep())
		{
			int minIndex = 0;
			int maxIndex = grid.widthBloc - nbrBlocLargeur;

			if (previousFloor != null)
			{
				int tempIndex = previousFloor.startBlocPositionFloor + 1 - nbrBlocLargeur;
				minIndex = tempIndex >= 0 ? tempIndex : minIndex;

				tempIndex = previousFloor.startBlocPositionFloor + previousFloor.nbrBlocLargeur + nbrBlocLargeur;
				maxIndex = tempIndex > 0 && tempIndex < grid.widthBloc - 1 ? grid.widthBloc - 1 - tempIndex : maxIndex;

				tempIndex = previousFloor.startBlocPositionFloor + previousFloor.exitBlocPosRelative - (nbrBlocLargeur + minIndex);
				minIndex = tempIndex >= 0 ? minIndex + (tempIndex + 1) : minIndex;

				tempIndex = maxIndex - (previousFloor.startBlocPositionFloor + previousFloor.exitBlocPosRelative);
				maxIndex = tempIndex > 0 ? maxIndex - tempIndex : maxIndex;



				if (maxIndex >= LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL)
				{
					maxIndex = LevelConstant.LEVEL_NBR_BLOC_HORIZONTAL;
				}

				if (minIndex < 0)
				{
					minIndex = 0;
				}

				startBlocPositionFloor = UnityEngine.Random.Range(minIndex, maxIndex);

				// Petite incoherence level design
				// On place l etage actuelle en realite sur l etage precedent, donc on peut avoir des incoherences
				// on default sur le min index, et on prend la position blocposition
				// le min index est forcement plus que la position de l'etage precedent, cela veut dire qu on peut directement mettre le min index
				// cela necessite juste de lui retirer l index en plus ajout car le decallage sera moindre en cas de WPJump
				if (indexFloor > 1)
				{
					int endCurrentStep = (StartBlocPositionFloor + NnbrBlocLargeur) * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL - 1;
					if (endCurrentStep < previousFloor.exitX)
					{
                        // Random.Range with equal bounds returns minIndex, so a floor that would
                        // end left of the previous exit square is pinned to the lowest allowed
                        // start.
                        startBlocPositionFloor = UnityEngine.Random.Range(minIndex , minIndex);

                    }
				}

				// Re-expresses the previous floor's absolute exit bloc relative to this floor's
				// start.
				entranceBlocPosRelative = previousFloor.exitBlocPosRelative + previousFloor.startBlocPositionFloor - startBlocPositionFloor; // On récupere le offset sur lequel on est placé
			}
			else
			{
				Debug.LogError("ERROR pas de floot component");
			}
		}
		else
		{
			// Tutorial floors keep the previous start, so the entrance lands on the same relative
			// bloc as the previous exit.
			if (previousFloor != null)
			{
				startBlocPositionFloor = previousFloor.startBlocPositionFloor;
				entranceBlocPosRelative = previousFloor.exitBlocPosRelative + previousFloor.startBlocPositionFloor - startBlocPositionFloor; // On récupere le offset sur lequel on est placé
			}
		}
	}

	/// <summary>
	/// Reads entranceX, entranceY, exitX and exitY, which the way-in step fills, and oneWayToHelp
	/// from the last height update. Floors from Level.startChallenge on get the challenge outline;
	/// earlier floors above 0 get the normal one, flagged on the floor just before the challenge.
	/// The special floor also builds a boss outline and hides it straight away.
	/// </summary>
	private void CmdSetFloorProperties()
	{

		RulePlatformWall wallRule = Level.CurrentRuleLevel.GetTypeObject<RulePlatformWall>();
		if (wallRule != null)
		{
			wallRule.ProcessRule(this);
		}
        
        if (indexFloor > 0 && indexFloor <= Level.startSpecialFloor)
        {
            Level.CurrentRuleLevel.GenerateRealHeightFloor(this);

            if (Level.CurrentRuleLevel.ThereIsTrickRock())
            {
                string stepTuto = Level.CurrentRuleLevel.GetNextStepTrick();
                if (!String.IsNullOrEmpty(stepTuto))
                {
                    GenerateTrickRock(stepTuto, Level.CurrentRuleLevel.GetGlobalObject(RuleLevel.GlobalObject.TutorialRock));
                }
            }
        }


		if (indexFloor >= Level.startChallenge)
		{
            Level.CurrentRuleLevel.GenerateFloorChallengeOutlineDeco(this, outlineContainer);
		}
		else if(indexFloor > 0)
		{
          Level.CurrentRuleLevel.GenerateFloorOutlineDeco(this, Level.startChallenge - 1 == indexFloor, outlineContainer);
		}

		if (indexFloor == Level.startSpecialFloor)
		{
            Level.CurrentRuleLevel.GenerateFloorChallengeOutlineDeco(this, outlineBossContainer);
            outlineBossContainer.SetActive(false);
        }
		if (indexFloor > 0)
		{
			SetSpecificsBlocks(entranceX, entranceY, true, 0);
			// Exit clearing starts one row below oneWayToHelp when it exceeds 1: a value of 4
			// starts at row 3, while 1 or less starts at row 0.
			int startDigIndex = oneWayToHelp > 1 ? oneWayToHelp - 1 : 0;
			SetSpecificsBlocks(exitX, exitY, false, startDigIndex);

			if (Level.CurrentRuleLevel.thereIsCloud)
			{
                Level.CurrentRuleLevel.GenerateCloud(this, outlineContainer);
			}
		}
	}

	public GameObject GetTrickRockGoStep()
	{
		return trickRockGo;
	}

	/// <summary>
	/// Places the rock on row 0 beside the entrance column, on whichever neighbour is not a Wall,
	/// choosing at random when both are free. It takes the tutorial step as its name and is kept in
	/// trickRockGo, which GetTrickRockGoStep returns (null when no rock was placed).
	/// </summary>
	private void GenerateTrickRock(string stepTutorial, GameObject prefabRock)
	{
		int trickRockPosX = entranceX;

		GameObject goLeft = GetSquareFromFloorGrid(trickRockPosX - 1, 0);
		GameObject goRight = GetSquareFromFloorGrid(trickRockPosX + 1, 0);
		bool hasLeft = false;
		bool hasRightt = false;

		hasLeft = !Plaforms.IsSquareType(Sprite_Dico.Wall, goLeft);
		hasRightt = !Plaforms.IsSquareType(Sprite_Dico.Wall, goRight);
		
		if (hasLeft || hasRightt)
		{
			bool isLeft = false;

			if (hasRightt && hasLeft)
			{
				isLeft = RandomToolUtil.GenRandBool();
			}
			else
			{
				isLeft = hasLeft;
			}

			if (prefabRock != null)
			{
                trickRockGo = SquareUtil.SetObjectSquare(isLeft ? goLeft :  goRight, prefabRock, "Platform", 100, false);
                trickRockGo.name = stepTutorial;
                Vector3 newLocPos = Vector3.zero;
                newLocPos.y = 0;
                trickRockGo.transform.localPosition = newLocPos;
			}
		}
		else
		{
			Debug.LogError("[GenerateTutorialRock] CAN'T GENERATE TUTORIAL ROCK" + indexFloor);
		}
	}

	/// <summary>
	/// Needs floorGO to exist. Each container gets y = currentHeightGrid before being parented;
	/// because assigning transform.parent keeps world position, that y acts as a world height
	/// rather than an offset from floorGO. CreateContainer repeats these steps through a ref
	/// parameter so the field itself is assigned.
	/// </summary>
	public void InitContainers(int currentHeightGrid)
	{
		enemyContainer = new GameObject("EnemyContainer");
		Vector3 position = enemyContainer.transform.localPosition;
		position.y = currentHeightGrid;
		enemyContainer.transform.localPosition = position;
		enemyContainer.transform.parent = floorGO.transform;

		lootContainer = new GameObject("LootContainer");
		position = lootContainer.transform.localPosition;
		position.y = currentHeightGrid;
		lootContainer.transform.localPosition = position;
		lootContainer.transform.parent = floorGO.transform;

		outlineContainer = new GameObject("OutlineContainer");
		position = outlineContainer.transform.localPosition;
		position.y = currentHeightGrid;
		outlineContainer.transform.localPosition = position;
		outlineContainer.transform.parent = floorGO.transform;


        CreateContainer(ref decoContainer, "DecoContainer", currentHeightGrid);
        CreateContainer(ref trapContainer, "TrapContainer", currentHeightGrid);
        CreateContainer(ref outlineBossContainer, "OutlineBossContainer", currentHeightGrid);
    }

    private void CreateContainer(ref GameObject container, string nameContainer, int currentHeightGrid)
    {
        container = new GameObject(nameContainer);
        Vector3 position = container.transform.localPosition;
        position.y = currentHeightGrid;
        container.transform.localPosition = position;
        container.transform.parent = floorGO.transform;
    }

    /// <summary>
    /// Destroys only enemy and loot children; traps, deco and outlines stay.
    /// </summary>
    public void ClearFloorInstantiatedObject()
	{
		HelperGO.DestroyAllChild(enemyContainer);
		HelperGO.DestroyAllChild(lootContainer);
	}

	/// <summary>
	/// Draws and logs only when debugging is enabled for DebugLogGo.Floor, showing the available
	/// square count and how many squares are typed None.
	/// </summary>
	public void DebugDisplay()
	{
		if(Logger.CanDebugLogGenerationGo(DebugLogGo.Floor))
		{ 
			string text = DebugLogGo.Floor + "NbrTotalSquareAvailable:" + SuperBlocksManager.nbrTotalSquareAvailableStart;
			text += "Plaforms Empty Count :" + Plaforms.GetDictionnarySpriteType(Sprite_Dico.None).Count;

			Logger.DisplayDebugColorSquare(DebugLogGo.Floor, this, IntPosition.GetIntPositionFromPosition(0, 0), Color.white, 10, HeightFloor, text);
		}
	}
}
