/*
 * Checks recipes against the inventory. A craft takes every ingredient and adds the result, and it
 * hands the ingredients back if the result cannot be added.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Üretim Sisteminin Yönetildiði Sýnýf
    /// </summary>
    public class CraftingSystem : MonoBehaviour
    {
        public static CraftingSystem Instance;

        [Header("Recipes (assign CraftingRecipe ScriptableObjects)")]
        public List<CraftingRecipe> recipes = new List<CraftingRecipe>();

        private void Awake()
        {
            Instance = this;
        }

        public bool TryCraft(CraftingRecipe recipe)
        {
            if (!CanCraft(recipe))
                return false;

            foreach (var ing in recipe.ingredients)
                InventorySystem.Instance.RemoveItem(ing.itemType, ing.amount);

            // Ingredients are removed before the result is added, so space freed by used-up
            // ingredients can take the result.
            if (InventorySystem.Instance.AddItem(recipe.resultItemType, recipe.resultAmount))
            {
                UIManager.Instance?.ShowPickupText(recipe.resultItemType.ToString(), recipe.resultAmount);
                AudioManager.Instance?.PlayCraft();
            }
            else
            {
                // If adding the result fails, the same ingredient amounts are added back and false
                // is returned, with no sound or pickup text.
                foreach (var ing in recipe.ingredients)
                    InventorySystem.Instance.AddItem(ing.itemType, ing.amount);
                return false;
            }

            return true;
        }

        public bool CanCraft(CraftingRecipe recipe)
        {
            return InventorySystem.Instance.HasItems(recipe.ingredients);
        }

        public List<CraftingRecipe> GetAvailableRecipes()
        {
            // Filters the assigned recipes through CanCraft, keeping their list order.
            return recipes.Where(CanCraft).ToList();
        }
    }
}
