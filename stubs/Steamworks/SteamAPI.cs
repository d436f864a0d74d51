// Stand-in for Steamworks.NET's SteamAPI: a Steam client kept in memory that always starts.
namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool IsRunning { get; private set; }

        // A fresh start: no callback registered or pending yet.
        public static bool Init()
        {
            CallbackDispatcher.Clear();
            IsRunning = true;
            return true;
        }

        public static void RunCallbacks()
        {
            if (IsRunning)
                CallbackDispatcher.Run();
        }

        // Drops the registered and pending callbacks; the stats and achievements stay, as on Steam's servers.
        public static void Shutdown()
        {
            IsRunning = false;
            CallbackDispatcher.Clear();
        }
    }
}
