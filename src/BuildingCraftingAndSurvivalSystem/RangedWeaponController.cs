/*
 * Drives a ranged weapon that fires on a charge-and-release cycle. BeginCharge first passes a
 * cooldown, then picks the first inventory stack whose world prefab is this weapon's projectile
 * prefab and raises the aim bool on the player animator. Release ends the charge, aims through the
 * screen centre, spends one unit of that ammo and fires a projectile carrying the weapon's damage.
 * CancelCharge only lowers the charge flag and the aim pose, and Release calls it as its first
 * step.
 */
using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    public class RangedWeaponController : MonoBehaviour
    {
        public ItemData itemData;
        [Header("Projectile")]
        public GameObject projectilePrefab;
        [Header("Projectile Speed")]
        public float projectileSpeed = 30f;
        public Transform projectileSpawnPoint;

        [Header("Aim Raycast")]
        public LayerMask aimLayerMask = ~0;

        public ItemType? SelectedAmmoType => _selectedAmmoType;
        public bool IsCharging => _isCharging;
        public float projectilePeriod = 1.5f;

        private bool _isCharging = false;
        private Quaternion _originalLocalRotation;
        private ItemType? _selectedAmmoType = null;
        /// <summary>
        /// Holds the Time.time of the last cooldown check that passed. Since it starts at 0 and
        /// projectilePeriod is 1.5, no charge can begin before 1.5 seconds of play.
        /// </summary>
        private float lastProjectileTime = 0f;

        private Animator PlayerAnimator => PlayerController.Instance?.animator;
        /// <summary>
        /// Uses the item's first animator trigger name as the name of a bool parameter; 0 means
        /// there is no aim parameter, and no animator call is made.
        /// </summary>
        private int AimParamHash 
        { 
            get 
            { 
                if (itemData != null && itemData.animatorTriggers != null && itemData.animatorTriggers.Length > 0) 
                    return Animator.StringToHash(itemData.animatorTriggers[0]); 
                
                return 0;
            } 
        }


        public void SetSelectedAmmo(ItemType type)
        {
            _selectedAmmoType = type;
        }

        public void ClearSelectedAmmo()
        {
            _selectedAmmoType = null;
        }

        /// <summary>
        /// Matches ammo by prefab reference, and the first matching stack in slot order wins.
        /// </summary>
        private ItemType? FindAmmoInInventory()
        {
            if (projectilePrefab == null) return null;
            foreach (var slot in InventorySystem.Instance.slots)
            {
                if (slot == null || slot.amount <= 0) continue;
                var data = GameManager.Instance?.itemDatabase?.GetItem(slot.itemType);
                if (data != null && data.worldPrefab == projectilePrefab)
                    return slot.itemType;
            }
            return null;
        }

        /// <summary>
        /// Returns false when already charging, still cooling down, missing item data or out of
        /// ammo; a stack found here replaces any ammo type set through SetSelectedAmmo.
        /// </summary>
        public bool BeginCharge()
        {
            if (_isCharging) return false;
            if (Time.time > lastProjectileTime + projectilePeriod)
            {
                lastProjectileTime = Time.time;
            }
            else
            {
                return false;
            }
            if (itemData == null) return false;
            var ammoType = FindAmmoInInventory();
            if (ammoType == null)
            {
                UIManager.Instance?.ShowWarning("No ammo!");
                return false;
            }
            _selectedAmmoType = ammoType;
            _isCharging = true;
            _originalLocalRotation = transform.localRotation;
            int aimParam = AimParamHash;
            if (aimParam != 0)
                PlayerAnimator?.SetBool(aimParam, true);                        
            return true;
        }

        public void Release()
        {
            if (!_isCharging) return;
            // Ends the charge and the aim pose first, so every early exit below leaves the pose too.
            CancelCharge();
            if (itemData == null) return;

            if (_selectedAmmoType == null) return;
            // Counted again because the stack may have been used or moved between charge and
            // release.
            if (InventorySystem.Instance.GetItemCount(_selectedAmmoType.Value) <= 0) return;            
            var ammoData = GameManager.Instance?.itemDatabase?.GetItem(_selectedAmmoType.Value);
            if (ammoData == null) return;
            float dmg = itemData.attackDamage;
            // The ammo's own prefab wins; the weapon's projectile prefab is the fallback.
            GameObject prefab = ammoData.worldPrefab != null ? ammoData.worldPrefab : projectilePrefab;
            if (prefab == null) { UIManager.Instance?.ShowWarning("No projectile prefab!"); return; }

            var spawnT = projectileSpawnPoint;            
            // If no spawn point is assigned, a child named ProjectileSpawnPoint is used, inactive
            // children included; failing that, the weapon's own transform.
            if (spawnT == null)
            {
                var children = GetComponentsInChildren<Transform>(true);
                foreach (var t in children) if (t.name == "ProjectileSpawnPoint") { spawnT = t; break; }
            }
            if (spawnT == null) spawnT = transform;
            var mainCam = Camera.main;
            // The ray through the screen centre finds what the crosshair covers, up to 200 units
            // away; a miss aims at the point 200 units along the ray, so the shot heads for the
            // crosshair from the offset spawn point.
            var ray = mainCam.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
            Vector3 aimPoint = Physics.Raycast(ray, out var hit, 200f, aimLayerMask)
                ? hit.point
                : ray.origin + ray.direction * 200f;
            Vector3 dir = (aimPoint - spawnT.position).normalized;
            // подбрасываем выше
            dir = (dir + Vector3.up * 0.05f).normalized;

            // One unit is removed before spawning; damage comes from the weapon's item data, not
            // the ammo's.
            InventorySystem.Instance.RemoveItem(_selectedAmmoType.Value, 1);
            SpawnedRangedItemProjectile entity;
            var proj = Instantiate(prefab, spawnT.position, Quaternion.LookRotation(dir));
            entity = proj.GetComponent<SpawnedRangedItemProjectile>();
            // A prefab without SpawnedRangedItemProjectile is still spawned, but with no damage
            // set and no launch.
            if (entity != null)
            {
                entity.damage = dmg;
                entity.Launch(dir, projectileSpeed);
            }
            AudioManager.Instance?.PlayWeaponSwing();
        }

        public void CancelCharge()
        {
            if (!_isCharging) return;
            _isCharging = false;
            int aimParam = AimParamHash;
            if (aimParam != 0) PlayerAnimator?.SetBool(aimParam, false);
        }
    }
}
