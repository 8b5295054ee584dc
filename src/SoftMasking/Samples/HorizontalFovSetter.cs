/*
 * Keeps a chosen horizontal field of view by dividing it by the camera aspect every frame. For
 * example, 90 at 16:9 gives about 50.6.
 */
using System;
using UnityEngine;

namespace SoftMasking.Samples
{
    using Object = UnityEngine.Object;

    [RequireComponent(typeof(Camera))]
    public class HorizontalFovSetter : MonoBehaviour
    {
        Camera _camera;
        public float horizontalFov;

        public void Awake()
        {
            _camera = GetComponent<Camera>();
        }

        public void Update()
        {
            _camera.fieldOfView = horizontalFov / _camera.aspect;
        }
    }
}
