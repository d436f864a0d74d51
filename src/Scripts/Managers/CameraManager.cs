/*
 * Owns the two player cameras, found by name under a root and kept in a dictionary, and passes
 * per-player calls (limits, size, parallax, masks, position, indicators) on to their
 * CameraController. RecoverCameraFromRoot must run first, because every other method indexes the
 * dictionary, which throws KeyNotFoundException for a name it has not stored. EnableShake starts
 * or stops shaking on every camera. UpdateShake, called each frame, applies the amplitude and
 * counts down a timed shake.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour {
	
	private const string CAMERA_PLAYER1 = "Main_Camera_Character";
	private const string CAMERA_PLAYER2 = "Main_Camera_Character_J2";
	private const string LAYER_PLAYER2 = "UIPlayer2";
	
	//taille de la vue en coop (ecran partage) et pendant le tutoriel
	public float orthographicSizeTwoPlayer = 6f;
	public float orthographicSizeTutorial = 4f;
	public float shakeAmplitude = 0.15f;
	
	private Dictionary<string, CameraController> cameras = new Dictionary<string, CameraController>();
	private Vector2 topRightCorner;
	
	private bool isShaking = false;
	private float shakeTime;
	
	public void RecoverCameraFromRoot(GameObject rootCamera, bool isTwoPlayer)
	{
		foreach(string cameraName in new string[] {CAMERA_PLAYER1, CAMERA_PLAYER2})
		{
			// A camera without a CameraController gets one added before InitCamera, so both
			// dictionary entries hold a usable controller.
			GameObject cameraGo = HelperGO.GetGOByNameRecursivlyFromParent(cameraName, rootCamera, true);
			CameraController controller = cameraGo.GetComponent<CameraController>();
			if(controller == null)
			{
				controller = cameraGo.AddComponent<CameraController>();
			}
			controller.InitCamera();
			cameras[cameraName] = controller;
		}
		// In solo play the player 2 camera object is kept but deactivated; SetSplitScreenCameras
		// then sets both viewports.
		cameras[CAMERA_PLAYER2].gameObject.SetActive(isTwoPlayer);
		SetSplitScreenCameras(isTwoPlayer);
	}
	
	public void InitCameraOnCharacter(PlayerManager player, string cameraName, GameObject background)
	{
		cameras[cameraName].InitOnCharacter(player, background);
	}
	
	public CameraController GetCameraByName(string cameraName)
	{
		return cameras[cameraName];
	}
	
	#region Limits
	//debut d'un niveau : taille par defaut (avant les proprietes coop ou tutoriel) et limites du niveau
	public void SetTopRightCorner(Vector2 corner)
	{
		// Stored before the loop because GetLevelLimitMax reads it. Every camera gets the whole
		// level as limits, with the lower-left bound fixed at -0.5 on both axes.
		topRightCorner = corner;
		foreach(CameraController controller in cameras.Values)
		{
			controller.ResetSize();
			controller.SetLimits(new Vector2(-0.5f, -0.5f), GetLevelLimitMax());
		}
	}
	
	//le coin donne la ligne du premier etage de challenge : le haut du niveau est juste en dessous
	private Vector2 GetLevelLimitMax()
	{
		// Example: a corner of (30, 12) gives a top-right limit of (30, 11.5).
		return new Vector2(topRightCorner.x, topRightCorner.y - 0.5f);
	}
	
	public void SetCurrentLimitsCamera(string cameraName, int indexFloorY, Vector2 limitX)
	{
		// The given horizontal range is widened by half a unit on each side, and the bottom sits
		// half a unit below the floor index; the top stays the level's. Example: limitX (3, 8) and
		// floor 6 give (2.5, 5.5) to (8.5, level top).
		cameras[cameraName].SetLimits(new Vector2(limitX.x - 0.5f, indexFloorY - 0.5f), new Vector2(limitX.y + 0.5f, GetLevelLimitMax().y));
	}
	
	public void CalculateDistanceToDisplay()
	{
		foreach(CameraController controller in cameras.Values)
		{
			controller.CalculateDistanceToDisplay();
		}
	}
	#endregion
	
	#region Properties
	public void SetTwoPlayerProperties()
	{
		foreach(CameraController controller in cameras.Values)
		{
			controller.SetSize(orthographicSizeTwoPlayer);
		}
	}
	
	public void SetTutorialPlayerProperties()
	{
		cameras[CAMERA_PLAYER1].SetSize(orthographicSizeTutorial);
	}
	
	//joueur 1 a gauche, joueur 2 a droite
	public void SetSplitScreenCameras(bool splitScreen)
	{
		// Viewport rects are normalized: player 1 takes x 0 to 0.5 in split screen and the whole
		// screen otherwise.
		cameras[CAMERA_PLAYER1].GetCamera().rect = splitScreen ? new Rect(0f, 0f, 0.5f, 1f) : new Rect(0f, 0f, 1f, 1f);
		Camera cameraPlayer2 = cameras[CAMERA_PLAYER2].GetCamera();
		// The player 2 rect is always the right half; only enabling its Camera decides whether it
		// draws.
		cameraPlayer2.rect = new Rect(0.5f, 0f, 0.5f, 1f);
		cameraPlayer2.enabled = splitScreen;
		// Recomputed for both cameras after the viewports change.
		CalculateDistanceToDisplay();
	}
	
	//le calque du joueur 2 (son fond, ses retours) vu ou non par la camera
	public void AddMaskToCamera(string cameraName)
	{
		cameras[cameraName].EnableMask(LAYER_PLAYER2, true);
	}
	
	public void RemoveMaskToCamera(string cameraName)
	{
		cameras[cameraName].EnableMask(LAYER_PLAYER2, false);
	}
	#endregion
	
	#region Parallax
	public void EnableBackgroundParallax(string cameraName, bool enable)
	{
		cameras[cameraName].EnableParallax(enable);
	}
	
	public void SetLayerParallaxBackGround(string cameraName, string layer)
	{
		cameras[cameraName].SetLayerBackGround(layer);
	}
	
	public void CopyParallaxBackroundValue(bool isPlayerOneCrossDoor)
	{
		// The camera of the player who crossed the door is the source, and its parallax values are
		// copied to the other camera.
		if(isPlayerOneCrossDoor)
		{
			cameras[CAMERA_PLAYER2].CopyParallaxValue(cameras[CAMERA_PLAYER1]);
		}
		else
		{
			cameras[CAMERA_PLAYER1].CopyParallaxValue(cameras[CAMERA_PLAYER2]);
		}
	}
	#endregion
	
	#region Position
	public void ResetCameraPosition(string cameraName, Vector3 position, bool isStartLevel, bool resetBackGround)
	{
		if(isStartLevel)
		{
			// At the start of a level the limits are reset to the whole level, as in
			// SetTopRightCorner, before the camera is moved.
			cameras[cameraName].SetLimits(new Vector2(-0.5f, -0.5f), GetLevelLimitMax());
		}
		cameras[cameraName].ResetPosition(position, resetBackGround);
	}
	
	public void UpdateCameraPosition(string cameraName)
	{
		cameras[cameraName].UpdatePosition();
	}
	
	public void UpdatecameraIndicator(string cameraName, Dictionary<TypePositionIndicator, GameObject> indicators)
	{
		cameras[cameraName].UpdateIndicator(indicators);
	}
	#endregion
	
	#region Shake
	//time < 0 : tremble jusqu'a l'arret
	public void EnableShake(bool enable, float time)
	{
		// Cameras are started only when shaking goes from off to on; a call while already shaking
		// only replaces the remaining time. A time of 0 or less is never counted down, so the
		// shake lasts until EnableShake(false).
		if(enable)
		{
			if(!isShaking)
			{
				foreach(CameraController controller in cameras.Values)
				{
					controller.StartShake();
				}
			}
			isShaking = true;
			shakeTime = time;
		}
		else if(isShaking)
		{
			isShaking = false;
			foreach(CameraController controller in cameras.Values)
			{
				controller.StopShake();
			}
		}
	}
	
	public void UpdateShake()
	{
		if(isShaking)
		{
			// With time 0.5 and frames of about 0.016 s, the shake stops after about 32 frames,
			// and that last frame applies no offset.
			if(shakeTime > 0f)
			{
				shakeTime -= Time.deltaTime;
				if(shakeTime <= 0f)
				{
					EnableShake(false, 0f);
					return;
				}
			}
			foreach(CameraController controller in cameras.Values)
			{
				// Inactive cameras, such as player 2's in solo play, are skipped.
				if(controller.gameObject.activeInHierarchy)
				{
					controller.Shake(shakeAmplitude);
				}
			}
		}
	}
	#endregion
}
