/*
 * Portal trigger that tells each player's handler when that player enters and leaves, passing
 * indexFloor on entry and indexFloor + 1 on exit. Per-player flag pairs make each recorded enter
 * followed by at most one leave. An enter only counts when a handler is set, so a player who
 * enters before any handler is attached produces no leave either. OnUpdatePortalEntity and the
 * empty Start and Update take no part in this flow.
 */
using UnityEngine;

public class SquareExitPortal : MonoBehaviour
{
    public OnUpdatePlayerStateEvent OnPlayerSate;
    public OnUpdatePlayerStateEvent OnPlayer2Sate;
    public OnStateEvent OnUpdatePortalEntity;

    public int indexFloor;

    bool onEntered;
    bool notExit;

    bool onEntered2;
    bool notExit2;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (!onEntered)
            {
                if (OnPlayerSate != null)
                {
                    // Flags are set only when a handler exists; without one the enter is ignored
                    // and can be raised again later.
                    onEntered = true;
                    notExit = true;
                    OnPlayerSate(CmdPlayer.OnEnterPortalDoor, indexFloor);
                }
            }
        }
        else if (other.gameObject.tag == "Player2")
        {
            if (!onEntered2)
            {
                if (OnPlayer2Sate != null)
                {
                    onEntered2 = true;
                    notExit2 = true;
                    OnPlayer2Sate(CmdPlayer.OnEnterPortalDoor, indexFloor);
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            // All three conditions must hold, so a leave with no matching recorded enter sends
            // nothing.
            if (OnPlayerSate != null
                && onEntered
                && notExit)
            {
                notExit = false;
                onEntered = false;
                // Sends the next floor index: with indexFloor 2 the enter sends 2 and this leave
                // sends 3.
                OnPlayerSate(CmdPlayer.OnLeavePortalDoor, indexFloor + 1);
            }
        }
        else if (other.gameObject.tag == "Player2")
        {
            if (OnPlayer2Sate != null
                && onEntered2
                && notExit2)
            {
                notExit2 = false;
                onEntered2 = false;
                OnPlayer2Sate(CmdPlayer.OnLeavePortalDoor, indexFloor + 1);
            }
        }
    }
}
