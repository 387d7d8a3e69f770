/*
 * Keeps hit points between zero and the serialized maximum, starting full on Awake, and raises
 * Changed with current and maximum after each accepted damage or heal call. At zero both calls are
 * ignored, so nothing here revives the object.
 */
using System;
using UnityEngine;

namespace Evmenia.Combat
{
    /// <summary>
    /// Hit points. Fires Changed whenever the value moves.
    /// </summary>
    public sealed class Health : MonoBehaviour
    {
        [SerializeField] private float maximum = 100f;

        public float Current { get; private set; }
        public float Maximum => maximum;
        public bool  IsAlive => Current > 0f;

        /// <summary>Timestamp of the most recent damage taken.</summary>
        public float LastDamageTime { get; private set; } = float.NegativeInfinity;

        public event Action<float, float> Changed;

        private void Awake()
        {
            Current = maximum;
        }

        public void Damage(float amount)
        {
            if (amount <= 0f || !IsAlive)
                return;

            // Clamped so overkill stops at zero, e.g. 30 HP taking 50 ends at 0, which makes
            // IsAlive false.
            Current = Mathf.Max(0f, Current - amount);
            LastDamageTime = Time.time;
            Changed?.Invoke(Current, maximum);
        }

        public void Heal(float amount)
        {
            if (amount <= 0f || !IsAlive)
                return;

            Current = Mathf.Min(maximum, Current + amount);
            Changed?.Invoke(Current, maximum);
        }

        /// <summary>
        /// Heal clamps to maximum, so this tops up from any living value.
        /// </summary>
        public void HealFully() => Heal(maximum);

        private void OnGUI()
        {
            // Rounding up means a living object with 0.4 HP shows 1, never 0.
            GUI.Box(new Rect(16f, 46f, 220f, 28f), $"HP  {Mathf.CeilToInt(Current)} / {Mathf.CeilToInt(maximum)}");
        }
    }
}
