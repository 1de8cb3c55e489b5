/*
 * Names the achievements the game tracks, each value being one goal, such as winning a given
 * level.
 */
using UnityEngine;

public enum AchievementType {
    WinStarLevel10,
    WinWith1HP,
    VisitWebsite,
    NoDeath5Lvl,
    WinLvl25NoKilling,
    Die25TimesIn1Level,
    WriteReview,
    SevenDaysInARow,
    WinLevel1,
    WinLevel5,
    WinLevel10,
    WinLevel15,
    WinLevel30,
    WinLevel50,
    WinLevel75,
    WinLevel99,
    WinLevel100
}
