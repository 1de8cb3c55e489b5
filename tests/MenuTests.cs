/*
 * Drives the title menu, the level chooser, settings and About through command strings passed to
 * Run, then checks the text Run returns or the scene that Engine reports. Most checks count
 * substrings in a screen dump: each chooser tile shows a path ending in /Number:, /Lock or /Star,
 * so the counts give how many tiles are shown, locked or starred. Restart between steps checks
 * that saved state survives a new run, so the order of steps inside each test matters.
 * SteamManager.Initialized is set by hand before any check on stored achievements.
 */
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // Jobs 1 to 4: the save slots, the level chooser, the settings and About, run as the host runs them.
    public class MenuTests : HostTest
    {
        /// <summary>
        /// Counts non-overlapping occurrences of part; Regex.Escape turns part into a literal
        /// pattern, so characters such as '.' or '+' in it are not read as regex syntax.
        /// </summary>
        static int Count(string screen, string part)
        {
            return Regex.Matches(screen, Regex.Escape(part)).Count;
        }

        [Fact]
        public void SaveSlotsStartLoadAndEraseAcrossRestarts()
        {
            // Before any save, each of the three slots offers New Game.
            Assert.Equal(3, Count(Run("screen"), "New Game"));
            Run("click SaveSlot1");
            // Finishing level 0 with true saves a star for it; the Restart below checks that the
            // star was stored, not just held in memory.
            Find<MainLoaderScript>("Loader").FinishedLevel(0, true);
            Restart();

            // The "\\n" is a literal backslash and n in the dumped label, not a line break.
            Assert.Contains("Load Game\\nSave Slot 1", Run("screen"));
            string chooser = Run("click SaveSlot1", "screen");
            // One star and 23 locks on the 25-tile page: level 1 is starred, level 2 was opened by
            // that finish, and the rest stay locked.
            Assert.Equal(1, Count(chooser, "/Star"));
            Assert.Equal(23, Count(chooser, "/Lock"));

            Restart();
            // The erase is checked after a Restart, so it must have reached saved storage; with no
            // finish left, 24 of 25 tiles are locked again.
            Run("click Erase1");
            Restart();
            Assert.Contains("New Game\\nSave Slot 1", Run("screen"));
            Assert.Equal(24, Count(Run("click SaveSlot1", "screen"), "/Lock"));
        }

        [Fact]
        public void FinishedLevelKeepsTheStarOpensTheNextAndGrantsItsAchievement()
        {
            Run("click SaveSlot1");
            MainLoaderScript loader = Find<MainLoaderScript>("Loader");
            SteamManager.Initialized = true;

            // The second finish, without a star, must not lower Starred to Finished.
            loader.FinishedLevel(0, true);
            loader.FinishedLevel(0, false);
            Assert.Equal(LevelState.Starred, loader.levelStates[0]);
            Assert.Equal(LevelState.Open, loader.levelStates[1]);
            // The grant is stored only because Initialized was set above.
            Assert.Contains("WinLevel1", SteamUserStats.storedAchievements);

            // Finishing level 1 marks it Finished, and a later finish of level 0 leaves it that
            // way.
            loader.FinishedLevel(1, false);
            loader.FinishedLevel(0, false);
            Assert.Equal(LevelState.Finished, loader.levelStates[1]);

            // Index 25 is level 26, the tile shown alone on the second chooser page in the swipe
            // test.
            loader.FinishedLevel(25, false);
            Assert.Equal(LevelState.Finished, loader.levelStates[25]);
        }

        [Fact]
        public void ChooserShowsAPageOfTilesAndOnlyAnOpenOneStartsItsLevel()
        {
            string chooser = Run("click SaveSlot1", "screen");
            Assert.Equal(25, Count(chooser, "/Number:"));
            Assert.Equal(24, Count(chooser, "/Lock"));

            // Tile 2 is locked, so clicking it keeps the chooser scene; tile 1 is open and loads
            // Game.
            Run("click 2");
            Assert.Equal("LevelLoader", Engine.SceneName);
            Run("click 1");
            Assert.Equal("Game", Engine.SceneName);
        }

        [Fact]
        public void SwipeTurnsThePageAndOpensNoLevel()
        {
            // Page 1 has no page before it: a swipe back keeps it, and the press that ends the swipe opens nothing.
            Run("click SaveSlot1", "drag 300", "click 1");
            Assert.Equal("LevelLoader", Engine.SceneName);

            // A leftward drag turns to page 2, whose only tile here is level 26; the short wait
            // lets the page move finish before the dump.
            string chooser = Run("drag -300", "wait 0.1", "screen");
            Assert.Equal(1, Count(chooser, "/Number:"));
            Assert.Contains("/Number: 26", chooser);
        }

        [Fact]
        public void ComingBackFromALevelShowsThePageOfThatLevel()
        {
            Run("click SaveSlot1");
            // lastLevel 25 is the zero-based index of level 26; reloading the scene and running
            // one frame lets the chooser open on that level's page.
            Find<LevelLoaderScript>("Loader").lastLevel = 25;
            SceneManager.LoadScene("LevelLoader");
            Engine.Frame();

            Assert.Contains("/Number: 26", Run("screen"));
        }

        [Fact]
        public void SettingsAreKeptOnBackAndAcrossARestart()
        {
            // The trailing \n in the Volume checks below stops 0.3 from also matching a longer
            // value such as 0.35.
            Run("click SaveSlot1", "click Settings", "set Volume 0.3", "set Horror on", "click Back");
            Assert.Equal("LevelLoader", Engine.SceneName);
            string settings = Run("click Settings", "screen");
            Assert.Contains("Canvas/Volume: 0.3\n", settings);
            Assert.Contains("Canvas/Horror: on", settings);

            Restart();
            settings = Run("click SaveSlot1", "click Settings", "screen");
            Assert.Contains("Canvas/Volume: 0.3\n", settings);
            Assert.Contains("Canvas/Horror: on", settings);
        }

        [Fact]
        public void HoldingDAndGInSettingsOpensEveryLevelForGood()
        {
            // Holding D and G together on the settings screen unlocks every tile, and the count
            // after Restart shows the unlock was saved.
            Run("click SaveSlot1", "click Settings", "hold D+G 0.1", "click Back");
            Assert.Equal(0, Count(Run("screen"), "/Lock"));

            Restart();
            Assert.Equal(0, Count(Run("click SaveSlot1", "screen"), "/Lock"));
        }

        [Fact]
        public void AboutOpensTheWebsiteShowsTheHiddenObjectAndGoesBack()
        {
            Run("click About");
            // Without a Steam client the click still opens the site but stores no VisitWebsite
            // grant; once Initialized is set, the second click stores it.
            Assert.Contains("Open URL: https://example.com", Run("click Website"));
            Assert.DoesNotContain("VisitWebsite", SteamUserStats.storedAchievements);
            SteamManager.Initialized = true;
            Run("click Website");
            Assert.Contains("VisitWebsite", SteamUserStats.storedAchievements);

            // The hidden text appears while K and E are held, is still shown 2 s after the hold,
            // and is gone 1 s later.
            Assert.Contains("Nothing to see here", Run("hold K+E 0.5", "screen"));
            Assert.Contains("Nothing to see here", Run("wait 2", "screen"));
            Assert.DoesNotContain("Nothing to see here", Run("wait 1", "screen"));

            Run("click Back");
            Assert.Equal("Menu", Engine.SceneName);
        }
    }
}
