using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// A shot projectile (an arrow): flies straight along its launch direction, hurts the wild NPC
    /// or enemy soldier it strikes, and is removed on any hit or after its lifetime.
    /// </summary>
    public class SpawnedRangedItemProjectile : MonoBehaviour
    {
        [Header("Flight")]
        public float damage;
        public float lifetime = 5f;
        public LayerMask hitLayers = ~0;

        private Vector3 _velocity;
        private bool _launched;

        public void Launch(Vector3 direction, float speed)
        {
            _velocity = direction.normalized * speed;
            _launched = true;
            // The projectile moves itself; a Rigidbody on the prefab must not pull it as well.
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.isKinematic = true;
                rb.useGravity = false;
            }
            Destroy(gameObject, lifetime);
        }

        private void Update()
        {
            if (!_launched) return;
            Vector3 step = _velocity * Time.deltaTime;
            float left = step.magnitude;
            if (left <= 0f) return;
            Vector3 dir = step / left;
            Vector3 from = transform.position;

            // The ray over this step's travel; the shooter and the projectile's own colliders are
            // passed through (a ray starting inside them hits at once), so cast again beyond them.
            for (int i = 0; i < 32 && left > 0f; i++)
            {
                if (!Physics.Raycast(from, dir, out RaycastHit hit, left, hitLayers, QueryTriggerInteraction.Ignore))
                    break;
                if (hit.collider.GetComponentInParent<PlayerController>() == null &&
                    hit.collider.GetComponentInParent<SpawnedRangedItemProjectile>() != this)
                {
                    Strike(hit);
                    return;
                }
                float skip = hit.distance + 0.1f;
                from += dir * skip;
                left -= skip;
            }
            transform.position += step;
        }

        private void Strike(RaycastHit hit)
        {
            transform.position = hit.point;
            WildNPC npc = hit.collider.GetComponentInParent<WildNPC>();
            if (npc != null) npc.TakeDamage(damage);
            SoldierController soldier = hit.collider.GetComponentInParent<SoldierController>();
            if (soldier != null && soldier.isEnemy) soldier.GetDamage((int)damage);
            _launched = false;
            Destroy(gameObject);
        }
    }
}
