using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// One slot of the open chest. Items leave by double-click, drag onto an inventory slot
    /// (UIInventorySlot.OnDrop does that transfer), right-click onto the pickup cursor, or a drag
    /// that no slot takes (thrown into the world); they come in by inventory drags and the cursor.
    /// </summary>
    public class UIChestSlot : MonoBehaviour,
        IBeginDragHandler, IDragHandler, IEndDragHandler,
        IDropHandler, IPointerClickHandler
    {
        [Header("Visuals")]
        public Image IconImage;
        public Text AmountText;

        // ===============================
        // DRAG MANAGER
        // ===============================

        private static UIChestSlot _dragSource;
        private static GameObject _floatingIconGO;
        private static bool _dropHandled;
        /// <summary>Chest slot being dragged; the whole stack is dragged.</summary>
        public static UIChestSlot DragSource => _dragSource;
        /// <summary>A drop target took the drag, so OnEndDrag must not throw the items out.</summary>
        public static void SetDropHandled() => _dropHandled = true;

        /// <summary>Ends any chest drag without moving anything (the chest panel is closing).</summary>
        public static void ClearDragState()
        {
            if (_floatingIconGO != null) { Destroy(_floatingIconGO); _floatingIconGO = null; }
            if (_dragSource != null && _dragSource.IconImage != null) _dragSource.IconImage.color = Color.white;
            _dragSource = null;
            _dropHandled = false;
        }

        private ChestStorage _chest;
        private int _slotIndex = -1;
        private bool _isEmpty = true;
        private ItemType _itemType;

        private const float DoubleClickThreshold = 0.3f;
        private float _lastClickTime = -1f;

        public ChestStorage Chest => _chest;
        public int SlotIndex => _slotIndex;

        // ===============================
        // SETUP
        // ===============================

        public void SetupEmpty(int slotIndex, ChestStorage chest)
        {
            _slotIndex = slotIndex;
            _chest = chest;
            _isEmpty = true;
            if (IconImage != null) { IconImage.sprite = null; IconImage.enabled = false; }
            if (AmountText != null) AmountText.text = string.Empty;
        }

        public void Setup(int slotIndex, ChestStorage chest, ItemType type, int amount, Sprite icon)
        {
            _slotIndex = slotIndex;
            _chest = chest;
            _isEmpty = false;
            _itemType = type;
            if (IconImage != null) { IconImage.sprite = icon; IconImage.enabled = icon != null; }
            if (AmountText != null) AmountText.text = amount > 1 ? amount.ToString() : string.Empty;
        }

        // ===============================
        // CLICK INTERACTIONS
        // ===============================

        public void OnPointerClick(PointerEventData eventData)
        {
            // A drag already handles this gesture.
            if (_dragSource != null || UIInventorySlot.DragSource != null) return;
            if (_chest == null || _slotIndex < 0) return;

            // Right click: one item onto the pickup cursor, same rules as an inventory slot.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                if (_isEmpty || InventorySystem.GetMaxStack(_itemType) <= 1) return;
                if (UIInventorySlot.PickupActive && UIInventorySlot.PickupType != _itemType) return;
                Sprite icon = IconImage != null ? IconImage.sprite : null;
                _chest.RemoveFromSlot(_slotIndex, 1);
                // The chest is the source, so cancelling the cursor puts the items back in it.
                UIInventorySlot.StartOrAddToPickup(_itemType, icon, eventData.position, _chest);
                AudioManager.Instance?.PlayUIClick();
                return;
            }

            if (eventData.button != PointerEventData.InputButton.Left) return;

            if (UIInventorySlot.PickupActive)
            {
                UIInventorySlot.DepositPickupToChestSlot(_chest, _slotIndex);
                AudioManager.Instance?.PlayUIClick();
                return;
            }

            if (_isEmpty) return;

            // Unscaled time: the chest panel sets timeScale to 0.
            bool isDoubleClick = Time.unscaledTime - _lastClickTime <= DoubleClickThreshold;
            _lastClickTime = Time.unscaledTime;
            if (!isDoubleClick) return;

            // Double click: as much of the stack as fits goes to the inventory, the rest stays.
            InventorySlot slot = _chest.slots[_slotIndex];
            if (slot == null || InventorySystem.Instance == null) return;
            int before = CountInInventory(slot.itemType);
            InventorySystem.Instance.AddItem(slot.itemType, slot.amount);
            int moved = CountInInventory(slot.itemType) - before;
            if (moved > 0) _chest.RemoveFromSlot(_slotIndex, moved);
            AudioManager.Instance?.PlayUIClick();
        }

        // AddItem only says whether all fitted, so the moved amount is the change in the total.
        private static int CountInInventory(ItemType type)
        {
            int n = 0;
            foreach (InventorySlot s in InventorySystem.Instance.slots)
                if (s != null && s.itemType == type) n += s.amount;
            return n;
        }

        // ===============================
        // DRAG & DROP
        // ===============================

        // A source slot that is destroyed or hidden mid-drag may never get OnEndDrag.
        private void OnDestroy()
        {
            if (_dragSource == this) ClearDragState();
        }

        private void OnDisable()
        {
            if (_dragSource == this) ClearDragState();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_isEmpty || _chest == null || _slotIndex < 0) return;
            // Drag and pickup cursor must not both be active.
            if (UIInventorySlot.PickupActive) return;

            ClearDragState();
            _dragSource = this;

            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas != null) canvas = canvas.rootCanvas;
            _floatingIconGO = new GameObject("_DragIcon");
            if (canvas != null) _floatingIconGO.transform.SetParent(canvas.transform, false);
            _floatingIconGO.transform.SetAsLastSibling();
            Image floatImg = _floatingIconGO.AddComponent<Image>();
            floatImg.sprite = IconImage != null ? IconImage.sprite : null;
            // Not a raycast target, so the pointer reaches the slot below and OnDrop fires there.
            floatImg.raycastTarget = false;
            RectTransform floatRT = _floatingIconGO.GetComponent<RectTransform>();
            floatRT.sizeDelta = new Vector2(60f, 60f);
            floatRT.position = eventData.position;

            if (IconImage != null) IconImage.color = new Color(1f, 1f, 1f, 0.35f);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_floatingIconGO == null) return;
            _floatingIconGO.GetComponent<RectTransform>().position = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_dragSource != this) return;
            bool handled = _dropHandled;
            ClearDragState();
            // Nothing took the drag: throw the stack out in front of the player.
            if (!handled) DropToWorld();
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (_chest == null || _slotIndex < 0) return;

            // Chest slot onto chest slot: merge the same type, else swap.
            if (_dragSource != null)
            {
                _dropHandled = true;
                if (_dragSource == this || _dragSource._chest != _chest) return;
                int from = _dragSource._slotIndex;
                InventorySlot src = _chest.slots[from], dst = _chest.slots[_slotIndex];
                if (src != null && dst != null && dst.itemType == src.itemType)
                {
                    int put = Mathf.Min(src.amount, InventorySystem.GetMaxStack(src.itemType) - dst.amount);
                    if (put <= 0) return;
                    dst.amount += put;
                    src.amount -= put;
                    if (src.amount <= 0) _chest.slots[from] = null;
                }
                else
                {
                    _chest.slots[from] = dst;
                    _chest.slots[_slotIndex] = src;
                }
                _chest.OnChestChanged?.Invoke();
                return;
            }

            // Inventory slot onto chest slot: the dragged amount (half on Ctrl-drag) moves here.
            UIInventorySlot invSource = UIInventorySlot.DragSource;
            if (invSource == null || invSource.SlotIndex < 0) return;
            UIInventorySlot.SetDropHandled();
            MoveFromInventory(invSource.SlotIndex, UIInventorySlot.DragAmountStatic);
            AudioManager.Instance?.PlayUIClick();
        }

        /// <summary>
        /// Empty slot takes the amount, the same type stacks up to maxStack (the rest stays in the
        /// inventory), another type swaps only when the whole stack is dragged.
        /// </summary>
        private void MoveFromInventory(int invIdx, int amount)
        {
            InventorySystem inv = InventorySystem.Instance;
            InventorySlot src = inv.slots[invIdx];
            if (src == null) return;
            int n = Mathf.Min(amount, src.amount);
            InventorySlot dst = _chest.slots[_slotIndex];
            bool whole = n == src.amount;

            if (dst == null)
                _chest.slots[_slotIndex] = whole ? src : new InventorySlot(src.itemType, n);
            else if (dst.itemType == src.itemType)
            {
                n = Mathf.Min(n, InventorySystem.GetMaxStack(src.itemType) - dst.amount);
                if (n <= 0) return;
                dst.amount += n;
            }
            else if (!whole) return;

            // An equipped item that leaves its inventory slot is unequipped first.
            PlayerEquipment eq = PlayerEquipment.Instance;
            ItemData data = GameManager.Instance?.itemDatabase?.GetItem(src.itemType);
            if (eq != null && data != null && n == src.amount && eq.IsEquippedSlot(invIdx))
                eq.UnequipSlot(data.equipmentSlot);

            if (dst != null && dst.itemType != src.itemType)
            {
                _chest.slots[_slotIndex] = src;
                inv.slots[invIdx] = dst;
            }
            else if (n == src.amount) inv.slots[invIdx] = null;
            else src.amount -= n;

            inv.OnInventoryChanged?.Invoke();
            _chest.OnChestChanged?.Invoke();
        }

        // InventorySystem.DropItemFromSlot does this for the inventory; a chest slot has no
        // public counterpart, so the same throw is done here.
        private void DropToWorld()
        {
            if (_chest == null || _slotIndex < 0) return;
            InventorySlot slot = _chest.slots[_slotIndex];
            if (slot == null) return;
            ItemData data = GameManager.Instance?.itemDatabase?.GetItem(slot.itemType);
            // Items with no world prefab and building items stay in the chest.
            if (data == null || data.worldPrefab == null || data.isPlaceable) return;
            Transform player = PlayerController.Instance?.transform;
            if (player == null) return;

            Vector3 spawnPos = player.position + player.forward * 1.5f + Vector3.up * 1.2f;
            GameObject dropped = Instantiate(data.worldPrefab, spawnPos, Quaternion.identity);
            DroppedItem di = dropped.GetComponent<DroppedItem>();
            if (di != null) { di.amount = slot.amount; di.Initialize(slot.itemType); }
            Rigidbody rb = dropped.GetComponent<Rigidbody>();
            if (rb != null)
            {
                if (data.isEquippable) { rb.isKinematic = false; rb.useGravity = true; }
                rb.linearVelocity = player.forward * 3f + Vector3.up * 2f;
            }

            _chest.RemoveFromSlot(_slotIndex, slot.amount);
            // Like an inventory drop, this closes the panels so time runs and the item flies.
            UIManager.Instance?.CloseAllPanels();
        }
    }
}
