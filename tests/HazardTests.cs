/*
 * Builds small levels from row strings and checks shooting, crate carrying, the two enemy kinds,
 * the hazards and the moving parts. Each test calls Play with the rows, drives the game with Run
 * commands such as look, press, hold and wait, and then reads components, positions, HP and
 * console text back. Restart comes before any second Play in the same test. All<T> finds the
 * components a level made, and Move samples moving parts over time to check that they travel and,
 * where grouped, move out of step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs 7, 11 and 12: shooting and carrying, the enemies, the hazards and moving parts, on levels made for them.
    public class HazardTests : HostTest
    {
        /// <summary>
        /// Takes the first T on each object in Engine.Objects, in that order, and skips objects
        /// without one, so an object with two T counts once and [0] is the first such object
        /// listed.
        /// </summary>
        static T[] All<T>() where T : Component
        {
            return Engine.Objects.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
        }

        [Fact]
        public void ShotsFlyAlongTheViewWithTheCrosshairSpreadAndSparkOnWalls()
        {
            MapBuilderScript map = Play(0, 0, "##########", "#........#", "#........#", "#P.......#", "#P.......#", "##########");
            Run("look 0 10", "hold Mouse0 0.9");
            Vector3 view = map.player.cam.transform.forward;
            BulletScript[] bullets = All<BulletScript>();
            Assert.True(bullets.Length >= 2);
            // The lower bound of 0.001 requires every bullet to leave the exact view line, so the
            // spread is in use; 0.14 caps how far it strays.
            Assert.All(bullets, b => Assert.InRange((b.direction - view).magnitude, 0.001f, 0.14f));
            Assert.True(map.cross.shootOffset >= 6);
            // The top bar sits at 5 plus the current offset, so an offset of 6 puts it at 11; the
            // float comparison is exact.
            Assert.Equal(5 + map.cross.shootOffset, map.cross.top.transform.localPosition.y);
            Run("wait 0.5");
            // Half a second lets every bullet reach a wall and go, and at least one spark effect
            // must exist, found by its cloned name.
            Assert.Empty(All<BulletScript>());
            Assert.Contains(Engine.Objects, g => g.name == "Sparks(Clone)");
        }

        [Fact]
        public void CrateLookedAtIsCarriedDroppedWhenLookingAwayAndThrownByAShot()
        {
            PlayerController player = Play(0, 0, "##########", "#........#", "#P.......#", "#P.c.....#", "##########").player;
            CrateScript crate = All<CrateScript>()[0];
            Run("look 0 -25", "press E", "wait 0.5");
            Assert.Same(crate, player.carriedCrate);
            Assert.False(crate.body.useGravity);
            Assert.True(crate.transform.position.y > 1.1f);
            Run("look 0 40");
            Assert.Null(player.carriedCrate);
            Assert.True(crate.body.useGravity);
            // After a second to settle, the view turns back and E picks the crate up again; the
            // shot then both releases it and sends it along x faster than 10.
            Run("wait 1", "look 0 -40", "press E", "press Mouse0");
            Assert.Null(player.carriedCrate);
            Assert.True(crate.body.velocity.x > 10);
        }

        [Fact]
        public void SkeletonHopsAStairThenPatrolsTurningAtTheWallAndTheLedge()
        {
            // The player is shut in above, out of the skeleton's sight.
            Play(0, 0, "############", "#P#........#", "#P#........#", "###........#", "#..........#", "#..........#",
                "#..Z.......#", "#..Z..######", "############");
            BasicEnemyScript skeleton = All<BasicEnemyScript>()[0];
            float left = 99, right = 0;
            // Sixty samples of 0.1 s give 6 s of patrol, and the height is checked at each one, so
            // a fall from the raised floor fails at once.
            for (int k = 0; k < 60; k++)
            {
                Run("wait 0.1");
                Assert.Equal(2.45f, skeleton.transform.position.y, 0.1f);
                left = Mathf.Min(left, skeleton.transform.position.x);
                right = Mathf.Max(right, skeleton.transform.position.x);
            }
            Assert.False(skeleton.isAngry);
            // The bounds bracket the raised floor of the last row but one, columns 6 to 10: a turn
            // near 6 is at the ledge and one near 10 is at the wall.
            Assert.InRange(left, 5.5f, 6.5f);
            Assert.InRange(right, 9.3f, 10.3f);
        }

        [Fact]
        public void SkeletonChasesThePlayerAndHitsOnlyInItsAttackWindowThrowingThePlayerAway()
        {
            PlayerController player = Play(0, 0, "#################", "#...............#", "#Z.............P#", "#Z.............P#", "#################").player;
            BasicEnemyScript skeleton = All<BasicEnemyScript>()[0];
            int hits = 0;
            // 200 steps of 0.0167 s are about 3.3 s, one frame each, so each HP drop is caught in
            // the frame it happens.
            for (int k = 0; k < 200; k++)
            {
                float hp = player.GetHP();
                Run("wait 0.0167");
                if (player.GetHP() < hp)
                {
                    hits++;
                    // Positive x points away from the skeleton, which starts at the left end of
                    // the corridor.
                    Assert.True(player.body.velocity.x > 0, "thrown toward the skeleton");
                }
            }
            Assert.True(skeleton.isAngry);
            // At least two hits shows repeated attacks; at most ten in 3.3 s shows that hits come
            // only in attack windows, not every frame.
            Assert.InRange(hits, 2, 10);
        }

        [Fact]
        public void ShooterIdlesThenTurnsAndShootsAPlayerInRangeAndWalksTheWayItFacesWhenItLosesThem()
        {
            PlayerController player = Play(0, 0, "############", "#..........#", "#....P..G..#", "#....P..G..#", "############").player;
            ShooterEnemyScript shooter = All<ShooterEnemyScript>()[0];
            // The shooter stands in column 8 of its row string and its x is 8, so a cell's x
            // equals its column index.
            Assert.Equal(8, shooter.transform.position.x, 0.01f);
            Assert.Equal(100, player.GetHP());
            Run("wait 2.5");
            // A y angle of 270 turns forward (+z) to -x by Unity's rotation convention, toward the
            // player at column 5.
            Assert.Equal(270, shooter.transform.eulerAngles.y, 1f);
            Assert.True(shooter.isAngry);
            Assert.True(player.GetHP() <= 90);

            // One that loses the player while facing right (its shots throw the player out of its
            // range) idles, turns and walks left.
            Restart();
            player = Play(0, 0, "################", "#..............#", "#...G.P........#", "#...G.P........#", "################").player;
            shooter = All<ShooterEnemyScript>()[0];
            // HP below 100 right after Play shows that the shooter fired during Play itself.
            Assert.True(player.GetHP() < 100);
            Assert.False(shooter.isAngry);
            Run("wait 6");
            Assert.Equal(270, shooter.transform.eulerAngles.y, 1f);
            float x = shooter.transform.position.x;
            Run("wait 0.5");
            // It must cover more than 0.2 along -x in half a second, so it walks the way it faces.
            Assert.True(shooter.transform.position.x < x - 0.2f);
        }

        [Fact]
        public void ThreeShotsKillAnEnemyThatFallsAsARagdollFadesAndCounts()
        {
            MapBuilderScript map = Play(0, 0, "###########", "#.........#", "#P....G...#", "#P....G...#", "###########");
            ShooterEnemyScript enemy = All<ShooterEnemyScript>()[0];
            Material skin = enemy.GetComponentInChildren<SkinnedMeshRenderer>().material;
            float chest = enemy.bodyParts[0].transform.position.y;
            Run("look 0 -3", "hold Mouse0 0.5", "wait 0.5");
            Assert.Equal(1, map.enemiesKilled);
            Assert.False(enemy.anim.enabled);
            // With the animator off and the chest part no longer kinematic, physics takes the
            // body, which must drop more than 0.3 below where it stood.
            Assert.False(enemy.bodyParts[0].isKinematic);
            Assert.True(enemy.bodyParts[0].transform.position.y < chest - 0.3f);
            Run("wait 0.3");
            // 3000 is Unity's Transparent render queue, which lets the skin fade through its
            // alpha.
            Assert.Equal(3000, skin.renderQueue);
            Assert.True(skin.color.a < 1);
            Run("wait 1");
            // Compared with == rather than Assert.Null, since the engine's equality reports a
            // destroyed object as null while the C# reference is still set.
            Assert.True(enemy == null);
        }

        [Fact]
        public void AHitFlashesTheEnemyAndLowersItsHpAndTheFlashEnds()
        {
            // Out of the shooter's range, so that it does not turn on the player meanwhile.
            Play(0, 0, "##############", "#............#", "#P........G..#", "#P........G..#", "##############");
            ShooterEnemyScript enemy = All<ShooterEnemyScript>()[0];
            Material skin = enemy.GetComponentInChildren<SkinnedMeshRenderer>().material;
            Run("look 0 -2", "press Mouse0", "wait 0.35");
            // One shot leaves 2, so an enemy starts with 3, matching the three shots of the kill
            // test.
            Assert.Equal(2, enemy.HPleft);
            Assert.True(skin.color.b < 1);
            Run("wait 1");
            // A second later HP is still 2 and the colour is plain white, so the flash has ended
            // and nothing else hit it.
            Assert.Equal(2, enemy.HPleft);
            Assert.Equal(Color.white, skin.color);
        }

        [Fact]
        public void SawHitsOnceThenDrainsUntilThePlayerLeaves()
        {
            PlayerController player = Play(0, 0, "###########", "#.........#", "#P........#", "#P..S.....#", "###########").player;
            Run("hold W 0.8");
            // The range of 86 to 90 leaves room for up to 0.4 s of drain at the 10 per second that
            // deltaHP then shows.
            Assert.InRange(player.GetHP(), 86, 90);
            Assert.Equal(-10, player.deltaHP);
            float hp = player.GetHP();
            Run("wait 0.3");
            // At -10 per second, 0.3 s costs 3 HP, within 0.2.
            Assert.Equal(hp - 3, player.GetHP(), 0.2f);
            Run("hold W 0.6", "wait 0.2");
            hp = player.GetHP();
            Run("wait 0.3");
            // After walking on, the player has cleared the saw, so the drain stops and HP holds
            // still.
            Assert.Equal(0, player.deltaHP);
            Assert.Equal(hp, player.GetHP());
        }

        [Fact]
        public void SpikeThrowsThePlayerBackAndHurts()
        {
            PlayerController player = Play(0, 0, "###########", "#.........#", "#P...^....#", "#P...^....#", "###########").player;
            Run("hold W 1");
            // Exactly 80 after a second of walking in means one hit of 20 with no drain after it.
            Assert.Equal(80, player.GetHP());
            Assert.True(player.body.velocity.x < 0);
        }

        [Fact]
        public void PipeLiftsAPlayerInItsColumnBlocksOneWalkingInAndKillsItWhileItRetracts()
        {
            PlayerController player = Play(0, 0, "#########", "#.......#", "#.......#", "#.......#", "#...P...#", "#...P...#",
                "#...|...#", "#...|...#", "#...|...#", "#########").player;
            // Above 3.5 right after Play shows that the pipe below has already lifted the player.
            Assert.True(player.transform.position.y > 3.5f);
            Assert.Equal(100, player.GetHP());
            Run("hold S 0.8");
            // Up to 30 steps of 0.1 s, 3 s in all, ending early once the player is dead.
            for (int k = 0; k < 30 && player.GetHP() != PlayerController.DEAD; k++)
            {
                Run("hold W 0.1");
                Assert.True(player.transform.position.x < 3.5f, "stopped at the column's side");
            }
            // The death message names the pipe and is read from the whole console output, not from
            // one Run.
            Assert.Contains("I died from kolotushka", output.ToString());
        }

        [Fact]
        public void GroupedSpikesAndSawsMoveInTurnAlsoAfterADeathAndOnSteppedFloors()
        {
            MapBuilderScript map = Play(0, 0, "############", "#..........#", "#..........#", "#P..^^^.SSS#", "#P..^^^....#", "############");
            // The second pass kills the player and waits 6 s, so the grouped parts must still move
            // in turn after a death.
            for (int life = 0; life < 2; life++)
            {
                if (life == 1)
                {
                    map.player.Die("test");
                    Run("wait 6");
                }
                SpikeMovementScript[] spikes = All<SpikeMovementScript>();
                Assert.Equal(3, spikes.Length);
                Move(spikes, true);
                Move(All<SawMovementScript>(), true);
            }

            // Spike columns that step up or down build whole levels, and each spike moves.
            foreach (string[] rows in new[]
            {
                new[] { "##########", "#........#", "#........#", "#P.......#", "#P..^....#", "#...^^^..#", "#####^^###", "##########" },
                new[] { "############", "#..........#", "#..........#", "#P.........#", "#P..^^.....#", "#...^^^^...#", "######^^####", "############" },
                new[] { "############", "#..........#", "#..........#", "#P.........#", "#P....^^...#", "#...^^^^...#", "#...^^######", "############" }
            })
            {
                Restart();
                map = Play(0, 0, rows);
                // The right wall sits half a cell short of the row length, 9.5 for 10-character
                // rows and 11.5 for 12, so the stepped spike columns leave the width as it is.
                Assert.Equal(rows[0].Length - 0.5f, map.rightWall.transform.position.x);
                Move(All<SpikeMovementScript>(), false);
            }
        }

        // Over 4.5 s each part travels, and parts that move in turn are apart at some moment.
        void Move(MovementScript[] parts, bool inTurn)
        {
            // Sentinels of 9 and -9 lie outside any height reached, so the first sample sets both.
            float[] low = parts.Select(m => 9f).ToArray(), high = parts.Select(m => -9f).ToArray();
            bool apart = false;
            for (int k = 0; k < 45; k++)
            {
                Run("wait 0.1");
                float[] y = parts.Select(m => m.transform.position.y).ToArray();
                low = low.Zip(y, Mathf.Min).ToArray();
                high = high.Zip(y, Mathf.Max).ToArray();
                // Set once any sample has heights more than 0.3 apart, and never cleared, so one
                // such moment is enough.
                apart |= y.Max() - y.Min() > 0.3f;
            }
            Assert.All(high.Zip(low, (h, l) => h - l), travel => Assert.True(travel > 0.4f));
            Assert.True(apart || !inTurn);
        }

        [Fact]
        public void MovingBlocksSlideAwayWhileThePlayerIsNearAndBackWhenItLeaves()
        {
            Play(0, 0, "##############", "#............#", "#............#", "#P...........#", "#P...........#", "#######===####", "##############");
            GameObject[] blocks = Engine.Objects.Where(g => g.name == "MovingBlock(Clone)").ToArray();
            Run("hold W 1", "wait 0.6");
            Assert.All(blocks, b => Assert.True(b.transform.position.z > 1));
            Run("hold S 1.5", "wait 0.6");
            // Exact equality: each block returns to z 0, not only near it.
            Assert.All(blocks, b => Assert.Equal(0, b.transform.position.z));

            // A block alone in its row, by the player.
            Restart();
            Play(0, 0, "#######", "#.....#", "#P....#", "#P....#", "###=###", "#######");
            Run("wait 0.6");
            // A block alone in its row moves off within 0.6 s without any input.
            Assert.True(GameObject.Find("MovingBlock(Clone)").transform.position.z > 1);
        }

        [Fact]
        public void ShiftBlockCarriesThePlayerAndReboundsAtWalls()
        {
            PlayerController player = Play(0, 0, "##########", "#........#", "#..P.....#", "#..P.....#", "#..>>....#", "#........#", "##########").player;
            ShiftBlockScript block = All<ShiftBlockScript>()[0];
            float offset = player.transform.position.x - block.transform.position.x, left = 99, right = 0;
            for (int k = 0; k < 50; k++)
            {
                Run("wait 0.1");
                // At every sample the player's velocity source is the block and its x offset from
                // the block holds within 0.3, so it rides along.
                Assert.Same(block.gameObject, player.velocityAdjuster);
                Assert.Equal(offset, player.transform.position.x - block.transform.position.x, 0.3f);
                left = Mathf.Min(left, block.transform.position.x);
                right = Mathf.Max(right, block.transform.position.x);
            }
            // The block starts in columns 3 and 4, so reaching below 2 and beyond 6.5 means it
            // went both ways.
            Assert.True(left < 2 && right > 6.5f);
        }

        [Fact]
        public void ShiftBlockSquishesThePlayerAgainstAWallAndCrouchingUnderALedge()
        {
            PlayerController player = Play(0, 0, "##############", "#............#", "#............#", "#..........P.#", "#.>>.......P.#", "##############").player;
            Assert.Equal(100, player.GetHP());
            // Run returns the output it produced; HP is full before, so the death comes from the
            // block.
            Assert.Contains("I died from squished by block", Run("hold W 1"));
            // Crouching, carried back under a ledge in the upper cell.
            Restart();
            Play(0, 0, "##############", "#............#", "#............#", "###.P........#", "#...P........#", "#...>>.......#", "#............#", "##############");
            Assert.Contains("I died from squished by block", Run("hold LeftControl 4"));
        }

        [Fact]
        public void CrateBreaksAfterTenHits()
        {
            Play(0, 0, "######", "#....#", "#P...#", "#P..c#", "######");
            CrateScript crate = All<CrateScript>()[0];
            Run("look 0 -18", "hold Mouse0 1");
            // After 1 s of fire the crate still stands, so fewer than ten hits have landed; 1.6 s
            // more brings the tenth.
            Assert.True(crate.GetComponent<Collider>().enabled);
            Run("hold Mouse0 1.6");
            Assert.False(crate.GetComponent<Collider>().enabled);
            Assert.All(crate.parts, part => Assert.True(part.activeSelf));
            Run("wait 5");
            // Five seconds later the crate object is gone, checked with == for the same reason as
            // the ragdoll.
            Assert.True(crate == null);
        }

        [Fact]
        public void ShotTntExplodesAndKillsThePlayerAndAnEnemyAndBreaksACrateNearby()
        {
            MapBuilderScript map = Play(0, 0, "#########", "#.......#", "#P....#Z#", "#P..xc#Z#", "#########");
            // Single picks the one crate of type Normal, leaving out the level's other crate, and
            // throws if there is not exactly one.
            CrateScript crate = All<CrateScript>().Single(c => c.type == CrateType.Normal);
            Assert.Contains("I died from exlopsion", Run("look 0 -18", "hold Mouse0 0.1", "wait 0.5"));
            // The enemy behind the inner wall counts as killed, so the blast reaches past that
            // wall.
            Assert.Equal(1, map.enemiesKilled);
            // The normal crate's collider is off, so the blast broke it.
            Assert.False(crate.GetComponent<Collider>().enabled);
        }
    }
}
