/*
 * Holds gamepad focus on the UI: each frame it remembers the current selection and, when the
 * selection becomes empty, restores the last one, starting from the event system's first selected
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputGamePadForce : MonoBehaviour
{
	private GameObject					lastSelected;
	
	void Start() {
		lastSelected = EventSystem.current.firstSelectedGameObject;
	}
	
	void Update() {
		if(EventSystem.current.currentSelectedGameObject != null) {
			lastSelected = EventSystem.current.currentSelectedGameObject;
		}
		
		if(EventSystem.current.currentSelectedGameObject == null && lastSelected != null) {
			EventSystem.current.SetSelectedGameObject(lastSelected);
		}
		
		EventSystem.current.SetSelectedGameObject(EventSystem.current.currentSelectedGameObject);
	}
}
