// Stand-in for Steam's user stats: Steam is a platform service that is not here, so achievements
// are only recorded, and StoreStats keeps the recorded ones in storedAchievements for the tests.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static readonly List<string> storedAchievements = new List<string>();

        static readonly HashSet<string> recordedAchievements = new HashSet<string>();

        public static bool SetAchievement(string name)
        {
            recordedAchievements.Add(name);
            return true;
        }

        public static bool StoreStats()
        {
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
