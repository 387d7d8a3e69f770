using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// A wild creature the player can hurt with melee or projectiles; removed when its health is
    /// gone.
    /// </summary>
    public class WildNPC : MonoBehaviour
    {
        [Header("Health")]
        public float maxHealth = 50f;
        public float currentHealth;

        // Start, not Awake, so a maxHealth set after the component is added still counts.
        private void Start()
        {
            currentHealth = maxHealth;
        }

        public void TakeDamage(float damage)
        {
            if (currentHealth <= 0f) return;
            currentHealth = Mathf.Max(0f, currentHealth - damage);
            UIManager.Instance?.ShowEnemyHealthPanel(name, currentHealth, maxHealth);
            if (currentHealth <= 0f) Destroy(gameObject);
        }
    }
}
