// Stand-in for Steamworks.NET's callbacks: Callback<T> and the user stats callback structs, queued in memory and run by SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            // The dispatcher keeps this handler until Clear, so dropping the Callback does not
            // stop it, unlike Steamworks.NET, which unregisters a callback once it is disposed or
            // collected.
            CallbackDispatcher.Register(typeof(T), param => callback.func((T)param));
            return callback;
        }
    }

    internal static class CallbackDispatcher
    {
        private static Dictionary<Type, List<Action<object>>> registered = new Dictionary<Type, List<Action<object>>>();
        private static Queue<object> pending = new Queue<object>();

        internal static void Register(Type type, Action<object> handler)
        {
            List<Action<object>> handlers;
            if (!registered.TryGetValue(type, out handlers))
                registered[type] = handlers = new List<Action<object>>();
            handlers.Add(handler);
        }

        internal static void Post(object callback)
        {
            pending.Enqueue(callback);
        }

        // Runs what was queued before this call; callbacks queued while running wait for the next call.
        internal static void Run()
        {
            int count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                object callback = pending.Dequeue();
                List<Action<object>> handlers;
                if (registered.TryGetValue(callback.GetType(), out handlers))
                    foreach (Action<object> handler in handlers.ToArray())
                        handler(callback);
            }
        }

        internal static void Clear()
        {
            registered.Clear();
            pending.Clear();
        }
    }
}
