// Stand-in for the Unity engine (not Unity's code): colliders as world-aligned shapes, and the CharacterController.
using System;

namespace UnityEngine
{
    // Settings are public fields so Instantiate copies them, as Unity's serialization does.
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract Shape World();
        internal Vector3 At(Vector3 local) => transform.position + Vector3.Scale(local, transform.lossyScale);

        // A vertical capsule from the transform's scale: radius by the larger of x and z, height by y.
        internal Shape Capsule(Vector3 center, float radius, float height)
        {
            Vector3 s = transform.lossyScale, c = At(center);
            float r = radius * MathF.Max(MathF.Abs(s.x), MathF.Abs(s.z));
            float half = MathF.Max(0f, height * MathF.Abs(s.y) * 0.5f - r);
            return new Shape(c - new Vector3(0f, half, 0f), c + new Vector3(0f, half, 0f), r);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Shape World()
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale), c = At(center);
            Vector3 h = new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)) * 0.5f;
            return new Shape(c - h, c + h, 0f);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Shape World()
        {
            Vector3 s = transform.lossyScale, c = At(center);
            return new Shape(c, c, radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z))));
        }
    }

    // Always upright: Unity's direction setting is not modelled.
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override Shape World() => Capsule(center, radius, height);
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public float stepOffset = 0.3f;
        // Kept for the callers; surfaces here are boxes, spheres and capsules, so no slope is judged.
        public float slopeLimit = 45f;
        public bool isGrounded { get; private set; }
        internal override Shape World() => Capsule(center, radius, height);

        // Rises by stepOffset, slides sideways along what blocks it, then comes down by the rise plus the
        // motion's fall, landing on what is below. Solid colliders of its own hierarchy are ignored.
        public CollisionFlags Move(Vector3 motion)
        {
            var flags = CollisionFlags.None;
            if (!enabled || !gameObject.activeInHierarchy) return flags;
            Shape me = World();
            Vector3 c = me.Center, ext = (me.hi - me.lo) * 0.5f, start = c;
            var solid = Physics.Solid(col => !Physics.Under(col.transform, transform));
            Vector3 rest = new Vector3(motion.x, 0f, motion.z);
            float rise = MathF.Max(motion.y, 0f);
            float raised = Physics.Sweep(solid, ref c, Vector3.up, (rest.sqrMagnitude > 0f ? stepOffset : 0f) + rise, ext, me.r, out RaycastHit hit);
            if (hit.collider != null && rise > 0f) flags |= CollisionFlags.Above;
            for (int i = 0; i < 3 && rest.sqrMagnitude > 1e-10f; i++)
            {
                float len = rest.magnitude;
                Vector3 d = rest / len;
                float moved = Physics.Sweep(solid, ref c, d, len, ext, me.r, out hit);
                if (hit.collider == null) break;
                flags |= CollisionFlags.Sides;
                rest = d * (len - moved);
                rest -= hit.normal * Vector3.Dot(rest, hit.normal);
                rest.y = 0f;
            }
            Physics.Sweep(solid, ref c, Vector3.down, MathF.Max(0f, raised - rise) + MathF.Max(-motion.y, 0f), ext, me.r, out hit);
            if (hit.collider != null) flags |= CollisionFlags.Below;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            transform.position += c - start;
            return flags;
        }
    }
}
