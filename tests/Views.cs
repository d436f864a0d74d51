/*
 * Builds the UIGameScene views under a UI object and a pop-up object, naming each child so the
 * views and tests can find it by name. Each view root comes from View, which adds
 * InputGamePadForce, a CanvasGroup and a SHOW/HIDE animator. The view's children are created next,
 * and the view component is added last, once they exist. C makes every named child, Anim gives an
 * object an Idle-based controller with one state per trigger, and Button and Buttons create
 * buttons named after strings or UIButtonEvent values.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The "UIGameScene" views as their prefabs hold them: pause, results, game over, tutorial, the yes/no pop-up and the EventSystem.
public static class Views
{
    /// <summary>
    /// Each step gets a child under the tutorial Background, with Joystick and Keyboard children.
    /// </summary>
    public static readonly string[] TutorialSteps = { "Move", "Jump", "Glide" };

    public static void AddTo(GameObject ui, GameObject popUp)
    {
        C(ui, "EventSystem", typeof(EventSystem));
        // Yes and No sit under YesNoButton, whose CanvasGroup is what ViewTests checks for
        // interactable after the pop-up closes.
        GameObject yesNo = C(popUp, "YesNoButton", typeof(InputGamePadForce), typeof(CanvasGroup));
        Button(yesNo, "Yes");
        Button(yesNo, "No");
        C(popUp, "PopUpText", typeof(Text));

        GameObject pause = View(ui, "PauseView");
        GameObject command = C(pause, "CommandContainer");
        C(command, "XboxControl");
        C(command, "PCControl");
        Buttons(command, UIButtonEvent.ChangeCommand, UIButtonEvent.Back, UIButtonEvent.ReMap);
        Buttons(C(pause, "MenuButton"), UIButtonEvent.Continue, UIButtonEvent.Retry, UIButtonEvent.MainMenu, UIButtonEvent.Command, UIButtonEvent.EnableChrono, UIButtonEvent.EnablePowerUpTips);
        GameObject remap = C(pause, "ReMapContainer");
        C(C(remap, "TextPushAKey"), "TextKey", typeof(Text));
        Buttons(remap, UIButtonEvent.EndReMap, UIButtonEvent.ToDefault);
        GameObject grid = C(remap, "GridReMapButton");
        foreach (ReMapKey key in Enum.GetValues(typeof(ReMapKey)))
        {
            // None gets no button; every other ReMapKey gets one named after it, with Light,
            // TextCommand and InputKeyboard children.
            if (key == ReMapKey.None) continue;
            GameObject button = Button(grid, key.ToString());
            C(button, "Light");
            C(button, "TextCommand", typeof(Text));
            C(button, "InputKeyboard", typeof(Text));
        }
        // The view component is added only after its children exist, so anything it looks up when
        // added is already present.
        pause.AddComponent<PauseView>();

        GameObject end = View(ui, "EndGameView");
        GameObject result = C(end, "ResultContainer");
        GameObject times = C(C(Anim(C(result, "Title"), "SHOW", "HIDE"), "BackGroundGlobalResult"), "TimeResultContainer");
        foreach (string time in new[] { "TimeLevel", "RecordLevel", "TimeCampaign", "RecordCampaign" })
            C(C(times, time, typeof(Text)), "New");
        GameObject slots = C(Anim(C(result, "MysteryContainer"), "SHOW", "HIDE"), "MysterySlotContainer");
        // Four mystery slots, Slot1 to Slot4, one for each entry of the result dictionary that
        // ViewTests passes.
        for (int i = 1; i <= 4; i++) Anim(C(slots, "Slot" + i), "Appear", "Disappear");
        GameObject bonus = Anim(C(result, "BonusContainer"), "SHOW", "HIDE");
        Anim(C(bonus, "Text", typeof(Text)), "Bump");
        C(bonus, "SpineGo", typeof(SkeletonGraphic));
        GameObject menu = Anim(C(result, "MenuButtonBackGround"), "SHOW", "HIDE");
        Button(menu, UIButtonEvent.NextLevel.ToString());
        foreach (string player in new[] { "Player1Result", "Player2Result" })
        {
            GameObject container = C(menu, player);
            C(C(container, "LootResultContainer"), "Text", typeof(Text));
            C(C(container, "EnemyResultContainer"), "Text", typeof(Text));
            C(container, "Character", typeof(Image));
        }
        C(end, "Background", typeof(Image));
        end.AddComponent<EndGameView>();

        GameObject over = View(ui, "GameOverView");
        // Game over offers only MainMenu, while Die offers Continue and MainMenu plus a Background
        // Text for the life count.
        Buttons(C(over, "GameOver"), UIButtonEvent.MainMenu);
        GameObject die = C(over, "Die");
        GameObject dead = C(die, "DeadContainer");
        C(dead, "P1", typeof(Image));
        C(dead, "P2", typeof(Image));
        Buttons(die, UIButtonEvent.Continue, UIButtonEvent.MainMenu);
        C(C(die, "Background"), "Text", typeof(Text));
        over.AddComponent<GameOverView>();

        GameObject tutorial = View(ui, "TutorialGameView");
        GameObject background = C(tutorial, "Background");
        foreach (string step in TutorialSteps)
        {
            GameObject go = C(background, step);
            C(go, "Joystick");
            C(go, "Keyboard");
        }
        tutorial.AddComponent<TutorialGameView>();
    }

    public static GameObject C(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // Passing false for worldPositionStays keeps the new object's local transform instead of
        // adjusting it to preserve its world position.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // An animator whose controller goes from "Idle" to the state named after each trigger, with the StateItemBehavior the views connect.
    public static GameObject Anim(GameObject go, params string[] triggers)
    {
        // For Anim(go, "SHOW", "HIDE") the controller gets the states Idle, SHOW and HIDE, and the
        // triggers SHOW and HIDE lead to the same-named states.
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        controller.states.Add("Idle");
        foreach (string trigger in triggers)
        {
            controller.states.Add(trigger);
            controller.transitions[trigger] = trigger;
        }
        // The StateItemBehavior sits at index 0 of a fresh controller; LoadingUI in ViewTests
        // overwrites that slot.
        controller.behaviours.Add(ScriptableObject.CreateInstance<StateItemBehavior>());
        (go.GetComponent<Animator>() ?? go.AddComponent<Animator>()).runtimeAnimatorController = controller;
        return go;
    }

    static GameObject View(GameObject ui, string name)
    {
        return Anim(C(ui, name, typeof(InputGamePadForce), typeof(CanvasGroup)), "SHOW", "HIDE");
    }

    static GameObject Button(GameObject parent, string name)
    {
        // Each button carries Button and EventTrigger components and a Label Text child.
        GameObject button = C(parent, name, typeof(Button), typeof(EventTrigger));
        C(button, "Label", typeof(Text));
        return button;
    }

    static void Buttons(GameObject parent, params UIButtonEvent[] names)
    {
        foreach (UIButtonEvent name in names) Button(parent, name.ToString());
    }
}
