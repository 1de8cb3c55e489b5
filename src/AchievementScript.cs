/*
 * Unlocks the Steam achievement whose API name equals the enum member's name, then stores stats.
 * Any exception is only logged, so the caller carries on.
 */
using UnityEngine;
using Steamworks;
using System;

public class AchievementScript : MonoBehaviour
{
    public void AchievementGet(AchievementType type)
    {
        try
        {
            Debug.Log("You got achievement " + type.ToString());
            SteamUserStats.SetAchievement(type.ToString());
            SteamUserStats.StoreStats();
        }
        catch (Exception e)
        {
            Debug.Log("Something went wrong " + e);
        }
    }
}
