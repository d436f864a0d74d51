/*
 * Base class for menu screens. On Start it creates menu input actions bound to the first attached
 * input device, rebinds them whenever a device attaches, and initializes the SoundManager found
 * under a "RootSound" object beneath the parent. LoadLoadIngUI runs a coroutine that finds the
 * loading screen, loading its scene additively if needed. The coroutine then clears the global
 * start flag, routes the Loading component's events to EventLoading and fades the screen out.
 * Subclasses react through OnNoDisplayLoading and OnFullDisplayLoading.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using InControl;
using DarkTonic.MasterAudio;


public class UIMenuBase:MonoBehaviour {

  protected GlobalManager globalManager;

  GameObject uiRoot;

  GameObject UILoadingRoot;
  protected Loading uiLoadingComponent;

  protected MenuPlayerActions menuPlayerActions;
  protected SoundManager soundManager;

  // Use this for initialization
  public virtual void Start(){
    menuPlayerActions = new MenuPlayerActions(true);
    UpdateDevice();
    InputManager.OnDeviceAttached += DeviceAttached;
    // uiRoot must be set before InitSound, because the "RootSound" search runs beneath it.
    uiRoot = transform.parent.gameObject;
    InitSound();
  }

  void InitSound()
  {
    GameObject RootSound = HelperGO.GetGOByNameRecursivlyFromParent("RootSound", uiRoot, false);
    soundManager = RootSound.GetComponent<SoundManager>();
    soundManager.InitSoundManager();
  }

  void DeviceAttached(InputDevice device)
  {
    UpdateDevice();
  }

  void UpdateDevice()
  {
    // With no device attached, the actions keep their default device until DeviceAttached fires.
    if (InputManager.Devices.Count > 0)
    {
      menuPlayerActions.Device = InputManager.Devices[0];
    }
  }

  protected void LoadLoadIngUI()
  {
    // The coroutine is started by name, so this string must match the method name exactly.
    StartCoroutine("LoadLoadingUI");
  }

  protected virtual IEnumerator LoadLoadingUI()
  {
    UILoadingRoot = GameObject.Find("UIRootLoading");
    if(UILoadingRoot == null)
    {
      AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("UILoading", UnityEngine.SceneManagement.LoadSceneMode.Additive);
      yield return op;
      // The root is looked up again because it exists only once the additive scene load has
      // finished.
      UILoadingRoot = GameObject.Find("UIRootLoading");
    }
    if(UILoadingRoot!= null)
      uiLoadingComponent = UILoadingRoot.GetComponentInChildren<Loading>();

    globalManager = Singleton<GlobalManager>.Instance;
    globalManager.startGame = false;
    uiLoadingComponent.InitLoading();
    // Plain assignment replaces any handler set earlier instead of adding to it.
    uiLoadingComponent.OnLoading = EventLoading;
    uiLoadingComponent.FadeOut(1);
   }

   public virtual void EventLoading(LoadingEvent cmd, params object[] args)
   {
     switch (cmd)
     {
       case LoadingEvent.NoDisplay:
         OnNoDisplayLoading();
         break;
       case LoadingEvent.FullDisplay:
         OnFullDisplayLoading();
         break;
     }

   }

   protected virtual void OnNoDisplayLoading()
   {
   }

  protected virtual void OnFullDisplayLoading()
   {}

}
