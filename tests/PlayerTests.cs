/*
 * Builds small levels from rows of characters and checks the objects they produce, player movement
 * and looking, crouching, climbing, fall damage, the flashlight and pickups. Room wraps the given
 * rows in a top and bottom row of '#' as wide as the first row, and Play builds the level and
 * returns the map builder whose player, HUD texts, lights and cameras the tests read. Spawned
 * objects are counted through Engine.Objects by their "(Clone)" names. Movement is driven by Run
 * commands such as hold, look and wait, and positions are compared within a tolerance.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs 5, 6 and 8: building a level, moving the player, pickups and the HUD; and the fall and pickup rules.
    public class PlayerTests : HostTest
    {
        /// <summary>
        /// Counts instantiated copies, which Unity names with a "(Clone)" suffix; an object
        /// carrying the bare name is not counted.
        /// </summary>
        static int Count(string name)
        {
            return Engine.Objects.Count(o => o.name == name + "(Clone)");
        }

        /// <summary>
        /// Example: Room("#P.#") gives "####", "#P.#", "####". With no rows, middle[0] throws
        /// IndexOutOfRangeException.
        /// </summary>
        static string[] Room(params string[] middle)
        {
            string wall = new string('#', middle[0].Length);
            return new[] { wall }.Concat(middle).Append(wall).ToArray();
        }

        [Fact]
        public void LevelIsBuiltFromItsTexture()
        {
            MapBuilderScript map = Play(40, 2, Room(
                "#d......~......#.............#",
                "#..............#....v........#",
                "#.....HH.......#.............#",
                "#.....HH.....|.#......>>.....#",
                "#P.T..HH..K..|E#Z.#G.#.......#",
                "#P.?..HH.D...|E#Z.#G.#S.^.cx.#",
                "###########==#################"));

            string[] kinds = { "Player", "Exit", "Ladder", "Skeleton", "Shooter", "Saw", "Spike", "Pipe", "MovingBlock", "Torch", "Sign",
                "Key", "Stalactite", "Stalagmite", "Droplet", "ShiftBlock", "Crate", "TNTCrate", "Health", "Coin" };
            // Tall pairs of letters such as the two P cells and the two E cells yield one object
            // each, as Player1 and Exit1 show.
            Assert.Equal("Player1 Exit1 Ladder4 Skeleton1 Shooter1 Saw1 Spike1 Pipe1 MovingBlock2 Torch1 Sign1 Key1 Stalactite1 Stalagmite1 " +
                "Droplet1 ShiftBlock2 Crate1 TNTCrate1 Health2 Coin9", string.Join(" ", kinds.Select(k => k + Count(k))));
            Assert.Equal(new Vector3(1, 2.45f, 0), map.player.transform.position);
            Assert.Equal(2, map.lights.Count);

            // Of the 110 blocks, the three under the inner walls are hidden on all four sides and make no mesh.
            Assert.Equal(107, map.blockCombos.Count);
            // The blocks merge into one mesh with three submeshes, and no separate
            // blockCombination object is left in the scene.
            Assert.Equal(3, Find<MeshFilter>("AllCombination").mesh.subMeshCount);
            Assert.Null(GameObject.Find("blockCombination"));

            Camera minimap = Find<Camera>("MinimapCamera");
            // The room is 30 cells wide and 9 tall, so the width decides: size 15 is half of 30,
            // the centre x 14.5 lies midway between columns 0 and 29, and the right wall sits at
            // 29.5, half a cell past the last column.
            Assert.Equal(15, minimap.orthographicSize);
            Assert.Equal(new Vector3(14.5f, 3.5f, -10), minimap.transform.position);
            Assert.Equal(new Vector3(29.5f, 0, 0), GameObject.Find("RightWall").transform.position);

            Assert.Equal("Level 1", map.fade.text.text);
            Assert.False(map.fade.gameObject.activeSelf);
        }

        [Fact]
        public void MinimapFitsATallLevelByItsHeight()
        {
            Play(0, 0, Room("#..#", "#..#", "#P.#", "#P.#"));

            Camera minimap = Find<Camera>("MinimapCamera");
            // Six rows against four columns: the size 3 is half the height, so the height decides
            // when it exceeds the width.
            Assert.Equal(3, minimap.orthographicSize);
            Assert.Equal(new Vector3(1, 2.5f, -10), minimap.transform.position);
        }

        [Fact]
        public void PlayerWalksStrafesJumpsAndLooksWithinLimits()
        {
            PlayerController player = Play(0, 0, Room("#........#", "#........#", "#P.......#", "#P.......#")).player;
            Transform body = player.transform;

            // Holding W walks along +x, from the spawn at 1 to about 3 in 0.5 s.
            Run("hold W 0.5");
            Assert.Equal(3, body.position.x, 0.1);
            Run("look -60 0", "hold D 0.5");
            Assert.Equal(4.5, body.position.x, 0.1);
            // After the jump, 1.2 s is enough to land back at y 1.45.
            Run("hold Space 0.2");
            Assert.True(body.position.y > 2);
            Run("wait 1.2");
            Assert.Equal(1.45, body.position.y, 0.01);

            // More look steps are sent than each end needs, so 45 and 280 (that is −80, as
            // eulerAngles reports 0 to 360) are the pitch limits.
            for (int k = 0; k < 6; k++)
                Run("look 0 -10");
            Assert.Equal(45, player.cam.transform.eulerAngles.x, 0.01);
            for (int k = 0; k < 20; k++)
                Run("look 0 5");
            Assert.Equal(280, player.cam.transform.eulerAngles.x, 0.01);

            // Placing the body outside the room kills the player within 0.1 s, as the returned log
            // text shows.
            body.position = new Vector3(-3, 2, 0);
            Assert.Contains("I died from out of bounds", Run("wait 0.1"));
        }

        [Fact]
        public void CrouchStaysDownUnderACeiling()
        {
            PlayerController player = Play(0, 0, Room("#.........#", "#.........#", "#P..####..#", "#P........#")).player;

            // Holding LeftControl with W crouches under the four-block ceiling: the sit capsule
            // replaces the standing one and the camera drops to local y 0.
            Run("hold LeftControl+W 2", "wait 0.5");
            Assert.True(player.sitCapsule.gameObject.activeSelf);
            Assert.False(player.capsule.gameObject.activeSelf);
            Assert.Equal(0, player.cam.transform.localPosition.y);

            // W alone stands the player up again, with the camera back at local y 1.
            Run("hold W 2", "wait 0.5");
            Assert.True(player.capsule.gameObject.activeSelf);
            Assert.Equal(1, player.cam.transform.localPosition.y);
        }

        [Fact]
        public void PlayerClimbsALadderLookingUpAndHangsOnIt()
        {
            PlayerController player = Play(0, 0, Room("#........#", "#........#", "#........#", "#...HH...#", "#P..HH...#", "#P..HH...#")).player;

            // Walking into the ladder while looking up climbs to about 2.9, and the same height
            // 0.5 s later with no input shows the player hangs there instead of falling.
            Run("hold W 0.6", "look -60 0", "look 0 2", "hold W 0.5");
            float height = player.transform.position.y;
            Assert.Equal(2.9, height, 0.1);
            Run("wait 0.5");
            Assert.Equal(height, player.transform.position.y, 0.1);
        }

        // Over a gap of N cells the player falls N - 0.45 blocks: two blocks are free, each one more costs 10 HP.
        [Theory]
        [InlineData(3, "HP: 100")]
        [InlineData(4, "HP: 90")]
        [InlineData(13, "Cubic world has won!")]
        public void FallDamageStartsPastTwoBlocks(int gap, string hp)
        {
            // Gap 3 falls 2.55 blocks, within the free two plus part of one: 100 HP. Gap 4 falls
            // 3.55: 90 HP. Gap 13 falls 12.55, more than 100 HP can cover.
            string[] shaft = new[] { "#P..#", "#P..#" }.Concat(Enumerable.Repeat("#...#", gap)).ToArray();

            Assert.Equal(hp, Play(0, 0, Room(shaft)).HPText.text);
        }

        [Fact]
        public void FlashlightDrainsItsBatteryGoesOutAndRecharges()
        {
            PlayerController player = Play(0, 0, Room("#P.#", "#P.#")).player;
            Transform battery = player.flash.battery.transform;

            // 0.8 after 2 s means a drain of 0.1 per second, so 8.1 s more empties the battery and
            // the light goes out; 5.1 s off refills it to 1.
            Run("press F", "wait 2");
            Assert.True(player.flash.flash.enabled);
            Assert.Equal(0.8, battery.localScale.y, 0.02);
            Run("wait 8.1");
            Assert.False(player.flash.flash.enabled);
            Run("wait 5.1");
            Assert.Equal(1, battery.localScale.y);
        }

        [Fact]
        public void PickupsCountHealAndShowTheKeyAndDamageFlashes()
        {
            MapBuilderScript map = Play(1, 1, Room(
                "#.........#",
                "#.........#",
                "#P........#",
                "#P........#",
                "##........#",
                "##........#",
                "##........#",
                "##........#",
                "##........#",
                "##.......E#",
                "##nn..nKnE#"));

            // Jumping off the pillar falls 8.8 blocks: 60 damage, and the screen flashes.
            Assert.Contains("Canvas/HP: HP: 40\n", Run("hold W+Space 0.3", "wait 2", "screen"));
            // An alpha above zero means the damage flash is still visible.
            Assert.True(map.hurtImage.image.color.a > 0);

            // Walking right for 1.4 s collects the coin, the health and the key: HP rises from 40
            // to 90, the key icon and exit marker appear and the exit portal activates.
            string screen = Run("hold W 1.4", "screen");
            Assert.Contains("Canvas/Coins: Coins: 1/1\n", screen);
            Assert.Contains("Canvas/HP: HP: 90\n", screen);
            Assert.Contains("Canvas/KeyIcon\n", screen);
            Assert.Contains("Canvas/ExitMarker\n", screen);
            Assert.True(map.ems.exit.portal.activeSelf);
            // Each collected pickup is destroyed, so none of their clones remain.
            Assert.Equal(0, Count("Coin") + Count("Health") + Count("Key"));
        }

        [Fact]
        public void HealthKitStaysAtFullHealthAndHealsUpToAHundred()
        {
            MapBuilderScript map = Play(0, 1, Room("#.....#", "#P....#", "#Pnn.n#"));

            // At full health the kit is walked over but not used, so one Health clone stays.
            Run("hold W 1");
            Assert.Equal(1, Count("Health"));
            map.player.HurtPlayer(15, "test");
            // After 15 damage, walking back uses the kit, and HP stops at 100 instead of going
            // past it.
            Run("hold S 1");
            Assert.Equal(0, Count("Health"));
            Assert.Equal("HP: 100", map.HPText.text);
        }
    }
}
