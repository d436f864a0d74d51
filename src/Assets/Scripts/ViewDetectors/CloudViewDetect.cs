/*
 * Hides or fades the child sprites of a cloud by its distance to the nearer of two player objects
 * found by name. At init, each child gets a random sprite from cloudPossible. Each frame, the
 * sprites are disabled within distanceToTransparency, fade in linearly beyond it, and are fully
 * opaque from distanceToFullOpacity.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudViewDetect : MonoBehaviour {

	private List<SpriteRenderer> listchildToEnable = new List<SpriteRenderer> ();

	public List<Sprite> cloudPossible;

	private GameObject player1GO;
	private GameObject player2GO;

	public float distanceToFullOpacity = 10.0f;
	public float distanceToTransparency = 5.0f;

	private bool previousIsEnable = true;
	private bool isEnable = true;

	void Start () {
		InitDetectView ();
	}

	public void InitDetectView(){
		player1GO = GameObject.Find ("Character_Main");
		player2GO = GameObject.Find ("Character_MainJ2");

		//Childrens
		foreach (SpriteRenderer children in gameObject.GetComponentsInChildren<SpriteRenderer>(true)){
			listchildToEnable.Add (children);
			// cloudPossible must hold at least one sprite for this index to be valid.
			int randSprite = RandomToolUtil.GenBetweenTwoValueIntExclude(0,cloudPossible.Count);
			children.sprite = cloudPossible[randSprite];
		}
	}

	// Update is called once per frame
	void Update () {
		// Does nothing when "Character_Main" was not found. The second player is optional, and the
		// smaller distance wins.
		if (player1GO != null) {
			previousIsEnable = isEnable;
			float distance = Vector2.Distance (gameObject.transform.position, player1GO.transform.position);
			if (player2GO != null) {
				float distancePlayer2 = Vector2.Distance (gameObject.transform.position, player2GO.transform.position);
				if (distancePlayer2 < distance) {
					distance = distancePlayer2;
				}
			}

			float opacity = 0f;
			if (distance <= distanceToTransparency) {
				isEnable = false;
			} else {
				isEnable = true;
				if (distance >= distanceToFullOpacity) {
					opacity = 1;
				} else {
					// For example, with bounds 5 and 10, a distance of 7.5 gives an opacity of
					// 0.5.
					opacity = (distance - distanceToTransparency) / (distanceToFullOpacity - distanceToTransparency);
				}
			}

			if (isEnable) {
				SetOpacity (opacity);
				EnableComponents (true);
			} else {
				EnableComponents (false);
			}
		}
	}

	//OPACITY CHILDREN
	private void SetOpacity(float opacity){
		foreach (SpriteRenderer children in listchildToEnable) {
			Color tmp = children.color;
			tmp.a = opacity;
			children.color = tmp;
		}
	}

	//ENABLE CHILDREN COMPONENT
	public void EnableComponents(bool enable){
		foreach (SpriteRenderer children in listchildToEnable) {
			children.enabled = enable;
		}
	}
    
}
