// Stand-in for the Unity engine (not Unity's code): Ray, RaycastHit, Bounds, LayerMask and the physics enums.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct Ray
    {
        private Vector3 _dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _dir = direction.normalized; }
        public Vector3 origin { get; set; }
        /// <summary>
        /// Read-only in this stub, unlike Unity, where the direction can also be set and is
        /// normalized on assignment.
        /// </summary>
        public Vector3 direction => _dir;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        // Like Unity: the rigidbody's transform when the collider belongs to one.
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size => extents * 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        public void Encapsulate(Bounds bounds) { Encapsulate(bounds.min); Encapsulate(bounds.max); }
    }

    public struct LayerMask
    {
        [SerializeField] private int m_Mask;
        private static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI",
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
        // Host extra: names a user layer (Unity does this in the project's tag manager).
        public static void DefineLayer(int layer, string layerName) => _names[layer] = layerName;
    }
}
