using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evmenia.Survival
{
    /// <summary>
    /// What the player carries: units of water in one container and named loot such as apples
    /// ("Jablko").
    /// </summary>
    public sealed class PlayerInventory : MonoBehaviour
    {
        [Serializable]
        public class LootEntry
        {
            public string name;
            public int count;
        }

        [Header("Water")]
        public int startingWater = 1;
        public int waterCapacity = 4;
        [Header("Loot")]
        public List<LootEntry> loot = new List<LootEntry>();

        private int water;

        private void Awake()
        {
            water = Math.Max(0, Math.Min(startingWater, waterCapacity));
        }

        /// <summary>
        /// False when the container is already full; otherwise adds what fits.
        /// </summary>
        public bool AddWater(int units)
        {
            if (units <= 0 || water >= waterCapacity) return false;
            water = Math.Min(waterCapacity, water + units);
            return true;
        }

        public bool TryConsumeWater()
        {
            if (water <= 0) return false;
            water--;
            return true;
        }

        /// <summary>
        /// Removes count of the named loot only if that many are carried; an emptied entry goes.
        /// </summary>
        public bool TryRemoveLoot(string name, int count)
        {
            LootEntry entry = loot.Find(e => e != null && e.name == name);
            if (count <= 0 || entry == null || entry.count < count) return false;
            entry.count -= count;
            if (entry.count == 0) loot.Remove(entry);
            return true;
        }
    }
}
