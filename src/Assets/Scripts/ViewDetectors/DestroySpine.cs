/*
 * Plays a one-shot animation, "die" by default, and destroys the GameObject when it ends, or
 * destroys it at once when SpineManager.SetAnimation reports the animation missing.
 */
using UnityEngine;

public class DestroySpine : MonoBehaviour {

	public DestroySpine(){

	}

	public void InitDestroy(string nameAnimation = "die"){
		bool isAnimPresent = SpineManager.SetAnimation (gameObject, nameAnimation, false, EndEventDestroy);
		if (!isAnimPresent) {
			GameObject.Destroy (gameObject);
		}
	}

	private void EndEventDestroy(Spine.AnimationState state, int trackIndex) {
		GameObject.Destroy (gameObject);
	}

}
