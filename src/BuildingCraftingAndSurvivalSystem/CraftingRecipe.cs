using System.Collections.Generic;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Tarif Karmaþýklýðý Sýnýfý
    /// </summary>
    [System.Serializable]
    public class RecipeIngredient
    {
        /// <summary>
        /// One item type and count that must be held before crafting; the whole amount is removed
        /// per craft.
        /// </summary>
        public ItemType itemType;
        public int amount;
    }

    /// <summary>
    /// Tarif Oluþturuluyorsa SriptableObject Menüsü Üzerinden Gözükecek (Cretae => BCSS => Crafting Recipe)
    /// </summary>
    [CreateAssetMenu(fileName = "NewRecipe", menuName = "BCSS/Crafting Recipe")]
    public class CraftingRecipe : ScriptableObject
    {
        public string recipeName;
        public Sprite recipeIcon;
        public ItemType resultItemType;
        public List<RecipeIngredient> ingredients = new List<RecipeIngredient>();
        /// <summary>
        /// Number of result items added per successful craft.
        /// </summary>
        public int resultAmount = 1;
    }
}
