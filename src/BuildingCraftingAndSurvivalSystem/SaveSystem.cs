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

    /// <summary>
    /// Writes and reads the one save file. The file is read in Awake so that other scripts' Start
    /// (DayNightManager, ResourceNode) already see HasSave() and the depleted nodes; the scene is
    /// restored in Start, once every Awake has set its Instance.
    /// </summary>
    public class SaveSystem : MonoBehaviour
    {
        public static SaveSystem Instance;

        [Header("Buildings")]
        // Key is PlacedObjectData.prefabName, i.e. the name of the prefab the player placed.
        public List<PlaceablePrefabEntry> placeablePrefabs = new List<PlaceablePrefabEntry>();

        // MainMenuManager checks and deletes this same path.
        private string SavePath => System.IO.Path.Combine(Application.persistentDataPath, "bcss_save.json");
        private SaveData _data;
        private List<string> _destroyedNodes = new List<string>();

        void Awake()
        {
            Instance = this;
            if (!System.IO.File.Exists(SavePath)) return;
            try
            {
                _data = JsonUtility.FromJson<SaveData>(System.IO.File.ReadAllText(SavePath));
            }
            catch (Exception e)
            {
                // A broken file plays as a new game instead of stopping the scene.
                Debug.LogWarning("Save not readable: " + e.Message);
            }
            if (_data != null && _data.destroyedNodes != null)
                _destroyedNodes = new List<string>(_data.destroyedNodes);
        }

        void Start()
        {
            if (_data != null) Restore(_data);
        }

        public bool HasSave() => _data != null;

        public bool IsNodeDestroyed(string id) => _destroyedNodes.Contains(id);

        /// <summary>
        /// Only records the id; ResourceNode counts on the next save (auto, manual or sleep) to
        /// write it.
        /// </summary>
        public void MarkNodeDestroyed(string id)
        {
            if (!_destroyedNodes.Contains(id)) _destroyedNodes.Add(id);
        }

        public void Save()
        {
            var d = new SaveData();
            var pc = PlayerController.Instance;
            if (pc != null)
            {
                Vector3 p = pc.transform.position;
                d.playerX = p.x; d.playerY = p.y; d.playerZ = p.z;
                d.playerRotY = pc.transform.eulerAngles.y;
            }
            var ps = PlayerStats.Instance;
            if (ps != null)
            {
                d.playerHealth = ps.CurrentHealth;
                d.coins = ps.Coins;
            }
            var inv = InventorySystem.Instance;
            if (inv != null)
            {
                for (int i = 0; i < inv.slots.Count; i++)
                {
                    InventorySlot s = inv.slots[i];
                    if (s != null)
                        d.inventorySlots.Add(new SavedInventorySlot { slotIndex = i, itemType = s.itemType, amount = s.amount, durability = s.durability });
                }
            }
            var pe = PlayerEquipment.Instance;
            if (pe != null)
            {
                d.hasRightHand = pe.equippedRightHandType.HasValue; d.rightHandItem = pe.equippedRightHandType.GetValueOrDefault();
                d.hasLeftHand = pe.equippedLeftHandType.HasValue; d.leftHandItem = pe.equippedLeftHandType.GetValueOrDefault();
                d.hasChest = pe.equippedChestType.HasValue; d.chestItem = pe.equippedChestType.GetValueOrDefault();
                d.hasHead = pe.equippedHeadType.HasValue; d.headItem = pe.equippedHeadType.GetValueOrDefault();
            }
            if (BuildingSystem.Instance != null)
                d.placedObjects = new List<PlacedObjectData>(BuildingSystem.Instance.PlacedObjects);
            foreach (ChestStorage c in FindObjectsByType<ChestStorage>(FindObjectsSortMode.None))
            {
                Vector3 p = c.transform.position;
                var cd = new SavedChestData { posX = p.x, posY = p.y, posZ = p.z };
                for (int i = 0; i < c.slots.Count; i++)
                {
                    if (c.slots[i] != null)
                        cd.slots.Add(new SavedChestSlot { slotIndex = i, itemType = c.slots[i].itemType, amount = c.slots[i].amount });
                }
                d.chestContents.Add(cd);
            }
            var dn = DayNightManager.Instance;
            if (dn != null)
            {
                d.currentDay = dn.day;
                d.currentTime = dn.time;
            }
            d.destroyedNodes = new List<string>(_destroyedNodes);
            System.IO.File.WriteAllText(SavePath, JsonUtility.ToJson(d));
            _data = d;
        }

        private void Restore(SaveData d)
        {
            var pc = PlayerController.Instance;
            if (pc != null)
            {
                // Disabled during the move so the CharacterController does not put the player back.
                var cc = pc.GetComponent<CharacterController>();
                if (cc != null) cc.enabled = false;
                pc.transform.position = new Vector3(d.playerX, d.playerY, d.playerZ);
                pc.transform.rotation = Quaternion.Euler(0f, d.playerRotY, 0f);
                if (cc != null) cc.enabled = true;
            }

            // Set directly: AddCoins and Heal would play sounds or add to the Awake defaults.
            var ps = PlayerStats.Instance;
            if (ps != null)
            {
                // A save written while dying (the auto-save keeps running until Game Over freezes
                // time) would bring back a player who can neither act nor die; keep full health then.
                if (d.playerHealth > 0f) ps.CurrentHealth = Mathf.Min(d.playerHealth, ps.MaxHealth);
                ps.Coins = d.coins;
                UIManager.Instance?.UpdateHealthBar(ps.CurrentHealth, ps.MaxHealth);
                UIManager.Instance?.UpdateCoinText(ps.Coins);
            }

            ItemDatabase db = GameManager.Instance != null ? GameManager.Instance.itemDatabase : null;
            var inv = InventorySystem.Instance;
            if (inv != null)
            {
                for (int i = 0; i < inv.slots.Count; i++) inv.slots[i] = null;
                foreach (SavedInventorySlot s in d.inventorySlots)
                {
                    if (s.slotIndex < 0 || s.slotIndex >= inv.slots.Count) continue;
                    var slot = new InventorySlot(s.itemType, s.amount);
                    if (s.durability > 0f)
                    {
                        // maxDurability is not saved; it is the item's, as AddItem gives it.
                        ItemData data = db != null ? db.GetItem(s.itemType) : null;
                        slot.durability = s.durability;
                        slot.maxDurability = Mathf.Max(s.durability, data != null ? data.maxDurability : 0f);
                    }
                    inv.slots[s.slotIndex] = slot;
                }
            }

            var pe = PlayerEquipment.Instance;
            if (pe != null && inv != null && db != null)
            {
                EquipSaved(pe, inv, d.hasRightHand, d.rightHandItem);
                EquipSaved(pe, inv, d.hasLeftHand, d.leftHandItem);
                EquipSaved(pe, inv, d.hasChest, d.chestItem);
                EquipSaved(pe, inv, d.hasHead, d.headItem);
            }
            inv?.OnInventoryChanged?.Invoke();

            // Buildings first: a placed chest must exist before its contents are put back.
            if (BuildingSystem.Instance != null)
            {
                var lookup = new Dictionary<string, GameObject>();
                foreach (PlaceablePrefabEntry e in placeablePrefabs)
                {
                    if (e != null && e.prefab != null)
                        lookup[string.IsNullOrEmpty(e.prefabName) ? e.prefab.name : e.prefabName] = e.prefab;
                }
                BuildingSystem.Instance.LoadPlacedObjects(d.placedObjects, lookup);
            }

            ChestStorage[] chests = FindObjectsByType<ChestStorage>(FindObjectsSortMode.None);
            foreach (SavedChestData cd in d.chestContents)
            {
                var p = new Vector3(cd.posX, cd.posY, cd.posZ);
                foreach (ChestStorage c in chests)
                {
                    if (Vector3.Distance(c.transform.position, p) > 0.1f) continue;
                    for (int i = 0; i < c.slots.Count; i++) c.slots[i] = null;
                    // Chest slots carry no durability, as the chest transfers themselves do.
                    foreach (SavedChestSlot s in cd.slots)
                    {
                        if (s.slotIndex >= 0 && s.slotIndex < c.slots.Count)
                            c.slots[s.slotIndex] = new InventorySlot(s.itemType, s.amount);
                    }
                    c.OnChestChanged?.Invoke();
                    break;
                }
            }

            var dn = DayNightManager.Instance;
            if (dn != null)
            {
                dn.day = d.currentDay;
                dn.time = d.currentTime;
                // DayNightManager.Start may already have shown its day; the clock text follows in
                // its next Update.
                if (dn.daytext != null) dn.daytext.text = "DAY " + dn.day;
            }
        }

        /// <summary>
        /// Equips from the first inventory slot holding the type that is not already equipped; an
        /// item no slot holds is not equipped.
        /// </summary>
        private static void EquipSaved(PlayerEquipment pe, InventorySystem inv, bool has, ItemType type)
        {
            if (!has) return;
            for (int i = 0; i < inv.slots.Count; i++)
            {
                if (inv.slots[i] != null && inv.slots[i].itemType == type && !pe.IsEquippedSlot(i))
                {
                    pe.Equip(type, i, false);
                    return;
                }
            }
        }
    }
}
