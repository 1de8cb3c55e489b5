/*
 * Plays short levels to check finishing and saving, death and respawn, pausing, map and HUD
 * toggles, and Steam achievements. The constructor sets SteamManager.Initialized so grants land in
 * SteamUserStats.storedAchievements, which Granted reads; one test clears the flag to check the
 * logged failure. Several tests change fade.speedCoef and respawnTime on the map builder to
 * shorten the time between a finish or death and the next build, so the wait lengths in their Run
 * calls depend on those values. Level states come from MainLoaderScript and levels from
 * LevelLoaderScript, both on the Loader object.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs 9, 10, 13, 14 and 15: the exit and progress, death and respawn, pause, the minimap and view,
    // and achievements, run as the host runs them.
    public class ProgressTests : HostTest
    {
        // The player walks right over the only two coin spots and the key into the exit.
        static readonly string[] corridor = { "########", "#P..KnE#", "#P..nnE#", "########" };

        // Grants reach Steam as with a running client.
        public ProgressTests()
        {
            SteamManager.Initialized = true;
        }

        static int Count(string text, string part)
        {
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        /// <summary>
        /// Grants reach this store only while SteamManager.Initialized is true, as the last test
        /// shows.
        /// </summary>
        static bool Granted(string achievement)
        {
            return SteamUserStats.storedAchievements.Contains(achievement);
        }

        [Fact]
        public void ExitWithTheKeyStarsAndSavesTheLevelAndBuildsTheNext()
        {
            MapBuilderScript map = Play(2, 0, corridor);
            // 1.5 s of W carries the player over the key into the exit, and within 4.5 s the
            // finish text gives way to the next level's title.
            Assert.Contains("Fade/Text: Level Finished", Run("hold W 1.5", "screen"));
            Assert.Contains("Fade/Text: Level 2", Run("wait 4.5", "screen"));
            // The map now holding level index 1's source shows that level 2 was built.
            Assert.Same(Find<LevelLoaderScript>("Loader").levels[1].source, map.source);
            Assert.True(Granted("WinLevel1"));
            // The player finishes at full health, so WinWith1HP stays ungranted.
            Assert.False(Granted("WinWith1HP"));

            Restart();
            // After Restart, level 1 is starred and level 2 open, leaving 23 of 25 tiles locked.
            string chooser = Run("click SaveSlot1", "screen");
            Assert.Equal(1, Count(chooser, "/Star"));
            Assert.Equal(23, Count(chooser, "/Lock"));
        }

        [Fact]
        public void ExitWithoutTheKeyShowsItsMessageAndALeftCoinFinishesWithoutAStar()
        {
            // No cell has room for the coin, so it cannot be collected.
            MapBuilderScript map = Play(1, 0,
                "#########",
                "#...P..E#",
                "#nKnPnnE#",
                "#########");
            MainLoaderScript loader = Find<MainLoaderScript>("Loader");
            // Without the key the exit refuses, so level 0 stays Open.
            Assert.Contains("Message: You must have a key to exit the level!", Run("hold W 1", "screen"));
            Assert.Equal(LevelState.Open, loader.levelStates[0]);

            // 99 damage leaves 1 HP, which the later finish rewards with WinWith1HP.
            map.player.HurtPlayer(99, "test");
            // Back for the key, then on to the exit: with a coin left, play moves to level index 1
            // but level 0 is only Finished, not Starred.
            Run("hold S 2", "hold W 2", "wait 4.5");
            Assert.Equal(1, map.currentLevel);
            Assert.Equal(LevelState.Finished, loader.levelStates[0]);
            Assert.True(Granted("WinWith1HP"));
        }

        [Fact]
        public void FinishingTheLastLevelBeatsTheGameAndOpensTheChooser()
        {
            LevelLoaderScript levels = Find<LevelLoaderScript>("Loader");
            // With the list cut to one level, that level is the last; speedCoef 1 sets the fade
            // speed the waits below are timed for.
            levels.levels = new[] { levels.levels[0] };
            MapBuilderScript map = Play(2, 0, corridor);
            map.fade.speedCoef = 1;
            Assert.Contains("Fade/Text: You beat the game!", Run("hold W 1.5", "wait 2.5", "screen"));
            string chooser = Run("wait 2", "screen");
            Assert.Equal("LevelLoader", Engine.SceneName);
            Assert.Equal(1, Count(chooser, "/Star"));
        }

        [Fact]
        public void FiveWinsInARowAndLevel25WithoutAKillGrantTheirAchievements()
        {
            // From level 20 on, the shipped small levels: the key and the exit lie ahead of the player.
            MapBuilderScript map = Play(0, 0, corridor);
            // currentLevel 19 makes the first finish build index 20.
            map.currentLevel = 19;
            map.fade.speedCoef = 1;
            map.respawnTime = 0;
            Run("hold W 2", "wait 4.5");
            // A death ends the run of wins.
            map.player.Die("test");
            Run("wait 4.5");
            // After the death, five wins take indexes 20 to 24 to currentLevel 25; neither grant
            // may appear before the fifth, and index 24 is level 25.
            for (int win = 1; win <= 5; win++)
            {
                Assert.False(Granted("NoDeath5Lvl"));
                Assert.False(Granted("WinLvl25NoKilling"));
                Run("hold W 2", "wait 4.5");
            }
            Assert.Equal(25, map.currentLevel);
            Assert.True(Granted("NoDeath5Lvl"));
            Assert.True(Granted("WinLvl25NoKilling"));
        }

        [Fact]
        public void AFatalFallShowsTheDeathScreenAndBuildsTheLevelAgain()
        {
            // Fourteen blocks down from the ledge.
            string[] rows = new string[18];
            // Row 3 is the ledge under the player, rows 4 to 16 are the open drop and row 17 is
            // the floor.
            rows[0] = rows[17] = "#####";
            rows[1] = rows[2] = "#P..#";
            rows[3] = "##..#";
            for (int row = 4; row < 17; row++)
                rows[row] = "#...#";
            MapBuilderScript map = Play(0, 0, rows);
            PlayerController first = map.player;

            // Escape is pressed during the death fade.
            string screen = Run("hold W 0.5", "wait 4", "press Escape", "screen");
            Assert.Contains("HP: Cubic world has won!", screen);
            Assert.Contains("Fade/Text: You Died", screen);
            // Full alpha on the hurt image is the death flash.
            Assert.True(map.hurtImage.image.color.a >= 1);
            // No pause while the fade is shown.
            Assert.DoesNotContain("Pause/Resume", screen);

            // 3.5 s more completes the respawn: a new PlayerController with 100 HP at the ledge
            // spawn, on the same level.
            Run("wait 3.5");
            Assert.NotSame(first, map.player);
            Assert.Equal(100, map.player.GetHP());
            // Back on the ledge.
            Assert.Equal(1, map.player.transform.position.x);
            Assert.InRange(map.player.transform.position.y, 15, 16);
            Assert.Equal(0, map.currentLevel);
        }

        [Fact]
        public void RespawnTakesTheKeyAndTheTwentyFifthDeathOnOneLevelGrantsItsAchievement()
        {
            MapBuilderScript map = Play(2, 0, corridor);
            map.fade.speedCoef = 1;
            map.respawnTime = 0;
            // 0.8 s of W reaches the key but not the exit.
            Run("hold W 0.8");
            Assert.True(map.player.hasKey);
            map.player.Die("test");
            // Dying takes the key back: a fresh Key clone is placed, the icon is gone, HP is full
            // and level 0 is still Open.
            Run("wait 4.5");
            Assert.False(map.player.hasKey);
            Assert.NotNull(GameObject.Find("Key(Clone)"));
            string screen = Run("screen");
            Assert.DoesNotContain("KeyIcon", screen);
            Assert.Contains("HP: 100", screen);
            Assert.Equal(0, map.currentLevel);
            Assert.Equal(LevelState.Open, Find<MainLoaderScript>("Loader").levelStates[0]);

            // One death on level 1 and 24 on level 2 are not 25 on one level.
            Run("hold W 2", "wait 7");
            Assert.Equal(1, map.currentLevel);
            // These settings fit each death and respawn into the 0.2 s wait, so the grant must
            // appear on the 25th death on level index 1 and not before.
            map.fade.speedCoef = 60;
            map.respawnTime = -59;
            for (int death = 1; death <= 25; death++)
            {
                Assert.False(Granted("Die25TimesIn1Level"));
                map.player.Die("test");
                Run("wait 0.2");
            }
            Assert.True(Granted("Die25TimesIn1Level"));
        }

        [Fact]
        public void EscapePausesAndResumesAndThePanelLeavesTheLevel()
        {
            Play(0, 0, corridor);
            string paused = Run("press Escape", "screen");
            Assert.Contains("Pause/Resume", paused);
            Assert.DoesNotContain("CrossHair", paused);
            // Pausing sets timeScale to 0.001, not 0, and a second Escape resumes at 1.
            Assert.Equal(0.001f, Time.timeScale);
            Assert.DoesNotContain("Pause/Resume", Run("press Escape", "screen"));
            Assert.Equal(1, Time.timeScale);

            Run("press Escape", "click Resume");
            Assert.Contains("CrossHair", Run("screen"));
            Assert.Equal(1, Time.timeScale);

            // Leaving through the pause panel also restores timeScale to 1, as does the Menu
            // button below.
            Run("press Escape", "click LevelChooser");
            Assert.Equal("LevelLoader", Engine.SceneName);
            Assert.Equal(1, Time.timeScale);

            Run("click 1", "wait 5", "press Escape", "click Menu");
            Assert.Equal("Menu", Engine.SceneName);
            Assert.Equal(1, Time.timeScale);
        }

        // Records, as its camera renders, which lights are on.
        class LightProbe : MonoBehaviour
        {
            public Light[] lights;
            public bool[] on;

            void OnPreRender()
            {
                // OnPreRender runs on a camera's object just before that camera renders, so the
                // copy shows which lights are on for that camera alone.
                on = lights.Select(light => light.enabled).ToArray();
            }
        }

        [Fact]
        public void MapAndHudToggleTouchedPartsJoinTheMapLayerAndEachCameraHasItsLights()
        {
            MapBuilderScript map = Play(0, 0,
                "#############",
                "#...........#",
                "#P...T...HH.#",
                "#P.......HH.#",
                "#############");
            int mapLayer = LayerMask.NameToLayer("Map");
            GameObject ladder = GameObject.Find("Ladder(Clone)");
            // The floor block at (1,0,0) is on the Map layer from the start; the ladder joins it
            // only once the player has walked up to it.
            Assert.Equal(mapLayer, Engine.Objects.First(o => o.tag == "floor" && o.transform.position == new Vector3(1, 0, 0)).layer);
            Assert.NotEqual(mapLayer, ladder.layer);
            Run("hold W 2");
            Assert.Equal(mapLayer, ladder.layer);

            // M toggles the minimap and K the HUD, each press flipping it off or back on.
            Assert.DoesNotContain("Canvas/Minimap", Run("press M", "screen"));
            Assert.Contains("Canvas/Minimap", Run("press M", "screen"));
            Assert.DoesNotContain("HP: 100", Run("press K", "screen"));
            Assert.Contains("HP: 100", Run("press K", "screen"));

            Light[] lights = { map.gameLight, map.lights[1], map.mapLight };
            LightProbe minimap = map.minimap.gameObject.AddComponent<LightProbe>();
            LightProbe player = map.player.cam.gameObject.AddComponent<LightProbe>();
            minimap.lights = player.lights = lights;
            Run("wait 0.5");
            // The minimap camera renders with only mapLight on and the player camera with the
            // other two, while all three are enabled again outside rendering.
            Assert.Equal(new[] { false, false, true }, minimap.on);
            Assert.Equal(new[] { true, true, false }, player.on);
            Assert.All(lights, light => Assert.True(light.enabled));
            Assert.Contains(map.minimap.ambients, ambient => ambient.isPlaying);
            // The player's capsule is on the Map layer as well.
            Assert.Equal(mapLayer, map.player.capsule.gameObject.layer);
        }

        [Fact]
        public void AGrantReachesSteamAndWithoutAClientItsFailureIsLogged()
        {
            AchievementScript achievements = Find<AchievementScript>("Loader");
            achievements.AchievementGet(AchievementType.WriteReview);
            Assert.True(Granted("WriteReview"));

            // With no client the grant is not stored, and the log shows the message and then the
            // caught InvalidOperationException; "\\r?\\n" accepts either line ending.
            SteamManager.Initialized = false;
            achievements.AchievementGet(AchievementType.SevenDaysInARow);
            Assert.False(Granted("SevenDaysInARow"));
            Assert.Matches("You got achievement SevenDaysInARow\\r?\\nSomething went wrong System.InvalidOperationException", output.ToString());
        }
    }
}
