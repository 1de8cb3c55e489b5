using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace Host
{
    // The Game scene's prefabs, one block 1 unit. A 2-tall object's root is placed at its lower cell's
    // centre and ends up at the centre of its 1.9-high capsule, which the floor pushes up out of it.
    public static class Prefabs
    {
        const int PlayerLayer = 14;

        // MapBuilderScript.prefabs, in the order of HOST.md's colour table.
        public static GameObject[] Level(GameObject bullet)
        {
            GameObject wall = Wall();
            GameObject shiftBlock = ShiftBlock();
            return new[]
            {
                wall, Block(), Ladder(), Player(bullet), Saw(), Spike(), Pipe(), MovingBlock(), Exit(), Torch(),
                Skeleton(), Pickup("Key", PickupType.Key, 0), Shooter(bullet), Plain("Stalactite"), Plain("Stalagmite"),
                wall, Droplet(), shiftBlock, shiftBlock, Crate("Crate", CrateType.Normal), Crate("TNTCrate", CrateType.TNT), Sign()
            };
        }

        public static GameObject Bullet()
        {
            GameObject bullet = new GameObject("Bullet");
            BulletScript script = bullet.AddComponent<BulletScript>();
            script.speed = 25;
            script.damage = 10;
            script.hitPower = 3;
            GameObject sparks = new GameObject("Sparks");
            sparks.AddComponent<ParticleSystem>();
            script.sparksPrefab = Engine.MakePrefab(sparks);
            SphereCollider sphere = bullet.AddComponent<SphereCollider>();
            sphere.radius = 0.05f;
            sphere.isTrigger = true;
            bullet.AddComponent<Rigidbody>().isKinematic = true;
            return Engine.MakePrefab(bullet);
        }

        public static GameObject Pickup(string name, PickupType type, float amount)
        {
            GameObject pickup = new GameObject(name);
            Box(pickup, Vector3.zero, new Vector3(0.5f, 0.5f, 1), true);
            PickupScript script = pickup.AddComponent<PickupScript>();
            script.type = type;
            script.amount = amount;
            script.AmpCoef = 0.1f;
            script.freqCoef = 2;
            script.rotationSpeed = 90;
            Shape(pickup);
            return Engine.MakePrefab(pickup);
        }

        // A stone or a crystal: only its mesh is used, combined into the map's meshes.
        public static GameObject Rock(string name)
        {
            GameObject rock = new GameObject(name);
            rock.AddComponent<MeshFilter>().mesh = Cube(0.2f);
            return Engine.MakePrefab(rock);
        }

        public static GameObject CrystalLight()
        {
            GameObject light = new GameObject("CrystalLight");
            light.AddComponent<Light>().intensity = 0.5f;
            return Engine.MakePrefab(light);
        }

        // Prefab 0: a flat piece 0.01 square facing its +z; its collider is a slab 0.1 deep behind the face,
        // so the scaled copies that line the level are solid outside it and the backings stay out of the
        // player's way.
        static GameObject Wall()
        {
            GameObject wall = new GameObject("Wall");
            Box(wall, new Vector3(0, 0, -0.05f), new Vector3(0.01f, 0.01f, 0.1f), false);
            wall.AddComponent<MeshFilter>().mesh = new Mesh
            {
                vertices = new[] { new Vector3(-0.005f, -0.005f, 0), new Vector3(0.005f, -0.005f, 0), new Vector3(-0.005f, 0.005f, 0), new Vector3(0.005f, 0.005f, 0) }
            };
            wall.AddComponent<MeshRenderer>();
            wall.transform.rotation = Quaternion.Euler(0, 180, 0);
            wall.transform.localScale = new Vector3(100, 100, 1);
            return Engine.MakePrefab(wall);
        }

        static GameObject Block()
        {
            GameObject block = new GameObject("Block");
            SmartBlockScript smart = block.AddComponent<SmartBlockScript>();
            smart.endBlock = Engine.MakePrefab(Solid("EndBlock"));
            smart.midBlockH = Engine.MakePrefab(Solid("MidBlockH"));
            smart.midBlockV = Engine.MakePrefab(Solid("MidBlockV"));
            return Engine.MakePrefab(block);
        }

        // A block: a solid cube tagged "floor" on the root and its mesh on a child.
        static GameObject Solid(string name)
        {
            GameObject block = new GameObject(name);
            block.tag = "floor";
            Box(block, Vector3.zero, Vector3.one, false);
            Shape(Part("Mesh", block.transform, Vector3.zero));
            return block;
        }

        static GameObject MovingBlock()
        {
            GameObject block = Solid("MovingBlock");
            block.AddComponent<SmartBlockScript>().movBlock = block.AddComponent<AudioSource>();
            return Engine.MakePrefab(block);
        }

        // Placed between its two cells.
        static GameObject Ladder()
        {
            GameObject ladder = new GameObject("Ladder");
            ladder.tag = "ladder";
            Box(ladder, Vector3.zero, new Vector3(2, 1, 1), true);
            ladder.AddComponent<LadderScript>();
            Shape(Part("Mesh", ladder.transform, new Vector3(0, 0, 0.45f)));
            return Engine.MakePrefab(ladder);
        }

        static GameObject Player(GameObject bullet)
        {
            GameObject root = new GameObject("Player");
            root.tag = "Player";
            root.layer = PlayerLayer;
            PlayerController player = root.AddComponent<PlayerController>();
            player.body = root.AddComponent<Rigidbody>();
            player.capsule = Capsule("Capsule", root.transform, Vector3.zero, 1.9f);
            // The crouching capsule fills the lower cell and, like the standing one, holds the centre that the
            // ground rays start from, so they do not meet it.
            player.sitCapsule = Capsule("SitCapsule", root.transform, new Vector3(0, -0.455f, 0), 0.99f);
            player.sitCapsule.gameObject.SetActive(false);

            GameObject cam = Part("Camera", root.transform, new Vector3(0, 1, 0));
            player.cam = cam.AddComponent<Camera>();
            cam.AddComponent<PlayerCameraScript>();
            cam.AddComponent<PostProcessingBehaviour>();
            GameObject flash = Part("FlashLight", cam.transform, Vector3.zero);
            player.flash = flash.AddComponent<FlashLightScript>();
            player.flash.flash = flash.AddComponent<Light>();
            player.flash.flash.enabled = false;
            player.flash.on = flash.AddComponent<AudioSource>();
            player.flash.off = flash.AddComponent<AudioSource>();
            GameObject arms = Part("Arms", cam.transform, Vector3.zero);
            player.armsAnim = arms.AddComponent<Animator>();
            player.muzzle = Part("Muzzle", arms.transform, new Vector3(0, -0.2f, 0.5f));
            player.muzzleDistortion = Part("Distortion", player.muzzle.transform, Vector3.zero).AddComponent<ParticleSystem>();
            player.smokeParticles = Part("Smoke", player.muzzle.transform, Vector3.zero).AddComponent<ParticleSystem>();

            // The ceiling detector watches the cell above the head (the upper cell while crouching); the
            // side detectors span both cells, 1.8 high at the parent's scale (1, 3, 1).
            player.ceil = CeilingDetector("CeilingDetector", root.transform, new Vector3(0, 1.55f, 0), new Vector3(0.4f, 0.4f, 0.4f));
            GameObject sides = Part("SideDetectors", root.transform, Vector3.zero);
            player.rightDetector = CeilingDetector("RightDetector", sides.transform, new Vector3(0.4f, 0, 0), new Vector3(0.2f, 0.6f, 0.4f));
            player.leftDetector = CeilingDetector("LeftDetector", sides.transform, new Vector3(-0.4f, 0, 0), new Vector3(0.2f, 0.6f, 0.4f));
            sides.transform.localScale = new Vector3(1, 3, 1);
            GameObject fog = Part("FogMarker", root.transform, Vector3.zero);
            fog.layer = PlayerLayer;
            Box(fog, Vector3.zero, new Vector3(3, 4, 3), true);
            fog.AddComponent<FogMarkerScript>();
            // Its own body, so that it touches the player's capsule too.
            fog.AddComponent<Rigidbody>().isKinematic = true;

            player.audioStep = root.AddComponent<AudioSource>();
            player.audioShot = root.AddComponent<AudioSource>();
            player.audioSit = root.AddComponent<AudioSource>();
            player.audioAim = root.AddComponent<AudioSource>();
            player.audioJump = root.AddComponent<AudioSource>();
            player.audioPickup = root.AddComponent<AudioSource>();
            player.audioFallDie = root.AddComponent<AudioSource>();
            player.audioHurt1 = root.AddComponent<AudioSource>();
            player.audioHurt2 = root.AddComponent<AudioSource>();

            player.bullet = bullet;
            GameObject deadCamera = new GameObject("DeadCamera");
            deadCamera.AddComponent<Rigidbody>();
            deadCamera.AddComponent<Camera>();
            player.deadCamera = Engine.MakePrefab(deadCamera);
            player.crateLayerMask = 1 << LayerMask.NameToLayer("crateLayer");
            player.speed = 4;
            player.backSpeed = 3;
            player.climbSpeed = 3;
            player.sitSpeed = 4;
            player.jumpPower = 6;
            player.aimTime = 60;
            player.aimPower = 40;
            player.deadTorguePower = 10;

            // Facing +x, along the level; the side detectors are kept unturned, as Update keeps them.
            root.transform.rotation = Quaternion.Euler(0, 90, 0);
            sides.transform.localEulerAngles = new Vector3(0, -90, 0);
            return Engine.MakePrefab(root);
        }

        static CapsuleCollider Capsule(string name, Transform parent, Vector3 center, float height)
        {
            GameObject go = Part(name, parent, Vector3.zero);
            go.tag = "Player";
            go.layer = PlayerLayer;
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.center = center;
            capsule.radius = 0.3f;
            capsule.height = height;
            return capsule;
        }

        static CeilingDetectorScript CeilingDetector(string name, Transform parent, Vector3 position, Vector3 size)
        {
            GameObject go = Part(name, parent, position);
            go.layer = PlayerLayer;
            Box(go, Vector3.zero, size, true);
            return go.AddComponent<CeilingDetectorScript>();
        }

        // The root sits on the floor's top; the blade, half sunk, drops into the floor and back.
        static GameObject Saw()
        {
            GameObject saw = new GameObject("Saw");
            saw.tag = "saw";
            Box(saw, Vector3.zero, new Vector3(0.9f, 0.9f, 0.4f), true);
            SawMovementScript script = saw.AddComponent<SawMovementScript>();
            script.sawOne = Part("SawOne", saw.transform, new Vector3(0, 0, 0.1f));
            script.sawTwo = Part("SawTwo", saw.transform, new Vector3(0, 0, -0.1f));
            Shape(script.sawOne);
            Shape(script.sawTwo);
            script.sound = saw.AddComponent<AudioSource>();
            script.rotateSpeed = 360;
            script.sawDPS = 10;
            script.singleHit = 10;
            script.waitTime = 1;
            return Engine.MakePrefab(saw);
        }

        // Two blocks long along its +z, which the root's turn points up; it retracts 2 units along -z.
        static GameObject Spike()
        {
            GameObject spike = new GameObject("Spike");
            Box(spike, new Vector3(0, 0, 1), new Vector3(0.6f, 0.6f, 2), false);
            SpikeMovementScript script = spike.AddComponent<SpikeMovementScript>();
            script.spikeBottom = Part("SpikeBottom", spike.transform, new Vector3(0, 0, 0.5f));
            Shape(script.spikeBottom);
            Shape(Part("SpikeTop", spike.transform, new Vector3(0, 0, 1.5f)));
            script.sound = spike.AddComponent<AudioSource>();
            script.partSys = Part("Particles", spike.transform, Vector3.zero).AddComponent<ParticleSystem>();
            script.spikeThrowPower = 5;
            script.damage = 20;
            script.waitTime = 1;
            spike.transform.rotation = Quaternion.Euler(-90, 0, 0);
            return Engine.MakePrefab(spike);
        }

        // Rests in the floor under its column and rises by its size; the kinematic body makes its
        // sections' collisions reach PipeMovementScript. The end section fills its cell and the one
        // below, and the mid section the cell under those, where the mid copies' stack (one cell
        // below the end, then down by their index) goes on without a gap. The mid section's pivot
        // sits a tenth below its box, so that when raised it stays under the height where
        // PipeMovementScript turns its collider off.
        static GameObject Pipe()
        {
            GameObject pipe = new GameObject("Pipe");
            pipe.AddComponent<Rigidbody>().isKinematic = true;
            PipeMovementScript script = pipe.AddComponent<PipeMovementScript>();
            script.pipeEndSection = PipeSection("PipeEnd", pipe.transform, -0.5f, 0, 2);
            script.pipeMidSection = PipeSection("PipeMid", pipe.transform, -2.6f, 0.1f, 1);
            script.sound = pipe.AddComponent<AudioSource>();
            script.partSys = Part("Particles", pipe.transform, Vector3.zero).AddComponent<ParticleSystem>();
            return Engine.MakePrefab(pipe);
        }

        // Its +z runs down the column, where the mid sections' copies are stacked; its box starts
        // above the pivot by raise and goes down cells.
        static GameObject PipeSection(string name, Transform parent, float y, float raise, int cells)
        {
            GameObject section = Part(name, parent, new Vector3(0, y, 0));
            section.transform.localRotation = Quaternion.Euler(90, 0, 0);
            Box(section, new Vector3(0, 0, (cells - 1) / 2f - raise), new Vector3(0.8f, 0.8f, cells), false);
            Shape(section);
            return section;
        }

        static GameObject Exit()
        {
            GameObject exit = new GameObject("Exit");
            Box(exit, new Vector3(0, 0.5f, 0), new Vector3(1, 2, 1), true);
            ExitScript script = exit.AddComponent<ExitScript>();
            Shape(Part("Door", exit.transform, new Vector3(0, 0.5f, 0.45f)));
            script.portal = Part("Portal", exit.transform, new Vector3(0, 0.5f, 0.4f));
            Shape(script.portal);
            script.portal.SetActive(false);
            return Engine.MakePrefab(exit);
        }

        static GameObject Torch()
        {
            GameObject torch = new GameObject("Torch");
            torch.AddComponent<AudioSource>();
            Shape(Part("Stick", torch.transform, new Vector3(0, 0.8f, 0.45f)));
            Part("Flame", torch.transform, new Vector3(0, 1.1f, 0.4f)).AddComponent<Light>();
            return Engine.MakePrefab(torch);
        }

        static GameObject Skeleton()
        {
            GameObject root = new GameObject("Skeleton");
            BasicEnemyScript enemy = root.AddComponent<BasicEnemyScript>();
            Enemy(root, enemy);
            enemy.capsule = enemy.anim.GetComponent<Collider>();
            enemy.stairDetector = TriggerDetector(enemy, "StairDetector", root.transform, new Vector3(0, -0.5f, 0.7f), new Vector3(0.3f, 0.3f, 0.3f));
            enemy.playerDetector = TriggerDetector(enemy, "PlayerDetector", root.transform, new Vector3(0, 0, 2.5f), new Vector3(1, 2, 7));
            enemy.playerDetector.isSeeking = true;
            GameObject hitter = Part("Hitter", root.transform, new Vector3(0, 0, 0.35f));
            Box(hitter, Vector3.zero, new Vector3(0.6f, 1.5f, 0.6f), true);
            PlayerHitter playerHitter = hitter.AddComponent<PlayerHitter>();
            playerHitter.owner = enemy;
            playerHitter.damage = 6;
            playerHitter.hitPower = 1;
            enemy.angrySpeed = 3;
            enemy.jumpPower = 5.5f;
            root.transform.rotation = Quaternion.Euler(0, 90, 0);
            return Engine.MakePrefab(root);
        }

        static GameObject Shooter(GameObject bullet)
        {
            GameObject root = new GameObject("Shooter");
            ShooterEnemyScript enemy = root.AddComponent<ShooterEnemyScript>();
            Enemy(root, enemy);
            enemy.shootingRange = TriggerDetector(enemy, "ShootingRange", root.transform, new Vector3(0, 0, 4), new Vector3(1, 2, 8));
            enemy.shootingRange.isSeeking = true;
            enemy.bullet = bullet;
            enemy.spine = Part("Spine", enemy.anim.transform, new Vector3(0, 0.4f, 0));
            enemy.muzzle = Part("Muzzle", root.transform, new Vector3(0, 0.5f, 0.6f));
            enemy.speed = 1;
            enemy.turnSpeed = 180;
            root.transform.rotation = Quaternion.Euler(0, 90, 0);
            return Engine.MakePrefab(root);
        }

        // What both enemies carry: the body, the animated model with the main collider, ragdoll parts,
        // the floor and wall detectors ahead (the root faces along its +z) and the shot sound.
        static void Enemy(GameObject root, EnemyScript enemy)
        {
            enemy.body = root.AddComponent<Rigidbody>();
            enemy.shot = root.AddComponent<AudioSource>();
            GameObject model = Part("Model", root.transform, Vector3.zero);
            model.tag = "Enemy";
            enemy.anim = model.AddComponent<Animator>();
            CapsuleCollider capsule = model.AddComponent<CapsuleCollider>();
            capsule.radius = 0.3f;
            capsule.height = 1.9f;
            model.AddComponent<SkinnedMeshRenderer>();
            enemy.bodyParts = new List<Rigidbody> { BodyPart("Chest", model.transform, new Vector3(0, 0.1f, 0)), BodyPart("Head", model.transform, new Vector3(0, 0.7f, 0)) };
            enemy.floorDetector = TriggerDetector(enemy, "FloorDetector", root.transform, new Vector3(0, -1.2f, 0.7f), new Vector3(0.3f, 0.3f, 0.3f));
            enemy.wallDetector = TriggerDetector(enemy, "WallDetector", root.transform, new Vector3(0, 0.55f, 0.7f), new Vector3(0.3f, 0.8f, 0.3f));
            enemy.speed = 1.5f;
            enemy.turnSpeed = 360;
            enemy.HPleft = 3;
        }

        static Rigidbody BodyPart(string name, Transform parent, Vector3 position)
        {
            GameObject part = Part(name, parent, position);
            Box(part, Vector3.zero, new Vector3(0.3f, 0.4f, 0.3f), true);
            part.AddComponent<SkinnedMeshRenderer>();
            Rigidbody body = part.AddComponent<Rigidbody>();
            body.isKinematic = true;
            return body;
        }

        static TriggerDetectorScript TriggerDetector(EnemyScript owner, string name, Transform parent, Vector3 position, Vector3 size)
        {
            GameObject go = Part(name, parent, position);
            Box(go, Vector3.zero, size, true);
            TriggerDetectorScript detector = go.AddComponent<TriggerDetectorScript>();
            detector.owner = owner;
            return detector;
        }

        static GameObject Droplet()
        {
            GameObject droplet = new GameObject("Droplet");
            droplet.AddComponent<DropletScript>().droplet = droplet.AddComponent<AudioSource>();
            return Engine.MakePrefab(droplet);
        }

        // Named so that its clone is "ShiftBlock(Clone)"; Start scales it to its run.
        static GameObject ShiftBlock()
        {
            GameObject block = new GameObject("ShiftBlock");
            block.tag = "floor";
            Box(block, Vector3.zero, Vector3.one, false);
            ShiftBlockScript script = block.AddComponent<ShiftBlockScript>();
            script.body = block.AddComponent<Rigidbody>();
            script.body.useGravity = false;
            script.tripleSide = Part("TripleSide", block.transform, Vector3.zero);
            script.singleSide = Part("SingleSide", block.transform, new Vector3(-0.5f, 0, 0));
            script.singleSide2 = Part("SingleSide2", block.transform, new Vector3(0.5f, 0, 0));
            Shape(script.tripleSide);
            Shape(script.singleSide);
            Shape(script.singleSide2);
            script.sound = block.AddComponent<AudioSource>();
            script.speed = 2;
            GameObject top = Part("Top", block.transform, new Vector3(0, 0.55f, 0));
            Box(top, Vector3.zero, new Vector3(0.9f, 0.1f, 1), true);
            top.AddComponent<ShiftBlockTopScript>();
            return Engine.MakePrefab(block);
        }

        // Crates stand on the crate layer and are tagged "saw", as CrateScript and ShiftBlockScript read them.
        static GameObject Crate(string name, CrateType type)
        {
            GameObject crate = new GameObject(name);
            crate.tag = "saw";
            crate.layer = LayerMask.NameToLayer("crateLayer");
            CrateScript script = crate.AddComponent<CrateScript>();
            script.type = type;
            script.body = crate.AddComponent<Rigidbody>();
            Box(crate, Vector3.zero, new Vector3(0.9f, 0.9f, 0.9f), false);
            Shape(crate);
            script.parts = new GameObject[4];
            for (int k = 0; k < 4; k++)
            {
                GameObject part = Part("Part", crate.transform, new Vector3(k % 2 == 0 ? -0.25f : 0.25f, k < 2 ? -0.25f : 0.25f, 0));
                part.AddComponent<Rigidbody>();
                Shape(part);
                part.SetActive(false);
                script.parts[k] = part;
            }
            script.systems = new ParticleSystem[3];
            for (int k = 0; k < 3; k++)
            {
                script.systems[k] = Part("Particles", crate.transform, Vector3.zero).AddComponent<ParticleSystem>();
            }
            // The blast sphere grows from scale 0.01 to about 0.1: a radius from 0.3 to about 4 units.
            script.sphere = Part("Sphere", crate.transform, Vector3.zero);
            script.sphere.transform.localScale = Vector3.one * 0.01f;
            script.sphere.AddComponent<ExplosionScript>();
            SphereCollider blast = script.sphere.AddComponent<SphereCollider>();
            blast.radius = 30;
            blast.isTrigger = true;
            Shape(script.sphere);
            Part("Light", script.sphere.transform, Vector3.zero).AddComponent<Light>().intensity = 0;
            script.main = crate.AddComponent<AudioSource>();
            script.supSource = crate.AddComponent<AudioSource>();
            return Engine.MakePrefab(crate);
        }

        // The board hangs at the top of the cell above the sign, at the eyes of a player standing
        // beside it and above the player's head, on the crate layer that the look ray uses.
        static GameObject Sign()
        {
            GameObject sign = new GameObject("Sign");
            Shape(Part("Post", sign.transform, new Vector3(0, 1, 0.45f)));
            GameObject board = Part("Board", sign.transform, new Vector3(0, 1.96f, 0));
            board.layer = LayerMask.NameToLayer("crateLayer");
            Box(board, Vector3.zero, new Vector3(0.6f, 0.08f, 1), false);
            Shape(board);
            return Engine.MakePrefab(sign);
        }

        static GameObject Plain(string name)
        {
            GameObject go = new GameObject(name);
            Shape(go);
            return Engine.MakePrefab(go);
        }

        static GameObject Part(string name, Transform parent, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.localPosition = localPosition;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            return go;
        }

        static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        static void Shape(GameObject go)
        {
            go.AddComponent<MeshFilter>().mesh = Cube(1);
            go.AddComponent<MeshRenderer>();
        }

        static Mesh Cube(float size)
        {
            Vector3[] corners = new Vector3[8];
            for (int k = 0; k < 8; k++)
            {
                corners[k] = new Vector3((k & 1) == 0 ? -0.5f : 0.5f, (k & 2) == 0 ? -0.5f : 0.5f, (k & 4) == 0 ? -0.5f : 0.5f) * size;
            }
            return new Mesh { vertices = corners };
        }
    }
}
