using System.Collections.Generic;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// The one list of ItemData assets; every script looks items up here by type.
    /// </summary>
    [CreateAssetMenu(fileName = "ItemDatabase", menuName = "BCSS/Item Database")]
    public class ItemDatabase : ScriptableObject
    {
        public List<ItemData> items = new List<ItemData>();

        /// <summary>
        /// The first item of that type, or null when the database has none.
        /// </summary>
        public ItemData GetItem(ItemType type)
        {
            foreach (ItemData item in items)
                if (item != null && item.itemType == type) return item;
            return null;
        }
    }
}
