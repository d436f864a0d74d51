// Test input: the MainMenu, LevelMenu and UILoading scenes as the game's scenes hold them, a save slot on disk, the boot object.
using System;
using InControl;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builders for the scenes that GlobalManager and the menus load by name, plus a helper that writes
/// a save slot; the object names matter because the menus and the tests find objects by name.
/// </summary>
public static class Menus
{
    public static GameObject G(string name, GameObject parent, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        // worldPositionStays false keeps the child's local transform unchanged by the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Btn(string name, GameObject parent, params string[] children)
    {
        // Every button gets an EventTrigger next to its Button, plus one empty child for each
        // extra name.
        GameObject go = G(name, parent, typeof(Button), typeof(EventTrigger));
        foreach (string c in children) G(c, go);
        return go;
    }

    /// <summary>
    /// Returns the parent, not the Text child, so calls can be nested as in WithText(Btn(...)).
    /// </summary>
    static GameObject WithText(GameObject go) { G("Text", go, typeof(Text)); return go; }

    // transitions "Trigger:State,..."; the behaviours ride on every state.
    static void Anim(GameObject go, string states, string transitions, params Type[] behaviours)
    {
        RuntimeAnimatorController c = new RuntimeAnimatorController();
        c.states.AddRange(states.Split(','));
        // An entry such as FadeOut:NoDisplay maps the FadeOut trigger to the NoDisplay state; an
        // entry without a colon would throw here.
        foreach (string t in transitions.Split(',')) c.transitions[t.Split(':')[0]] = t.Split(':')[1];
        // Each type is created through ScriptableObject.CreateInstance and must derive from
        // StateMachineBehaviour for the cast to succeed.
        foreach (Type b in behaviours) c.behaviours.Add((StateMachineBehaviour)ScriptableObject.CreateInstance(b));
        go.AddComponent<Animator>().runtimeAnimatorController = c;
    }

    /// <summary>
    /// The InControl input module lets the attached pads drive UI selection.
    /// </summary>
    static void EventSystemRoot() { G("EventSystem", null, typeof(EventSystem), typeof(InControlInputModule)); }

    /// <summary>
    /// The same Yes/No popup is built in both menus; the tests find its buttons and PopUpText by
    /// name.
    /// </summary>
    static GameObject PopUp(GameObject parent)
    {
        GameObject popUp = G("PopUpMenuInteract", parent);
        GameObject yesNo = G("YesNoButton", popUp, typeof(InputGamePadForce), typeof(CanvasGroup));
        WithText(Btn("Yes", yesNo)); WithText(Btn("No", yesNo));
        G("PopUpText", popUp, typeof(Text));
        return popUp;
    }

    static void BuildLoading()
    {
        GameObject root = G("UIRootLoading", null);
        G("LoadingMainCamera", root, typeof(Camera));
        GameObject loading = G("Loading", root, typeof(Canvas));
        // The Loading canvas fades through the FadeIn and FadeOut triggers, with FadeBehavior on
        // both states.
        Anim(loading, "FullDisplay,NoDisplay", "FadeIn:FullDisplay,FadeOut:NoDisplay", typeof(FadeBehavior));
        loading.AddComponent<Loading>();
    }

    static void BuildMainMenu()
    {
        EventSystemRoot();
        GameObject root = G("UIRoot", null);
        G("MainCamera", root, typeof(Camera));
        G("UIFront", root);
        GameObject splash = G("SplashScreen", root);
        Anim(splash, "Show,Hidden", "HIDE:Hidden", typeof(StateItemBehavior));
        G("Logo", splash, typeof(SkeletonGraphic));
        SoundTree.Build(root.transform);

        GameObject interact = G("MainMenuInteract", G("UIMainMenuInteractCanvas", root, typeof(Canvas)));
        // Each menu group gets InputGamePadForce and a CanvasGroup, the component that
        // BottomOneAsksForTheTutorial reads through interactable.
        GameObject start = G("StartButton", interact, typeof(InputGamePadForce), typeof(CanvasGroup));
        Btn("Start", start, "Image", "ImageKeyBoard");
        GameObject menu = G("MenuButton", interact, typeof(InputGamePadForce), typeof(CanvasGroup));
        foreach (string b in new[] { "StartCampaign", "Options", "Credits", "Quit" }) Btn(b, menu);
        GameObject slots = G("CampaignSlot", interact, typeof(InputGamePadForce), typeof(CanvasGroup));
        // Three slots, SaveSlot1 to SaveSlot3, each with its own text and a TextCampaign holding a
        // TextTitle.
        for (int i = 1; i <= 3; i++)
        {
            GameObject slot = WithText(Btn("SaveSlot" + i, slots));
            G("TextTitle", G("TextCampaign", slot, typeof(Text)), typeof(Text));
        }
        GameObject suppress = G("Suppress", slots);
        G("Image", suppress); G("ImageKeyBoard", suppress);
        // This panel shares the name Options with the button under MenuButton.
        GameObject options = G("Options", interact, typeof(InputGamePadForce), typeof(CanvasGroup));
        foreach (string b in new[] { "Language", "Sound", "Music" }) Btn(b, options);
        G("PopUpCredits", interact);
        PopUp(interact);

        GameObject main = G("UIMainMenu", root, typeof(Canvas));
        G("Title", G("MenuTitleContainer", G("MainMenu", main)), typeof(SkeletonGraphic));
        // The nested G calls return Title, so the animated MenuTitleContainer is looked up by
        // name.
        Anim(HelperGO.GetGOByNameRecursivlyFromParent("MenuTitleContainer", main), "Start,Menu", "SwitchToMenu:Menu,SwitchToStart:Start", typeof(StateItemBehavior), typeof(StateItemBehaviorSecond));
        TextMainMenu texts = main.AddComponent<TextMainMenu>();
        GameObject labels = G("Labels", main);
        // Each public field of TextMainMenu is filled by reflection with a Text child named after
        // the field, so new fields are covered with no change here.
        foreach (var f in typeof(TextMainMenu).GetFields()) f.SetValue(texts, G(f.Name, labels, typeof(Text)).GetComponent<Text>());
        // MainMenu is added only after the whole hierarchy and the TextMainMenu labels exist.
        main.AddComponent<MainMenu>();
    }

    static void BuildLevelMenu()
    {
        EventSystemRoot();
        GameObject root = G("UIRoot", null);
        SoundTree.Build(root.transform);
        GameObject menu = G("UILevelMenu", root, typeof(Canvas));
        GameObject mode = G("ModeMenu", menu);
        G("ModeCampaignContainer", mode); G("ModeFreeContainer", mode);

        GameObject resume = G("PopUpResume", menu);
        G("NbrUnlock", G("ResumeGalery", resume), typeof(Text));
        GameObject campaign = G("ResumeCampaign", resume);
        G("TimeMin", campaign, typeof(Text)); G("Difficulty", campaign, typeof(Text));
        GameObject level = G("ResumeLevel", resume);
        G("NameLevel", level, typeof(Text)); G("TimeMin", level, typeof(Text));
        foreach (string o in new[] { "BonusObject", "MysteryObject" }) { GameObject go = G(o, level); G("Validate", go); G("NotValidate", go); }

        GameObject levels = G("LevelContainer", menu, typeof(InputGamePadForce), typeof(CanvasGroup));
        // One button for each LevelMenuButton except None; all but Campaign and Galery also get a
        // SkeletonGraphic.
        foreach (LevelMenuButton b in Enum.GetValues(typeof(LevelMenuButton)))
            if (b != LevelMenuButton.None)
            {
                GameObject go = Btn(b.ToString(), levels);
                if (b != LevelMenuButton.Campaign && b != LevelMenuButton.Galery) go.AddComponent<SkeletonGraphic>();
            }
        PopUp(menu);

        GameObject choose = G("PopUpChoosePlayer", menu);
        GameObject characters = G("CharacterContainer", choose);
        Button previous = null;
        foreach (Character c in Enum.GetValues(typeof(Character)))
        {
            Button button = Btn(c.ToString(), characters, "SelectedPlayer1", "SelectedPlayer2", "ImageChracter", "ImageChracterChoosen", "ImageChracterLock").GetComponent<Button>();
            if (previous != null)
            {
                // Each new button links left to the one before, and that one links right to the
                // new button while keeping its own left link. With three characters A, B and C,
                // the chain is A to B to C and back, and the ends have no link outward.
                previous.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = previous.navigation.selectOnLeft, selectOnRight = button };
                button.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = previous };
            }
            previous = button;
        }
        foreach (string p in new[] { "Player1CharacterSheet", "Player2CharacterSheet" })
        {
            GameObject sheet = G(p, choose);
            G("BackCharacter", sheet, typeof(Image)); G("CharacterSheet", sheet, typeof(Image));
            GameObject image = G("ImageCharacterContainer", sheet);
            G("ImageCharacter", image, typeof(Image)); G("ImageCharacterChoosen", image, typeof(Image));
        }
        // LaunchGame starts active as an empty object; the tests read its activeSelf after the
        // menu sets it.
        G("Player2CharacterSheetEmpty", choose); G("LaunchGame", choose);

        GameObject galery = G("PopUpGalery", menu, typeof(ScrollRect));
        G("Content", galery); G("TextCurrentStory", galery, typeof(Text));
        // LevelMenu is added last, once everything it looks up by name exists.
        menu.AddComponent<LevelMenu>();
    }

    // The scenes under the names GlobalManager and the menus load, then the boot object as the player creates it.
    public static GlobalManager Boot()
    {
        // The builders are registered before GlobalManager is created, so every scene load by name
        // finds its builder.
        UnityPlayer.RegisterScene("UILoading", BuildLoading);
        UnityPlayer.RegisterScene("MainMenu", BuildMainMenu);
        UnityPlayer.RegisterScene("LevelMenu", BuildLevelMenu);
        return new GameObject("GlobalManager").AddComponent<GlobalManager>();
    }

    // A save slot on disk as an earlier game left it.
    public static void SaveSlot(int index, Action<GlobalSaveData> edit)
    {
        SaveData save = new SaveData();
        save.LoadGlobalSaveData(index);
        // The callback edits the loaded GlobalSaveData in place, and Save then writes that slot
        // back, even when nothing was changed.
        edit(save.GetGlobalSaveData());
        save.Save();
    }
}
