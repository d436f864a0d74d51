/*
 * Drives an AudioSource's volume each frame from the distance to the nearer of two players. Volume
 * is full within 2 units, falls linearly to 0 at 6 units and is silent beyond. InitDetectView sets
 * the starting volume, which Update then overrides once player1 is set.
 */
using UnityEngine;

public class SoundViewDetect : MonoBehaviour {

	public const float LIMIT_TO_CUT_SOUND = 6f;
	public const float LIMIT_TO_START_DECREASE_SOUND = 2f;
	/// <summary>
	/// Equals LIMIT_TO_CUT_SOUND minus LIMIT_TO_START_DECREASE_SOUND, so the ratio runs from 1 down
	/// to 0 across the fade zone.
	/// </summary>
	public const float DISTANCE_WHERE_DECREASE = 4f;

	private AudioSource audioSource;

	private GameObject player1GO;
	private GameObject player2GO;

	public void InitDetectView(float volume, GameObject player1, GameObject player2){
		audioSource = gameObject.GetComponent<AudioSource> ();
		if (audioSource != null) {
			player1GO = player1;
			player2GO = player2;
			audioSource.volume = volume;
		}
	}

	// Update is called once per frame
	void Update () {
		if (audioSource != null) {
			if (player1GO != null) {
				this.audioSource.volume = GetVolumeFromDistance (gameObject, player1GO, player2GO);
			}
		}
	}

	public static float GetDistanceBetween(GameObject testedGo, GameObject target){
		return Vector2.Distance (target.transform.position, testedGo.transform.position);
	}

	public static float GetVolumeFromDistance(GameObject originGo, GameObject player1GO, GameObject player2GO){
		float distance = 0f;
		float distancePlayer2 = 0f;
		distance = GetDistanceBetween (player1GO, originGo);
		if (player2GO != null) {
			distancePlayer2 = GetDistanceBetween (player2GO, originGo);
			if (distancePlayer2 < distance) {
				distance = distancePlayer2;
			}
		}

		if (distance <= LIMIT_TO_START_DECREASE_SOUND) {
			return 1;
		} else if ((distance > LIMIT_TO_START_DECREASE_SOUND) && (distance <= LIMIT_TO_CUT_SOUND)) {
			// For example, a distance of 4 gives (6 - 4) / 4 = 0.5.
			float ratio = (LIMIT_TO_CUT_SOUND-distance);
			ratio /= DISTANCE_WHERE_DECREASE;
			return ratio;
		}

		return 0;
	}

}
