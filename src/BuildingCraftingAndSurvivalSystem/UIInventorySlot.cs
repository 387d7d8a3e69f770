using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BuildingCraftingAndSurvivalSystem
{
    public class UIInventorySlot : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler,
        IDropHandler, IPointerClickHandler
    {
        [Header("Visuals")]
        public Image IconImage;
        public Text AmountText;
        public Text TitleText;
        public Image DurabilityBar;
        public GameObject EquippedIndicator;   // активен если предмет надет
        public Image EquippableIcon;           // оставлен для совместимости (на Empty prefab)
        public Text HotbarNumberText;          // номер 1-8 под итемом в слоте (только для slotIndex 0..7)

        // ===============================
        // DRAG MANAGER
        // ===============================

        private static UIInventorySlot _dragSource;
        private static GameObject _floatingIconGO;
        private static int _dragAmount;
        private static bool _dropHandled;
        /// <summary>Слот, из которого сейчас перетаскивают предмет.</summary>
        public static UIInventorySlot DragSource  => _dragSource;
        public static int            DragAmountStatic => _dragAmount;
        /// <summary>Помечаем drag как обработанный drop-ом (чтобы OnEndDrag не делал DropItemFromSlot).</summary>
        public static void SetDropHandled() => _dropHandled = true;

        // ===============================
        // PICKUP CURSOR (click-mode)
        // ПКМ берёт 1 итем → предмет в "руке" → ЛКМ кладёт в слот.
        // Размер стека ограничен maxStack.
        // ===============================

        private static bool _pickupActive;
        private static ItemType _pickupType;
        private static int _pickupAmount;
        private static GameObject _pickupFloatingGO;
        private static Text _pickupCountText;
        private static ChestStorage _pickupSourceChest; // если взяли из сундука

        public static bool     PickupActive => _pickupActive;
        public static ItemType PickupType   => _pickupType;

        /// <summary>Внешний запуск pickup-cursor'а (например из UIChestSlot клика).</summary>
        public static void StartOrAddToPickup(ItemType type, Sprite icon, Vector2 screenPos, ChestStorage sourceChest = null)
        {
            // Starting a pickup here records the source chest, so cancelling returns the items to
            // it; adding to an active pickup keeps the first chest and does not check the item
            // type.
            if (!_pickupActive)
            {
                _pickupActive = true;
                _pickupType = type;
                _pickupAmount = 1;
                _pickupSourceChest = sourceChest;
                CreatePickupFloatingIcon(icon, screenPos);
            }
            else
            {
                _pickupAmount += 1;
                UpdatePickupText();
            }
        }

        /// <summary>Положить pickup-amount в слот сундука (ChestStorage). Возвращает сколько осталось в руке.</summary>
        public static int DepositPickupToChestSlot(ChestStorage chest, int slotIndex)
        {
            // Returns 0 both when nothing was in hand and when the arguments are invalid, so 0
            // does not prove a deposit happened.
            if (!_pickupActive || chest == null || slotIndex < 0) return 0;
            InventorySlot dst = chest.slots[slotIndex];
            int max = InventorySystem.GetMaxStack(_pickupType);
            // An empty chest slot takes at most maxStack; the remainder stays in the hand.
            if (dst == null)
            {
                // With 5 in hand and max 3, put is 3 and 2 stay in the hand.
                int put = Mathf.Min(_pickupAmount, max);
                chest.slots[slotIndex] = new InventorySlot(_pickupType, put);
                _pickupAmount -= put;
            }
            else if (dst.itemType == _pickupType)
            {
                // If the slot is already at or above max, free is 0 or less and nothing is put.
                int free = max - dst.amount;
                int put  = Mathf.Max(0, Mathf.Min(_pickupAmount, free));
                dst.amount += put;
                _pickupAmount -= put;
            }
            chest.OnChestChanged?.Invoke();
            if (_pickupAmount <= 0) EndPickupMode(false);
            else                    UpdatePickupText();
            return _pickupAmount;
        }

        private int _slotIndex = -1;
        private bool _isEmpty = true;
        private ItemType _itemType;

        private const float DoubleClickThreshold = 0.3f;
        private float _lastClickTime = -1f;

        public int SlotIndex => _slotIndex;

        // ===============================
        // SETUP
        // ===============================

        /// <summary>Настройка inventory-only слота (хотбара). Номер 1/2/…/8 под item.</summary>
        public void SetupEmpty(int slotIndex)
        {
            _slotIndex = slotIndex;
            _isEmpty = true;

            if (IconImage != null)
            {
                IconImage.sprite = null;
                IconImage.enabled = false;
            }

            if (AmountText != null)
                AmountText.text = string.Empty;

            if (TitleText != null)
                TitleText.text = string.Empty;

            if (EquippedIndicator != null) EquippedIndicator.SetActive(false);
            if (EquippableIcon != null) EquippableIcon.gameObject.SetActive(false);

            if (DurabilityBar != null)
                (DurabilityBar.transform.parent?.gameObject ?? DurabilityBar.gameObject).SetActive(false);

            ApplyHotbarLabel(slotIndex);
        }

        /// <summary>Настройка inventory-only слота с предметом (хотбар). Номер 1/2/…/8 под item.</summary>
        public void Setup(int slotIndex, ItemType type, int amount, Sprite icon, float durability = -1f, float maxDurability = 0f)
        {
            _slotIndex = slotIndex;
            _isEmpty = false;
            _itemType = type;

            if (IconImage != null)
            {
                IconImage.sprite = icon;
                IconImage.enabled = icon != null;
            }

            if (AmountText != null)
                AmountText.text = amount > 1 ? amount.ToString() : string.Empty;

            if (TitleText != null)
            {
                TitleText.text = GameManager.Instance?.itemDatabase
                    ?.GetItem(type)?.itemName ?? string.Empty;
            }

            ItemData itemData = GameManager.Instance?.itemDatabase?.GetItem(type);

            // Индикатор экипировки: показывается ТОЛЬКО если этот конкретный слот сейчас надет.
            if (EquippedIndicator != null)
            {
                bool isEquippedHere = itemData != null &&
                                      itemData.isEquippable &&
                                      PlayerEquipment.Instance != null &&
                                      (_slotIndex >= 0
                                          ? PlayerEquipment.Instance.IsEquippedSlot(_slotIndex)
                                          : PlayerEquipment.Instance.IsEquipped(type));
                EquippedIndicator.SetActive(isEquippedHere);
            }
            if (EquippableIcon != null)
                EquippableIcon.gameObject.SetActive(itemData != null && itemData.isEquippable);

            if (DurabilityBar != null)
            {
                bool showDurability = maxDurability > 0;
                (DurabilityBar.transform.parent?.gameObject ?? DurabilityBar.gameObject)
                    .SetActive(showDurability);
                if (showDurability)
                    DurabilityBar.fillAmount = Mathf.Clamp01(durability / maxDurability);
            }

            ApplyHotbarLabel(slotIndex);
        }

        /// <summary>
        /// Legacy setup без индекса — оставлен для совместимости с UIChestSlot, equipment-ячейками,
        /// которым не нужен номер под предметом. Помечает номер как скрытый.
        /// </summary>
        public void Setup(ItemType type, int amount, Sprite icon, float durability = -1f, float maxDurability = 0f)
        {
            // An index of -1 hides the hotbar number and turns off click, right-click and drag
            // handling, all of which check slot index.
            Setup(-1, type, amount, icon, durability, maxDurability);
        }

        /// <summary>Показ/скрытие номера хотбара под предметом. slotIndex &gt;= 0 и &lt; 8 → показать, иначе скрыть.</summary>
        private void ApplyHotbarLabel(int slotIndex)
        {
            if (HotbarNumberText == null) return;
            // Only the first 8 slots show a number, shown 1-based, so slot 0 reads 1.
            bool show = slotIndex >= 0 && slotIndex < 8;
            HotbarNumberText.gameObject.SetActive(show);
            HotbarNumberText.text = show ? (slotIndex + 1).ToString() : string.Empty;
        }

        // ===============================
        // CLICK INTERACTIONS
        // ===============================

        public void OnPointerClick(PointerEventData eventData)
        {
            // Drag уже обработал этот жест — не стакаем pickup-apply
            if (_dragSource != null) return;

            // ── Правый клик: берём 1 предмет в курсор ─────────────
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                if (_isEmpty || _slotIndex < 0) return;
                // Items with maxStack 1 cannot be split onto the cursor.
                if (InventorySystem.GetMaxStack(_itemType) <= 1) return; // нестакающиеся не делим
                // The cursor holds only one item type; a right click on a different type does
                // nothing instead of mixing stacks.
                if (_pickupActive && _pickupType != _itemType) return;   // другой тип уже в "руке"
                InventorySlot itemSlot = InventorySystem.Instance?.slots[_slotIndex];
                if (itemSlot == null || itemSlot.amount <= 0) return;
                itemSlot.amount -= 1;
                // An emptied slot is set to null rather than left at amount 0, since the rest of
                // the code treats null as an empty slot.
                if (itemSlot.amount <= 0) InventorySystem.Instance.slots[_slotIndex] = null;
                InventorySystem.Instance.OnInventoryChanged?.Invoke();
                AudioManager.Instance?.PlayUIClick();

                if (!_pickupActive)
                {
                    _pickupActive = true;
                    _pickupType = _itemType;
                    _pickupAmount = 1;
                    CreatePickupFloatingIcon(IconImage?.sprite, eventData.position);
                }
                else
                {
                    _pickupAmount += 1;
                    UpdatePickupText();
                }
                return;
            }

            if (eventData.button != PointerEventData.InputButton.Left) return;

            // ── Левый клик: дроп в слот с ограничением по maxStack ──────────
            if (_pickupActive)
            {
                if (_slotIndex < 0) return;
                // DepositToSlot returns what did not fit; the rest stays in the hand and the
                // counter is refreshed.
                int leftover = InventorySystem.Instance.DepositToSlot(_slotIndex, _pickupType, _pickupAmount);
                AudioManager.Instance?.PlayUIClick();
                if (leftover <= 0) EndPickupMode(false);
                else { _pickupAmount = leftover; UpdatePickupText(); }
                return;
            }

            if (_isEmpty) return;

            ItemData data = GameManager.Instance?.itemDatabase?.GetItem(_itemType);
            if (data == null) return;

            // Unscaled time keeps double click working while the game is paused or time scale is
            // 0. Each click resets the timer, so three fast clicks count as two double clicks.
            bool isDoubleClick = Time.unscaledTime - _lastClickTime <= DoubleClickThreshold;
            _lastClickTime = Time.unscaledTime;
            AudioManager.Instance?.PlayUIClick();

            // Двойной клик по предмету при открытом сундуке — перемещаем
            if (isDoubleClick && UIManager.Instance != null && UIManager.Instance.IsChestOpen)
            {
                // A legacy slot (index -1) holds no inventory slot, so it moves nothing.
                InventorySlot slot = _slotIndex >= 0 ? InventorySystem.Instance?.slots[_slotIndex] : null;
                if (slot != null)
                {
                    // Если переносимый слот надет — снимаем экипировку, чтобы не оставлять призрак в EquippedIndicator
                    PlayerEquipment eq = PlayerEquipment.Instance;
                    if (eq != null)
                    {
                        // Matches by slot index or by item type, and only the first matching
                        // equipment slot is unequipped.
                        if (eq.equippedRightHandSlotIndex == _slotIndex || eq.equippedRightHandType == slot.itemType)
                            eq.UnequipSlot(EquipmentSlot.RightHand);
                        else if (eq.equippedLeftHandSlotIndex == _slotIndex || eq.equippedLeftHandType == slot.itemType)
                            eq.UnequipSlot(EquipmentSlot.LeftHand);
                        else if (eq.equippedChestSlotIndex == _slotIndex || eq.equippedChestType == slot.itemType)
                            eq.UnequipSlot(EquipmentSlot.Chest);
                        else if (eq.equippedHeadSlotIndex == _slotIndex || eq.equippedHeadType == slot.itemType)
                            eq.UnequipSlot(EquipmentSlot.Head);
                    }

                    // The whole stack leaves the inventory even if OpenChest is null; the slot is
                    // cleared either way.
                    UIManager.Instance.OpenChest?.AddItem(slot.itemType, slot.amount);
                    InventorySystem.Instance.slots[_slotIndex] = null;
                    InventorySystem.Instance.OnInventoryChanged?.Invoke();
                }
                return;
            }

            // Двойной клик по экипируемому предмету — надеть / снять (по конкретному слоту хотбара)
            if (isDoubleClick && data.isEquippable)
            {
                // Checks by this hotbar slot, not by type, so a second copy of an equipped item in
                // another slot gets equipped rather than unequipping the first.
                if (PlayerEquipment.Instance.IsEquippedSlot(_slotIndex))
                    PlayerEquipment.Instance.UnequipSlot(data.equipmentSlot);
                else
                    PlayerEquipment.Instance.Equip(_itemType, _slotIndex, true);
                return;
            }

            // Левый клик по еде — только когда сундук не открыт
            if (data.isEatable && !(UIManager.Instance?.IsChestOpen ?? false))
            {
                if (data.hungerRestoreAmount > 0) PlayerStats.Instance?.RestoreHunger(data.hungerRestoreAmount);
                if (data.healthRestoreAmount > 0) PlayerStats.Instance?.Heal(data.healthRestoreAmount);
                InventorySystem.Instance?.RemoveItem(_itemType, 1);
                return;
            }

            // Левый клик по placeable — только когда сундук не открыт
            if (data.isPlaceable && data.worldPrefab != null &&
                !(UIManager.Instance?.IsChestOpen ?? false))
            {
                UIManager.Instance.CloseAllPanels();
                BuildingSystem.Instance.StartBuildMode(_itemType, data.worldPrefab);
            }
        }

        // ===============================
        // DRAG & DROP
        // ===============================

        // Если уничтожается слот-источник перетаскивания — сбрасываем статическое состояние drag,
        // иначе _dragSource указывал бы на уничтоженный объект.
        private void OnDestroy()
        {
            if (_dragSource == this)
            {
                if (_floatingIconGO != null) { Destroy(_floatingIconGO); _floatingIconGO = null; }
                if (IconImage != null) IconImage.color = Color.white;
                _dragSource = null; _dragAmount = 0; _dropHandled = false;
            }
        }

        // Если слот-источник деактивируется во время перетаскивания (например, закрыт инвентарь),
        // OnEndDrag может не прийти — сбрасываем состояние drag.
        private void OnDisable()
        {
            if (_dragSource == this)
            {
                if (_floatingIconGO != null) { Destroy(_floatingIconGO); _floatingIconGO = null; }
                if (IconImage != null) IconImage.color = Color.white;
                _dragSource = null; _dragAmount = 0; _dropHandled = false;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_isEmpty || _slotIndex < 0) return;
            // Drag and pickup cursor must not both be active, since both change the same inventory
            // slot.
            if (_pickupActive) return; // нельзя тащить предмет пока в руке pickup-cursor

            InventorySlot slot = InventorySystem.Instance?.slots[_slotIndex];
            if (slot == null) return;

            // Уничтожаем старую иконку если осталась (страховка)
            if (_floatingIconGO != null)
            {
                Destroy(_floatingIconGO);
                _floatingIconGO = null;
            }

            _dragSource  = this;
            _dropHandled = false;

            // Ctrl-перетаскивание = половина стека (только для стакаемых предметов: maxStack > 1).
            // Non-stackable (maxStack=1) предметы всегда перетаскиваются целиком.
            bool ctrlHeld      = UnityEngine.InputSystem.Keyboard.current?.ctrlKey.isPressed == true;
            int maxStack       = InventorySystem.GetMaxStack(slot.itemType);
            // Ctrl halves with integer division and rounds down, so 7 drags 3 and 2 drags 1; a
            // stack of 1 or an item with maxStack 1 is always dragged whole.
            _dragAmount = (ctrlHeld && slot.amount > 1 && maxStack > 1) ? slot.amount / 2 : slot.amount;

            // Находим корневой Canvas через родителя слота
            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas != null) canvas = canvas.rootCanvas;

            _floatingIconGO = new GameObject("_DragIcon");
            if (canvas != null)
                _floatingIconGO.transform.SetParent(canvas.transform, false);
            _floatingIconGO.transform.SetAsLastSibling();

            Image floatImg = _floatingIconGO.AddComponent<Image>();
            floatImg.sprite = IconImage?.sprite;
            // Not a raycast target, so the pointer reaches the slot below and OnDrop fires there.
            floatImg.raycastTarget = false;

            RectTransform floatRT = _floatingIconGO.GetComponent<RectTransform>();
            floatRT.sizeDelta = new Vector2(60f, 60f);
            floatRT.position  = eventData.position;

            if (IconImage != null)
                IconImage.color = new Color(1f, 1f, 1f, 0.35f);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_floatingIconGO == null) return;
            _floatingIconGO.GetComponent<RectTransform>().position = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (IconImage != null)
                IconImage.color = Color.white;

            if (_floatingIconGO != null)
            {
                Destroy(_floatingIconGO);
                _floatingIconGO = null;
            }

            // Дроп вне инвентаря — выбрасываем, только если ни одна UI-зона не обработала дроп.
            // Один drop = одна операция: либо in-inventory move, либо сундук, либо спавн в мире.
            if (!_dropHandled && _slotIndex >= 0 && _dragAmount > 0)
                InventorySystem.Instance?.DropItemFromSlot(_slotIndex, _dragAmount);

            _dropHandled = false;
            _dragSource  = null;
            _dragAmount  = 0;
        }

        public void OnDrop(PointerEventData eventData)
        {
            // Дроп из chest-slot в inventory-slot — переносим предмет из сундука в инвентарь
            if (UIChestSlot.DragSource != null && _slotIndex >= 0)
            {
                // Marks the chest drag as handled before transferring, so the chest slot's own
                // end-drag does not spawn the items in the world as well.
                UIChestSlot.SetDropHandled();
                TransferChestToInventory(UIChestSlot.DragSource, _slotIndex);
                AudioManager.Instance?.PlayUIClick();
                return;
            }

            // Dropping a slot onto itself moves nothing, and is marked handled so OnEndDrag does not
            // drop the amount to the world.
            if (_dragSource == this) { _dropHandled = true; return; }
            if (_dragSource == null) return;
            if (_dragSource._slotIndex < 0 || _slotIndex < 0) return; // игнорируем chest/equipment слоты

            // При Ctrl-drag передаём частичный amount дальше, чтобы не дублировать предметы.
            _dropHandled = true;
            UIManager.Instance?.MergeOrMoveInventoryItems(_dragSource._slotIndex, _slotIndex, _dragAmount);
        }

        /// <summary>
        /// Перенос item из сундука в инвентарь: пустая ячейка получает стек целиком,
        /// тот же itemType стакается, другой itemType меняется местами.
        /// </summary>
        private static void TransferChestToInventory(UIChestSlot src, int invSlotIndex)
        {
            ChestStorage chest = src.Chest;
            int chestIdx = src.SlotIndex;
            if (chest == null || chestIdx < 0) return;

            InventorySlot chestSlot = chest.slots[chestIdx];
            if (chestSlot == null) return;

            InventorySlot invSlot = InventorySystem.Instance.slots[invSlotIndex];
            if (invSlot == null)
            {
                // Пустая ячейка — положить type из сундука целиком
                InventorySystem.Instance.slots[invSlotIndex] = new InventorySlot(chestSlot.itemType, chestSlot.amount);
                chest.slots[chestIdx] = null;
            }
            else if (invSlot.itemType == chestSlot.itemType)
            {
                // Тот же type — стакаем
                // Up to maxStack; what does not fit stays in the chest.
                int moved = Mathf.Min(chestSlot.amount, InventorySystem.GetMaxStack(chestSlot.itemType) - invSlot.amount);
                if (moved <= 0) return;
                invSlot.amount += moved;
                chestSlot.amount -= moved;
                if (chestSlot.amount <= 0) chest.slots[chestIdx] = null;
            }
            else
            {
                // Разные type — обмениваем
                InventorySystem.Instance.slots[invSlotIndex] = chestSlot;
                chest.slots[chestIdx] = invSlot;
            }

            InventorySystem.Instance.OnInventoryChanged?.Invoke();
            chest.OnChestChanged?.Invoke();
        }

        // ===============================
        // PICKUP CURSOR HELPERS (static)
        // ===============================

        private static void CreatePickupFloatingIcon(Sprite sprite, Vector2 screenPos)
        {
            if (_pickupFloatingGO != null) { Destroy(_pickupFloatingGO); _pickupFloatingGO = null; }

            Canvas canvas = UIManager.Instance?.GetComponentInChildren<Canvas>();
            if (canvas != null) canvas = canvas.rootCanvas;

            _pickupFloatingGO = new GameObject("_PickupCursor");
            if (canvas != null)
                _pickupFloatingGO.transform.SetParent(canvas.transform, false);

            _pickupFloatingGO.transform.SetAsLastSibling();
            Image img = _pickupFloatingGO.AddComponent<Image>();
            img.sprite = sprite;
            img.raycastTarget = false;
            RectTransform rt = _pickupFloatingGO.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(60f, 60f);
            rt.position  = screenPos;

            // Счётчик (x2, x3...)
            GameObject textGO = new GameObject("CountText");
            textGO.transform.SetParent(_pickupFloatingGO.transform, false);
            _pickupCountText = textGO.AddComponent<Text>();
            // Uses the built-in font so the counter does not depend on an assigned font asset.
            _pickupCountText.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            _pickupCountText.fontSize = 14;
            _pickupCountText.color = Color.white;
            _pickupCountText.alignment = TextAnchor.LowerRight;
            _pickupCountText.raycastTarget = false;
            RectTransform trt = textGO.GetComponent<RectTransform>();
            trt.anchorMin = Vector2.zero;
            trt.anchorMax = Vector2.one;
            trt.offsetMin = trt.offsetMax = Vector2.zero;

            UpdatePickupText();

            // Иконка следует за курсором мыши.
            _pickupFloatingGO.AddComponent<CursorFollower>();
        }

        private static void UpdatePickupText()
        {
            if (_pickupCountText != null)
                _pickupCountText.text = _pickupAmount > 1 ? _pickupAmount.ToString() : string.Empty;
        }

        public static void EndPickupMode(bool dropToWorld)
        {
            if (!_pickupActive) return;

            // Если курсор был открыт из сундука — возвращаем предмет назад
            if (dropToWorld && _pickupAmount > 0 && _pickupSourceChest != null)
            {
                _pickupSourceChest.AddItem(_pickupType, _pickupAmount);
                dropToWorld = false;
            }
            // Если UI панель открыта — возвращаем в инвентарь, НЕ спавним в мире!
            // Иначе крафт-результат уничтожается при закрытии панели (Escape/E).
            else if (dropToWorld && _pickupAmount > 0 && (UIManager.Instance?.AnyPanelOpen ?? false))
            {
                InventorySystem.Instance?.AddItem(_pickupType, _pickupAmount);
                dropToWorld = false;
            }

            if (dropToWorld && _pickupAmount > 0)
            {
                // Спавним предмет в мире перед игроком
                ItemData data = GameManager.Instance?.itemDatabase?.GetItem(_pickupType);
                // Placeable items, or items with no prefab or no player, are not spawned, yet the
                // hand is still cleared, so those items are lost.
                if (data?.worldPrefab != null && !data.isPlaceable && PlayerController.Instance != null)
                {
                    Transform playerRoot = PlayerController.Instance.transform;
                    // Spawns 1.5 units in front of the player and 1.2 up, then throws forward at 3
                    // and up at 2.
                    Vector3 spawnPos = playerRoot.position + playerRoot.forward * 1.5f + Vector3.up * 1.2f;
                    GameObject droppedObj = UnityEngine.Object.Instantiate(data.worldPrefab, spawnPos, Quaternion.identity);
                    DroppedItem di = droppedObj.GetComponent<DroppedItem>();
                    if (di != null) { di.amount = _pickupAmount; di.Initialize(_pickupType); }
                    Rigidbody rb = droppedObj.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        // Only equippable items are forced to non-kinematic with gravity; other
                        // prefabs keep their own Rigidbody settings.
                        if (data.isEquippable) { rb.isKinematic = false; rb.useGravity = true; }
                        rb.linearVelocity = playerRoot.forward * 3f + Vector3.up * 2f;
                    }
                }
            }

            // The cursor state is reset whether or not anything was returned or spawned.
            _pickupActive = false;
            _pickupAmount = 0;
            _pickupCountText = null;
            _pickupSourceChest = null;

            if (_pickupFloatingGO != null) { Destroy(_pickupFloatingGO); _pickupFloatingGO = null; }
        }
    }

    // ── Иконка, следующая за курсором мыши ─────────────────────────
    internal class CursorFollower : MonoBehaviour
    {
        private RectTransform _rt;
        private void Awake() { _rt = GetComponent<RectTransform>(); }

        private void Update()
        {
            if (_rt == null) return;
            var mouse = UnityEngine.InputSystem.Mouse.current;
            // Reads the Input System mouse directly; with no mouse the icon stays still.
            if (mouse != null) _rt.position = mouse.position.ReadValue();
        }
    }
}
