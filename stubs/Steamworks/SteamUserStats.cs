// Stand-in for Steam's user stats: Steam is a platform service that is not here. Without a Steam
// client (SteamManager.Initialized false) both calls throw, as the Steam API does; once a test has
// set Initialized, achievements are recorded, and StoreStats keeps the recorded ones in
// storedAchievements for the tests.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static readonly List<string> storedAchievements = new List<string>();

        static readonly HashSet<string> recordedAchievements = new HashSet<string>();

        static void RequireClient()
        {
            if (!SteamManager.Initialized)
            {
                throw new InvalidOperationException("Steamworks is not initialized.");
            }
        }

        public static bool SetAchievement(string name)
        {
            RequireClient();
            recordedAchievements.Add(name);
            return true;
        }

        public static bool StoreStats()
        {
            RequireClient();
            foreach (string name in recordedAchievements)
            {
                if (!storedAchievements.Contains(name))
                {
                    storedAchievements.Add(name);
                }
            }
            recordedAchievements.Clear();
            return true;
        }
    }
}
