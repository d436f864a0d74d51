/*
 * An animator state behaviour: while a state named Wait is active, the object's LayoutElement
 * ignores layout. On exit it restores the layout and fires OnExitState once.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideSliderBehaviour : StateMachineBehaviour
{
	public OnUpdateStateEvent OnExitState;
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if(stateInfo.IsName("Wait")) {
			LayoutElement layoutElement = animator.gameObject.GetComponent<LayoutElement>();
			if(layoutElement != null) {
				layoutElement.ignoreLayout = true;
			}
		}
    }
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if(stateInfo.IsName("Wait")) {
			LayoutElement layoutElement = animator.gameObject.GetComponent<LayoutElement>();
			if(layoutElement != null) {
				layoutElement.ignoreLayout = false;
			}
			if(OnExitState != null) {
				// The handler is cleared before it runs, so each assignment fires only once and
				// the handler may assign a new one.
				OnUpdateStateEvent onExitState = OnExitState;
				OnExitState = null;
				
				onExitState();
			}
		}
    }
}
