/*
 * Sets up Steam on this GameObject and passes save data to the stats and achievements component.
 * Init adds SteamManager and SteamStatsAndAchievements once, and the two check methods forward
 * their data only once Steam reports it is initialized. SuccessData carries one level's counts and
 * flags to ProcessSteamSucces.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class SteamGlobalManager : MonoBehaviour {

    private SteamManager steamManager;
    private SteamStatsAndAchievements steamStatsAndAchievements;

 
    /// <summary>
    /// Must run before CheckSteamSuccess or ProcessSteamSucces, because they only log an error
    /// while steamManager is null; repeat calls add no further components.
    /// </summary>
    public void Init() {
        //création des variables
        if (steamManager == null) {
            steamManager = gameObject.AddComponent<SteamManager>();
        }

        if (steamStatsAndAchievements == null) {
            steamStatsAndAchievements = gameObject.AddComponent<SteamStatsAndAchievements>();
            // Runs only when the component is first created.
            steamStatsAndAchievements.Init();
        }

        if (SteamManager.Initialized) {
            string name = SteamFriends.GetPersonaName();
            Debug.Log(name);
            Debug.Log(SteamUtils.GetAppID());
            Debug.Log(SteamUtils.GetSteamUILanguage());
        }
    }

    public void CheckSteamSuccess(SaveData saveData) {
        Debug.Log("[CHECK_STEAM_SUCCESS]");

        // When Steam isn't initialized or Init wasn't called, nothing is checked and only an error
        // is logged.
        if (SteamManager.Initialized && steamManager != null) {
            steamStatsAndAchievements.CheckSuccess(saveData);
        }
        else {
            Debug.LogError("[CHECK_STEAM_SUCCESS] Steam Not Initialized");
        }
    }

    public void ProcessSteamSucces(GlobalSaveData globalData, SuccessData successData) {
        Debug.Log("[PROCESS_STEAM_SUCCES]");

        if (SteamManager.Initialized && steamManager != null) {
            steamStatsAndAchievements.ProcessSuccess(globalData, successData);
        }
        else {
            Debug.LogError("[PROCESS_STEAM_SUCCES] Steam Not Initialized");
        }
    }

    /// <summary>
    /// French client or no Steam gives 0; any other UI language, for example "english", gives 1.
    /// </summary>
    public int GetSteamLanguage() {
        if (SteamManager.Initialized) {
            string name = SteamFriends.GetPersonaName();
            if (SteamUtils.GetSteamUILanguage() != "french") {
                //il est sur steam et sa langue n'est pas le francais
                return 1;
            }
        }

        //il est sur steam et sa langue est le francais
        //ou il n'est pas connecté à steam
        return 0;
    }
}

public class SuccessData {
    public int nbrEnemy;
    public int nbrPieceOfLoot;
    public int nbrCoin;
    public int nbrBuying;

    public bool isCoop;
    public Character playerSkin1;
    public Character playerSkin2;

    public bool isTutorial;
    public bool isCampaign;

    public bool isWinLevel;
    public LevelMenuButton levelEnded;
}
