using UnityEngine;
using UnityEngine.UI;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// One row of the merchant panel: an item to buy, or an inventory slot to sell, one unit per
    /// click of its button.
    /// </summary>
    public class UIMerchantSlot : MonoBehaviour
    {
        [Header("Visuals")]
        public Image IconImage;
        public Text NameText;
        public Text AmountText;
        public Text PriceText;

        [Header("Trade")]
        public Button TradeButton;
        public Text TradeButtonText;

        private bool _buy;
        private ItemType _type;
        private int _slotIndex = -1; // a row never set up sells nothing
        private int _price;

        // Wired once per instance; runtime listeners are not copied by Instantiate.
        private void Awake()
        {
            if (TradeButton != null) TradeButton.onClick.AddListener(Trade);
        }

        public void SetupBuy(ItemType type, int price, Sprite icon, string itemName)
        {
            _buy = true;
            _type = type;
            _price = price;
            Show(icon, itemName, string.Empty, "Buy");
        }

        public void SetupSell(int slotIndex, ItemType type, int amount, int price, Sprite icon, string itemName)
        {
            _buy = false;
            _slotIndex = slotIndex;
            _type = type;
            _price = price;
            Show(icon, itemName, amount > 1 ? amount.ToString() : string.Empty, "Sell");
        }

        private void Show(Sprite icon, string itemName, string amount, string action)
        {
            if (IconImage != null) { IconImage.sprite = icon; IconImage.enabled = icon != null; }
            if (NameText != null) NameText.text = itemName;
            if (AmountText != null) AmountText.text = amount;
            if (PriceText != null) PriceText.text = _price.ToString();
            if (TradeButtonText != null) TradeButtonText.text = action;
        }

        private void Trade()
        {
            if (UIManager.Instance == null) return;
            if (_buy) UIManager.Instance.MerchantBuy(_type, _price);
            else UIManager.Instance.MerchantSell(_slotIndex, _price);
        }
    }
}
