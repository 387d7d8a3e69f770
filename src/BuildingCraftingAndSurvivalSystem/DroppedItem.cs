using System.Collections;
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// A pickup that scatters with physics and, once armed, flies to a player inside its trigger
    /// and goes into the inventory.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class DroppedItem : MonoBehaviour
    {
        public ItemType itemType;
        public int amount = 1;

        [Header("Pickup")]
        public SphereCollider pickupTrigger;   // large radius to detect player
        public Collider collider;
        public float moveSpeed = 8f;           // how fast it flies to player
        public float pickupDistance = 0.5f;    // how close before collected

        private bool _canPickUp = false;
        private bool _movingToPlayer = false;
        private Transform _playerTransform;
        private Rigidbody _rb;

        /// <summary>
        /// The pickup trigger turns on after half a second so the item can fall away from where it
        /// spawned.
        /// </summary>
        IEnumerator Start()
        {
            _rb = GetComponent<Rigidbody>();
            yield return new WaitForSeconds(0.5f);
            pickupTrigger.enabled = true;
        }

        public void Initialize(ItemType type)
        {
            itemType = type;
            // Pickup is allowed only one second after Initialize; an item never initialized can
            // never be collected.
            Invoke("EnablePickup", 1f);
        }

        void EnablePickup()
        {
            _canPickUp = true;
        }

        void Update()
        {
            if (!_movingToPlayer || _playerTransform == null) return;

            // Move toward player
            // The target is one unit above the player's pivot, and the same point is used for the
            // distance check.
            transform.position = Vector3.MoveTowards(transform.position, _playerTransform.position+Vector3.up*1f, moveSpeed * Time.deltaTime);

            float distance = Vector3.Distance(transform.position, _playerTransform.position+Vector3.up*1f);

            Debug.Log(distance);
            // Collect when close enough
            if (distance < pickupDistance)
            {
                CollectItem();
            }
        }

        private void OnTriggerStay(Collider other)
        {
            if (!_canPickUp) return;
            // Once flight has started, further trigger contacts are ignored, so the player
            // transform is captured only once.
            if (_movingToPlayer) return;
            if (!other.CompareTag("Player")) return;

            // Player detected — start flying toward them
            _playerTransform = other.transform;
            _movingToPlayer = true;
            // The solid collider is switched off so the item does not collide with the player
            // while it flies.
            collider.enabled = false;
            if (_rb != null)
            {
                _rb.isKinematic = true;  // stop physics so it doesn't fight movement
                _rb.useGravity = false;
            }
        }

        void CollectItem()
        {
            // Coin bags go to the player's coins and never touch the inventory.
            if(itemType == ItemType.CoinBag)
            {
                PlayerStats.Instance.AddCoins(amount);
                GameObject.Destroy(gameObject);

                return;
            }
            // AddItem returning false means the inventory did not take all of the item; what it
            // took is counted so that only the rest stays here.
            int held = InventorySystem.Instance.GetItemCount(itemType);
            if (InventorySystem.Instance.AddItem(itemType, amount))
            {
                UIManager.Instance?.ShowPickupText(itemType.ToString(), amount);
                AudioManager.Instance?.PlayPickup();
                GameObject.Destroy(gameObject);
            }
            else
            {
                UIManager.Instance?.ShowPickupText("Inventory Full", 0);
                _movingToPlayer = false;  // give up
                // The rest drops back into the world and can be picked up again a second later.
                amount -= InventorySystem.Instance.GetItemCount(itemType) - held;
                collider.enabled = true;
                if (_rb != null) { _rb.isKinematic = false; _rb.useGravity = true; }
                _canPickUp = false;
                Invoke("EnablePickup", 1f);
            }
        }
    }
}
