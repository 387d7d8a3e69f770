using System;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    public class PlayerEquipment : MonoBehaviour
    {
        // =========================================================
        // SINGLETON
        // =========================================================
        public static PlayerEquipment Instance;

        // =========================================================
        // ATTACHMENT POINTS (set in inspector)
        // =========================================================
        [Header("Attachment Points")]
        public Transform RightHandPoint;
        public Transform LeftHandPoint;
        public Transform ChestPoint;
        public Transform HeadPoint;

        // =========================================================
        // STATE
        // =========================================================
        // ItemType currently in each slot (null = empty)
        public ItemType? equippedRightHandType;
        public ItemType? equippedLeftHandType;
        public ItemType? equippedChestType;
        public ItemType? equippedHeadType;

        // Inventory slot index for each equipped item (-1 = not from inventory)
        public int equippedRightHandSlotIndex = -1;
        public int equippedLeftHandSlotIndex  = -1;
        public int equippedChestSlotIndex     = -1;
        public int equippedHeadSlotIndex      = -1;

        // Instantiated GameObjects on the player
        private GameObject _rightHandGO;
        private GameObject _leftHandGO;
        private GameObject _chestGO;
        private GameObject _headGO;

        // UI refresh callback
        public Action OnEquipmentChanged;

        // =========================================================
        // LIFECYCLE
        // =========================================================
        private void Awake()
        {
            Instance = this;
        }

        // =========================================================
        // PUBLIC API
        // =========================================================

        // Equip an item by ItemType — looks up ItemData prefab automatically
        public bool Equip(ItemType itemType, int slotIndex = -1, bool playSound = true)
        {
            ItemData data = GameManager.Instance.itemDatabase.GetItem(itemType);
            if (data == null || !data.isEquippable) return false;

            // Handle ranged weapon exclusivity — only one ranged weapon at a time
            // If the new item is ranged, unequip any existing ranged item first
            if (data.isRanged)
            {
                UnequipSlot(EquipmentSlot.RightHand);
                UnequipSlot(EquipmentSlot.LeftHand);
            }

            // If the new item is NOT ranged but the hand already has a ranged item → unequip that hand
            else if (data.equipmentSlot == EquipmentSlot.LeftHand || data.equipmentSlot == EquipmentSlot.RightHand)
            {
                if (equippedRightHandType.HasValue)
                {
                    // Only ranged items are cleared from the hands. A melee item in the other hand
                    // stays alongside the new one.
                    ItemData rhData = GameManager.Instance.itemDatabase.GetItem(equippedRightHandType.Value);
                    if (rhData != null && rhData.isRanged) UnequipSlot(EquipmentSlot.RightHand);
                }
                if (equippedLeftHandType.HasValue)
                {
                    ItemData lhData = GameManager.Instance.itemDatabase.GetItem(equippedLeftHandType.Value);
                    if (lhData != null && lhData.isRanged) UnequipSlot(EquipmentSlot.LeftHand);
                }
            }

            switch (data.equipmentSlot)
            {
                case EquipmentSlot.RightHand:
                    // The old visual is destroyed before the type and index are overwritten. The
                    // inventory slot of the replaced item is not released here beyond losing its
                    // index.
                    DestroySlot(ref _rightHandGO);
                    equippedRightHandType = itemType;
                    equippedRightHandSlotIndex = slotIndex;
                    // SpawnOn returns null when the prefab or attach point is missing, so a slot
                    // can be marked equipped with no visible object.
                    _rightHandGO = SpawnOn(data.worldPrefab, RightHandPoint);
                    break;

                case EquipmentSlot.LeftHand:
                    DestroySlot(ref _leftHandGO);
                    equippedLeftHandType = itemType;
                    equippedLeftHandSlotIndex = slotIndex;
                    _leftHandGO = SpawnOn(data.worldPrefab, LeftHandPoint);
                    break;

                case EquipmentSlot.Chest:
                    DestroySlot(ref _chestGO);
                    equippedChestType = itemType;
                    equippedChestSlotIndex = slotIndex;
                    _chestGO = SpawnOn(data.worldPrefab, ChestPoint);
                    break;

                case EquipmentSlot.Head:
                    DestroySlot(ref _headGO);
                    equippedHeadType = itemType;
                    equippedHeadSlotIndex = slotIndex;
                    _headGO = SpawnOn(data.worldPrefab, HeadPoint);
                    break;
            }

            if (playSound) AudioManager.Instance?.PlayEquip();
            OnEquipmentChanged?.Invoke();
            return true;
        }

        // Unequip the item in a slot and destroy its GameObject
        public void UnequipSlot(EquipmentSlot slot)
        {
            // Always invokes OnEquipmentChanged, even if the slot was already empty.
            switch (slot)
            {
                case EquipmentSlot.RightHand:
                    DestroySlot(ref _rightHandGO);
                    equippedRightHandType = null;
                    equippedRightHandSlotIndex = -1;
                    break;
                case EquipmentSlot.LeftHand:
                    DestroySlot(ref _leftHandGO);
                    equippedLeftHandType = null;
                    equippedLeftHandSlotIndex = -1;
                    break;
                case EquipmentSlot.Chest:
                    DestroySlot(ref _chestGO);
                    equippedChestType = null;
                    equippedChestSlotIndex = -1;
                    break;
                case EquipmentSlot.Head:
                    DestroySlot(ref _headGO);
                    equippedHeadType = null;
                    equippedHeadSlotIndex = -1;
                    break;
            }
            OnEquipmentChanged?.Invoke();
        }

        // =========================================================
        // QUERIES
        // =========================================================

        // Returns true if the player is holding a shield and blocking
        public bool IsBlocking()
        {
            // Blocking is true whenever a shield is held and the block input is down, independent
            // of the animator or build mode.
            if (equippedLeftHandType != ItemType.Shield) return false;
            // Check the block input state
            return GameManager.Instance != null &&
                   GameManager.Instance.blockAction.IsPressed();
        }

        // Returns true if a specific ItemType is currently equipped in any slot
        public bool IsEquipped(ItemType itemType)
        {
            return equippedRightHandType == itemType ||
                   equippedLeftHandType  == itemType ||
                   equippedChestType     == itemType ||
                   equippedHeadType      == itemType;
        }

        // Returns true if the equipped item came from this inventory slot index
        public bool IsEquippedSlot(int slotIndex)
        {
            // Negative indices mean the item was not equipped from inventory, so they never match.
            // This also stops -1 from matching every empty slot.
            if (slotIndex < 0) return false;
            return equippedRightHandSlotIndex == slotIndex ||
                   equippedLeftHandSlotIndex  == slotIndex ||
                   equippedChestSlotIndex     == slotIndex ||
                   equippedHeadSlotIndex      == slotIndex;
        }

        // Returns the attack damage of the right-hand item
        public float GetAttackDamage()
        {
            // Melee weapon in right hand only
            if (!equippedRightHandType.HasValue) return 5f; // base punch damage
            // Any right-hand item without ItemData, or an unloaded database, falls back to the
            // same 5 as an empty hand.
            ItemData data = GameManager.Instance?.itemDatabase?.GetItem(equippedRightHandType.Value);
            return data != null ? data.attackDamage : 5f;
        }

        // Returns total armor reduction from all equipped armor pieces
        public float GetArmorReduction()
        {
            float total = 0f;
            if (equippedChestType.HasValue)
            {
                ItemData d = GameManager.Instance?.itemDatabase?.GetItem(equippedChestType.Value);
                if (d != null) total += d.armorReduction;
            }
            if (equippedHeadType.HasValue)
            {
                ItemData d = GameManager.Instance?.itemDatabase?.GetItem(equippedHeadType.Value);
                if (d != null) total += d.armorReduction;
            }
            // The left hand counts toward armor, which is how a shield adds reduction. The pieces
            // are summed without any cap, so values above 1 are possible if items define them.
            if (equippedLeftHandType.HasValue)
            {
                ItemData d = GameManager.Instance?.itemDatabase?.GetItem(equippedLeftHandType.Value);
                if (d != null) total += d.armorReduction;
            }
            return total;
        }

        // Check if a specific tool is equipped
        public bool HasPickaxe() =>
            equippedRightHandType == ItemType.Pickaxe ||
            equippedRightHandType == ItemType.StonePickaxe;

        public bool HasAxe() =>
            equippedRightHandType == ItemType.Axe ||
            equippedRightHandType == ItemType.StoneAxe;

        // =========================================================
        // RANGED WEAPON HELPERS
        // =========================================================

        // Returns true if a ranged weapon is equipped in either hand
        public bool IsRangedEquipped()
        {
            if (equippedRightHandType.HasValue)
            {
                ItemData data = GameManager.Instance?.itemDatabase?.GetItem(equippedRightHandType.Value);
                if (data != null && data.isRanged) return true;
            }
            if (equippedLeftHandType.HasValue)
            {
                ItemData data = GameManager.Instance?.itemDatabase?.GetItem(equippedLeftHandType.Value);
                if (data != null && data.isRanged) return true;
            }
            return false;
        }

        // Returns the GO that holds the RangedWeaponController (right hand first, then left)
        public GameObject GetEquippedRangedGO()
        {
            // The right hand is checked first. After Equip enforces ranged exclusivity, at most
            // one ranged item should be present anyway.
            if (equippedRightHandType.HasValue)
            {
                ItemData data = GameManager.Instance?.itemDatabase?.GetItem(equippedRightHandType.Value);
                if (data != null && data.isRanged) return _rightHandGO;
            }
            if (equippedLeftHandType.HasValue)
            {
                ItemData data = GameManager.Instance?.itemDatabase?.GetItem(equippedLeftHandType.Value);
                if (data != null && data.isRanged) return _leftHandGO;
            }
            return null;
        }

        // Shortcut to get the RangedWeaponController on the equipped ranged weapon
        public RangedWeaponController GetEquippedRangedController()
        {
            GameObject go = GetEquippedRangedGO();
            return go != null ? go.GetComponent<RangedWeaponController>() : null;
        }

        // Returns the ItemData for the currently equipped ranged weapon
        public ItemData GetEquippedRangedData()
        {
            if (equippedRightHandType.HasValue)
            {
                ItemData data = GameManager.Instance?.itemDatabase?.GetItem(equippedRightHandType.Value);
                if (data != null && data.isRanged) return data;
            }
            if (equippedLeftHandType.HasValue)
            {
                ItemData data = GameManager.Instance?.itemDatabase?.GetItem(equippedLeftHandType.Value);
                if (data != null && data.isRanged) return data;
            }
            return null;
        }

        // Returns the GameObject currently on the right hand
        public GameObject GetEquippedRightHandGO()
        {
            return _rightHandGO;
        }

        // =========================================================
        // PRIVATE HELPERS
        // =========================================================
        private GameObject SpawnOn(GameObject prefab, Transform parent)
        {
            if (prefab == null || parent == null) return null;
            // The object is parented and then zeroed locally so it snaps onto the attach point,
            // whatever the prefab's own offset is.
            GameObject go = Instantiate(prefab, parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            return go;
        }

        private void DestroySlot(ref GameObject go)
        {
            if (go != null)
            {
                Destroy(go);
                // Destroy is deferred to the end of the frame, so the reference is cleared right
                // away to stop the same object from being reused or destroyed twice.
                go = null;
            }
        }
    }
}
