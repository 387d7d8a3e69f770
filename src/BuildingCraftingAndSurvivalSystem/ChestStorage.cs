/*
 * Holds a chest's contents as a row of slots where null marks an empty slot. It fills slots by
 * stacking and raises OnChestChanged so listeners can redraw after each change. OpenChest plays
 * the chest sound and hands this chest to the UI panel; CloseChest only plays the sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Sandýk Sýnýfý
    /// </summary>
    public class ChestStorage : MonoBehaviour
    {
        [SerializeField] public int chestSlotCount = 16;
        public List<InventorySlot> slots = new List<InventorySlot>();
        public AudioSource audioSource;
        public Action OnChestChanged;

        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            // Pads with nulls up to chestSlotCount and keeps any serialized entries; a longer list
            // is not trimmed.
            while (slots.Count < chestSlotCount)
                slots.Add(null);
        }

        public void OpenChest()
        {
            if (audioSource != null)
                audioSource.Play();

            UIManager.Instance?.OpenChestPanel(this);
        }

        public void CloseChest()
        {
            if (audioSource != null)
                audioSource.Play();
        }

        public bool AddItem(ItemType type, int amount)
        {
            // The first pass tops up existing stacks of this type to the max stack, and the second
            // fills empty slots. With max 20, a stack of 15 and 12 added, 5 go onto the stack and
            // 7 into the first empty slot.
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] != null && slots[i].itemType == type)
                {
                    int space = InventorySystem.GetMaxStack(type) - slots[i].amount;
                    if (space > 0)
                    {
                        int add = Mathf.Min(amount, space);
                        slots[i].amount += add;
                        amount -= add;
                        if (amount <= 0)
                        {
                            OnChestChanged?.Invoke();
                            return true;
                        }
                    }
                }
            }

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] == null)
                {
                    int max = InventorySystem.GetMaxStack(type);
                    int add = Mathf.Min(amount, max);
                    slots[i] = new InventorySlot(type, add);
                    amount -= add;
                    if (amount <= 0)
                    {
                        OnChestChanged?.Invoke();
                        return true;
                    }
                }
            }

            // Reached when space runs out: items already stored stay, the rest are dropped from
            // the call, and false is returned. The event still fires so the UI shows the partial
            // add.
            OnChestChanged?.Invoke();
            return false;
        }

        public void RemoveFromSlot(int slotIndex, int amount)
        {
            if (slotIndex < 0 || slotIndex >= slots.Count)
                return;

            InventorySlot slot = slots[slotIndex];
            if (slot == null)
                return;

            // Removing more than the slot holds just empties it, and the shortfall is not
            // reported.
            slot.amount -= amount;
            if (slot.amount <= 0)
                slots[slotIndex] = null;

            OnChestChanged?.Invoke();
        }
    }
}
