/*
 * Drives the game's on-screen interface: the status bars, timed pop-up messages, and the modal
 * panels for inventory, crafting, pause, chest and merchant. It also forwards on-screen button
 * clicks to the gameplay singletons. Start subscribes slot-redraw handlers to inventory and
 * equipment change events, and each redraw destroys and rebuilds its whole slot grid from prefabs.
 * Private flags record which panels are open, and AnyPanelOpen combines them. Opening a panel
 * frees the cursor and sets Time.timeScale to 0, while closing the last one restores time and, on
 * PC only, locks the cursor again. Update polls hotkeys each frame, and Awake publishes Instance
 * before Start reads the other singletons, so those must already exist when Start runs.
 */
using System.Collections.Generic;
using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Scene-wide UI controller reached through the static Instance; every panel opens and closes
    /// through it so the open flags, cursor state and time scale stay in step.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so if a scene held two of these, the last one to wake would win.
        /// </summary>
        public static UIManager Instance;

        [Header("HUD")]
        public Image HealthBarFill;
        public Image HungerBarFill;
        public Image ThirstBarFill;
        /// <summary>
        /// Tinted with DamageOverlayColor on each hit and reset to fully clear by
        /// FadeDamageOverlay.
        /// </summary>
        public Image DamageOverlay;
        public Image Crosshair;

        [Header("Notifications")]
        public GameObject WarningPanel;
        public Text WarningText;
        public GameObject PickupPanel;
        public Text PickupText;

        [Header("Save Notification")]
        public GameObject SaveNotificationPanel;
        public Text SaveNotificationText;

        [Header("Enemy Health")]
        public GameObject EnemyHealthPanel;
        public Image EnemyHealthFill;
        public Text EnemyNameText;

        [Header("Inventory Panel")]
        public GameObject InventoryPanel;
        /// <summary>
        /// Every refresh destroys all children under this container and creates one prefab instance
        /// per inventory slot.
        /// </summary>
        public Transform InventorySlotContainer;
        public GameObject InventorySlotPrefab;

        [Header("Crafting Panel")]
        public GameObject CraftingPanel;
        public Transform CraftingSlotContainer;
        public GameObject CraftingSlotPrefab;

        [Header("Building HUD")]
        public GameObject BuildingModeHUD;
        public Text BuildingModeHUDText;
        public GameObject BuildingModeHUDMobile;

        [Header("Hotbar")]
        public Transform HotbarContainer;
        public GameObject HotbarSlotPrefab;

        [Header("Pause & Game Over")]
        public GameObject PausePanel;
        public GameObject GameOverPanel;

        [Header("Chest Panel")]
        public GameObject ChestPanel;
        /// <summary>
        /// Filled with InventorySlotPrefab, the same prefab as the inventory panel; only the chest
        /// side uses ChestStorageSlotPrefab.
        /// </summary>
        public Transform ChestPlayerInventoryContainer;
        public Transform ChestStorageContainer;
        public GameObject ChestStorageSlotPrefab;

        [Header("Shared Tab Button Panel")]
        public GameObject TabButtonPanel;
        public Button Tab_Inventory;
        public Button Tab_Crafting;

        [Header("Interact Prompt")]
        public GameObject InteractPromptPanel;
        public Text InteractPromptPanelText;

        [Header("Merchant Panel")]
        public GameObject MerchantPanel;
        public Transform MerchantItemContainer;
        public GameObject MerchantSlotPrefab;
        public Button MerchantBuyTabButton;
        public Button MerchantSellTabButton;

        [Header("HUD - Coins")]
        public Text CoinText;

        // State flags
        private bool _inventoryOpen;
        /// <summary>
        /// These flags, not the panels' active state, are what AnyPanelOpen and every open or close
        /// decision read.
        /// </summary>
        private bool _craftingOpen;
        private bool _paused;
        private bool _chestOpen;
        /// <summary>
        /// While set, this chest's OnChestChanged carries RefreshChestUI, so the handler must be
        /// removed before the reference is cleared.
        /// </summary>
        private ChestStorage _openChest;

        private bool _merchantOpen;
        private MerchantNPC _openMerchant;
        /// <summary>
        /// Reset to true on every OpenMerchantPanel, so a merchant always opens on the buy list.
        /// </summary>
        private bool _merchantBuyMode = true;

        /// <summary>
        /// These handles let a new message stop the pending hide timer. Example: a warning at t=0
        /// and another at t=1.5 hides at t=3.5; without the stop, the first timer would hide the
        /// second message at t=2.
        /// </summary>
        private Coroutine _warningRoutine;
        private Coroutine _pickupRoutine;
        private Coroutine _saveNotificationRoutine;
        private Coroutine _enemyPanelRoutine;

        // Any UI panel open check
        public bool AnyPanelOpen => _inventoryOpen || _craftingOpen || _paused || _chestOpen || _merchantOpen;
        /// <summary>
        /// Lets other scripts see whether a chest is shown and which one, without reaching the
        /// private flags.
        /// </summary>
        public bool IsChestOpen => _chestOpen;
        public ChestStorage OpenChest => _openChest;

        /// <summary>
        /// Turned on in Start only when the controller type is Mobile, and off otherwise.
        /// </summary>
        public GameObject mobileHUD;

        public GameObject buttonMobileInteract;
        /// <summary>
        /// Visible only on mobile while a ranged weapon is equipped; see RefreshMobileBowButton.
        /// </summary>
        public GameObject buttonMobileRangedAttack;

        /// <summary>
        /// Defaults to red at 35% alpha.
        /// </summary>
        public Color DamageOverlayColor = new Color(1f, 0f, 0f, 0.35f);
        /// <summary>
        /// Count of hotbar slots drawn, mirroring the first inventory slots in order. The digit
        /// keys in Update reach only indices 0 to 7, whatever this is set to.
        /// </summary>
        public int HotbarSize = 8;

        public GameObject SettingsPanel;

        /// <summary>
        /// Targets for SwitchToPanel; these two panels share the tab bar.
        /// </summary>
        private enum PanelTab
        {
            Inventory = 0,
            Crafting = 1,
        }

        #region Unity lifecycle
        void Awake()
        {
            // Set in Awake so other scripts' Start methods can already reach the UI.
            Instance = this;
        }

        void Start()
        {
            // Both grids redraw on each inventory change; RefreshInventoryUI returns at once while
            // its panel is closed, but the hotbar always rebuilds.
            InventorySystem.Instance.OnInventoryChanged += RefreshInventoryUI;
            InventorySystem.Instance.OnInventoryChanged += RefreshHotbar;
            PlayerEquipment.Instance.OnEquipmentChanged += RefreshInventoryUI;
            PlayerEquipment.Instance.OnEquipmentChanged += RefreshHotbar;
            PlayerEquipment.Instance.OnEquipmentChanged += RefreshMobileBowButton;

            // The null-conditional lets either tab button be left unassigned.
            Tab_Inventory?.onClick.AddListener(() => SwitchToPanel(PanelTab.Inventory));
            Tab_Crafting?.onClick.AddListener(() => SwitchToPanel(PanelTab.Crafting));

            // Puts everything into the gameplay state before the first frame: panels hidden, time
            // at 1, cursor locked on PC.
            CloseAllPanels();
            UpdateHealthBar(PlayerStats.Instance.CurrentHealth, PlayerStats.Instance.MaxHealth);
            UpdateHungerBar(PlayerStats.Instance.CurrentHunger, PlayerStats.Instance.MaxHunger);
            UpdateThirstBar(PlayerStats.Instance.CurrentThirst, PlayerStats.Instance.MaxThirst);
            UpdateCoinText(PlayerStats.Instance.Coins);

            if (GameManager.Instance.controllerType == ControllerType.Mobile)
                mobileHUD.SetActive(true);
            else
                mobileHUD.SetActive(false);

            // The hotbar and bow button are drawn once here because no change event has fired yet.
            RefreshHotbar();
            RefreshMobileBowButton();
        }
        #endregion Unity loop

        #region Keyboard, mouse and actions
        /// <summary>
        /// Runs on every equipment change. Off any mobile controller the button is always hidden;
        /// on mobile it follows IsRangedEquipped.
        /// </summary>
        private void RefreshMobileBowButton()
        {
            if (buttonMobileRangedAttack == null)
                return;

            if (GameManager.Instance.controllerType != ControllerType.Mobile)
            {
                buttonMobileRangedAttack.SetActive(false);
                return;
            }

            bool rangedEquipped = PlayerEquipment.Instance != null &&
                                  PlayerEquipment.Instance.IsRangedEquipped();
            buttonMobileRangedAttack.SetActive(rangedEquipped);
        }

        public void Click_RangedWeaponBeginCharge()
        {
            // Begin and Release form a pair; each does nothing when no equipment instance or no
            // ranged controller is present.
            PlayerEquipment.Instance?.GetEquippedRangedController()?.BeginCharge();
        }

        public void Click_RangedWeaponRelease()
        {
            PlayerEquipment.Instance?.GetEquippedRangedController()?.Release();
        }

        void Update()
        {
            // The game-over screen stays frozen: no key may pause, resume or open a panel behind
            // it, which would set time going and lock the cursor again.
            if (GameOverPanel != null && GameOverPanel.activeSelf) return;

            // ----------------------------------------------------------------
            // Panel hotkeys
            // ----------------------------------------------------------------
            if (GameManager.Instance.inventoryAction.WasPressedThisFrame())
                ToggleInventory();

            // Build mode toggles through its own system; entering it does not touch the panel
            // flags here.
            if (GameManager.Instance.buildAction.WasPressedThisFrame())
                BuildingSystem.Instance.ToggleBuildMode();

            // ----------------------------------------------------------------
            // Build mode HUD
            // ----------------------------------------------------------------
            if (GameManager.Instance.controllerType == ControllerType.PC)
            {
                // On PC the build HUD follows IsBuildModeOpen every frame, and its label is
                // rebuilt each frame from the current cancel key binding.
                if (BuildingModeHUD != null)
                    BuildingModeHUD.SetActive(BuildingSystem.Instance.IsBuildModeOpen);

                BuildingModeHUDText.text = $"[{GameManager.Instance.Keycode_CancelBuildMode.ToString()}] CANCEL";
            }
            else if (BuildingModeHUDMobile != null)
                BuildingModeHUDMobile.SetActive(BuildingSystem.Instance.IsBuildModeOpen);

            // ----------------------------------------------------------------
            // Escape  — any panel open closes all, otherwise toggles pause
            // ----------------------------------------------------------------
            if (GameManager.Instance.escapeAction.WasPressedThisFrame())
            {
                // _paused counts in AnyPanelOpen, so while paused this branch closes all panels,
                // which also unpauses. TogglePause is therefore reached from here only to pause.
                if (AnyPanelOpen) CloseAllPanels();
                else TogglePause();
            }

            // ----------------------------------------------------------------
            // Hotbar keys — only when no panel is open
            // ----------------------------------------------------------------
            if (!AnyPanelOpen && GameManager.Instance.controllerType == ControllerType.PC)
            {
                var keyboard = Keyboard.current;
                if (keyboard != null)
                {
                    // The else-if chain uses only the lowest digit pressed this frame; pressing 2
                    // and 5 together acts on slot index 1.
                    if (keyboard.digit1Key.wasPressedThisFrame) TryEquipHotbarSlot(0);
                    else if (keyboard.digit2Key.wasPressedThisFrame) TryEquipHotbarSlot(1);
                    else if (keyboard.digit3Key.wasPressedThisFrame) TryEquipHotbarSlot(2);
                    else if (keyboard.digit4Key.wasPressedThisFrame) TryEquipHotbarSlot(3);
                    else if (keyboard.digit5Key.wasPressedThisFrame) TryEquipHotbarSlot(4);
                    else if (keyboard.digit6Key.wasPressedThisFrame) TryEquipHotbarSlot(5);
                    else if (keyboard.digit7Key.wasPressedThisFrame) TryEquipHotbarSlot(6);
                    else if (keyboard.digit8Key.wasPressedThisFrame) TryEquipHotbarSlot(7);
                }
            }
        }

        // ----------------------------------------------------------------
        // Called by UI Buttons (OnClick) — build mode actions
        // ----------------------------------------------------------------
        public void Click_ExitBuildMode() => BuildingSystem.Instance?.ExitBuildMode();
        /// <summary>
        /// Button hooks for build mode; each does nothing when no BuildingSystem instance exists.
        /// </summary>
        public void Click_DeleteHoveredObject() => BuildingSystem.Instance?.DeleteHoveredObject();
        public void Click_RotateBuildObject() => BuildingSystem.Instance?.RotateGhostObject();
        public void Click_PlaceObject() => BuildingSystem.Instance?.PlaceObject();
        #endregion Keyboard, mouse and actions

        #region General panel management
        /// <summary>
        /// Moves between tabbed panels without passing through the "nothing open" state, so the
        /// cursor and time scale don't flicker. It hides the merchant, inventory and crafting
        /// panels, then shows the target.
        /// </summary>
        void SwitchToPanel(PanelTab target)
        {
            // Read before any flag is cleared; reading it afterwards would always treat a switch
            // between panels as a fresh open.
            bool wasAnyPanelOpen = AnyPanelOpen;

            // Build mode cannot coexist with any panel — exit it first
            BuildingSystem.Instance?.ExitBuildMode();

            // Close whatever panel is currently open (but don't release cursor yet)
            if (_merchantOpen)
            {
                // The merchant is cleared directly rather than through CloseMerchantPanel, which
                // would restore time and lock the cursor partway through the switch.
                _openMerchant = null;
                _merchantOpen = false;
                if (MerchantPanel != null)
                    MerchantPanel.SetActive(false);
            }
            _inventoryOpen = false;
            _craftingOpen = false;
            if (InventoryPanel != null) InventoryPanel.SetActive(false);
            if (CraftingPanel != null) CraftingPanel.SetActive(false);

            // Open the target panel
            switch (target)
            {
                case PanelTab.Inventory:
                    // Each flag is set before its refresh, because RefreshInventoryUI returns
                    // early while _inventoryOpen is false.
                    _inventoryOpen = true;
                    if (InventoryPanel != null) InventoryPanel.SetActive(true);
                    RefreshInventoryUI();
                    break;
                case PanelTab.Crafting:
                    _craftingOpen = true;
                    if (CraftingPanel != null) CraftingPanel.SetActive(true);
                    RefreshCraftingUI();
                    break;
            }

            // Cursor/timeScale only change when transitioning from nothing→panel
            // while switching between panels they are already in the correct state
            if (!wasAnyPanelOpen)
            {
                // Example: inventory open, crafting tab clicked, so wasAnyPanelOpen is true and
                // time stays at 0 with the cursor free.
                ShowCursor();
                Time.timeScale = 0f;
            }

            // Both toggles return straight after calling this method, because it already updates
            // the tab bar.
            UpdateTabButtons();
        }

        void UpdateTabButtons()
        {
            // Example: with inventory open the bar shows, Tab_Inventory is greyed and Tab_Crafting
            // is clickable. With both closed the bar is hidden.
            bool visible = _inventoryOpen || _craftingOpen;
            if (TabButtonPanel != null)
                TabButtonPanel.SetActive(visible);

            // Active tab = disabled (greyed), inactive tab = enabled
            SetTabBtn(Tab_Inventory, !_inventoryOpen);
            SetTabBtn(Tab_Crafting, !_craftingOpen);
        }

        /// <summary>
        /// Tolerates an unassigned button.
        /// </summary>
        static void SetTabBtn(Button btn, bool interactable)
        {
            if (btn != null) btn.interactable = interactable;
        }
        #endregion General panel management

        #region Inventory panel
        /// <summary>
        /// Closing restores time and the cursor only when no other panel remains open. Opening
        /// while another panel is up goes through SwitchToPanel instead.
        /// </summary>
        public void ToggleInventory()
        {
            if (_inventoryOpen)
            {
                // Any slot pickup in progress is ended before the slots disappear.
                UIInventorySlot.EndPickupMode(true);
                _inventoryOpen = false;
                if (InventoryPanel != null) InventoryPanel.SetActive(false);
                if (!AnyPanelOpen) { HideCursor(); Time.timeScale = 1f; }
            }
            else
            {
                // SwitchToPanel also updates the tab buttons, so returning here skips nothing.
                if (AnyPanelOpen) { SwitchToPanel(PanelTab.Inventory); return; }
                BuildingSystem.Instance?.ExitBuildMode(); // build mode cannot coexist with any panel
                _inventoryOpen = true;
                if (InventoryPanel != null) InventoryPanel.SetActive(true);
                RefreshInventoryUI();
                ShowCursor();
                Time.timeScale = 0f;
            }
            UpdateTabButtons();
        }

        /// <summary>
        /// Same as the closing branch of ToggleInventory, usable from a close button.
        /// </summary>
        public void CloseInventory()
        {
            UIInventorySlot.EndPickupMode(true);
            _inventoryOpen = false;
            if (InventoryPanel != null) InventoryPanel.SetActive(false);
            if (!AnyPanelOpen) { HideCursor(); Time.timeScale = 1f; }
            UpdateTabButtons();
        }
        #endregion Inventory panel

        #region Crafting panel
        /// <summary>
        /// Mirrors ToggleInventory. Crafting slots have no pickup mode, so there is nothing to end
        /// before hiding.
        /// </summary>
        public void ToggleCrafting()
        {
            if (_craftingOpen)
            {
                _craftingOpen = false;
                if (CraftingPanel != null) CraftingPanel.SetActive(false);
                if (!AnyPanelOpen) { HideCursor(); Time.timeScale = 1f; }
            }
            else
            {
                if (AnyPanelOpen) { SwitchToPanel(PanelTab.Crafting); return; }
                BuildingSystem.Instance?.ExitBuildMode(); // build mode cannot coexist with any panel
                _craftingOpen = true;
                if (CraftingPanel != null) CraftingPanel.SetActive(true);
                RefreshCraftingUI();
                ShowCursor();
                Time.timeScale = 0f;
            }
            UpdateTabButtons();
        }

        public void CloseCrafting()
        {
            _craftingOpen = false;
            if (CraftingPanel != null) CraftingPanel.SetActive(false);
            if (!AnyPanelOpen) { HideCursor(); Time.timeScale = 1f; }
            UpdateTabButtons();
        }
        #endregion Crafting panel

        #region Pause panel
        /// <summary>
        /// Resuming calls HideCursor, which locks the cursor only on PC.
        /// </summary>
        public void TogglePause()
        {
            _paused = !_paused;
            if (PausePanel != null) PausePanel.SetActive(_paused);
            Time.timeScale = _paused ? 0f : 1f;
            if (_paused) ShowCursor(); else HideCursor();
        }

        public void Click_Button_Jump()
        {
            // The mobile buttons below forward straight to PlayerController and assume its
            // instance exists.
            PlayerController.Instance.PerformJump();
        }

        public void Click_Hit_Button()
        {
            PlayerController.Instance.HandleHitInput();
        }

        /// <summary>
        /// Called with true on press and false on release, so blocking lasts while the button is
        /// held.
        /// </summary>
        public void Click_Block_Button(bool isPressing)
        {
            PlayerController.Instance.HandleBlockInput(isPressing);
        }
        #endregion Pause panel

        #region Close all
        /// <summary>
        /// Returns to plain gameplay from any state. It always sets time to 1 and calls HideCursor,
        /// so it also serves as resume. Start, Escape, Continue and placeable hotbar items call it.
        /// </summary>
        public void CloseAllPanels()
        {
            UIInventorySlot.EndPickupMode(true);

            _inventoryOpen = false;
            _craftingOpen = false;
            _paused = false;

            if (_chestOpen)
            {
                // The chest is told to close and its handlers are removed before the reference is
                // cleared. Otherwise the handlers would keep firing with no chest shown. A chest
                // drag in progress ends too, as in CloseChestPanel.
                UIChestSlot.ClearDragState();
                _openChest?.CloseChest();
                if (_openChest != null) _openChest.OnChestChanged -= RefreshChestUI;
                InventorySystem.Instance.OnInventoryChanged -= RefreshChestPlayerInventory;
                _openChest = null;
                _chestOpen = false;
            }

            // The merchant holds no event subscriptions, so clearing the reference is enough.
            if (_merchantOpen)
            {
                _openMerchant = null;
                _merchantOpen = false;
            }

            // Clear ghost when all panels close
            BuildingSystem.Instance?.ExitBuildMode();

            if (InventoryPanel != null) InventoryPanel.SetActive(false);
            if (CraftingPanel != null) CraftingPanel.SetActive(false);
            if (PausePanel != null) PausePanel.SetActive(false);
            // Settings is hidden too, so Escape from the options screen goes straight back to play
            // rather than to the pause menu.
            if (SettingsPanel != null) SettingsPanel.SetActive(false);
            if (ChestPanel != null) ChestPanel.SetActive(false);

            if (MerchantPanel != null) MerchantPanel.SetActive(false);

            Time.timeScale = 1f;
            HideCursor();
            UpdateTabButtons();
        }
        #endregion Close all

        #region HUD methods
        public void UpdateHealthBar(float current, float max)
        {
            // Example: 30 of 120 gives a fill of 0.25. A max of zero or below gives 0 instead of
            // dividing by zero.
            if (HealthBarFill != null) HealthBarFill.fillAmount = max > 0 ? current / max : 0;
        }

        public void UpdateHungerBar(float current, float max)
        {
            if (HungerBarFill != null) HungerBarFill.fillAmount = max > 0 ? current / max : 0;
        }

        public void UpdateThirstBar(float current, float max)
        {
            if (ThirstBarFill != null) ThirstBarFill.fillAmount = max > 0 ? current / max : 0;
        }

        /// <summary>
        /// Sets the overlay colour at once and starts a timer that clears it.
        /// </summary>
        public void ShowDamageFlash()
        {
            if (DamageOverlay == null) return;
            DamageOverlay.color = DamageOverlayColor;
            StartCoroutine(FadeDamageOverlay());
        }

        public void Click_InteractButton()
        {
            PlayerController.Instance.MobileInteractButton();
        }

        System.Collections.IEnumerator FadeDamageOverlay()
        {
            // WaitForSeconds runs on scaled time, so while Time.timeScale is 0 the overlay stays
            // until time resumes; the same holds for every hide timer below.
            yield return new WaitForSeconds(0.5f);
            if (DamageOverlay != null) DamageOverlay.color = Color.clear;
        }

        /// <summary>
        /// Shows the text for two seconds after the latest call, restarting the timer each time.
        /// </summary>
        public void ShowWarning(string msg)
        {
            if (WarningPanel != null) WarningPanel.SetActive(true);
            if (WarningText != null) WarningText.text = msg;
            if (_warningRoutine != null) StopCoroutine(_warningRoutine);
            _warningRoutine = StartCoroutine(HideWarningRoutine());
        }

        System.Collections.IEnumerator HideWarningRoutine()
        {
            yield return new WaitForSeconds(2f);
            if (WarningPanel != null) WarningPanel.SetActive(false);
        }

        public void ShowPickupText(string name, int amount)
        {
            if (PickupPanel != null) PickupPanel.SetActive(true);
            // Example: ("Stone", 3) shows "+ 3x Stone".
            if (PickupText != null) PickupText.text = $"+ {amount}x {name}";
            if (_pickupRoutine != null) StopCoroutine(_pickupRoutine);
            _pickupRoutine = StartCoroutine(HidePickupRoutine());
        }

        System.Collections.IEnumerator HidePickupRoutine()
        {
            yield return new WaitForSeconds(2f);
            if (PickupPanel != null) PickupPanel.SetActive(false);
        }

        /// <summary>
        /// Same restart-on-repeat timing as ShowWarning, with its own panel and handle, so a save
        /// message and a warning can be shown together.
        /// </summary>
        public void ShowSaveNotification(string msg)
        {
            if (SaveNotificationPanel != null) SaveNotificationPanel.SetActive(true);
            if (SaveNotificationText != null) SaveNotificationText.text = msg;
            if (_saveNotificationRoutine != null) StopCoroutine(_saveNotificationRoutine);
            _saveNotificationRoutine = StartCoroutine(HideSaveNotificationRoutine());
        }

        System.Collections.IEnumerator HideSaveNotificationRoutine()
        {
            yield return new WaitForSeconds(2f);
            if (SaveNotificationPanel != null) SaveNotificationPanel.SetActive(false);
        }

        /// <summary>
        /// Each hit refreshes the bar and name and pushes the hide time back to four seconds after
        /// the latest call. A maxHealth of 0 gives an empty bar.
        /// </summary>
        public void ShowEnemyHealthPanel(string name, float health, float maxHealth)
        {
            if (EnemyHealthPanel != null) EnemyHealthPanel.SetActive(true);
            if (EnemyHealthFill != null) EnemyHealthFill.fillAmount = maxHealth > 0 ? health / maxHealth : 0;
            if (EnemyNameText != null) EnemyNameText.text = name;
            if (_enemyPanelRoutine != null) StopCoroutine(_enemyPanelRoutine);
            _enemyPanelRoutine = StartCoroutine(HideEnemyPanelRoutine());
        }

        System.Collections.IEnumerator HideEnemyPanelRoutine()
        {
            yield return new WaitForSeconds(4f);
            if (EnemyHealthPanel != null) EnemyHealthPanel.SetActive(false);
        }

        /// <summary>
        /// The delay lets the death play out before the screen freezes.
        /// </summary>
        public void ShowGameOver()
        {
            StartCoroutine(GameOverRoutine());
        }

        System.Collections.IEnumerator GameOverRoutine()
        {
            yield return new WaitForSeconds(2.5f);
            if (GameOverPanel != null) GameOverPanel.SetActive(true);
            // The camera script stops while the cursor is free. Once the panel is active, Update's
            // first line blocks every hotkey.
            AdvancedTPSCamera.Instance.enabled = false;
            ShowCursor();
            Time.timeScale = 0f;
        }
        #endregion HUD methods

        #region Refresh methods
        /// <summary>
        /// Rebuilds one UI slot per inventory index, passing the index so clicks map back to that
        /// slot. Non-equippable items get durability 0 for both values, which marks them as having
        /// no wear bar.
        /// </summary>
        void RefreshInventoryUI()
        {
            if (!_inventoryOpen) return;
            if (InventorySlotContainer == null || InventorySlotPrefab == null) return;
            // Destroy takes effect at the end of the frame, so old and new slot objects sit under
            // the container together until then.
            foreach (Transform child in InventorySlotContainer)
                Destroy(child.gameObject);
            for (int i = 0; i < InventorySystem.Instance.MaxSlots; i++)
            {
                GameObject go = Instantiate(InventorySlotPrefab, InventorySlotContainer);
                UIInventorySlot slotUI = go.GetComponent<UIInventorySlot>();
                if (slotUI == null) continue;
                InventorySlot slot = InventorySystem.Instance.slots[i];
                if (slot != null)
                {
                    ItemData data = GameManager.Instance.itemDatabase.GetItem(slot.itemType);
                    bool isEquippable = data != null && data.isEquippable;
                    slotUI.Setup(i, slot.itemType, slot.amount, data?.icon,
                                 isEquippable ? slot.durability : 0f,
                                 isEquippable ? slot.maxDurability : 0f);
                }
                else
                {
                    slotUI.SetupEmpty(i);
                }
            }
        }

        /// <summary>
        /// Public and not gated by _craftingOpen. Within this class it runs only when the crafting
        /// panel opens, so CanCraft reflects the inventory at that moment.
        /// </summary>
        public void RefreshCraftingUI()
        {
            if (CraftingSlotContainer == null || CraftingSlotPrefab == null) return;
            foreach (Transform child in CraftingSlotContainer)
                Destroy(child.gameObject);
            foreach (CraftingRecipe recipe in CraftingSystem.Instance.recipes)
            {
                bool canCraft = CraftingSystem.Instance.CanCraft(recipe);
                GameObject go = Instantiate(CraftingSlotPrefab, CraftingSlotContainer);
                UICraftingSlot slotUI = go.GetComponent<UICraftingSlot>();
                if (slotUI != null) slotUI.Setup(recipe, canCraft);
            }
        }

        /// <summary>
        /// Swaps between the settings and pause panels: if settings is hidden it shows and pause
        /// hides, and the reverse.
        /// </summary>
        public void OnOptions()
        {
            bool isActive = !SettingsPanel.activeSelf;
            SettingsPanel.SetActive(isActive);
            PausePanel.SetActive(!isActive);
        }
        #endregion

        #region Hotbar

        /// <summary>
        /// Draws the first HotbarSize inventory slots whether or not any panel is open. The Count
        /// check fills indices beyond the inventory with empty slots.
        /// </summary>
        void RefreshHotbar()
        {
            if (HotbarContainer == null || HotbarSlotPrefab == null) return;
            foreach (Transform child in HotbarContainer)
                Destroy(child.gameObject);
            for (int i = 0; i < HotbarSize; i++)
            {
                GameObject go = Instantiate(HotbarSlotPrefab, HotbarContainer);
                UIInventorySlot slotUI = go.GetComponent<UIInventorySlot>();
                if (slotUI == null) continue;

                if (i < InventorySystem.Instance.slots.Count && InventorySystem.Instance.slots[i] != null)
                {
                    InventorySlot slot = InventorySystem.Instance.slots[i];
                    ItemData data = GameManager.Instance.itemDatabase.GetItem(slot.itemType);
                    bool isEquippable = data != null && data.isEquippable;
                    slotUI.Setup(i, slot.itemType, slot.amount, data?.icon,
                                 isEquippable ? slot.durability : 0f,
                                 isEquippable ? slot.maxDurability : 0f);
                }
                else
                {
                    slotUI.SetupEmpty(i);
                }
            }
        }

        // Called by UIInventorySlot clicks
        public void SwapInventorySlots(int indexA, int indexB)
        {
            InventorySystem.Instance.SwapSlots(indexA, indexB);
        }

        public void MergeOrMoveInventoryItems(int srcIdx, int dstIdx, int amount)
        {
            InventorySystem.Instance.MergeOrMoveItems(srcIdx, dstIdx, amount);
        }

        /// <summary>
        /// The item's category decides the action, checked in order: placeable, eatable,
        /// equippable. An item with several flags takes the first that matches.
        /// </summary>
        void TryEquipHotbarSlot(int slotIndex)
        {
            // A digit for an index outside the inventory does nothing, as does an empty slot or an
            // item missing from the database.
            if (slotIndex < 0 || slotIndex >= InventorySystem.Instance.MaxSlots) return;
            InventorySlot slot = InventorySystem.Instance.slots[slotIndex];
            if (slot == null) return;

            ItemData data = GameManager.Instance?.itemDatabase?.GetItem(slot.itemType);
            if (data == null) return;

            AudioManager.Instance?.PlayUIClick();

            // A placeable without a world prefab falls through to the eatable and equippable
            // checks.
            if (data.isPlaceable && data.worldPrefab != null)
            {
                // Close all panels first, then start build mode with this placeable
                CloseAllPanels();
                BuildingSystem.Instance.StartBuildMode(slot.itemType, data.worldPrefab);
            }
            else if (data.isEatable)
            {
                // Only positive restore amounts are applied; one unit of the item's type is then
                // taken from the inventory.
                if (data.hungerRestoreAmount > 0f) PlayerStats.Instance?.RestoreHunger(data.hungerRestoreAmount);
                if (data.healthRestoreAmount > 0f) PlayerStats.Instance?.Heal(data.healthRestoreAmount);
                InventorySystem.Instance?.RemoveItem(slot.itemType, 1);
            }
            else if (data.isEquippable)
            {
                // Pressing the digit of the slot already equipped unequips it, so the same key
                // toggles.
                if (PlayerEquipment.Instance.IsEquippedSlot(slotIndex))
                    PlayerEquipment.Instance.UnequipSlot(data.equipmentSlot);
                else
                    PlayerEquipment.Instance.Equip(slot.itemType, slotIndex, true);
            }
        }
        #endregion Hotbar

        #region Game Over

        /// <summary>
        /// Continue goes through CloseAllPanels, so time resumes and the cursor locks as for
        /// Escape.
        /// </summary>
        public void OnClick_Continue() => CloseAllPanels();

        public void OnClick_Restart()
        {
            // Time.timeScale is global and survives a scene load, so it is reset before reloading;
            // otherwise the reloaded scene would start frozen.
            Time.timeScale = 1f;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        public void OnClick_Quit()
        {
            // As in OnClick_Restart: the main menu must not start with the pause's or game-over's
            // frozen time.
            Time.timeScale = 1f;
            // Build index 0 is the scene loaded here as the main menu.
            SceneManager.LoadScene(0);
        }

        public void OnClick_ManualSave()
        {
            // The message shows even when no SaveSystem instance exists and nothing was saved.
            SaveSystem.Instance?.Save();
            ShowSaveNotification("Game Saved.");
        }
        #endregion Game Over

        #region Chest panel
        /// <summary>
        /// Shows a chest's contents next to the player's inventory and keeps both grids live
        /// through change events. Opening it always frees the cursor and sets time to 0.
        /// </summary>
        public void OpenChestPanel(ChestStorage chest)
        {
            // If another chest panel is already open, close it first
            if (_chestOpen) CloseChestPanel();

            // Flags are set before the refreshes below, which return early while _chestOpen is
            // false.
            _openChest = chest;
            _chestOpen = true;

            chest.OnChestChanged += RefreshChestUI;
            InventorySystem.Instance.OnInventoryChanged += RefreshChestPlayerInventory;

            BuildingSystem.Instance?.ExitBuildMode(); // build mode cannot coexist with any panel

            if (ChestPanel != null) ChestPanel.SetActive(true);
            RefreshChestUI();
            RefreshChestPlayerInventory();
            ShowCursor();
            Time.timeScale = 0f;
        }

        /// <summary>
        /// Ends any drag or pickup, then detaches the handler before telling the chest to close, so
        /// nothing raised by the close reaches RefreshChestUI.
        /// </summary>
        public void CloseChestPanel()
        {
            UIChestSlot.ClearDragState();
            UIInventorySlot.EndPickupMode(true);
            if (_openChest != null)
            {
                _openChest.OnChestChanged -= RefreshChestUI;
                _openChest.CloseChest();
                _openChest = null;
            }

            // Removing a handler that isn't attached is harmless in C#, so this line is safe to
            // run even if no chest was open.
            InventorySystem.Instance.OnInventoryChanged -= RefreshChestPlayerInventory;

            _chestOpen = false;
            if (ChestPanel != null) ChestPanel.SetActive(false);
            // Time and cursor are restored only when no other panel is still open.
            if (!AnyPanelOpen) { HideCursor(); Time.timeScale = 1f; }
        }

        void RefreshChestUI()
        {
            if (!_chestOpen || _openChest == null) return;
            if (ChestStorageContainer == null || ChestStorageSlotPrefab == null) return;

            foreach (Transform child in ChestStorageContainer)
                Destroy(child.gameObject);

            // Draws chestSlotCount slots even if the chest's list is shorter. Example: 12 slots
            // over a list of 10 shows indices 10 and 11 as empty.
            for (int i = 0; i < _openChest.chestSlotCount; i++)
            {
                GameObject go = Instantiate(ChestStorageSlotPrefab, ChestStorageContainer);
                UIChestSlot slotUI = go.GetComponent<UIChestSlot>();
                if (slotUI == null) continue;

                InventorySlot slot = i < _openChest.slots.Count ? _openChest.slots[i] : null;
                if (slot != null)
                {
                    ItemData data = GameManager.Instance.itemDatabase.GetItem(slot.itemType);
                    slotUI.Setup(i, _openChest, slot.itemType, slot.amount, data?.icon);
                }
                else
                {
                    slotUI.SetupEmpty(i, _openChest);
                }
            }
        }

        /// <summary>
        /// Same layout as RefreshInventoryUI but under the chest panel's container, gated on the
        /// chest being open rather than on the inventory.
        /// </summary>
        void RefreshChestPlayerInventory()
        {
            if (!_chestOpen) return;
            if (ChestPlayerInventoryContainer == null || InventorySlotPrefab == null) return;

            foreach (Transform child in ChestPlayerInventoryContainer)
                Destroy(child.gameObject);

            for (int i = 0; i < InventorySystem.Instance.MaxSlots; i++)
            {
                GameObject go = Instantiate(InventorySlotPrefab, ChestPlayerInventoryContainer);
                UIInventorySlot slotUI = go.GetComponent<UIInventorySlot>();
                if (slotUI == null) continue;

                InventorySlot slot = InventorySystem.Instance.slots[i];
                if (slot != null)
                {
                    ItemData data = GameManager.Instance.itemDatabase.GetItem(slot.itemType);
                    bool isEquippable = data != null && data.isEquippable;
                    slotUI.Setup(i, slot.itemType, slot.amount, data?.icon,
                                 isEquippable ? slot.durability : 0f,
                                 isEquippable ? slot.maxDurability : 0f);
                }
                else
                {
                    slotUI.SetupEmpty(i);
                }
            }
        }
        #endregion Chest panel

        #region Cursor helpers
        /// <summary>
        /// Frees the cursor on every platform and hides the crosshair while a panel is up.
        /// </summary>
        void ShowCursor()
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            if (Crosshair != null) Crosshair.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only PC locks the cursor and shows the crosshair again; on mobile the crosshair stays as
        /// ShowCursor left it.
        /// </summary>
        void HideCursor()
        {
            if (GameManager.Instance.controllerType == ControllerType.PC)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                if (Crosshair != null) Crosshair.gameObject.SetActive(true);
            }
        }
        #endregion Cursor helpers

        #region Gold helpers
        public void UpdateCoinText(int coins)
        {
            if (CoinText != null) CoinText.text = coins.ToString();
        }
        #endregion Gold helpers

        #region Merchant panel
        /// <summary>
        /// Reopening or switching merchants starts over in buy mode; then build mode ends and time
        /// is set to 0.
        /// </summary>
        public void OpenMerchantPanel(MerchantNPC merchant)
        {
            // The close may briefly restore time and the cursor, but the rest of this method sets
            // them back before the frame ends.
            if (_merchantOpen) CloseMerchantPanel();

            _openMerchant = merchant;
            _merchantOpen = true;
            _merchantBuyMode = true;

            BuildingSystem.Instance?.ExitBuildMode();

            if (MerchantPanel != null) MerchantPanel.SetActive(true);
            RefreshMerchantModeButtons();
            RefreshMerchantUI();
            ShowCursor();
            Time.timeScale = 0f;
        }

        public void CloseMerchantPanel()
        {
            _openMerchant = null;
            _merchantOpen = false;

            if (MerchantPanel != null) MerchantPanel.SetActive(false);
            if (!AnyPanelOpen) { HideCursor(); Time.timeScale = 1f; }
        }

        public void Click_MerchantBuyTab()
        {
            SetMerchantMode(true);
        }

        public void Click_MerchantSellTab()
        {
            SetMerchantMode(false);
        }

        void SetMerchantMode(bool buyMode)
        {
            // The mode is stored before both refreshes, which read it.
            _merchantBuyMode = buyMode;
            RefreshMerchantModeButtons();
            RefreshMerchantUI();
        }

        void RefreshMerchantModeButtons()
        {
            // The active mode's button is greyed. Example: in buy mode, Buy is disabled and Sell
            // is clickable.
            if (MerchantBuyTabButton != null) MerchantBuyTabButton.interactable = !_merchantBuyMode;
            if (MerchantSellTabButton != null) MerchantSellTabButton.interactable = _merchantBuyMode;
        }

        /// <summary>
        /// Buy mode shows one row per stock entry whose item is buyable, so a duplicate stock entry
        /// gives a duplicate row. Sell mode shows one row per filled inventory slot holding a
        /// sellable item, passing the slot index so a sale hits that exact slot.
        /// </summary>
        void RefreshMerchantUI()
        {
            if (!_merchantOpen || _openMerchant == null) return;
            if (MerchantItemContainer == null || MerchantSlotPrefab == null) return;

            foreach (Transform child in MerchantItemContainer)
                Destroy(child.gameObject);

            if (_merchantBuyMode)
            {
                foreach (ItemType type in _openMerchant.stockItems)
                {
                    ItemData item = GameManager.Instance?.itemDatabase?.GetItem(type);
                    if (item == null || !item.buyable) continue;
                    GameObject go = Instantiate(MerchantSlotPrefab, MerchantItemContainer);
                    go.GetComponent<UIMerchantSlot>()?.SetupBuy(type, item.buyPrice, item.icon, item.itemName);
                }
            }
            else
            {
                List<InventorySlot> slots = InventorySystem.Instance.slots;
                for (int i = 0; i < slots.Count; i++)
                {
                    if (slots[i] == null) continue;
                    ItemData item = GameManager.Instance?.itemDatabase?.GetItem(slots[i].itemType);
                    if (item == null || !item.sellable) continue;
                    GameObject go = Instantiate(MerchantSlotPrefab, MerchantItemContainer);
                    go.GetComponent<UIMerchantSlot>()?.SetupSell(
                        i, slots[i].itemType, slots[i].amount, item.sellPrice, item.icon, item.itemName);
                }
            }
        }

        public void MerchantBuy(ItemType type, int price)
        {
            // SpendCoins is trusted to deduct only on success; a false return means nothing was
            // taken.
            if (!PlayerStats.Instance.SpendCoins(price))
            {
                ShowWarning("Not enough coins!");
                return;
            }
            bool added = InventorySystem.Instance.AddItem(type, 1);
            if (!added)
            {
                // Example: 50 coins, price 20, leaves 30; if the item can't be added, the refund
                // brings it back to 50.
                PlayerStats.Instance.AddCoins(price); // refund
                ShowWarning("Inventory full!");
                return;
            }
            AudioManager.Instance?.PlayUIClick();
            // Each successful purchase saves at once, then redraws so stock and counts are
            // current.
            SaveSystem.Instance?.Save();
            RefreshMerchantUI();
        }

        public void MerchantSell(int slotIndex, int price)
        {
            List<InventorySlot> slots = InventorySystem.Instance.slots;
            // Any out-of-range or empty index does nothing, so a stale row cannot sell.
            if (slotIndex < 0 || slotIndex >= slots.Count || slots[slotIndex] == null) return;
            // Each click sells a single unit for the per-unit price. Example: a stack of 5 drops
            // to 4 and coins rise by price; the redraw then shows the new amount or drops the row.
            InventorySystem.Instance.RemoveItemBySlot(slotIndex, 1);
            PlayerStats.Instance.AddCoins(price);
            AudioManager.Instance?.PlayUIClick();
            SaveSystem.Instance?.Save();
            RefreshMerchantUI();
        }
        #endregion Merchant panel
        /// <summary>
        /// On PC the panel shows the interact key's name, and hiding also clears the text; on
        /// mobile the interact button is toggled instead.
        /// </summary>
        public void ShowInteractPrompt(bool show)
        {
            if (GameManager.Instance.controllerType == ControllerType.PC)
            {
                InteractPromptPanel.SetActive(show);
                InteractPromptPanelText.text = show ? GameManager.Instance.Keycode_Interact.ToString() : "";
                return;
            }

            buttonMobileInteract.SetActive(show);
        }
    }
}
