/*
 * Each physics step a collider stays inside the trigger, damages its Health at a per-second rate
 * scaled by frame time.
 */
using UnityEngine;

namespace Evmenia.Combat
{
    public sealed class DamageZone : MonoBehaviour
    {
        [SerializeField] private float damagePerSecond = 20f;

        private void OnTriggerStay(Collider other)
        {
            if (other.TryGetComponent(out Health health))
                health.Damage(damagePerSecond * Time.deltaTime);
        }
    }
}
