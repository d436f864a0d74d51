/*
 * Checks the state GameBase.Start leaves: the scenes are loaded, the level is generated, the
 * player is placed at floor 1's entrance and in view, and the level title comes from the data
 * scene. The second test checks the cameras after a two-player start. It covers the split screen
 * and layer culling, the vertical follow with the parallax layer, clamping to floor 1's edges, a
 * second layer after regeneration, and a shake in the boss state. AssertWithinFloor recomputes the
 * expected clamp from the floor limits and the camera's half width.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameStartTests : GameTest
{
    [Fact]
    public void StartGameLoadsTheScenesGeneratesTheLevelPlacesPlayerAndCameraAndStartsIt()
    {
        GameManager game = GameBase.Start();

        AssertNoException();
        Assert.Equal(GameManager.GAME_STATE.IN_WORLD, game.currentGameState);
        Assert.True(SceneManager.GetSceneByName("UIGameScene").isLoaded);
        Assert.True(SceneManager.GetSceneByName("Scene/LevelScene/" + GameBase.LevelName).isLoaded);
        Level level = game.levelGo.GetComponent<Level>();
        PlayerManager player = game.player.GetComponent<PlayerManager>();
        Assert.True(game.player.activeSelf);
        Assert.Equal(1, player.playerData.currentFloor);
        // The player's x must match floor 1's entrance to three decimal places.
        Assert.Equal(level.GetEntrance(1).transform.position.x, game.player.transform.position.x, 3);
        // Zero margins: the player must be inside the first camera's view itself.
        Assert.True(GameObject.Find(GameBase.Cameras[0]).GetComponent<CameraController>().IsGameObjectInCamera(game.player, 0f, 0f));
        Assert.Null(game.player2);
        Assert.True(game.player.GetComponent<PlayerController>().InputActivated);
        // "Test" is the nameLevel that LevelData.BuildDataScene sets.
        Assert.Equal("Test", GameObject.Find("TitleLevel").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(GlobalManager.Instance.GetTime() > 0f);
    }

    // Where the camera must stand when the player is far beyond one side: the floor's edge, or its centre when the floor is narrower than the view.
    static void AssertWithinFloor(Camera camera, Level level, int floor, float playerX, float playerY)
    {
        // Worked: limits 0 and 9 with halfWidth 5 give center 4.5, and a player far left gives
        // min(4.5, 4.5) = 4.5. Limits 0 and 19 give center 9.5 and min(9.5, 4.5) = 4.5, so the
        // camera's left edge rests at -0.5.
        Vector2 limitX = level.GetLimitsXFloorInGrid(floor);
        float halfWidth = camera.orthographicSize * camera.aspect, center = (limitX.x + limitX.y) / 2f;
        float expectedX = playerX < center ? Mathf.Min(center, limitX.x - 0.5f + halfWidth) : Mathf.Max(center, limitX.y + 0.5f - halfWidth);
        Assert.Equal(expectedX, camera.transform.position.x, 3);
        // y is checked only for a player far below, where the camera's bottom edge rests half a
        // unit under the floor's y.
        if (playerY < 0f) Assert.Equal(level.GetYFloorPositionInGrid(floor) - 0.5f + camera.orthographicSize, camera.transform.position.y, 3);
    }

    [Fact]
    public void CameraFollowsWithinTheFloorSplitsTheScreenForTwoPlayersShakesAndScrollsTheBackground()
    {
        GameManager game = GameBase.Start(twoPlayers: true, background: true);
        AssertNoException();
        Level level = game.levelGo.GetComponent<Level>();
        Camera camera1 = GameObject.Find(GameBase.Cameras[0]).GetComponent<Camera>(), camera2 = GameObject.Find(GameBase.Cameras[1]).GetComponent<Camera>();
        Assert.Equal("Player2", game.player2.tag);
        // The two views split the screen in halves, left for player 1 and right for player 2.
        Assert.Equal(new Rect(0f, 0f, 0.5f, 1f), camera1.rect);
        Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), camera2.rect);
        Assert.True(camera2.enabled && camera2.gameObject.activeSelf);
        // GameBase builds both cameras at size 5, so 6 is what the two-player start sets.
        Assert.Equal((6f, 6f), (camera1.orthographicSize, camera2.orthographicSize));
        int uiPlayer2 = LayerMask.NameToLayer("UIPlayer2");
        // The first camera's culling mask leaves out the UIPlayer2 layer.
        Assert.Equal(0, camera1.cullingMask & (1 << uiPlayer2));
        Transform background2 = camera2.GetComponentInChildren<ParallaxManager>().backGroundsParallax[0].backGroundContainer;
        // Every transform under the second camera's background container is on UIPlayer2, which
        // the first camera does not draw.
        Assert.All(background2.GetComponentsInChildren<Transform>(true), t => Assert.Equal(uiPlayer2, t.gameObject.layer));

        Transform layer = GameObject.Find("RootCamera").transform.Find("Layer");
        Vector3 layerStart = layer.position, cameraStart = camera1.transform.position;
        // Worked: the player is moved straight up to 20 above floor 1 at the camera's x. If the
        // camera started at y 2 and top is 22, the camera goes to 22 and the layer drops by 20 /
        // 10 = 2.
        float top = level.GetYFloorPositionInGrid(1) + 20f;
        game.player.transform.position = new Vector3(cameraStart.x, top, 0f);
        Frames(1);
        Assert.Equal(top, camera1.transform.position.y, 3);
        Assert.Equal(layerStart.y - (top - cameraStart.y) / 10f, layer.position.y, 3);
        // The players stand on opposite far sides and far below, so each camera must clamp to the
        // opposite edge.
        foreach (float x in new[] { -1000f, 1000f })
        {
            game.player.transform.position = new Vector3(x, -1000f, 0f);
            game.player2.transform.position = new Vector3(-x, -1000f, 0f);
            Frames(1);
            AssertWithinFloor(camera1, level, 1, x, -1000f);
            AssertWithinFloor(camera2, level, 1, -x, -1000f);
        }
        // Regeneration is expected to leave two Layer objects under RootCamera.
        game.RegenerateWorld();
        Frames(1);
        Assert.Equal(2, GameObject.Find("RootCamera").transform.Cast<Transform>().Count(t => t.name == "Layer"));

        // The shake is tested in the boss state.
        game.currentGameState = GameManager.GAME_STATE.IN_BOSS;
        Vector3 origin = camera1.transform.position;
        game.player.GetComponent<PlayerManager>().OnGameEvent(GameEvent.ShakeCamera, true, 0.5f);
        Frames(1);
        Assert.NotEqual(origin, camera1.transform.position);
        // The camera must move, but by no more than 0.15 × 1.5 = 0.225.
        Assert.True(Vector3.Distance(origin, camera1.transform.position) <= 0.15f * 1.5f);
        // After forty frames the camera is back exactly at its origin.
        Frames(40);
        Assert.Equal(origin, camera1.transform.position);
        AssertNoException();
    }
}
