using UnityEngine;
using System;
using System.Collections.Generic;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Serializable so the save serializer includes it; fields must stay public for that.
    /// </summary>
    [Serializable]
    public class SavedInventorySlot
    {
        public int slotIndex;
        public ItemType itemType;
        public int amount;
        public float durability;
    }

    [Serializable]
    public class SavedChestSlot
    {
        public int slotIndex;
        public ItemType itemType;
        public int amount;
    }

    [Serializable]
    public class SavedChestData
    {
        public float posX, posY, posZ;
        public List<SavedChestSlot> slots = new List<SavedChestSlot>();
    }

    [Serializable]
    public class SaveData
    {
        public float playerX, playerY, playerZ, playerRotY;
        public float playerHealth;
        /// <summary>
        /// Each has-flag says whether the matching ItemType is meaningful, because an enum cannot
        /// be null when serialized.
        /// </summary>
        public bool hasRightHand;
        public ItemType rightHandItem;
        public bool hasLeftHand;
        public ItemType leftHandItem;
        public List<SavedInventorySlot> inventorySlots = new List<SavedInventorySlot>();
        public List<PlacedObjectData> placedObjects = new List<PlacedObjectData>();
        public List<SavedChestData> chestContents = new List<SavedChestData>();
        public bool hasChest;
        public ItemType chestItem;
        public bool hasHead;
        public ItemType headItem;
        public int currentDay;
        public float currentTime;
        public int coins;
        /// <summary>
        /// Holds the nodeId strings recorded by ResourceNode when a node is depleted.
        /// </summary>
        public List<string> destroyedNodes = new List<string>();
    }

    [Serializable]
    public class PlaceablePrefabEntry
    {
        public string prefabName;
        public GameObject prefab;
    }
}
