/*
 * Checks three post-processing components directly on Engine: each test builds its objects, runs
 * frames with Engine.Run or Engine.Frame, then reads the result. The constructor and Dispose both
 * call Engine.Reset, and xUnit makes a new instance for each test, so every test starts and ends
 * with an empty engine.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.PostProcessing.Utilities;
using Xunit;

namespace Tests
{
    // Job 16: the post-processing parts and the wheel example, on the engine stand-in alone.
    public class PostProcessingTests : IDisposable
    {
        public PostProcessingTests() { Engine.Reset(); }

        public void Dispose() { Engine.Reset(); }

        [Fact]
        public void MaterialFactoryCachesOneMaterialPerShaderAndDisposesThem()
        {
            // Get finds only shaders registered first; an unregistered name throws
            // ArgumentException.
            Shader.Register("Hidden/Post FX/Bloom");
            MaterialFactory factory = new MaterialFactory();

            Material bloom = factory.Get("Hidden/Post FX/Bloom");

            // The same instance on a second Get shows the cache per shader name, and the material
            // name drops the "Hidden/Post FX/" prefix.
            Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
            Assert.Equal("PostFX - Bloom", bloom.name);
            Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
            // Unity's destroy takes effect at the end of a frame, so the overloaded == reports
            // null only after Engine.Frame.
            factory.Dispose();
            Engine.Frame();
            Assert.True(bloom == null);
        }

        [Fact]
        public void FocusPullerMovesTheFocusTowardItsTargetPlusTheOffset()
        {
            GameObject target = new GameObject("Target");
            target.transform.position = new Vector3(0, 0, 10);
            GameObject camera = new GameObject("Camera");
            PostProcessingController controller = camera.AddComponent<PostProcessingController>();
            FocusPuller puller = camera.AddComponent<FocusPuller>();
            puller.target = target.transform;
            puller.offset = 2;

            Engine.Run(0.5f);
            float halfway = controller.depthOfField.focusDistance;
            Engine.Run(3);

            // Halfway the focus is between 1 and 11.9; after 3 s more it settles within 0.1 of 12,
            // the target's z of 10 plus the offset of 2.
            Assert.InRange(halfway, 1, 11.9f);
            Assert.InRange(controller.depthOfField.focusDistance, 11.9f, 12.1f);
        }

        [Fact]
        public void WheelSpinsWhileUpIsHeldAndSetsItsMotionAmount()
        {
            GameObject wheel = new GameObject("Wheel");
            Rigidbody body = wheel.AddComponent<Rigidbody>();
            body.useGravity = false;
            MeshRenderer renderer = wheel.AddComponent<MeshRenderer>();
            ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
            controller.acceleration = 50;
            controller.motionVectorRenderer = renderer;
            int motionAmount = Shader.PropertyToID("_MotionAmount");

            // Holding UpArrow spins the wheel about x, reaching below −20 within 3 s.
            Input.held.Add(KeyCode.UpArrow);
            Engine.Run(0.2f);
            float early = renderer.material.GetFloat(motionAmount);
            Engine.Run(3);

            Assert.True(body.angularVelocity.x < -20);
            // The motion amount is about 0.1 after 0.2 s and settles at exactly 0.25.
            Assert.InRange(early, 0.05f, 0.15f);
            Assert.Equal(0.25f, renderer.material.GetFloat(motionAmount));
        }
    }
}
