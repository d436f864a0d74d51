/*
 * Trigger zone that, once armed with a player's tag, reports the first matching entry as
 * CmdPlayer.OnLeaveExitDoor and then turns itself off.
 */
using UnityEngine;
using DG.Tweening;

public class SquareDoorLeaveZone : MonoBehaviour {
	public OnUpdatePlayerStateEvent OnUpdatePlayerState;
	public OnUpdatePlayerStateEvent OnUpdatePlayerState2;
	
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	public void InitSquareExit(OnUpdatePlayerStateEvent playerEvent, string tagPlayer){
		// The zone's own tag becomes the match filter. Because of +=, repeated calls add the
		// handler again.
		tag = tagPlayer;
		OnUpdatePlayerState += playerEvent;
		gameObject.SetActive (false);
	}

	void OnTriggerEnter2D(Collider2D other) {

		if (other.gameObject.tag == tag) {
			if (OnUpdatePlayerState != null) {
				OnUpdatePlayerState (CmdPlayer.OnLeaveExitDoor, gameObject);
			}

			gameObject.SetActive (false);
		}
	}
}
