/*
 * Hands the test player's scene registry a builder callback for each of the four scenes a level
 * needs, then drives the game's own start path from the level menu state to a running level.
 * Register passes callbacks and builds nothing itself. The level data callback and the optional
 * background run inside the level data scene's builder. Start calls Register, boots the player
 * prefab and optionally creates a campaign. It then loads the curtain scene, steps one frame and
 * calls GlobalManager.StartGame. It steps a fixed twenty frames and finds the GameManager by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scenes a level is played in: "UILoading" (the fade curtain), "GameBase" (cameras, player, level, sound, GameManager), "UIGameScene" and the level data scene.
public static class GameBase
{
    /// <summary>
    /// Also the suffix of the level data scene, so "Scene/LevelScene/Bottom_1" is both what
    /// Register maps and what GameStartTests checks is loaded.
    /// </summary>
    public const string LevelName = "Bottom_1";
    /// <summary>
    /// Index 0 is the first player's camera and index 1 the second's; the tests look both up by
    /// these names.
    /// </summary>
    public static readonly string[] Cameras = { "Main_Camera_Character", "Main_Camera_Character_J2" };

    static GameObject C(GameObject parent, string name, params Type[] components) { return GameTest.Child(parent, name, components); }

    /// <summary>
    /// The data scene's name is built from level, so a test passing another level gets a matching
    /// registration. The data callback runs right after BuildDataScene, so a test can edit the
    /// containers it just created.
    /// </summary>
    public static void Register(string level = LevelName, bool background = false, Action<GameObject> data = null)
    {
        UnityPlayer.RegisterScene("UILoading", BuildLoading);
        UnityPlayer.RegisterScene("GameBase", BuildGameBase);
        UnityPlayer.RegisterScene("UIGameScene", () => PlayerPrefab.BuildUI());
        UnityPlayer.RegisterScene("Scene/LevelScene/" + level, () =>
        {
            GameObject dataScene = LevelData.BuildDataScene();
            data?.Invoke(dataScene);
            // The background prefab is registered only while the data scene is being built, so it
            // can be loaded only after that scene is.
            if (background) Resources.Register("Background/Bottom 1", Background());
        });
    }

    static void BuildLoading()
    {
        GameObject root = C(null, "UIRootLoading");
        C(root, "LoadingMainCamera", typeof(Camera));
        GameObject loading = C(root, "Loading", typeof(Canvas));
        // FadeIn and FadeOut map to the FullDisplay and NoDisplay states, and the controller
        // carries one FadeBehavior.
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        controller.states.AddRange(new[] { "FullDisplay", "NoDisplay" });
        controller.transitions["FadeIn"] = "FullDisplay";
        controller.transitions["FadeOut"] = "NoDisplay";
        controller.behaviours.Add(ScriptableObject.CreateInstance<FadeBehavior>());
        loading.AddComponent<Animator>().runtimeAnimatorController = controller;
        loading.AddComponent<Loading>();
    }

    static void BuildGameBase()
    {
        GameObject cameras = C(null, "RootCamera");
        foreach (string name in Cameras)
        {
            // Cameras are created in the order of Cameras, each orthographic with size 5.
            Camera camera = C(cameras, name, typeof(Camera)).GetComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5f;
        }
        PlayerPrefab.Build(null);
        LevelData.BuildRootLevel();
        SoundTree.Build();
        C(null, "GameManager", typeof(GameManager));
    }

    // The rule level's parallax background: one layer of sprites scrolling at a tenth of the camera's move.
    static GameObject Background()
    {
        GameObject background = C(null, "Background");
        GameObject layer = C(background, "Layer");
        C(layer, "Sprite", typeof(SpriteRenderer));
        background.AddComponent<ParallaxManager>().backGroundsParallax = new List<ParallaxBackground> { new ParallaxBackground { backGroundContainer = layer.transform } };
        return background;
    }

    // As the level menu leaves it (save slot 1, a new campaign of that difficulty if any, the curtain loaded), then GlobalManager.StartGame and the frames until the level has started.
    public static GameManager Start(bool twoPlayers = false, bool background = false, string level = LevelName, DifficultyMode campaign = DifficultyMode.NONE, Action<GameObject> data = null)
    {
        Register(level, background, data);
        PlayerPrefab.Boot();
        // NONE means a free level, so no campaign is created and currentLevelGameState is left
        // unchanged.
        if (campaign != DifficultyMode.NONE)
        {
            GlobalManager.Instance.GetSaveData().GetGlobalSaveData().CreateNewCampaign(campaign);
            GlobalManager.Instance.currentLevelGameState = LevelMenuState.Campaign;
        }
        // The curtain is loaded additively, and one frame is stepped so its objects exist before
        // StartGame runs.
        SceneManager.LoadSceneAsync("UILoading", LoadSceneMode.Additive);
        UnityPlayer.Step();
        // Set before StartGame, as the level menu leaves it.
        GlobalManager.Instance.isTowPlayerGame = twoPlayers;
        GlobalManager.Instance.SetLevel(level);
        GlobalManager.Instance.StartGame();
        // Twenty frames cover the scene loads and the level's start in this harness. The tests
        // assume IN_WORLD afterwards.
        for (int i = 0; i < 20; i++) UnityPlayer.Step();
        // Works because BuildGameBase creates a root object named "GameManager".
        return GameObject.Find("GameManager").GetComponent<GameManager>();
    }
}
