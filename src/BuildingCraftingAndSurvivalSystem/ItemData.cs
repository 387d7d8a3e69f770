using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// One asset per item; the database looks it up by itemType.
    /// </summary>
    [CreateAssetMenu(fileName = "NewItem", menuName = "BCSS/Item Data")]
    public class ItemData : ScriptableObject
    {
        public ItemType itemType;
        public string itemName;
        public Sprite icon;
        public GameObject worldPrefab; // Dropped item prefab
        public bool isEquippable;      // Is this a wearable armor/tool?
        public EquipmentSlot equipmentSlot;
        
        // Visual equipping, weaponry and defence
        public string[] animatorTriggers;  // Animator triggers to fire on equip
        /// <summary>
        /// Not read by the code shown.
        /// </summary>
        public float armorReduction;      // Defensive damage mitigation
        [Header("Combat")]
        public float attackDamage = 5f;   // Weapon attack damage
        public bool isPlaceable;          // Is this a building item?
        public bool isRanged;             // Is this a ranged thrown item?
        
        // Hotbar and Durability settings
        [Header("Stacking")]
        public bool isStackable;          // Can materials/foods stack up?
        /// <summary>
        /// Only applies when isStackable is set; otherwise GetMaxStack returns 1.
        /// </summary>
        public int maxStackSize = 64;     // Max materials/foods stack size
        
        [Header("Durability")]
        public float maxDurability;
        public float durabilityLossPerUse = 1f;
        
        // Food & Needs
        [Header("Food")]
        public bool isEatable;            // Can player eat it
        public float hungerRestoreAmount = 25f; // Hunger added
        public float healthRestoreAmount; // Health added
        
        // Trading / Economy
        [Header("Trading Details")]
        public bool buyable;              // Can buy from this NPC
        public bool sellable;             // Can sell to NPC
        /// <summary>
        /// Set buyPrice above sellPrice so buying an item and selling it back cannot make money.
        /// </summary>
        public int buyPrice = 10;         // Player pays this price
        public int sellPrice = 5;         // Player receives this price
    }
}
