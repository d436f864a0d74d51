/*
 * Stores an integer grid cell as x and y plus a string key of the form x_y, and keeps the two
 * forms in step. Every setter and adder rewrites the key from the coordinates, and SetKeyPos
 * parses a key back into coordinates. The other instance methods give neighbour keys or new
 * positions by stepping along eight compass directions, with y growing upward. Static helpers
 * convert between keys, vectors and positions. Only the Set and Add methods change the receiver;
 * copy methods return new instances.
 */
using UnityEngine;

/// <summary>
/// Instances are mutable reference objects and the class does not override ==, so == compares
/// references while IsEquals compares coordinates.
/// </summary>
public class IntPosition
{
    public int xPosition { get; private set; }
    public int yPosition { get; private set; }
    /// <summary>
    /// The key is the decimal x, an underscore, then the decimal y, so (3, -2) gives "3_-2". A
    /// minus sign does not disturb parsing because only underscores separate the parts.
    /// </summary>
    public string keyPosition { get; private set; }

    /// <summary>
    /// The key is stored as given and is not checked against x and y, so callers must pass a
    /// matching one, as GetCopy does.
    /// </summary>
    public IntPosition(int x, int y, string key)
    {
        this.xPosition = x;
        this.yPosition = y;
        this.keyPosition = key;
    }

    public IntPosition(int x, int y)
    {
        SetXYPos(x, y);
    }

    /// <summary>
    /// Coordinates come from parsing the key; see SetKeyPos for its format and failure cases.
    /// </summary>
    public IntPosition(string key)
    {
        SetKeyPos(key);
    }


    /// <summary>
    /// Egalité entre les IntPositions
    /// </summary>
    /// <param name="intPosition"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    public static bool IsEquals(IntPosition intPosition, IntPosition pos)
    {
        // Only x and y are compared, not the keys; a null argument throws when its fields are
        // read.
        return intPosition.xPosition == pos.xPosition && intPosition.yPosition == pos.yPosition;
    }

    /***************************** Function Set *****************************/
    /// <summary>
    /// Set x and y position
    /// Updating key position
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void SetXYPos(int x, int y)
    {
        this.xPosition = x;
        this.yPosition = y;

        this.keyPosition = GetKeyFromPosition(this.xPosition, this.yPosition);
    }

    /// <summary>
    /// Set X position
    /// Updating key position
    /// </summary>
    /// <param name="x"></param>
    public void SetXPos(int x)
    {
        this.xPosition = x;
        this.keyPosition = GetKeyFromPosition(this.xPosition, this.yPosition);
    }

    /// <summary>
    /// Set Y position
    /// Updating key position
    /// </summary>
    /// <param name="y"></param>
    public void SetYPos(int y)
    {
        this.yPosition = y;
        this.keyPosition = GetKeyFromPosition(this.xPosition, this.yPosition);
    }

    /// <summary>
    /// Incrementing x and y position
    /// Updating key position
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void AddXYPos(int x, int y)
    {
        this.xPosition += x;
        this.yPosition += y;

        this.keyPosition = GetKeyFromPosition(this.xPosition, this.yPosition);
    }

    /// <summary>
    /// Incrementing X position
    /// Updating key position
    /// </summary>
    /// <param name="x"></param>
    public void AddXPos(int x)
    {
        this.xPosition += x;
        this.keyPosition = GetKeyFromPosition(this.xPosition, this.yPosition);
    }

    /// <summary>
    /// Incrementing Y position
    /// Updating key position
    /// </summary>
    /// <param name="y"></param>
    public void AddYPos(int y)
    {
        this.yPosition += y;
        this.keyPosition = GetKeyFromPosition(this.xPosition, this.yPosition);
    }

    /// <summary>
    /// Set key position
    /// Updating x and y position
    /// </summary>
    /// <param name="key"></param>
    public void SetKeyPos(string key)
    {
        // Splitting "4_7" on the underscore gives x 4 and y 7. A key with no underscore leaves one
        // element, so split[1] throws IndexOutOfRangeException. A non-numeric part makes int.Parse
        // throw FormatException, and anything after a second underscore is ignored. The key string
        // is kept exactly as passed.
        string[] split = key.Split("_".ToCharArray());
        this.xPosition = int.Parse(split[0]);
        this.yPosition = int.Parse(split[1]);
        this.keyPosition = key;
    }

    /***************************** Get String Key With Addition *****************************/
    public string GetKeyWithAdd(Vector2 pos)
    {
        // The sums are floats: (2, 3) plus (1, 0) gives "3_3". Only whole-valued offsets give a
        // key that the int-parsing helpers can read back.
        return (this.xPosition + pos.x) + "_" + (this.yPosition + pos.y);
    }

    public string GetKeyWithAdd(int xAddPosition, int yAddPosition = 0)
    {
        // yAddPosition defaults to 0, so one argument moves only along x: at (5, 2),
        // GetKeyWithAdd(-1) gives "4_2".
        return (this.xPosition + xAddPosition) + "_" + (this.yPosition + yAddPosition);
    }

    /// <summary>
    /// Get key position from direction
    /// value is the number to add for millitude or more
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public string GetKeyFromDirection(Direction direction, int value = 1)
    {
        // Each direction maps to an offset of value steps. From (5, 2), Top with value 2 gives
        // "5_4", and BottomLeft with value 1 gives "4_1". Any other direction, such as None, logs
        // an error and returns the current key unchanged.
        switch (direction)
        {
            case Direction.TopRight:
                return GetKeyWithAdd(value, value);
            case Direction.Top:
                return GetKeyWithAdd(0, value);
            case Direction.LeftTop:
                return GetKeyWithAdd(-value, value);
            case Direction.Right:
                return GetKeyWithAdd(value, 0);
            case Direction.Left:
                return GetKeyWithAdd(-value, 0);
            case Direction.RightBottom:
                return GetKeyWithAdd(value, -value);
            case Direction.Bottom:
                return GetKeyWithAdd(0, -value);
            case Direction.BottomLeft:
                return GetKeyWithAdd(-value, -value);
            default:
                Debug.LogError("[IntPosition] Get Key not processed for direction " + direction);
                return this.keyPosition;
        }
    }

    /// <summary>
    /// Get copy direction
    /// valueX is the number to add for millitude or more for the X position
    /// valueY is the number to add for millitude or more for the Y position
    /// </summary>
    public IntPosition GetCopyFromDirection(Direction direction, int valueX = 1, int valueY = 1)
    {
        // The offsets start at zero, so an unhandled direction logs and still returns a copy at
        // the same cell. The two scales are separate: from (0, 0), LeftTop with valueX 2 and
        // valueY 3 gives (-2, 3).
        int xValue = 0;
        int yValue = 0;
        switch (direction)
        {
            case Direction.TopRight:
                xValue = valueX;
                yValue = valueY;
                break;
            case Direction.Top:
                yValue = valueY;
                break;
            case Direction.LeftTop:
                xValue = -valueX;
                yValue = valueY;
                break;
            case Direction.Right:
                xValue = valueX;
                break;
            case Direction.Left:
                xValue = -valueX;
                break;
            case Direction.RightBottom:
                xValue = valueX;
                yValue = -valueY;
                break;
            case Direction.Bottom:
                yValue = -valueY;
                break;
            case Direction.BottomLeft:
                xValue = -valueX;
                yValue = -valueY;
                break;
            default:
                Debug.LogError("[IntPosition] GetCopyFromDirection not processed for direction " + direction);
                break;
        }

        return GetCopyWithAdd(xValue, yValue);
    }

    public System.Collections.Generic.List<string> GetListKeyFromDirection(params Direction[] directions)
    {
        System.Collections.Generic.List<string> listReturned = new System.Collections.Generic.List<string>();
        // Each direction gives one key at distance 1, in argument order. Repeated directions give
        // repeated keys, and no arguments give an empty list.
        foreach (Direction d in directions)
        {
            listReturned.Add(GetKeyFromDirection(d));
        }
        return listReturned;
    }

    public IntPosition GetCopy()
    {
        // The existing key string is reused, not rebuilt.
        IntPosition intPosition = new IntPosition(this.xPosition, this.yPosition, this.keyPosition);
        return intPosition;
    }

    public IntPosition GetCopyWithAdd(int xAddPosition, int yAddPosition)
    {
        IntPosition intPosition = new IntPosition(this.xPosition + xAddPosition, this.yPosition + yAddPosition);
        return intPosition;
    }

    public IntPosition GetCopyWithAdd(Vector2 vector)
    {
        // The int casts truncate toward zero, so an offset of (1.9, -0.7) adds (1, 0).
        IntPosition intPosition = new IntPosition(xPosition + (int)vector.x, yPosition + (int)vector.y);
        return intPosition;
    }

    public Vector3 GetPositionAsVector3()
    {
        return new Vector3(xPosition, yPosition, 0);
    }

    /***************************** Get Data Static Utils *****************************/
    public static IntPosition GetIntPositionFromPosition(int x, int y)
    {
        IntPosition intPosition = new IntPosition(x, y);
        return intPosition;
    }

    public static IntPosition GetIntPositionFromVector2(Vector2 vector)
    {
        // Truncation toward zero turns (2.8, -1.2) into (2, -1), not (2, -2).
        IntPosition intPosition = new IntPosition((int)(vector.x), (int)(vector.y));
        return intPosition;
    }

    public static IntPosition GetIntPositionFromKey(string key)
    {
        IntPosition intPosition = new IntPosition(key);
        return intPosition;
    }

    public static Vector2 GetVectorFromKey(string key)
    {
        Vector2 vector = new Vector2();
        string[] split = key.Split("_".ToCharArray());
        // The split rules match SetKeyPos, but the parts are read as floats using the current
        // culture.
        vector.x = float.Parse(split[0]);
        vector.y = float.Parse(split[1]);
        return vector;
    }

    public static int GetXPositionFromKey(string key)
    {
        string[] split = key.Split("_".ToCharArray());
        return int.Parse(split[0]);
    }

    public static int GetYPositionFromKey(string key)
    {
        string[] split = key.Split("_".ToCharArray());
        return int.Parse(split[1]);
    }

    public static string GetKeyFromPosition(int xPosition, int yPosition)
    {
        return xPosition + "_" + yPosition;
    }

    /// <summary>
    /// Each read builds a new instance, so changing the result does not affect later reads.
    /// </summary>
    public static IntPosition one
    {
        get
        {
            return IntPosition.GetIntPositionFromPosition(1, 1);
        }
    }

    public static IntPosition zero
    {
        get
        {
            return IntPosition.GetIntPositionFromPosition(0, 0);
        }
    }

    /// <summary>
    /// Both axes flip. None or any other value logs an error and returns Direction.None.
    /// </summary>
    public static Direction GetOppositeDirection(Direction direction)
    {
        switch (direction)
        {
            case Direction.TopRight:
                return Direction.BottomLeft;
            case Direction.Top:
                return Direction.Bottom;
            case Direction.LeftTop:
                return Direction.RightBottom;
            case Direction.Right:
                return Direction.Left;
            case Direction.Left:
                return Direction.Right;
            case Direction.RightBottom:
                return Direction.LeftTop;
            case Direction.Bottom:
                return Direction.Top;
            case Direction.BottomLeft:
                return Direction.TopRight;
            default:
                Debug.LogError("[GetOppositeDirection] Get Key not processed for direction " + direction);
                return Direction.None;
        }
    }

    /// <summary>
    /// These unit offsets match GetKeyFromDirection with value 1. The diagonals are not normalised:
    /// TopRight is (1, 1), of length about 1.41.
    /// </summary>
    public static Vector2 GetVectorDirection(Direction direction)
    {
        switch (direction)
        {
            case Direction.TopRight:
                return Vector2.one;
            case Direction.Top:
                return Vector2.up;
            case Direction.LeftTop:
                return new Vector2(-1, 1);
            case Direction.Right:
                return Vector2.right;
            case Direction.Left:
                return Vector2.left;
            case Direction.RightBottom:
                return new Vector2(1, -1);
            case Direction.Bottom:
                return Vector2.down;
            case Direction.BottomLeft:
                return -Vector2.one;
            default:
                Debug.LogError("[GetVectorDirection] Get Key not processed for direction " + direction);
                return Vector2.zero;
        }
    }
}
