using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// A soldier; only enemy ones are hurt by the player's hits and projectiles. Removed when its
    /// health is gone.
    /// </summary>
    public class SoldierController : MonoBehaviour
    {
        public bool isEnemy = true;

        [Header("Health")]
        public int maxHealth = 100;
        public int currentHealth;

        // Start, not Awake, so a maxHealth set after the component is added still counts.
        private void Start()
        {
            currentHealth = maxHealth;
        }

        public void GetDamage(int damage)
        {
            if (currentHealth <= 0) return;
            currentHealth = Mathf.Max(0, currentHealth - damage);
            UIManager.Instance?.ShowEnemyHealthPanel(name, currentHealth, maxHealth);
            if (currentHealth <= 0) Destroy(gameObject);
        }
    }
}
