/*
 * Tracks the player's health, hunger, thirst and coins as one scene-wide instance and pushes each
 * change to the event subscribers and the UI. Each frame, Update drains hunger, and drains thirst
 * unless the player is swimming. Once thirst is empty, Update sends damage through TakeDamage,
 * which is the only way to reach death. In TakeDamage a raised shield absorbs the hit and wears
 * the shield; otherwise armour scales the damage and wears the chest and head pieces. After death,
 * every stat method except the coin pair returns early.
 */
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    public class PlayerStats : MonoBehaviour
    {
        public static PlayerStats Instance;

        [Header("Health")]
        public float MaxHealth = 100f;
        public float CurrentHealth = 100f;

        [Header("Hunger")]
        public float MaxHunger = 100f;
        public float CurrentHunger = 100f;
        /// <summary>
        /// Units lost per second of game time, because Update scales it by Time.deltaTime: at 1, a
        /// full bar of 100 empties in 100 seconds, and thirst at 1.5 lasts about 67 seconds on
        /// land.
        /// </summary>
        public float HungerDecayRate = 1f;

        [Header("Thirst")]
        public float MaxThirst = 100f;
        public float CurrentThirst = 100f;
        public float ThirstDecayRate = 1.5f;
        public float ThirstDamageRate = 2f;

        [Header("Coins")]
        public int Coins = 0;

        public System.Action<float, float> OnHealthChanged;
        public System.Action<float, float> OnHungerChanged;
        public System.Action<float, float> OnThirstChanged;
        public System.Action<int> OnCoinsChanged;
        public System.Action OnPlayerDied;

        /// <summary>
        /// Set once, in TakeDamage, before the death calls; nothing in this class clears it.
        /// </summary>
        private bool isDead = false;

        public void AddCoins(int amount)
        {
            Coins += amount;
            OnCoinsChanged?.Invoke(Coins);
            UIManager.Instance?.UpdateCoinText(Coins);
            AudioManager.Instance?.PlayCoin();
        }

        /// <summary>
        /// When the balance is short it changes nothing, plays no sound and returns false. For
        /// example, 5 coins against a cost of 8 returns false, while a cost of 5 leaves 0 and
        /// returns true.
        /// </summary>
        public bool SpendCoins(int amount)
        {
            if (Coins < amount) return false;
            Coins -= amount;
            OnCoinsChanged?.Invoke(Coins);
            UIManager.Instance?.UpdateCoinText(Coins);
            AudioManager.Instance?.PlayCoin();
            return true;
        }

        /// <summary>
        /// Replaces any Current values set in the inspector with the maxima, so every scene starts
        /// full; a loaded save sets CurrentHealth later, in SaveSystem.Start.
        /// </summary>
        void Awake()
        {
            Instance = this;
            CurrentHealth = MaxHealth;
            CurrentHunger = MaxHunger;
            CurrentThirst = MaxThirst;
        }

        /// <summary>
        /// An empty hunger bar has no further effect here; only empty thirst costs health.
        /// </summary>
        void Update()
        {
            if (isDead) return;

            // Хунгер падает всегда
            CurrentHunger = Mathf.Max(0, CurrentHunger - HungerDecayRate * Time.deltaTime);
            OnHungerChanged?.Invoke(CurrentHunger, MaxHunger);
            UIManager.Instance?.UpdateHungerBar(CurrentHunger, MaxHunger);

            // Thirst падает только на суше
            if (!PlayerController.Instance.isSwimming)
                CurrentThirst = Mathf.Max(0, CurrentThirst - ThirstDecayRate * Time.deltaTime);

            OnThirstChanged?.Invoke(CurrentThirst, MaxThirst);
            UIManager.Instance?.UpdateThirstBar(CurrentThirst, MaxThirst);

            // At zero thirst damage is per second of game time, 2 by default; a paused frame
            // (deltaTime 0) costs nothing, not even armour wear.
            if (CurrentThirst <= 0 && Time.deltaTime > 0f)
                TakeDamage(ThirstDamageRate * Time.deltaTime);
        }

        /// <summary>
        /// Clamps at the maximum, so 30 added to a bar at 90 of 100 gives 100; the eating sound
        /// plays even when the bar was already full.
        /// </summary>
        public void RestoreHunger(float amount)
        {
            if (isDead) return;
            CurrentHunger = Mathf.Min(MaxHunger, CurrentHunger + amount);
            OnHungerChanged?.Invoke(CurrentHunger, MaxHunger);
            AudioManager.Instance.PlayEating();
            UIManager.Instance?.UpdateHungerBar(CurrentHunger, MaxHunger);
        }

        public void RestoreThirst(float amount)
        {
            if (isDead) return;
            CurrentThirst = Mathf.Min(MaxThirst, CurrentThirst + amount);
            OnThirstChanged?.Invoke(CurrentThirst, MaxThirst);
            AudioManager.Instance.PlayDrinking();
            UIManager.Instance?.UpdateThirstBar(CurrentThirst, MaxThirst);
        }

        /// <summary>
        /// Thirst damage arrives per frame, about 2 × 0.016 ≈ 0.03 at 60 fps. That stays under 1,
        /// so the minimum-of-1 floor below never applies to it and the drain stays smooth.
        /// </summary>
        public void TakeDamage(float damage)
        {
            if (isDead) return;

            // Блок через щит — урон полностью поглощён
            if (PlayerEquipment.Instance != null && PlayerEquipment.Instance.IsBlocking())
            {
                PlayerController.Instance?.TriggerBlockImpact();

                if (GameManager.Instance?.itemDatabase != null)
                {
                    var shieldData = GameManager.Instance.itemDatabase.GetItem(ItemType.Shield);
                    if (shieldData != null && shieldData.maxDurability > 0f)
                    {
                        // The wear goes to the slot equipped in the left hand, using the per-use
                        // loss looked up for the shield item type.
                        int shieldSlot = PlayerEquipment.Instance?.equippedLeftHandSlotIndex ?? -1;
                        InventorySystem.Instance?.DamageDurabilityBySlot(shieldSlot, shieldData.durabilityLossPerUse);
                    }
                }
                return;
            }

            // Снижение урона бронёй
            float armorReduction = PlayerEquipment.Instance != null
                ? PlayerEquipment.Instance.GetArmorReduction()
                : 0f;
            // Armour is a percentage clamped to 0–100 and every unblocked hit of 1 or more deals
            // at least 1; e.g. 10 damage at 30% armour gives 7, and at 100% armour still 1.
            float actualDamage = Mathf.Max(damage >= 1f ? 1f : 0f, damage * (1f - Mathf.Clamp(armorReduction, 0f, 100f) / 100f));

            // For example, 20 health taking 25 ends at 0, which sends control into the death
            // branch below.
            CurrentHealth = Mathf.Clamp(CurrentHealth - actualDamage, 0, MaxHealth);

            // Урон по надетым броне/шлему
            if (PlayerEquipment.Instance != null && GameManager.Instance?.itemDatabase != null)
            {
                var pe = PlayerEquipment.Instance;
                // Wear is charged per call, not per point of damage: each unblocked hit removes
                // one per-use loss from each equipped chest and head piece that has durability.
                if (pe.equippedChestType.HasValue)
                {
                    var chest = GameManager.Instance.itemDatabase.GetItem(pe.equippedChestType.Value);
                    if (chest != null && chest.maxDurability > 0f)
                        InventorySystem.Instance?.DamageDurabilityBySlot(pe.equippedChestSlotIndex, chest.durabilityLossPerUse);
                }
                if (pe.equippedHeadType.HasValue)
                {
                    var head = GameManager.Instance.itemDatabase.GetItem(pe.equippedHeadType.Value);
                    if (head != null && head.maxDurability > 0f)
                        InventorySystem.Instance?.DamageDurabilityBySlot(pe.equippedHeadSlotIndex, head.durabilityLossPerUse);
                }
            }
            OnHealthChanged?.Invoke(CurrentHealth, MaxHealth);
            UIManager.Instance?.UpdateHealthBar(CurrentHealth, MaxHealth);
            UIManager.Instance?.ShowDamageFlash();
            GameManager.Instance?.ShakeTheCamera(0.2f);

            // isDead is raised before TriggerDie and Die, so any TakeDamage call they cause
            // returns at the top; a hit the player survives plays the get-hit reaction instead.
            if (CurrentHealth <= 0 && !isDead) { isDead = true; PlayerController.Instance?.TriggerDie(); Die(); }
            else PlayerController.Instance?.TriggerGetHit();
        }

        public void Heal(float amount)
        {
            if (isDead) return;
            CurrentHealth = Mathf.Clamp(CurrentHealth + amount, 0, MaxHealth);
            OnHealthChanged?.Invoke(CurrentHealth, MaxHealth);
            UIManager.Instance?.UpdateHealthBar(CurrentHealth, MaxHealth);
        }

        void Die()
        {
            OnPlayerDied?.Invoke();
            UIManager.Instance?.ShowGameOver();
        }
    }
}
