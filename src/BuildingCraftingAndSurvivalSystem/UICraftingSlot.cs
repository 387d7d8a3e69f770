using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// One recipe row of the crafting panel; UIManager.RefreshCraftingUI builds one per recipe.
    /// </summary>
    public class UICraftingSlot : MonoBehaviour
    {
        [Header("Visuals")]
        public Image IconImage;
        public Text NameText;
        public Text IngredientsText;

        [Header("Craft")]
        public Button CraftButton;

        private CraftingRecipe _recipe;

        // Wired once per instance; runtime listeners are not copied by Instantiate.
        private void Awake()
        {
            if (CraftButton != null) CraftButton.onClick.AddListener(Craft);
        }

        public void Setup(CraftingRecipe recipe, bool canCraft)
        {
            _recipe = recipe;
            if (IconImage != null) { IconImage.sprite = recipe.recipeIcon; IconImage.enabled = recipe.recipeIcon != null; }
            if (NameText != null) NameText.text = recipe.recipeName;
            // For example "Wood x3, Stone x2".
            if (IngredientsText != null)
                IngredientsText.text = string.Join(", ", recipe.ingredients.Select(i => $"{i.itemType} x{i.amount}"));
            // canCraft is taken when the panel is built; the button greys out when short.
            if (CraftButton != null) CraftButton.interactable = canCraft;
        }

        private void Craft()
        {
            if (_recipe == null || CraftingSystem.Instance == null) return;
            CraftingSystem.Instance.TryCraft(_recipe);
            // Rebuilt either way, so every row's canCraft follows the new inventory.
            UIManager.Instance?.RefreshCraftingUI();
        }
    }
}
