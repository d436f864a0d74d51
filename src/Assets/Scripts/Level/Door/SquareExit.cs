/*
 * Trigger zone on an exit door that reports each player's arrival and departure to two per-player
 * delegates, passing the door's GameObject. The last object seen for each tag is cached, so
 * repeated enter callbacks from the same object raise the enter command only once, and
 * CanDisableInteraction reads those caches. CleanInteractPlayer turns the collider off and raises
 * leave commands for any player still cached; RemoveObject does that and then drops both
 * delegates.
 */
using UnityEngine;

public class SquareExit : MonoBehaviour {

    //Player One
    public OnUpdatePlayerStateEvent OnUpdatePlayerState;

    //Player Two
    public OnUpdatePlayerStateEvent OnUpdatePlayer2State;

    /// <summary>
    /// Last object tagged "Player" (and below, "Player2") that entered; null once it has left or
    /// been cleared.
    /// </summary>
    private GameObject player1Finded;
    private GameObject player2Finded;

    /// <summary>
    /// Handlers are added with +=, so earlier subscribers stay; a null playerEvent2 leaves the
    /// second delegate as it was.
    /// </summary>
    public void InitSquareExit(OnUpdatePlayerStateEvent playerEvent, OnUpdatePlayerStateEvent playerEvent2 = null)
    {
        OnUpdatePlayerState += playerEvent;
        OnUpdatePlayer2State += playerEvent2;
    }

    /// <summary>
    /// Replaces rather than adds to one delegate: a true isPlayerOne sets the second-player
    /// delegate, false sets the first-player one.
    /// </summary>
    public void SetPlayerEvent(bool isPlayerOne, OnUpdatePlayerStateEvent playerEvent) {
        if (isPlayerOne) {
            OnUpdatePlayer2State = playerEvent;
        } else {
            OnUpdatePlayerState = playerEvent;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Comparing with the cached object skips a second enter from the same object, so the
        // handler is not told twice.
        if (player1Finded != other.gameObject && other.gameObject.tag == "Player")
        {
            player1Finded = other.gameObject;

            if (OnUpdatePlayerState != null)
                OnUpdatePlayerState(CmdPlayer.OnEnterExitDoor, gameObject);
        }
        if (player2Finded != other.gameObject && other.gameObject.tag == "Player2")
        {
            player2Finded = other.gameObject;

            if (OnUpdatePlayer2State != null)
                OnUpdatePlayer2State(CmdPlayer.OnEnterExitDoor, gameObject);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player" && player1Finded != null)
        {
            player1Finded = null;
            if (OnUpdatePlayerState != null)
                OnUpdatePlayerState(CmdPlayer.OnLeaveExitDoor, gameObject);
        } else if (other.gameObject.tag == "Player2")
        {
            player2Finded = null;

            if (OnUpdatePlayer2State != null)
                OnUpdatePlayer2State(CmdPlayer.OnLeaveExitDoor, gameObject);
        }
    }

    /// <summary>
    /// Reads the opposite player's cache: for isPlayerOne it is true when no Player2 object is
    /// cached, and for false when no Player object is cached.
    /// </summary>
    public bool CanDisableInteraction(bool isPlayerOne) {
        return isPlayerOne ? player2Finded == null: player1Finded == null;
    }

    /// <summary>
    /// Clears both caches without raising leave commands or touching the collider.
    /// </summary>
    public void ClearSquareExit() {
        player1Finded = null;
        player2Finded = null;
    }

    public void CleanInteractPlayer()
    {
        // The collider is switched off before the leave commands are raised.
        EnableInteraction(false);

        if (player1Finded != null)
        {
            player1Finded = null;
            if (OnUpdatePlayerState != null)
                OnUpdatePlayerState(CmdPlayer.OnLeaveExitDoor, gameObject);
        }
        if (player2Finded != null)
        {
            player2Finded = null;

            if (OnUpdatePlayer2State != null)
                OnUpdatePlayer2State(CmdPlayer.OnLeaveExitDoor, gameObject);
        }
    }

    public void EnableInteraction(bool enable)
    {
        // Does nothing if this GameObject has no 2D collider.
        Collider2D colliderSquareExit = GetComponent<Collider2D>();
        if (colliderSquareExit != null)
        {
            colliderSquareExit.enabled = enable;
        }
    }

    public void RemoveObject()
    {
        // Pending leave commands are raised before the handlers are dropped, so listeners still
        // receive them.
        CleanInteractPlayer();
        OnUpdatePlayerState = null;
        OnUpdatePlayer2State = null;
    }
}
