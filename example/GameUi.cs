using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What the world part of the game scene wires to the UI.
    /// </summary>
    internal sealed class GameUi
    {
        public Text TimeText, DayText, DeleteHintText;
        public Button DeleteHintButtonMobile, SleepButton;
        public GameObject BuildRotateButtonMobile;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// The game scene's canvas with UIManager and every panel, text, bar, button and slot
        /// template its fields name. Buttons whose target BuildGame creates later look it up
        /// at click time.
        /// </summary>
        internal static GameUi BuildGameUi()
        {
            GameObject canvas = Canvas();
            Transform c = canvas.transform;
            // On the canvas itself: the pickup cursor looks for the canvas under UIManager.
            var m = canvas.AddComponent<UIManager>();
            var ui = new GameUi();

            // Templates stay active under an inactive root: they never run, their clones are active
            // and they are out of reach of the containers' clearing.
            Transform pre = Ui("Prefabs", c, false).transform;
            m.InventorySlotPrefab = InventorySlot(pre, false);
            m.HotbarSlotPrefab = InventorySlot(pre, true);
            m.CraftingSlotPrefab = CraftingSlot(pre);
            m.ChestStorageSlotPrefab = ChestSlot(pre);
            m.MerchantSlotPrefab = MerchantSlot(pre);

            Transform hud = Ui("HUD", c).transform;
            m.HealthBarFill = Fill("HealthBarFill", hud);
            m.HungerBarFill = Fill("HungerBarFill", hud);
            m.ThirstBarFill = Fill("ThirstBarFill", hud);
            m.DamageOverlay = Ui("DamageOverlay", hud).AddComponent<Image>();
            m.DamageOverlay.color = Color.clear;
            m.Crosshair = Ui("Crosshair", hud).AddComponent<Image>();
            m.CoinText = Label("CoinText", hud);
            ui.TimeText = Label("TimeText", hud);
            ui.DayText = Label("DayText", hud);
            ui.SleepButton = Btn("SleepButton", hud);
            // Headings sit beside the slot containers, never in them: the print lists in hierarchy order.
            Label("HotbarTitle", hud, "Hotbar");
            m.HotbarContainer = Ui("Hotbar", hud).transform;

            m.WarningPanel = Ui("WarningPanel", c, false);
            m.WarningText = Label("WarningText", m.WarningPanel.transform);
            m.PickupPanel = Ui("PickupPanel", c, false);
            m.PickupText = Label("PickupText", m.PickupPanel.transform);
            m.SaveNotificationPanel = Ui("SaveNotificationPanel", c, false);
            m.SaveNotificationText = Label("SaveNotificationText", m.SaveNotificationPanel.transform);
            m.EnemyHealthPanel = Ui("EnemyHealthPanel", c, false);
            m.EnemyHealthFill = Fill("EnemyHealthFill", m.EnemyHealthPanel.transform);
            m.EnemyNameText = Label("EnemyNameText", m.EnemyHealthPanel.transform);
            m.InteractPromptPanel = Ui("InteractPromptPanel", c, false);
            m.InteractPromptPanelText = Label("InteractPromptText", m.InteractPromptPanel.transform);

            m.InventoryPanel = Ui("InventoryPanel", c, false);
            Label("InventoryTitle", m.InventoryPanel.transform, "Inventory");
            m.InventorySlotContainer = Ui("InventorySlots", m.InventoryPanel.transform).transform;
            // Each panel's close button, which a touch screen has in place of Escape.
            Btn("CloseInventoryButton", m.InventoryPanel.transform, m.CloseInventory);
            m.CraftingPanel = Ui("CraftingPanel", c, false);
            Label("CraftingTitle", m.CraftingPanel.transform, "Crafting");
            m.CraftingSlotContainer = Ui("CraftingSlots", m.CraftingPanel.transform).transform;
            Btn("CloseCraftingButton", m.CraftingPanel.transform, m.CloseCrafting);
            // UIManager wires the tab buttons itself in Start.
            m.TabButtonPanel = Ui("TabButtonPanel", c, false);
            m.Tab_Inventory = Btn("Tab_Inventory", m.TabButtonPanel.transform);
            m.Tab_Crafting = Btn("Tab_Crafting", m.TabButtonPanel.transform);

            m.ChestPanel = Ui("ChestPanel", c, false);
            Label("ChestTitle", m.ChestPanel.transform, "Chest");
            m.ChestStorageContainer = Ui("ChestSlots", m.ChestPanel.transform).transform;
            Label("ChestInventoryTitle", m.ChestPanel.transform, "Inventory");
            m.ChestPlayerInventoryContainer = Ui("ChestInventorySlots", m.ChestPanel.transform).transform;
            Btn("CloseChestButton", m.ChestPanel.transform, m.CloseChestPanel);

            m.MerchantPanel = Ui("MerchantPanel", c, false);
            m.MerchantBuyTabButton = Btn("BuyTabButton", m.MerchantPanel.transform, m.Click_MerchantBuyTab);
            m.MerchantSellTabButton = Btn("SellTabButton", m.MerchantPanel.transform, m.Click_MerchantSellTab);
            Label("MerchantTitle", m.MerchantPanel.transform, "Merchant");
            m.MerchantItemContainer = Ui("MerchantSlots", m.MerchantPanel.transform).transform;
            Btn("CloseMerchantButton", m.MerchantPanel.transform, m.CloseMerchantPanel);

            m.BuildingModeHUD = Ui("BuildingModeHUD", c, false);
            m.BuildingModeHUDText = Label("BuildingModeHUDText", m.BuildingModeHUD.transform);
            ui.DeleteHintText = Label("DeleteHintText", m.BuildingModeHUD.transform);
            ui.DeleteHintText.gameObject.SetActive(false);

            // The settings panel and the pause panel take turns through OnOptions.
            m.PausePanel = Ui("PausePanel", c, false);
            Transform p = m.PausePanel.transform;
            Btn("ResumeButton", p, m.OnClick_Continue);
            Btn("OptionsButton", p, m.OnOptions);
            Btn("SaveButton", p, m.OnClick_ManualSave);
            Btn("RestartButton", p, m.OnClick_Restart);
            Btn("QuitButton", p, m.OnClick_Quit);
            m.SettingsPanel = Ui("SettingsPanel", c, false);
            Label("SettingsText", m.SettingsPanel.transform, "Settings");
            Btn("SettingsBackButton", m.SettingsPanel.transform, m.OnOptions);

            // Nothing in the scripts brings a dead player back, so Game Over offers a new start or the menu.
            m.GameOverPanel = Ui("GameOverPanel", c, false);
            Transform g = m.GameOverPanel.transform;
            Label("GameOverText", g, "Game Over");
            Btn("GameOverRestartButton", g, m.OnClick_Restart);
            Btn("GameOverQuitButton", g, m.OnClick_Quit);

            // UIManager.Start shows it on Mobile only; built so, as a reloaded scene is printed before Start.
            m.mobileHUD = Ui("MobileHUD", c, Mobile);
            Transform mh = m.mobileHUD.transform;
            Ui("Joystick", mh).AddComponent<SimpleJoystick>();
            Btn("JumpButton", mh, m.Click_Button_Jump);
            Btn("HitButton", mh, m.Click_Hit_Button);
            Btn("BlockOnButton", mh, () => m.Click_Block_Button(true));
            Btn("BlockOffButton", mh, () => m.Click_Block_Button(false));
            Btn("BuildButton", mh, () => BuildingSystem.Instance.ToggleBuildMode());
            Btn("InventoryButton", mh, m.ToggleInventory);
            Btn("PauseButton", mh, m.TogglePause);
            m.buttonMobileInteract = Btn("InteractButton", mh, m.Click_InteractButton).gameObject;
            m.buttonMobileInteract.SetActive(false);
            // Hold the bow with one button, shoot with the other.
            m.buttonMobileRangedAttack = Ui("RangedButtons", mh, false);
            Btn("RangedChargeButton", m.buttonMobileRangedAttack.transform, m.Click_RangedWeaponBeginCharge);
            Btn("RangedReleaseButton", m.buttonMobileRangedAttack.transform, m.Click_RangedWeaponRelease);
            m.BuildingModeHUDMobile = Ui("MobileBuildingModeHUD", mh, false);
            Transform b = m.BuildingModeHUDMobile.transform;
            Btn("ExitBuildButton", b, m.Click_ExitBuildMode);
            Btn("PlaceButton", b, m.Click_PlaceObject);
            ui.BuildRotateButtonMobile = Btn("RotateButton", b, m.Click_RotateBuildObject).gameObject;
            ui.DeleteHintButtonMobile = Btn("DeleteButton", b, m.Click_DeleteHoveredObject);
            ui.DeleteHintButtonMobile.gameObject.SetActive(false);
            return ui;
        }

        static Image Icon(Transform slot) => Ui("Icon", slot).AddComponent<Image>();

        // Only hotbar slots show their key: the inventory panel would repeat them.
        static GameObject InventorySlot(Transform parent, bool key)
        {
            GameObject go = Ui(key ? "HotbarSlot" : "Slot", parent);
            var s = go.AddComponent<UIInventorySlot>();
            s.IconImage = Icon(go.transform);
            s.TitleText = Label("Title", go.transform);
            s.AmountText = Label("Amount", go.transform);
            if (key) s.HotbarNumberText = Label("Key", go.transform);
            s.EquippedIndicator = Label("Equipped", go.transform, "equipped").gameObject;
            // The bar sits in its own frame: the slot hides the bar's parent when there is no durability.
            s.DurabilityBar = Fill("DurabilityFill", Ui("Durability", go.transform).transform);
            return go;
        }

        static GameObject CraftingSlot(Transform parent)
        {
            GameObject go = Ui("Recipe", parent);
            var s = go.AddComponent<UICraftingSlot>();
            s.IconImage = Icon(go.transform);
            s.NameText = Label("Name", go.transform);
            s.IngredientsText = Label("Ingredients", go.transform);
            s.CraftButton = Btn("CraftButton", go.transform);
            return go;
        }

        static GameObject ChestSlot(Transform parent)
        {
            GameObject go = Ui("ChestSlot", parent);
            var s = go.AddComponent<UIChestSlot>();
            s.IconImage = Icon(go.transform);
            s.AmountText = Label("Amount", go.transform);
            return go;
        }

        static GameObject MerchantSlot(Transform parent)
        {
            GameObject go = Ui("Offer", parent);
            var s = go.AddComponent<UIMerchantSlot>();
            s.IconImage = Icon(go.transform);
            s.NameText = Label("Name", go.transform);
            s.AmountText = Label("Amount", go.transform);
            s.PriceText = Label("Price", go.transform);
            s.TradeButton = Btn("TradeButton", go.transform);
            s.TradeButtonText = Label("TradeText", s.TradeButton.transform);
            return go;
        }
    }
}
