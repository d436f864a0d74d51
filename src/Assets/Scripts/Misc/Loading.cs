/*
 * Drives the loading screen's fade animator. FadeIn and FadeOut set their own trigger, clear the
 * opposite bool and set the playback speed. InitLoading finds the child Animator and hooks each
 * FadeBehavior's enter callback. Entering a state named NoDisplay or FullDisplay then raises
 * OnLoading with the matching event.
 */
using UnityEngine;



public class Loading : MonoBehaviour {
  public Animator loadindAnimator;

  public OnLoadingEvent OnLoading;
  Camera OriginCamera;
  public AudioListener audioListener;

  void Start() {
    InitLoading();
  }

  public void InitLoading()
  {
    // The setup runs only while no animator is assigned, so repeated calls from Start and
    // UIMenuBase do not rewire it. An animator set in the inspector skips both the camera capture
    // and the hooks.
    if(loadindAnimator == null)
    {
      OriginCamera = GetComponent<Canvas>().worldCamera;

      loadindAnimator = GetComponentInChildren<Animator>();
      FadeBehavior[] All = loadindAnimator.GetBehaviours<FadeBehavior>();
      foreach (var item in All)
      {
        item.OnEnterState = OnEnterEndState;
      }
    }
  }



  public void SetOrderLayerCamera(int order)
  {
  }

  public void ResetCamera()
  {
    OriginCamera.gameObject.SetActive(true);
    GetComponent<Canvas>().worldCamera = OriginCamera;
  }


  // Update is called once per frame
  void Update() {
  }

  public void FadeIn(float speed = 1)
  {
    loadindAnimator.SetTrigger("FadeIn");
    loadindAnimator.SetBool("FadeOut",false);
    loadindAnimator.speed = speed;
  }

  public void FadeOut(float speed = 1)
  {
    loadindAnimator.SetTrigger("FadeOut");
    loadindAnimator.SetBool("FadeIn",false);
    loadindAnimator.speed = speed;
  }

  void OnEnterEndState(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    // Animator state names must match the LoadingEvent member names exactly for either event to
    // fire.
    if(stateInfo.IsName(LoadingEvent.NoDisplay.ToString()))
    {
      if (OnLoading != null)
          OnLoading(LoadingEvent.NoDisplay);
    }
    else if (stateInfo.IsName(LoadingEvent.FullDisplay.ToString()))
    {
      if (OnLoading != null)
        OnLoading(LoadingEvent.FullDisplay);

    }
  }

}
