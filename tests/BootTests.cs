/*
 * Boots the game end to end: with global saves loaded and the Steam UI language set to French, a
 * GlobalManager runs three frames. The test then expects the boot log line, MainMenu active with
 * its registered root, the manager kept in DontDestroyOnLoad, French as its language and Steam
 * initialised.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootReadsSavesAndLanguageThenLoadsTheMainMenu()
    {
        new SaveData().LoadGlobalSaveData(2);
        // The language is static state, so the finally block sets it back to "english" even when a
        // step fails.
        SteamUtils.SteamUILanguage = "french";
        GameObject menuRoot = null;
        UnityPlayer.RegisterScene("MainMenu", () => menuRoot = new GameObject("MainMenuRoot"));
        try
        {
            new GameObject("GlobalManager").AddComponent<GlobalManager>();
            Frames(3);
        }
        finally { SteamUtils.SteamUILanguage = "english"; }

        AssertNoException();
        Assert.Contains("GlobalManager - saves : 1 - language : French", log.ToString());
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(menuRoot != null && menuRoot.scene == SceneManager.GetActiveScene());
        Assert.True(GlobalManager.Instance != null);
        Assert.Equal("DontDestroyOnLoad", GlobalManager.Instance.gameObject.scene.name);
        Assert.Equal(SystemLanguage.French, GlobalManager.Instance.GetSystemLanguage());
        Assert.True(SteamManager.Initialized);
    }
}
