/*
 * UI helpers that wire buttons and event triggers to callbacks and drive show/hide through an
 * Animator's SHOW and HIDE parameters. They also move RectTransforms and play Spine animations on
 * SkeletonGraphic components. Buttons and Spine objects are found by name under a container
 * through HelperGO.GetGOByNameRecursivlyFromParent. The InitButton overloads pass the button's own
 * name value back to the callback, so one handler can serve many buttons. Listener methods only
 * append, so calling one twice on a button registers the handler twice; ClearListenersOnClick is
 * the only removal here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;
using Spine;
using System.Collections.Generic;

public class HelperUI
{
    public const string ANIMATOR_TRIGGER_SHOW = "SHOW";
    public const string ANIMATOR_TRIGGER_HIDE = "HIDE";

    public static void SetUIVisibility(bool enable, GameObject animatorGo)
    {
        Animator animator = animatorGo.GetComponent<Animator>();
        if(animator != null) {
            SetUIVisibility(enable, animator);
        }
    }

    public static void Connect(GameObject animatorGo, OnUpdateStateEvent eventFunction) {
        Animator animator = animatorGo.GetComponent<Animator>();
        if(animator != null) {
            StateItemBehavior stateBehavior = animator.GetBehaviour<StateItemBehavior>();
            // Assigns rather than adds the delegate, so it replaces any earlier OnExitState
            // handler on the Animator's first StateItemBehavior.
            stateBehavior.OnExitState = eventFunction;
        }

    }

    /// <summary>
    /// Showing activates the object first so the Animator can run, fires SHOW unless layer 0 is
    /// already in a transition named SHOW, and sets HIDE false. Hiding does nothing on an inactive
    /// object; otherwise it fires HIDE the same way and sets SHOW false. Nothing here deactivates
    /// the object after hiding.
    /// </summary>
    public static void SetUIVisibility(bool enable, Animator animator)
    {
        if (enable)
        {
            animator.gameObject.SetActive(true);
            if(!animator.GetAnimatorTransitionInfo(0).IsName(ANIMATOR_TRIGGER_SHOW)) {
                animator.SetTrigger(ANIMATOR_TRIGGER_SHOW);
            }
            animator.SetBool(ANIMATOR_TRIGGER_HIDE, false);
        }
        else if (animator.gameObject.activeSelf)
        {
            if(!animator.GetAnimatorTransitionInfo(0).IsName(ANIMATOR_TRIGGER_HIDE)) {
                animator.SetTrigger(ANIMATOR_TRIGGER_HIDE);
            }
            animator.SetBool(ANIMATOR_TRIGGER_SHOW, false);
        }
    }

    /// <summary>
    /// Needs an EventTrigger on the button. The source is looked up by uiType once, and nameSound
    /// is captured, so each event of eventTriggerType calls PlayAudioSourceSingle with it.
    /// </summary>
    public static void ConnectSound(Button button, SoundManager manager, SoundManager.TypeSound uiType, string nameSound, EventTriggerType eventTriggerType) {
        if(button && manager != null) {
            AudioSource source = manager.GetUIButtonSouce(uiType);
            if(source != null) {
                AudioSourceContainer container = source.GetComponent<AudioSourceContainer>();
                EventTrigger trigger = button.GetComponent<EventTrigger>();
                var entry = new EventTrigger.Entry();
                entry.eventID = eventTriggerType;
                entry.callback.AddListener((data) => { container.PlayAudioSourceSingle(nameSound); });
                trigger.triggers.Add(entry);
            }
        }
       
    }

    public static GameObject InitButton(GameObject container, UIButtonEvent nameButton, UnityEngine.Events.UnityAction<UIButtonEvent> function) {
        // Finds the child named after the enum value's ToString under container, inactive ones and
        // container included, and hands nameButton back on click.
        GameObject child = HelperGO.GetGOByNameRecursivlyFromParent(nameButton.ToString(), container);
        Button button = child.GetComponent<Button>();
        button.onClick.AddListener(() => { function.Invoke(nameButton); });
        return child;
    }

    public static GameObject InitButton(GameObject container, string nameButton, UnityEngine.Events.UnityAction function) {
        GameObject child = HelperGO.GetGOByNameRecursivlyFromParent(nameButton.ToString(), container);
        Button button = child.GetComponent<Button>();
        button.onClick.AddListener(() => { function.Invoke(); });
        return child;
    }

    public static void ConnectEventSelected(GameObject button, UnityEngine.Events.UnityAction<string> function) {
        EventTrigger trigger = button.GetComponent<EventTrigger>();
        if(trigger != null) {
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Select;
            // The name is read once here, so renaming the object later does not change the string
            // passed to function.
            string nameGo = button.name;
            entry.callback.AddListener((eventData) => { function.Invoke(nameGo); });
            trigger.triggers.Add(entry);
        }
    }

    public static GameObject InitButton(GameObject container, UIButtonEvent nameButton, UnityEngine.Events.UnityAction<UIButtonEvent> function, ref List<Button> buttons) {
        GameObject child = HelperGO.GetGOByNameRecursivlyFromParent(nameButton.ToString(), container);
        Button button = child.GetComponent<Button>();
        button.onClick.AddListener(() => { function.Invoke(nameButton); });
        buttons.Add(button);
        return child;
    }

    public static GameObject InitButton<T>(GameObject container, T nameButton, UnityEngine.Events.UnityAction<T> function, ref List<Button> buttons) {
        // Works for any T whose ToString matches the child's name; the Button is also appended to
        // buttons.
        GameObject child = HelperGO.GetGOByNameRecursivlyFromParent(nameButton.ToString(), container);
        Button button = child.GetComponent<Button>();
        button.onClick.AddListener(() => { function.Invoke(nameButton); });
        buttons.Add(button);
        return child;
    }


    public static void ClearListenersOnClick(GameObject container) {
        Button button = container.GetComponent<Button>();
        if(button != null) {
            // RemoveAllListeners removes only listeners added from code, such as those from
            // InitButton, not ones set in the Inspector.
            button.onClick.RemoveAllListeners();
        }
    }

    public static GameObject InitButton<T>(GameObject container, T nameButton, UnityEngine.Events.UnityAction<T> function) {
        GameObject child = HelperGO.GetGOByNameRecursivlyFromParent(nameButton.ToString(), container);
        Button button = child.GetComponent<Button>();
        button.onClick.AddListener(() => { function.Invoke(nameButton); });
        return child;
    }

    public static void SetAnchor(GameObject rectTransformGo, float originWidth, Vector2 anchorMin, Vector2 anchorMax) {
        RectTransform reference = rectTransformGo.GetComponent<RectTransform>();
        reference.anchorMin = anchorMin;
        reference.anchorMax = anchorMax;

        Vector3 newPos = reference.localPosition;
        // Mirrors x against originWidth, read after the anchors are set: with originWidth 800 and
        // x 100 the new x is 700.
        newPos.x = (originWidth - newPos.x);
        reference.localPosition = newPos;
    }

    public static void SetAnchorPosition(GameObject rectTransformGo, float posX, float posY, Vector2 anchorMin, Vector2 anchorMax) {
        RectTransform reference = rectTransformGo.GetComponent<RectTransform>();
        reference.anchorMin = anchorMin;
        reference.anchorMax = anchorMax;

        Vector3 newPos = reference.localPosition;
        // x is mirrored around zero and then offset, y is only offset: from (100, 50) with posX 20
        // and posY 10 the result is (-80, 60).
        newPos.x = (-newPos.x + posX);
        newPos.y += posY;
        reference.localPosition = newPos;
    }

    public static void SetPosition(GameObject rectTransformGo, float posX, float posY) {
        RectTransform reference = rectTransformGo.GetComponent<RectTransform>();
        Vector3 newPos = reference.localPosition;
        // Relative move: the offsets are added to the current local position.
        newPos.x += posX;
        newPos.y += posY;
        reference.localPosition = newPos;
    }

    public static void FindObjectAndSetAnimation(GameObject parent, string nameObject, string animation, bool isLoop, int track = 0, float speed = 1, bool forceSetUpPose = false) {
        // The lookup does not log a miss because isRequired is false, so this method logs it.
        GameObject eyesGO = HelperGO.GetGOByNameRecursivlyFromParent(nameObject, parent, false);
        if(eyesGO != null) {
            SetAnimation(animation, eyesGO, isLoop, track, speed, forceSetUpPose);
        }
        else {
            Debug.LogError("FindObjectAndSetAnimation - object not finded : " + nameObject);
        }
    }

    public static void FindObjectAndAddAnimation(GameObject parent, string nameObject, string animation, bool isLoop, int track = 0, float speed = 1) {
        GameObject eyesGO = HelperGO.GetGOByNameRecursivlyFromParent(nameObject, parent, false);
        if(eyesGO != null) {
            AddAnimation(animation, eyesGO, isLoop, track, speed);
        }
        else {
            Debug.LogError("FindObjectAndSetAnimation - object not finded : " + nameObject);
        }
    }

    public static void SetAnimation(string animation, GameObject toSet, bool isLoop, int track = 0, float speed = 1, bool forceSetUpPose = false) {
        SkeletonGraphic skelG = toSet.GetComponent<SkeletonGraphic>();
        if(toSet != null) {
            SetAnimation(animation, ref skelG, isLoop, track, speed, forceSetUpPose);
        }
    }

    public static void AddAnimation(string animation, GameObject toSet, bool isLoop, int track = 0, float speed = 1) {
        SkeletonGraphic skelG = toSet.GetComponent<SkeletonGraphic>();
        if(toSet != null) {
            AddAnimation(animation, ref skelG, isLoop, track, speed);
        }
    }

    public static void SetAnimation(string animation, ref SkeletonGraphic toSet, bool isLoop, int track = 0, float speed = 1, bool forceSetUpPose = false) {
        // Acts only when the track is empty or playing another animation name, so asking for the
        // animation already playing does not restart it.
        if(toSet.AnimationState != null && (toSet.AnimationState.GetCurrent(track) == null || (toSet.AnimationState.GetCurrent(track) != null &&
                                            toSet.AnimationState.GetCurrent(track).animation.name != animation))) {
            if(forceSetUpPose) {
                // Resets bones and slots to the setup pose before switching, clearing what the
                // previous animation left behind.
                toSet.Skeleton.SetToSetupPose();
            }
            toSet.AnimationState.SetAnimation(track, animation, isLoop);
            // TimeScale belongs to the whole AnimationState, so speed applies to every track, not
            // just track.
            toSet.AnimationState.TimeScale = speed;
        }
    }

    public static void AddAnimation(string animation, ref SkeletonGraphic toSet, bool isLoop, int track = 0, float speed = 1) {
        if(toSet.AnimationState != null && (toSet.AnimationState.GetCurrent(track) == null || (toSet.AnimationState.GetCurrent(track) != null &&
                                          toSet.AnimationState.GetCurrent(track).animation.name != animation))) {
            // Queued after the track's current entry with delay 0. The check looks only at the
            // current entry, so repeated calls while another animation plays queue it again. speed
            // is not applied here.
            toSet.AnimationState.AddAnimation(track, animation, isLoop, 0);
        }
    }
   
    public static void SetGraphicsSpine(string nameChild, GameObject root, ref SkeletonGraphic toSet) {
        GameObject barGoFilled = HelperGO.GetGOByNameRecursivlyFromParent(nameChild, root);
        if(barGoFilled) {
            // toSet changes only when the child is found; if that child has no SkeletonGraphic,
            // toSet gets what GetComponent returns.
            toSet = barGoFilled.GetComponent<SkeletonGraphic>();
        }
    }

    public static void SetImage(string nameChild, GameObject root, ref Image toSet) {
        GameObject imageGO = HelperGO.GetGOByNameRecursivlyFromParent(nameChild, root);
        if(imageGO) {
            toSet = imageGO.GetComponent<Image>();
        }
    }

    public static string GetTimeFromInt(int time) {
        // Formats hh:mm:ss from the Hours, Minutes and Seconds parts: 3725 gives 01:02:05. Whole
        // days are dropped, so 90061 seconds (1 day 1:01:01) gives 01:01:01.
        TimeSpan t = TimeSpan.FromSeconds(time);
        return t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");

    }
}
