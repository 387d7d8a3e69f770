/*
 * Keeps the player's items in a fixed-length list of slots, where a null entry means an empty
 * slot, and exposes a shared Instance that Awake sets. Stack size, equippability and durability
 * come from the item database reached through GameManager, and an item with no data is treated as
 * unstackable. Adding fills partial stacks first and then empty slots, while removing, dragging,
 * splitting, dropping and durability loss edit the slots in place. Most changes raise
 * OnInventoryChanged so listeners can redraw, and broken or dropped tools are also unequipped
 * through PlayerEquipment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    public class InventorySystem : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it is null before that runs, and a second InventorySystem would
        /// overwrite it.
        /// </summary>
        public static InventorySystem Instance;

        // Carry capacity in slots
        [Header("Settings")]
        public int MaxSlots = 36; 

        /// <summary>
        /// Unity does not serialize this list, so Awake always rebuilds it with MaxSlots nulls.
        /// Nothing in this class adds or removes entries afterwards, which is why every index check
        /// compares against slots.Count.
        /// </summary>
        [NonSerialized] 
        public List<InventorySlot> slots = new List<InventorySlot>();
        
        // Event fired when the inventory structure changes (items added, swapped, removed, etc.)
        public Action OnInventoryChanged;

        private void Awake()
        {
            Instance = this;
            // Clearing before filling keeps the count at exactly MaxSlots even if the list already
            // held entries.
            slots.Clear();

            // Pre-allocate layout exactly matching MaxSlots
            for (int i = 0; i < MaxSlots; i++)
            {
                slots.Add(null);
            }
        }

        // Helper method to safely fetch the maximum item stack allowance from the database
        public static int GetMaxStack(ItemType type)
        {
            // An unknown type, a missing GameManager or database, or an item not flagged stackable
            // all give 1, so each unit takes a whole slot. A stackable item with maxStackSize 64
            // gives 64.
            ItemData data = GameManager.Instance?.itemDatabase?.GetItem(type);
            if (data == null) return 1;
            return data.isStackable ? data.maxStackSize : 1;
        }

        // Adjusted to support equipment tools, weapons, and armors without stack limits
        public bool AddItem(ItemType itemType, int amount = 1)
        {
            // Returns true only if all of amount was placed. When space runs out, the part already
            // placed stays, and the false result does not say how much was left over.
            ItemData data = GameManager.Instance?.itemDatabase?.GetItem(itemType);
            bool isTool = data != null && data.isEquippable;

            int maxStack = GetMaxStack(itemType);
            int amountRemaining = amount;

            // Tools, Armor, and Weapons are NEVER stacked. They each occupy exactly 1 unique slot.
            if (!isTool && maxStack > 1)
            {
                // 1. Find existing slot with same type and stack space
                for (int i = 0; i < slots.Count && amountRemaining > 0; i++)
                {
                    if (slots[i] != null && slots[i].itemType == itemType && slots[i].amount < maxStack)
                    {
                        // For example, with maxStack 64, a slot holding 60 and amount 10, canAdd
                        // is 4. The slot reaches 64 and the other 6 carry on to the next matching
                        // slot or to the empty-slot pass.
                        int canAdd = Mathf.Min(maxStack - slots[i].amount, amountRemaining);
                        slots[i].amount += canAdd;
                        amountRemaining -= canAdd;
                    }
                }
            }

            // 2. Fill in empty slots
            while (amountRemaining > 0)
            {
                // Each new slot takes up to one full stack. With maxStack 64 and three empty
                // slots, amount 150 makes slots of 64, 64 and 22.
                int toPlace = Mathf.Min(amountRemaining, maxStack);
                bool placed = false;

                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i] == null)
                    {
                        InventorySlot newSlot = new InventorySlot(itemType, toPlace);
                        // Only equippable items with a positive maxDurability get durability set
                        // here, and other items keep what the InventorySlot constructor gives.
                        if (isTool && data != null && data.maxDurability > 0)
                        {
                            newSlot.maxDurability = data.maxDurability;
                            newSlot.durability = data.maxDurability;
                        }
                        slots[i] = newSlot;
                        amountRemaining -= toPlace;
                        placed = true;
                        break;
                    }
                }

                // If inventory is full, stop placing
                if (!placed)
                    break;
            }

            // The event fires whenever at least one unit was placed, even if the call then returns
            // false. An amount of 0 raises nothing and returns true.
            if (amountRemaining < amount)
            {
                OnInventoryChanged?.Invoke();
            }

            return amountRemaining == 0;
        }

        public bool RemoveItem(ItemType itemType, int amount = 1)
        {
            // The total over all stacks must cover the amount, or nothing is taken.
            if (GetItemCount(itemType) < amount) return false; // Not enough
            // After the total check, this loop takes from slots in index order until amount
            // reaches zero and clears each slot it empties.
            for (int i = 0; i < slots.Count && amount > 0; i++)
            {
                if (slots[i] != null && slots[i].itemType == itemType)
                {
                    int take = Mathf.Min(slots[i].amount, amount);
                    slots[i].amount -= take;
                    amount -= take;
                    if (slots[i].amount <= 0)
                        slots[i] = null; // Destroy slot if 0
                }
            }
            OnInventoryChanged?.Invoke();
            return true;
        }

        public void RemoveItemBySlot(int slotIndex, int amount = 1)
        {
            if (slotIndex < 0 || slotIndex >= slots.Count || slots[slotIndex] == null)
                return;

            // The amount is not capped at what the slot holds, and any result of zero or below
            // clears the slot. An out-of-range index or an empty slot returns without raising the
            // event.
            slots[slotIndex].amount -= amount;
            if (slots[slotIndex].amount <= 0)
                slots[slotIndex] = null;

            OnInventoryChanged?.Invoke();
        }

        public int GetItemCount(ItemType itemType)
        {
            int total = 0;
            foreach (var slot in slots)
            {
                // The total over all stacks of this type.
                if (slot != null && slot.itemType == itemType) total += slot.amount;
            }
            return total;
        }

        public bool HasItems(List<RecipeIngredient> ingredients)
        {
            foreach (var ing in ingredients)
            {
                // Each ingredient is compared with GetItemCount on its own, and an empty list
                // gives true.
                if (GetItemCount(ing.itemType) < ing.amount) return false;
            }
            return true;
        }

        public void DamageDurabilityBySlot(int slotIndex, float amount)
        {
            if (slotIndex < 0 || slotIndex >= slots.Count) return;

            InventorySlot slot = slots[slotIndex];
            // Empty slots, out-of-range indexes and items with a maxDurability of zero or below
            // are left alone.
            if (slot == null || slot.maxDurability <= 0) return;

            // Durability is clamped at 0, so durability 3 hit for 5 ends at 0 and the item breaks.
            slot.durability = Mathf.Max(0, slot.durability - amount);

            if (slot.durability <= 0)
            {
                ItemData itemData = GameManager.Instance?.itemDatabase?.GetItem(slot.itemType);
                
                // Unequip automatically if broken
                if (itemData != null && itemData.isEquippable)
                {
                    // The equipment slot to clear comes from the item data, not from the inventory
                    // index.
                    PlayerEquipment.Instance?.UnequipSlot(itemData.equipmentSlot);
                }

                slots[slotIndex] = null; // Break/destroy tool
                // The local slot still refers to the removed entry, so its itemType is still
                // readable for the warning text.
                UIManager.Instance?.ShowWarning($"{slot.itemType} Broke!");
                AudioManager.Instance?.PlayItemBreak();
            }

            // Raised on every hit that reaches this point, whether or not the item broke.
            OnInventoryChanged?.Invoke();
        }

        // Damages the first slot holding this item type that has durability
        public void DamageDurability(ItemType itemType, float amount)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                // Only the lowest-index matching slot with durability is damaged, even when
                // several copies are held.
                if (slots[i] != null && slots[i].itemType == itemType && slots[i].maxDurability > 0)
                {
                    DamageDurabilityBySlot(i, amount);
                    break;
                }
            }
        }

        public void SwapSlots(int indexA, int indexB)
        {
            if (indexA < 0 || indexA >= slots.Count) return;
            if (indexB < 0 || indexB >= slots.Count) return;
            // A same-index or out-of-range swap returns without raising the event.
            if (indexA == indexB) return;

            InventorySlot temp = slots[indexA];
            slots[indexA] = slots[indexB];
            slots[indexB] = temp;

            OnInventoryChanged?.Invoke();
        }

        public void MergeOrMoveItems(int srcIdx, int dstIdx, int amount)
        {
            if (srcIdx < 0 || srcIdx >= slots.Count) return;
            if (dstIdx < 0 || dstIdx >= slots.Count) return;
            if (srcIdx == dstIdx) return;

            InventorySlot srcSlot = slots[srcIdx];
            if (srcSlot == null) return;

            // transferAmount caps the request at the source stack, and comparing it with
            // srcSlot.amount tells a whole-stack drag from a split.
            int transferAmount = Mathf.Min(amount, srcSlot.amount);
            InventorySlot dstSlot = slots[dstIdx];

            if (dstSlot == null)
            {
                if (transferAmount == srcSlot.amount)
                {
                    // Move full stack to empty destination
                    slots[dstIdx] = srcSlot;
                    slots[srcIdx] = null;
                }
                else
                {
                    // Split partial stack into empty destination
                    InventorySlot newSlot = new InventorySlot(srcSlot.itemType, transferAmount);
                    // A split copy takes the source's current durability as well as its maximum.
                    if (srcSlot.maxDurability > 0)
                    {
                        newSlot.maxDurability = srcSlot.maxDurability;
                        newSlot.durability = srcSlot.durability;
                    }
                    slots[dstIdx] = newSlot;
                    srcSlot.amount -= transferAmount;
                }
            }
            else if (dstSlot.itemType == srcSlot.itemType)
            {
                // Same item type. Merge stacks.
                int maxStack = GetMaxStack(srcSlot.itemType);
                // For example, with maxStack 64, a destination of 50 and a drag of 20, 14 move and
                // 6 stay in the source. A destination already at 64 gives 0 and falls through to
                // the swap branch.
                int spaceInDest = maxStack - dstSlot.amount;
                int actualTransfer = Mathf.Min(transferAmount, spaceInDest);

                if (actualTransfer > 0)
                {
                    dstSlot.amount += actualTransfer;
                    srcSlot.amount -= actualTransfer;
                    if (srcSlot.amount <= 0)
                        slots[srcIdx] = null;
                }
                else
                {
                    // Destination stack is already full. Perform swap if dragging the entire stack.
                    if (transferAmount == srcSlot.amount)
                    {
                        slots[srcIdx] = dstSlot;
                        slots[dstIdx] = srcSlot;
                    }
                }
            }
            else
            {
                // Different item type in destination. Perform swap if dragging entire stack.
                if (transferAmount == srcSlot.amount)
                {
                    slots[srcIdx] = dstSlot;
                    slots[dstIdx] = srcSlot;
                }
            }

            // The event is raised even when a partial drag onto a full stack or a different item
            // changes nothing.
            OnInventoryChanged?.Invoke();
        }

        public void DropItemFromSlot(int slotIndex, int amount)
        {
            if (slotIndex < 0 || slotIndex >= slots.Count) return;
            InventorySlot slot = slots[slotIndex];
            if (slot == null) return;

            ItemData itemData = GameManager.Instance?.itemDatabase?.GetItem(slot.itemType);
            // Items with no database entry or no world prefab cannot be dropped.
            if (itemData == null || itemData.worldPrefab == null) return;

            // Prevent dropping placeable items (building items)
            if (itemData.isPlaceable) return;

            Transform player = PlayerController.Instance?.transform;
            // Without a player there is no spawn point, so nothing is spawned or removed.
            if (player == null) return;

            int actualDrop = Mathf.Min(amount, slot.amount);
            if (actualDrop <= 0) return;

            // Spawns the item 1.5 units in front of the player and 1.2 units up. The Rigidbody
            // below then gets a throw of 3 forward and 2 up.
            Vector3 spawnPos = player.position + (player.forward * 1.5f) + (Vector3.up * 1.2f);
            GameObject dropped = UnityEngine.Object.Instantiate(itemData.worldPrefab, spawnPos, Quaternion.identity);
            
            // Initialize stack size count on world prefab
            DroppedItem droppedScript = dropped.GetComponent<DroppedItem>();
            if (droppedScript != null)
            {
                // The amount is set before Initialize is called.
                droppedScript.amount = actualDrop;
                droppedScript.Initialize(slot.itemType);
            }

            // Throw slightly forward on drop rigidbody
            Rigidbody rb = dropped.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Only equippable drops get gravity and non-kinematic physics switched on here,
                // and other drops keep the prefab's Rigidbody settings.
                if (itemData.isEquippable)
                {
                    rb.isKinematic = false;
                    rb.useGravity = true;
                }
                rb.linearVelocity = (player.forward * 3f) + (Vector3.up * 2f);
            }

            // Deduct from inventory slot
            slot.amount -= actualDrop;
            if (slot.amount <= 0)
            {
                slots[slotIndex] = null;
            }

            // Manually un-equip if we dropped equipped tool
            PlayerEquipment equip = PlayerEquipment.Instance;
            if (equip != null)
            {
                // The local slot keeps the entry even after it was removed from the list, so its
                // type is still readable.
                ItemType droppedType = slot.itemType;
                // A hand or armor slot is unequipped when it points at this index or holds the
                // same item type. Slots are checked in the order right hand, left hand, chest,
                // head, and at most one is cleared.
                if (equip.equippedRightHandSlotIndex == slotIndex || equip.equippedRightHandType == droppedType)
                    equip.UnequipSlot(EquipmentSlot.RightHand);
                else if (equip.equippedLeftHandSlotIndex == slotIndex || equip.equippedLeftHandType == droppedType)
                    equip.UnequipSlot(EquipmentSlot.LeftHand);
                else if (equip.equippedChestSlotIndex == slotIndex || equip.equippedChestType == droppedType)
                    equip.UnequipSlot(EquipmentSlot.Chest);
                else if (equip.equippedHeadSlotIndex == slotIndex || equip.equippedHeadType == droppedType)
                    equip.UnequipSlot(EquipmentSlot.Head);
            }

            OnInventoryChanged?.Invoke();
            // Every completed drop also closes all UI panels.
            UIManager.Instance?.CloseAllPanels();
        }

        public int DepositToSlot(int dstIndex, ItemType type, int amount)
        {
            // Returns the part that did not fit. An invalid index, a different item in the slot or
            // a full matching stack return all of amount. For example, with maxStack 64, amount
            // 100 into an empty slot places 64 and returns 36.
            if (dstIndex < 0 || dstIndex >= slots.Count) return amount;
            int maxStack = GetMaxStack(type);

            InventorySlot dstSlot = slots[dstIndex];
            if (dstSlot == null)
            {
                int added = Mathf.Min(amount, maxStack);
                // As in AddItem, a new equippable item starts at full durability.
                slots[dstIndex] = new InventorySlot(type, added);
                ItemData data = GameManager.Instance?.itemDatabase?.GetItem(type);
                if (data != null && data.isEquippable && data.maxDurability > 0)
                    slots[dstIndex].maxDurability = slots[dstIndex].durability = data.maxDurability;
                OnInventoryChanged?.Invoke();
                return amount - added;
            }
            else if (dstSlot.itemType == type)
            {
                int space = maxStack - dstSlot.amount;
                // For example, with maxStack 64, a stack of 60 and an amount of 10 adds 4 and
                // returns 6.
                int added = Mathf.Min(amount, space);
                if (added > 0)
                {
                    dstSlot.amount += added;
                    OnInventoryChanged?.Invoke();
                    return amount - added;
                }
            }

            return amount;
        }
    }
}
