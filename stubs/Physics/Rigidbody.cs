// Stand-in for the Unity engine (not Unity's code): Rigidbody falling, moving and coming to rest.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1f;
        [field: NonSerialized] public Vector3 linearVelocity { get; set; }
        [NonSerialized] private Vector3 _accel;

        // Impulse and VelocityChange act at once; Force and Acceleration over the next step.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            if (mode == ForceMode.Impulse) linearVelocity += force / m;
            else if (mode == ForceMode.VelocityChange) linearVelocity += force;
            else _accel += mode == ForceMode.Force ? force / m : force;
        }

        // Falls and moves by its velocity; stops on a solid below (friction ends the slide too) and
        // loses the velocity into walls. Its shape is its solid collider, or the box around several.
        internal void Step(float dt)
        {
            Vector3 accel = _accel;
            _accel = Vector3.zero;
            if (isKinematic) return;
            linearVelocity += (useGravity ? Physics.gravity + accel : accel) * dt;
            Shape body = new Shape(transform.position, transform.position, 0f);
            int count = 0;
            foreach (var col in GetComponentsInChildren<Collider>())
            {
                if (col.isTrigger || !col.enabled || col.attachedRigidbody != this) continue;
                Shape s = col.World();
                body = count++ == 0 ? s : new Shape(Vector3.Min(body.lo - Vector3.one * body.r, s.lo - Vector3.one * s.r),
                    Vector3.Max(body.hi + Vector3.one * body.r, s.hi + Vector3.one * s.r), 0f);
            }
            Vector3 c = body.Center, ext = (body.hi - body.lo) * 0.5f, start = c, move = linearVelocity * dt;
            var solid = Physics.Solid(col => col.attachedRigidbody != this);
            for (int i = 0; i < 3 && move.sqrMagnitude > 1e-12f; i++)
            {
                float len = move.magnitude;
                Vector3 d = move / len;
                float moved = Physics.Sweep(solid, ref c, d, len, ext, body.r, out RaycastHit hit);
                if (hit.collider == null) break;
                if (hit.normal.y > 0.7f)
                {
                    linearVelocity = Vector3.zero;
                    break;
                }
                float into = Vector3.Dot(linearVelocity, hit.normal);
                if (into < 0f) linearVelocity -= hit.normal * into;
                move = d * (len - moved);
                move -= hit.normal * Vector3.Dot(move, hit.normal);
            }
            transform.position += c - start;
        }
    }
}
