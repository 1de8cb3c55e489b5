/*
 * Pulls the sibling PostProcessingController's depth-of-field focus distance toward a target each
 * frame with a damped spring. The speed value sets how quickly it settles.
 */
using UnityEngine;

namespace UnityEngine.PostProcessing.Utilities
{
    [RequireComponent(typeof(PostProcessingController))]
    public class FocusPuller : MonoBehaviour
    {
        [SerializeField]
        private Transform _target;
        public Transform target { get { return _target; } set { _target = value; } }

        [SerializeField]
        private float _offset;
        public float offset { get { return _offset; } set { _offset = value; } }

        [SerializeField]
        private float _speed = 10f;
        /// <summary>
        /// Inputs below 0.01 are raised to 0.01; OnValidate and Update both go through this
        /// property.
        /// </summary>
        public float speed { get { return _speed; } set { _speed = Mathf.Max(0.01f, value); } }

        private PostProcessingController _controller;
        private float _velocity;

        void Start()
        {
            _controller = GetComponent<PostProcessingController>();
        }

        void OnValidate()
        {
            // Prevent values <= 0
            speed = _speed;
        }

        // Poor-man's autofocus script for easy use in no-coding-required contexts
        void Update()
        {
            if (_target == null)
                return;

            float currentFocalDepth = _controller.depthOfField.focusDistance;
            // Distance is measured along this object's forward axis, so sideways offset is ignored
            // and a target behind gives a negative value.
            float targetDistance = Vector3.Dot(_target.position - transform.position, transform.forward) + _offset; // Target distance
            float deltaTime = Time.deltaTime;

            // Fighting overshoot
            float v = _velocity - (currentFocalDepth - targetDistance) * speed * speed * deltaTime;
            float x = 1f + speed * deltaTime;
            // Example: speed 10, dt 0.1, focus 5, target 3, velocity 0. Then v = -20 and x = 2, so
            // velocity = -20/4 = -5 and focus becomes 4.5.
            _velocity = v / (x * x);
            float newFocalDepth = currentFocalDepth + _velocity * deltaTime;
            _controller.depthOfField.focusDistance = newFocalDepth;
        }
    }
}
