/*
 * Keeps a name-keyed dictionary of level GameObjects and converts between grid coordinates and the
 * named bloc and square objects. InitializeGrid must run first: it registers the RootLevel, Bloc
 * and Square templates that the create methods clone and that lookups read. Blocs are named
 * Bloc_x_y and squares Bloc_x_y_Square_sx_sy, and the position helpers parse these names back by
 * splitting on underscores, so the name format and the parsed indices must stay in step.
 * listPositionFloorInGrid maps a floor index to the row where that floor starts, and GetDirection
 * asks the Level's floor platforms which neighbours are free.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid {

    /// <summary>
    /// Keys are GameObject names; the create methods return the existing entry instead of making a
    /// duplicate.
    /// </summary>
    public Dictionary<string, GameObject> gameObjectHierarchy;

    #region Variable WidthBloc and heightBloc in blocks

    //width grid in bloc (x axis)
    public int widthBloc;
    public int heightBloc;

    //Variable square
    public int widthSquare;
    public int heigtInSquare;

    /// <summary>
    /// Highest square index inside one bloc horizontally.
    /// </summary>
    public int indexMaxSquareInBloc = LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL - 1;

    #endregion

    /// <summary>
    /// Floor index to the grid row where that floor begins; read by GetSquareFromLevelPosition and
    /// GetYPositionInGrid(GameObject).
    /// </summary>
    public Dictionary<int, int> listPositionFloorInGrid = new Dictionary<int, int>();


    public void InitializeGrid()
    {
        this.gameObjectHierarchy = new Dictionary<string, GameObject>();
        
        HelperGO.AddToDictionnaryGOHierachy("RootLevel", this.gameObjectHierarchy);
        // Bloc and Square are looked up under RootLevel, so RootLevel must be registered first or
        // the indexer throws.
        HelperGO.AddToDictionnaryGOHierachyFromParent("Bloc", this.gameObjectHierarchy, this.gameObjectHierarchy["RootLevel"]);
        HelperGO.AddToDictionnaryGOHierachyFromParent("Square", this.gameObjectHierarchy, this.gameObjectHierarchy["RootLevel"]);
    }


    #region Function to get

    /// <summary>
    /// Returns the sides of (xPos, yPos) on floor indexEtage where none of typeElement is found, or
    /// only None when all four are blocked. A positive numberToAddForRealIndexFloor checks Top on
    /// the next floor at row 0; a negative one checks Bottom on the previous floor at its last row,
    /// limitY - 1.
    /// </summary>
    public List<Direction> GetDirection(Level level, int xPos, int yPos, int indexEtage,int numberToAddForRealIndexFloor = 0, params Sprite_Dico[] typeElement)
    {
        List<Direction> listDirection = new List<Direction>();

        //Take the info to know if the top is the ground
        //Why not directly everything from yPosition : because my bottom square is not
        // the sum of all squares from my current floor but all squares my floor (t-1)
        // Cause when i declare the Variable yPosition, i'm currently in the floor (t) and not floor (t-1)

        int etageMoinsUn = indexEtage;
        int etageEnCours = indexEtage;

        // Only the sign matters: any positive value moves the Top check up one floor, any negative
        // value moves the Bottom check down one floor.
        if (numberToAddForRealIndexFloor > 0)
            ++etageEnCours;
        else if (numberToAddForRealIndexFloor < 0)
            -- etageMoinsUn;

        if (this.IsEmptyInGridSoNotEqualToTypeParam(level, xPos, (numberToAddForRealIndexFloor > 0 ? 0 : yPos + 1), etageEnCours, typeElement))
            listDirection.Add(Direction.Top);
        if (this.IsEmptyInGridSoNotEqualToTypeParam(level, xPos + 1, yPos, indexEtage, typeElement))
            listDirection.Add(Direction.Right);
        // The ContainsKey guard keeps limitY from being read on an absent floor; a missing floor
        // below counts as free.
        if (level.floorDictionnary.ContainsKey(etageMoinsUn)? this.IsEmptyInGridSoNotEqualToTypeParam(level, xPos, (numberToAddForRealIndexFloor < 0) ? level.floorDictionnary[etageMoinsUn].limitY- 1: yPos - 1, etageMoinsUn, typeElement): true)
            listDirection.Add(Direction.Bottom);
        if (this.IsEmptyInGridSoNotEqualToTypeParam(level, xPos - 1, yPos, indexEtage, typeElement))
            listDirection.Add(Direction.Left);

        //What's going onwith element in the middle , a perso who go there will never trigger the animation
        if (listDirection.Count == 0)
            listDirection.Add(Direction.None);

        return listDirection;
    }
    
    /// <summary>
    /// True unless the floor exists and the square matches one of the given types; an unknown floor
    /// or an empty typeElement gives true.
    /// </summary>
    public bool IsEmptyInGridSoNotEqualToTypeParam(Level level, int xPos, int yPos, int indexEtage, params Sprite_Dico[] typeElement)
    {
        if (level.floorDictionnary.ContainsKey(indexEtage))
        {
            foreach (Sprite_Dico typeElts in typeElement)
            {
                if (level.floorDictionnary[indexEtage].Plaforms.IsSquareType(typeElts, xPos, yPos))
                {
                    return false;
                }
            }
        }

        return true;
    }

    #endregion

    #region Bloc

    public GameObject CreateBlocByNameGlobalPosition(int blocGOXPosition, int blocGOYPosition, int globalBlocGOYPosition)
    {
        string blocName = "Bloc_" + blocGOXPosition + "_" + blocGOYPosition;

        // An existing name is logged and returned, so repeated calls yield the same object.
        if (this.gameObjectHierarchy.ContainsKey(blocName))
        {
            Debug.LogError("Création de Bloc " + blocGOXPosition + "_" + blocGOYPosition + " impossible car existant : ");
            return this.gameObjectHierarchy[blocName];
        }

        GameObject newBloc = Object.Instantiate<GameObject>(this.gameObjectHierarchy["Bloc"]);
        newBloc.name = blocName;
        HelperGO.AddChildToDictionnaryGOHierachy(newBloc, this.gameObjectHierarchy);
        // x is scaled by squares per bloc, while y is taken directly from globalBlocGOYPosition.
        newBloc.transform.localPosition = new Vector3(blocGOXPosition * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL, globalBlocGOYPosition, 0f);

        return newBloc;
    }

    public GameObject GetBlocByGlobalPosition(int blocGOXPosition, int blocGOYPosition)
    {
        string blocName = "Bloc_" + blocGOXPosition + "_" + blocGOYPosition;

        if (!this.gameObjectHierarchy.ContainsKey(blocName))
        {
            Debug.LogError("Récupération de Bloc " + blocGOXPosition + "_" + blocGOYPosition + " impossible car non existant : ");
            return null;
        }

        return this.gameObjectHierarchy[blocName];
    }

    /// <summary>
    /// Local column 0 moves right by one and local column 2 moves left by one; any other column is
    /// returned unchanged.
    /// </summary>
    public int GetCenterBlocPositionFromX(int xPosition)
    {
        int positionInBloc = xPosition % LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;

        if (positionInBloc == 0)
            ++xPosition;
        else if (positionInBloc == 2)
            --xPosition;

        return xPosition;
    }

    #endregion

    #region Square

    /// <summary>
    /// With addToHierarchy false the square is not put in the dictionary, so the Get methods will
    /// not find it by name.
    /// </summary>
    public GameObject CreateSquareInBlocByGO(GameObject currentBloc, int squareGOXPosition, int squareGOYPosition, bool addToHierarchy = true)
    {
        string squareName = currentBloc.name + "_Square_" + squareGOXPosition + "_" + squareGOYPosition;

        if (this.gameObjectHierarchy.ContainsKey(squareName))
        {
            Debug.LogError("Création de Square " + squareName + " impossible car existant : ");
            return this.gameObjectHierarchy[squareName];
        }

        GameObject newSquare = Object.Instantiate<GameObject>(this.gameObjectHierarchy["Square"]);
        newSquare.name = squareName;

        if (addToHierarchy)
            HelperGO.AddChildToDictionnaryGOHierachy(newSquare, this.gameObjectHierarchy);

        // Parent is set before localPosition so the coordinates are relative to the bloc.
        newSquare.transform.parent = currentBloc.transform;
        newSquare.transform.localPosition = new Vector3(squareGOXPosition, squareGOYPosition, 0f);

        return newSquare;
    }

    public GameObject GetSquareInBlocByGO(GameObject currentBloc, int squareGOXPosition, int squareGOYPosition)
    {
        string squareName = currentBloc.name + "_Square_" + squareGOXPosition + "_" + squareGOYPosition;

        if (!this.gameObjectHierarchy.ContainsKey(squareName))
        {
            Debug.LogError("Récupération de Square " + squareName + " impossible car non existant : ");
            return null;
        }

        return this.gameObjectHierarchy[squareName];
    }

    public GameObject GetSquareFromPosition(int blocGOXPosition, int blocGOYPosition, int squareGOXPosition, int squareGOYPosition, bool isRequired = true)
    {
        string squareName = "Bloc_" + blocGOXPosition + "_" + blocGOYPosition + "_Square_" + squareGOXPosition + "_" + squareGOYPosition;
        return this.GetSquareByName(squareName, isRequired);
    }

    public GameObject GetSquareByName(string squareGOName, bool isRequired = true)
    {
        if (this.gameObjectHierarchy.ContainsKey(squareGOName))
            return this.gameObjectHierarchy[squareGOName];

        // With isRequired false a missing square returns null without logging.
        if (isRequired)
            Debug.LogError("Square not founded : " + squareGOName);

        return null;
    }

    /// <summary>
    /// Adds each floor's listed value until the running sum reaches y and returns that floor, or
    /// the last floor when y lies beyond them all; an empty dictionary gives 0. With values 0:5 and
    /// 1:5 and y = 7, floor 0 fails (5 &lt; 7) and floor 1 is returned as the last.
    /// </summary>
    private int GetFloorPositionFromY(int y)
    {
        int sumPosition = 0;
        int indexFloor = 0;

        for (; indexFloor < this.listPositionFloorInGrid.Count; indexFloor++)
        {
            if (indexFloor + 1 >= this.listPositionFloorInGrid.Count || sumPosition + this.listPositionFloorInGrid[indexFloor] >= y)
                return indexFloor;

            sumPosition += this.listPositionFloorInGrid[indexFloor];
        }

        return indexFloor;
    }

    /// <summary>
    /// The floor index is used directly as the bloc y, and the square row is yPosition minus the
    /// floor's start row: a floor starting at row 10 with yPosition 12 gives ySquare 2. An unknown
    /// floor puts row -1 into the name.
    /// </summary>
    public GameObject GetSquareFromLevelPosition(int indexFloor, int xPosition, int yPosition, bool isRequired = true)
    {
        int xBloc = xPosition / LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
        int yBloc = indexFloor;
        int xSquare = xPosition % LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
        int ySquare = this.listPositionFloorInGrid.ContainsKey(indexFloor) ? yPosition - this.listPositionFloorInGrid[indexFloor] : -1;

        return this.GetSquareFromPosition(xBloc, yBloc, xSquare, ySquare, isRequired);
    }

    #endregion

    #region Position in grid

    public int GetXPositionInGrid(int xBloc, int xSquare)
    {
        return xBloc * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL + xSquare;
    }

    /// <summary>
    /// Uses a fixed bloc height, unlike GetYPositionInGrid(GameObject), which uses the floor start
    /// rows.
    /// </summary>
    public int GetYPositionInGrid(int yBloc, int ySquare)
    {
        return yBloc * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_VERTICAL + ySquare;
    }

    /// <summary>
    /// Splitting Bloc_bx_by_Square_sx_sy gives [Bloc, bx, by, Square, sx, sy], so index 2 is the
    /// bloc y; int.Parse throws on a name not in this form.
    /// </summary>
    public int GetYBlocPosPositionInGrid(GameObject go)
    {
        string[] position = go.name.Split('_');
        return int.Parse(position[2]);
    }

    public int GetXPositionInGrid(GameObject go)
    {
        string[] position = go.name.Split('_');
        return int.Parse(position[1]) * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL + int.Parse(position[4]);
    }

    public int GetYPositionInGrid(GameObject go)
    {
        string[] position = go.name.Split('_');
        // The bloc y is treated as a floor index; a floor missing from the dictionary throws
        // KeyNotFoundException.
        int yPosition = this.listPositionFloorInGrid[int.Parse(position[2])];
        yPosition += int.Parse(position[5]);
        return yPosition;
    }

    private int GetXPositionInGrid(string[] position)
    {
        return int.Parse(position[1]) * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL + int.Parse(position[4]);
    }

    private int GetYPositionInGrid(string[] position)
    {
        return int.Parse(position[2]) * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_VERTICAL + int.Parse(position[5]);
    }

    #endregion
}
