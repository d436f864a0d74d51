// Stand-in for Steamworks.NET's SteamFriends and SteamUtils: the in-memory user's name, the app id and the Steam UI language.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamUtils.PersonaName;
        }
    }

    public static class SteamUtils
    {
        // Stand-in only: what GetPersonaName and GetSteamUILanguage report.
        public static string PersonaName = "Player";
        public static string SteamUILanguage = "english";

        public static AppId_t GetAppID()
        {
            return new AppId_t(480);
        }

        public static string GetSteamUILanguage()
        {
            return SteamUILanguage;
        }
    }
}
