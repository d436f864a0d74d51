using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the platform back and forth along a path of grid cells, one cell per step, pausing at each
/// end. World offsets between steps equal the cell differences, so one cell is one world unit.
/// </summary>
public class MovePlatform : MonoBehaviour {

	public const float THRESHOLD_TO_ADD = 0.01f;
	private const float NBR_POSITION_MOVE_MAX = 10; // ne peux pas aller au delà de ce nombre de case
	private List<IntPosition> listTrajectory;
	private int startIndex;
	private int previousCurrentIndex;
	private int currentIndex;
	private int currentdir = 1;
	private OnUpdateStateEvent OnUpdateMove;
	private Vector3 previousPosToReach = Vector3.zero;
	private Vector3 posToReach = Vector3.zero;
	private float speed = 1f;
	private float currentLerp;
	public float timeBeforeStartMove = 2f;
	private float currentTimeBeforeStartMove;

	/// Gizmos
	private Vector3 origin = Vector3.zero;


    #region SETTERS GETTERS
    /// <summary>
    /// Renvoie le startIndex
    /// </summary>
    /// <returns>int > startIndex.</returns>
    private int GetStartIndex() {
		return startIndex;
	}
	/// <summary>
	/// Renvoie la liste des points qui forment le trajet de la platform
	/// </summary>
	/// <returns>liste des points du trajet.</returns>
	private List<IntPosition> GetTrajectory() {
		return listTrajectory;
	}

	/// <summary>
	/// Retourne la dernière position du trajet de la Platform
	/// </summary>
	/// <returns>The last position.</returns>
	public IntPosition GetLastPosition() {
		// Throws if the path is empty, so it is only valid once at least one point has been added.
		return listTrajectory[listTrajectory.Count - 1];
	}

    /// <summary>
    /// Retourne si la platform a besoin d'être inversé dans le sens opposé du joueur, donc rotation de script à 180...
    /// </summary>
    /// <returns></returns>
    public bool NeedReverse() {
        // More than 10 points counts as needing reverse; exactly 10 does not.
        return listTrajectory.Count > NBR_POSITION_MOVE_MAX;
    }

	/// <summary>
	/// Sets the start index depuis IntPosition.
	/// </summary>
	/// <param name="position">Position.</param>
	public void SetStartIndexFromIntPosition(IntPosition position) {
		// Matches on x and y only, and the first matching point wins.
		int index = listTrajectory.FindIndex(delegate (IntPosition point) {
            return point.xPosition == position.xPosition && point.yPosition == position.yPosition;
        });
		SetStartIndex(index, 1, true);
	}


	/// <summary>
	/// Permet de placer la platform au centre en fonction de la trajectory
	/// </summary>
	public void SetStartIndexToCenter() {
        // This is the middle point, rounded down: 5 points give index 2, and 4 points also give
        // index 2.
        int startIndexToCenter = listTrajectory.Count / 2;
        if (previousCurrentIndex != startIndexToCenter) {
            Vector3 newPreviousPosToReach = Vector3.zero;
            // Shifts the platform by the cell difference between the middle point and the current
            // point, measured from the last target. For example, going from cell (3,1) to (5,1)
            // moves it two units right.
            newPreviousPosToReach.x = previousPosToReach.x + (listTrajectory[startIndexToCenter].xPosition - listTrajectory[previousCurrentIndex].xPosition);
            newPreviousPosToReach.y = previousPosToReach.y + (listTrajectory[startIndexToCenter].yPosition - listTrajectory[previousCurrentIndex].yPosition);
            Vector3 newPos = transform.position;
            newPos.x = newPreviousPosToReach.x;
            newPos.y = newPreviousPosToReach.y;
            transform.position = newPos;
        }
        // Origin stays where the requested start cell placed it, so the blue gizmo marks that
        // cell, not the centre.
        SetStartIndex(startIndexToCenter, 1, false);
    }

    /// <summary>
    /// Permet de changer le point de départ du mouvement
    /// </summary>
    /// <param name="startIndex">index de la trajectory.</param>
    public void SetStartIndex(int startIndex, int dir = 1, bool changeOrigin = true) {
		this.startIndex = startIndex;
		this.previousCurrentIndex = currentIndex = startIndex;
		// The current position becomes the reference that all later cell offsets are added to;
		// SetPositionToReach copies it into previousPosToReach.
		posToReach.x = transform.position.x;
		posToReach.y = transform.position.y;
		if(changeOrigin) {
			origin = this.transform.position;
		}
        // Picks the neighbour in direction dir right away and starts moving toward it with no
        // initial wait.
        SetPositionToReach(dir);
	}

    #endregion

    // Update is called once per frame
    void Update () {
        if (OnUpdateMove != null) {
			OnUpdateMove();
		}
    }

    void UpdateWaitToStartMove() {
        // After a turnaround, waits timeBeforeStartMove seconds before handing over to UpdateMove;
        // currentLerp stays 0 meanwhile.
        if (currentTimeBeforeStartMove < timeBeforeStartMove) {
            currentTimeBeforeStartMove += Time.deltaTime;
        } else {
            OnUpdateMove = UpdateMove;
        }
    }

    /// <summary>
    /// Met à jour le mouvement du trajet lorsque la platform doit se déplacer
    /// </summary>
    void UpdateMove() {
        // With speed 1, each one-cell step takes about one second regardless of frame rate.
        if (currentLerp <= 1) {
            transform.position = Vector3.Lerp(previousPosToReach, posToReach, currentLerp);
            currentLerp += Time.deltaTime * speed;
        } else {
            // The last lerp frame can stop short of 1, so the position is snapped onto the target
            // before the next step is chosen.
            Vector3 newPos = transform.position;
            if (transform.position.x != posToReach.x) {
                newPos.x = posToReach.x;
            }
            if (transform.position.y != posToReach.y) {
                newPos.y = posToReach.y;
            }
            transform.position = newPos;
            // Cleared first, because SetPositionToReach either assigns a new handler or leaves it
            // null when there is no neighbour.
            OnUpdateMove = null;
            SetPositionToReach(currentdir);
        }
    }

    /// <summary>
    /// Met en place le mouvement en fonction de la position recherché.
    /// </summary>
    /// <param name="dir">sens dans lequel la platform va se déplacer.</param>
    void SetPositionToReach(int dir) {
        bool waitToStartMove = false;
        // Ping-pong rule: advance in dir while a neighbour exists; at either end, turn around,
        // step back and wait first. A one-point path has no neighbour, so movement stops and an
        // error is logged.
        previousCurrentIndex = currentIndex;
        previousPosToReach.x = posToReach.x;
        previousPosToReach.y = posToReach.y;
        currentdir = dir;
        if (dir > 0) {
            if (listTrajectory.Count > currentIndex + 1) {
                currentIndex += 1;
            } else if (currentIndex - 1 >= 0) {
                currentIndex -= 1;
                currentdir = -dir;
                waitToStartMove = true;
            }
        } else {
            if (currentIndex - 1 >= 0) {
                currentIndex -= 1;
            } else if (listTrajectory.Count > currentIndex + 1) {
                currentIndex += 1;
                currentdir = -dir;
                waitToStartMove = true;
            }
        }
        if (previousCurrentIndex != currentIndex) {
            currentLerp = 0;
            if (waitToStartMove) {
                currentTimeBeforeStartMove = 0;
                OnUpdateMove = UpdateWaitToStartMove;
            } else {
                OnUpdateMove = UpdateMove;
            }
            // The new target is the previous target plus the cell difference. For example, going
            // from cell (2,0) to (3,1) adds one unit on both x and y.
            posToReach.x = previousPosToReach.x + (listTrajectory[currentIndex].xPosition - listTrajectory[previousCurrentIndex].xPosition);
            posToReach.y = previousPosToReach.y + (listTrajectory[currentIndex].yPosition - listTrajectory[previousCurrentIndex].yPosition);
        } else {
            OnUpdateMove = null;
            Debug.LogError("[SetPositionToReach] ");
        }
    }

    /// <summary>
    /// Créer une trajectoire cohérente pour la platform
    /// </summary>
    /// <param name="list"></param>
    /// <param name="position"></param>
    public void CreateTrajectory(List<LineSquareType> list, IntPosition position) {
		LineSquareType previousLine = null;
        foreach (LineSquareType line in list) {
			// Each line's crossing x is drawn at random within the x range it shares with the
			// previous line, so the path steps vertically inside that overlap.
			ParseLineMove(line, previousLine, CalculateNextCenterXPosition(previousLine, line));
			previousLine = line;
        }
		// Starts at the requested cell first so origin records it, then moves to the middle of the
		// path.
		SetStartIndexFromIntPosition(position);
		SetStartIndexToCenter();
		SquareUtil.SetBasePlatformCollider(this.gameObject, true, 1f, 1f, true, false, true, false);
		this.gameObject.layer = LayerMask.NameToLayer("MovePlatform");
	}

	/// <summary>
	/// Copy la trajectoire de la MovePlatform et l'attribue objet actuelle
	/// </summary>
	/// <param name="toCopy">MovePlatform.</param>
	public void CopyTrajectory(MovePlatform toCopy) {
        // The copy takes the same parent and local position, so both platforms start on the same
        // spot.
        this.transform.SetParent(toCopy.transform.parent);
        this.transform.localPosition = toCopy.transform.localPosition;
        // Uses a separate list, so points added to one platform later don't change the other's
        // path.
        this.listTrajectory = new List<IntPosition>(); ;
        this.listTrajectory.AddRange(toCopy.GetTrajectory());
        timeBeforeStartMove = toCopy.timeBeforeStartMove;
        // Uses the same start index but direction -1, so the copy moves opposite to the original.
        SetStartIndex(toCopy.GetStartIndex(), -1);
    }

    #region PARSE TRAJECTORY

    /// <summary>
    /// Retourne la position du centre des polygones suivant en fonctions du polygone actuel
    /// </summary>
    /// <param name="previousLine"></param>
    /// <param name="nextLine"></param>
    /// <returns></returns>
    private int CalculateNextCenterXPosition(LineSquareType previousLine, LineSquareType nextLine) {
        // This is the overlap of the two x ranges. For example, a next line spanning 2..8 and a
        // previous line spanning 4..10 give 4..8.
        int minXPosition = 0;
        int maxXPosition = 0;
        minXPosition = nextLine.startLeft.position.xPosition;
        maxXPosition = nextLine.endRight.position.xPosition;
        if (previousLine != null) {
            if (minXPosition < previousLine.startLeft.position.xPosition) {
                minXPosition = previousLine.startLeft.position.xPosition;
            }
            if (maxXPosition > previousLine.endRight.position.xPosition) {
                maxXPosition = previousLine.endRight.position.xPosition;
            }
        }
		return RandomToolUtil.GenBetweenTwoValueInt(minXPosition, maxXPosition);
    }

    /// <summary>
    /// Créer la liste des square sur lequels doit se déplacer la platform
    /// </summary>
    /// <param name="line">ligne de square.</param>
    /// <param name="startXposition">position x de départ</param>
    private void ParseLineMove(LineSquareType line, LineSquareType previousLine, int startXposition) {
        // Never changed, so every line is walked rightward first.
        bool isForward = true;
        int startLoopPos = 0;
        int endLoopPos = 0;

        if (previousLine != null) {
            IntPosition pos =  GetLastPosition();
            if (pos.xPosition <= startXposition) {
                startLoopPos = pos.xPosition;
                // The loop end is exclusive, so the +1 and -1 make the crossing x inclusive.
                endLoopPos = startXposition + 1;
                ParseLine(previousLine, true, startLoopPos, endLoopPos);
            } else if (pos.xPosition > startXposition) {
                startLoopPos = pos.xPosition;
                endLoopPos = startXposition - 1;
                ParseLine(previousLine, false, startLoopPos, endLoopPos);
            }
            startLoopPos = startXposition;
            endLoopPos = isForward ? line.endRight.position.xPosition + 1 : line.startLeft.position.xPosition - 1 ;
            ParseLine(line, isForward, startLoopPos, endLoopPos);

            if (startXposition != (isForward ? line.startLeft.position.xPosition : line.endRight.position.xPosition)) {
                startLoopPos = isForward ? line.endRight.position.xPosition : line.startLeft.position.xPosition;
                endLoopPos = isForward ? line.startLeft.position.xPosition - 1 : line.endRight.position.xPosition + 1;
                ParseLine(line, !isForward, startLoopPos, endLoopPos); ;
            }
        } else {
            // For the first line, the whole line is walked once, left end to right end.
            startLoopPos = isForward ? line.startLeft.position.xPosition : line.endRight.position.xPosition; ;
            endLoopPos = isForward ? line.endRight.position.xPosition + 1 : line.startLeft.position.xPosition - 1;
            ParseLine(line, isForward, startLoopPos, endLoopPos);
        }
    }

    /// <summary>
    /// endLoopPos is exclusive in both directions.
    /// </summary>
    private void ParseLine(LineSquareType line, bool isRightDirection, int startLoopPos, int endLoopPos) {
        if(isRightDirection) {
            for (int i = startLoopPos; i < endLoopPos; i++) {
                FindNextSquare(line, i);
            }
        } else {
            for (int i = startLoopPos; i > endLoopPos; i--) {
                FindNextSquare(line, i);
            }
        }
    }

    /// <summary>
    /// Recherche le prochain square à ajouter dans la trajectory
    /// </summary>
    /// <param name="line">ligne dans laquelle recherché le square</param>
    /// <param name="indexToFind">position du square déjà recherché</param>
    private void FindNextSquare(LineSquareType line, int indexToFind) {
        // An x with no square in the line adds no point, so gaps are crossed directly.
        SquareType nextSquare = line.lineSquares.Find(delegate(SquareType sqt) { return sqt.position.xPosition == indexToFind; });
        if (nextSquare != null) {
            AddPointTrajectory(nextSquare.position);
        }
    }

    #endregion

    /// <summary>
    /// Ajoute le point si différent du dernier
    /// </summary>
    /// <param name="pos">Position.</param>
    public int AddPointTrajectory(IntPosition pos) {
		// The list is created on first use, so CreateTrajectory works on a fresh component.
		if(this.listTrajectory == null) {
            this.listTrajectory = new List<IntPosition>();
        }
		// Only a point equal to the last one is dropped. Revisiting an earlier cell is kept, which
		// the back-and-forth walk relies on.
		if(this.listTrajectory.Count > 0) {
			if(!IntPosition.IsEquals(this.listTrajectory[this.listTrajectory.Count - 1], pos)) {
				this.listTrajectory.Add(pos);
			}
		} else {
			this.listTrajectory.Add(pos);
		}
		// Returns the index of the last point, which is the existing one when pos was dropped.
		return this.listTrajectory.Count - 1;
	}

    #region TEMPLATE

    void OnDrawGizmos()
	{
		// Yellow marks the step start, red the step target, blue the origin.
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(previousPosToReach, 0.2f);

		Gizmos.color = Color.red;
		Gizmos.DrawSphere(posToReach, 0.15f);

		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(origin, 0.1f);
	}

    #endregion


}
