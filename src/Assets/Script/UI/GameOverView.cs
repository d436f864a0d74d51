/*
 * Runs the end-of-run popup, which shows either a game-over panel or a dying panel with dead
 * player portraits, a life count and a continue option. InitView must run first to find child
 * objects and build the button list, and SetSounds then supplies the popup audio source used by
 * later calls. EnableGameOver shows a panel with input blocked, EnableInteract unblocks it, and a
 * click blocks it again and reports through OnButtonEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class GameOverView : MonoBehaviour
{
	public delegate void OnUIEvent(GameObject sender);
	
	private List<Button>				listButtons = new List<Button>();
	private InputGamePadForce			inputGamePadForce;
	private CanvasGroup					canvasContainer;
	/// <summary>
	/// Invoked by OnClickButton without a null check, so it must be assigned before any click.
	/// </summary>
	public OnGameEvent					OnButtonEvent;
	private bool						isDying;
	private GameObject					uiGameOver;
	private GameObject					uiGameOverMenuButton;
	private GameObject					uiMainMenuButton;
	private GameObject					uiDying;
	private GameObject					uiDyingMenuButton;
	private GameObject					uiContinueButton;
	private GameObject					uiDeadImageContainer;
	private Sprite						spriteP1Rebirth;
	private Sprite						spriteP2Rebirth;
	
	private SoundManager				soundManager;
	/// <summary>
	/// Set only by SetSounds and null until then.
	/// </summary>
	AudioSourceContainer				popupSource;
	
	/// <summary>
	/// Briefly activates the object while finding children and wiring Continue and both MainMenu
	/// buttons to OnClickButton. It then hides everything with input blocked. The button list is
	/// replaced on each call.
	/// </summary>
	public void InitView() {
		listButtons = new List<Button>();
		gameObject.SetActive(true);
		inputGamePadForce = GetComponent<InputGamePadForce>();
		canvasContainer = GetComponent<CanvasGroup>();
		uiGameOver = HelperGO.GetGOByNameRecursivlyFromParent("GameOver", this.gameObject);
		uiMainMenuButton = HelperUI.InitButton(uiGameOver, UIButtonEvent.MainMenu, OnClickButton, ref listButtons);
		
		
		uiDying = HelperGO.GetGOByNameRecursivlyFromParent("Die", this.gameObject);
		uiDeadImageContainer = HelperGO.GetGOByNameRecursivlyFromParent("DeadContainer", uiDying);
		uiContinueButton = HelperUI.InitButton(uiDying, UIButtonEvent.Continue, OnClickButton, ref listButtons);
		HelperUI.InitButton(uiDying, UIButtonEvent.MainMenu, OnClickButton, ref listButtons);
		
		inputGamePadForce.enabled = false;
		canvasContainer.interactable = false;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The panel is chosen only when enabling. Input is blocked either way, and only EnableInteract
	/// unblocks it.
	/// </summary>
	public void EnableGameOver(bool enable, bool isDying) {
		EnableButtons(enable);
		gameObject.SetActive(enable);
		if(enable) {
			this.isDying = isDying;
			if(isDying) {
				uiDying.SetActive(true);
				uiGameOver.SetActive(false);
			}
			else {
				uiDying.SetActive(false);
				uiGameOver.SetActive(true);
			}
		}
		
		inputGamePadForce.enabled = false;
		canvasContainer.interactable = false;
	}
	
	/// <summary>
	/// Loads dead and rebirth sprites from Resources by skin name. A null or empty skinP2 hides the
	/// second portrait, which SetRebirthPlayer then leaves alone.
	/// </summary>
	public void SetDeadPlayer(string skinP1, string skinP2) {
		Sprite sprite = Resources.Load<Sprite>("Character/Dead/" + skinP1);
		spriteP1Rebirth = Resources.Load<Sprite>("Character/Rebirth/" + skinP1);
		GameObject uiDeadImage = HelperGO.GetGOByNameRecursivlyFromParent("P1", uiDeadImageContainer);
		uiDeadImage.GetComponent<Image>().sprite = sprite;
		
		GameObject uiDeadImage2 = HelperGO.GetGOByNameRecursivlyFromParent("P2", uiDeadImageContainer);
		if(!string.IsNullOrEmpty(skinP2)) {
			uiDeadImage2.SetActive(true);
			sprite = Resources.Load<Sprite>("Character/Dead/" + skinP2);
			uiDeadImage2.GetComponent<Image>().sprite = sprite;
			spriteP2Rebirth = Resources.Load<Sprite>("Character/Rebirth/" + skinP2);
		}
		else {
			uiDeadImage2.SetActive(false);
		}
	}
	
	/// <summary>
	/// Uses the rebirth sprites loaded by SetDeadPlayer, so that call must come first.
	/// </summary>
	private void SetRebirthPlayer() {
		popupSource.PlayAudioSource("rebirth", true, 1);
		GameObject uiDeadImage = HelperGO.GetGOByNameRecursivlyFromParent("P1", uiDeadImageContainer);
		uiDeadImage.GetComponent<Image>().sprite = spriteP1Rebirth;
		GameObject uiDeadImage2 = HelperGO.GetGOByNameRecursivlyFromParent("P2", uiDeadImageContainer);
		if(uiDeadImage2.activeSelf) {
			uiDeadImage2.GetComponent<Image>().sprite = spriteP2Rebirth;
		}
	}
	
	public void EnableInteract() {
		inputGamePadForce.enabled = true;
		canvasContainer.interactable = true;
		if(isDying) {
			EventSystem.current.SetSelectedGameObject(uiContinueButton);
		}
		else {
			EventSystem.current.SetSelectedGameObject(uiMainMenuButton);
			popupSource.PlayAudioSource("game_over", true, 1);
		}
	}
	
	/// <summary>
	/// Writes the count into Background/Text under the dying panel, so 2 shows "2"; the sound
	/// requires SetSounds first.
	/// </summary>
	public void SetNbrLife(int nbrLife, bool playSound = false) {
		GameObject uiDeadContainerBg = HelperGO.GetGOByNameRecursivlyFromParent("Background", uiDying);
		GameObject uiDeadContainerText = HelperGO.GetGOByNameRecursivlyFromParent("Text", uiDeadContainerBg);
		uiDeadContainerText.GetComponent<Text>().text = "" + nbrLife;
		if(playSound) {
			popupSource.PlayAudioSource("life_loose", true, 1);
		}
	}
	
	/// <summary>
	/// Clears the selection and blocks input before handling, so no further button can fire
	/// meanwhile.
	/// </summary>
	public void OnClickButton(UIButtonEvent sender) {
		EventSystem.current.SetSelectedGameObject(null);
		canvasContainer.interactable = false;
		inputGamePadForce.enabled = false;
		switch(sender) {
		case UIButtonEvent.Continue:
			SetRebirthPlayer();
			// Continue shows rebirth portraits and reports Restart rather than Continue.
			this.OnButtonEvent(GameEvent.UIEvent, UIButtonEvent.Restart);
			break;
		case UIButtonEvent.MainMenu:
			// The flag is true from the game-over panel and false from the dying panel.
			this.OnButtonEvent(GameEvent.UIEvent, sender, !isDying);
			break;
		}
	}
	
	/// <summary>
	/// Must follow InitView, since only buttons already in the list get Submit and Select sounds.
	/// </summary>
	public void SetSounds(SoundManager soundManager) {
		this.soundManager = soundManager;
		
		foreach(Button iButton in listButtons) {
			HelperUI.ConnectSound(iButton, soundManager, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);
			HelperUI.ConnectSound(iButton, soundManager, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
		}
		popupSource = soundManager.GetUIButtonSouce(SoundManager.TypeSound.UIPopUp).GetComponent<AudioSourceContainer>();
	}
	
	public void EnableButtons(bool enable) {
		foreach(Button iButton in listButtons) {
			iButton.gameObject.SetActive(enable);
		}
	}
}
