/*
 * Runs placing and removing of buildable objects in two sub-modes that Update picks between each
 * frame while build mode is open. StartBuildMode spawns a collider-less ghost of the prefab.
 * UpdateGhostPosition moves it in front of the player along the screen-center aim, snaps it and
 * tints it valid or invalid, and PlaceObject turns it into a real object, records it in
 * PlacedObjects and takes one item from the inventory. With no ghost, the screen-center ray
 * instead highlights a placed object, which DeleteHoveredObject destroys and drops from
 * PlacedObjects. LoadPlacedObjects rebuilds saved objects through the same RegisterPlaceable step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Ýnþaat (Building System) Yöneten Sýnýf
    /// </summary>
    public class BuildingSystem : MonoBehaviour
    {
        public static BuildingSystem Instance;
        [Header("Placement Settings")]
        public LayerMask PlacementLayers;
        public float PlacementRange = 8f;
        public float RotationStep = 15f;
        [Header("Distance Control")]
        public float MinPlacementDistance = 3f;
        public float MaxPlacementDistance = 20f;
        public float DefaultPlacementDistance = 8f;
        [Header("Snapping")]
        public bool UseSnapping = true;
        /// <summary>
        /// Grid cell size in world units for rounding the ghost's x and z; y is never snapped.
        /// </summary>
        public float SnapGridSize = 1f;
        /// <summary>
        /// Anything on these layers inside the ghost's footprint box makes the placement invalid.
        /// </summary>
        public LayerMask ObstacleLayers;
        [Header("Ghost Materials")]
        public Material GhostMaterial_Valid;
        public Material GhostMaterial_Invalid;
        [Header("Delete Mode")]
        public LayerMask PlaceableDetectLayer;
        public Material DeleteHighlightMaterial;
        public float DeleteRange = 10f;
        public UnityEngine.UI.Text DeleteHintText;
        public UnityEngine.UI.Button DeleteHintButtonMobile;
        public GameObject BuildRotateButtonMobile;
        /// <summary>
        /// True only while a ghost exists to place; when it is false and build mode is open, Update
        /// runs the delete hover instead.
        /// </summary>
        public bool IsBuilding { get; private set; }
        /// <summary>
        /// EnterBuildMode opens the mode without a ghost, and CancelBuildMode clears IsBuilding but
        /// leaves the mode open, so after each placement the player falls back to delete hovering.
        /// </summary>
        private bool _isBuildModeOpen;
        public bool IsBuildModeOpen => _isBuildModeOpen;
        private ItemType _currentItem;
        private GameObject _currentPrefab;
        private GameObject _ghostObject;
        private Renderer[] _ghostRenderers;
        private float _currentRotation;
        private bool _isValidPlacement;
        private float _currentPlacementDistance;
        /// <summary>
        /// Delete-mode hover state: the object under the crosshair, its renderers and their
        /// pre-highlight materials. The two arrays are kept index-aligned so
        /// RestoreHoveredHighlight can put each material back.
        /// </summary>
        private PlaceableObject _hoveredPlaceable;
        private Renderer[] _hoveredRenderers;
        private Material[] _hoveredOriginalMats;

        #region Save Data
        /// <summary>
        /// Save record of placed objects: PlaceObject appends to it, DeleteHoveredObject removes
        /// from it by name and position, and LoadPlacedObjects replaces it.
        /// </summary>
        public List<PlacedObjectData> PlacedObjects = new List<PlacedObjectData>();
        #endregion

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            // Nothing below runs, including the cancel check, until build mode is open.
            if (!_isBuildModeOpen)
                return;

            if (IsBuilding)
            {
                // Any frame with upward scroll adds one RotationStep and downward scroll subtracts
                // one, whatever the magnitude; three upward frames from 0 with the default 15 give
                // 45 degrees.
                var scroll = GameManager.Instance.mouseScrollAction.ReadValue<Vector2>();
                if (scroll.y != 0 && _ghostObject != null)
                {
                    _currentRotation += scroll.y > 0 ? RotationStep : -RotationStep;
                    _ghostObject.transform.rotation = Quaternion.Euler(0f, _currentRotation, 0f);
                }
                // Runs after the rotation so this frame's validity check uses the new angle.
                UpdateGhostPosition();

                if (GameManager.Instance.controllerType == ControllerType.PC)
                {
                    var mouse = Mouse.current;
                    // Placement clicks are read here only on PC, and only when the update just
                    // above left _isValidPlacement true.
                    if (mouse != null && mouse.leftButton.wasPressedThisFrame && _isValidPlacement)
                        PlaceObject();
                }
            }
            else
            {
                // The hover refreshes before the click check, so a right-click deletes what is
                // highlighted this frame.
                UpdateDeleteHover();
                if (_hoveredPlaceable != null && GameManager.Instance.controllerType == ControllerType.PC)
                {
                    var mouse = Mouse.current;
                    if (mouse != null && mouse.rightButton.wasPressedThisFrame)
                        DeleteHoveredObject();
                }
            }

            // Checked after either branch, so cancelling fully exits, destroying any ghost and
            // clearing the highlight.
            if (GameManager.Instance.cancelBuildAction.WasPressedThisFrame())
                ExitBuildMode();
        }

        /// <summary>
        /// Same turn as one upward scroll. Recomputing the position at once refreshes the valid or
        /// invalid tint for the new angle even when the ghost has not moved.
        /// </summary>
        public void RotateGhostObject()
        {
            if (_ghostObject != null)
            {
                _currentRotation += RotationStep;
                _ghostObject.transform.rotation = Quaternion.Euler(0f, _currentRotation, 0f);
            }

            UpdateGhostPosition();
        }

        /// <summary>
        /// Opens the mode with no ghost, so Update starts in the delete branch; restoring first
        /// drops any hover left from an earlier session.
        /// </summary>
        public void EnterBuildMode()
        {
            RestoreHoveredHighlight();
            _isBuildModeOpen = true;
        }

        public void ExitBuildMode()
        {
            // CancelBuildMode runs before the flag is cleared so the ghost is destroyed rather
            // than left in the scene.
            CancelBuildMode();
            RestoreHoveredHighlight();
            _isBuildModeOpen = false;

            // Hides the delete hint for the current controller type; on non-PC the rotate button
            // is shown again.
            if (GameManager.Instance.controllerType == ControllerType.PC)
            {
                if (DeleteHintText != null)
                    DeleteHintText.gameObject.SetActive(false);
            }
            else
            {
                if (DeleteHintButtonMobile != null)
                    DeleteHintButtonMobile.gameObject.SetActive(false);

                if (BuildRotateButtonMobile != null)
                    BuildRotateButtonMobile.gameObject.SetActive(true);
            }
        }

        public void ToggleBuildMode()
        {
            if (_isBuildModeOpen)
                ExitBuildMode();
            else
                EnterBuildMode();
        }

        public void StartBuildMode(ItemType itemType, GameObject prefab)
        {
            // An existing ghost is destroyed first so switching items leaves no stray ghost; if
            // the checks below fail, the player is left with no ghost at all.
            if (IsBuilding)
                CancelBuildMode();

            var data = GameManager.Instance.itemDatabase.GetItem(itemType);
            // Only items whose database entry is marked placeable, and that come with a prefab,
            // can start building.
            if (data == null || !data.isPlaceable || prefab == null)
                return;

            _currentItem = itemType;
            _currentPrefab = prefab;
            _currentRotation = 0f;
            _currentPlacementDistance = DefaultPlacementDistance;
            IsBuilding = true;
            _isBuildModeOpen = true;

            // The ghost is a full copy of the prefab. Its colliders are disabled so it neither
            // blocks the aim raycasts nor shows up in its own overlap check, and a kinematic
            // rigidbody keeps physics from moving it.
            _ghostObject = Instantiate(prefab);
            _ghostRenderers = _ghostObject.GetComponentsInChildren<Renderer>();

            foreach (var col in _ghostObject.GetComponentsInChildren<Collider>())
                col.enabled = false;

            var rb = _ghostObject.GetComponent<Rigidbody>();
            if (rb != null) rb.isKinematic = true;

            // Starts tinted valid; the first UpdateGhostPosition call from Update sets the real
            // state.
            ApplyGhostMaterial(true);
        }

        public void CancelBuildMode()
        {
            // Leaves _isBuildModeOpen as it is, so the mode stays open in delete hovering.
            IsBuilding = false;

            if (_ghostObject != null)
            {
                Destroy(_ghostObject);
                _ghostObject = null;
            }

            _currentPrefab = null;
        }

        public void LoadPlacedObjects(List<PlacedObjectData> savedData,
                                     Dictionary<string, GameObject> prefabLookup)
        {
            Debug.Log($"LoadPlacedObjects called with {savedData.Count} objects");
            Debug.Log($"Prefab lookup has {prefabLookup.Count} entries");

            // Entries whose prefab name is missing from the lookup are logged and skipped, but the
            // copy made at the end still keeps them in PlacedObjects.
            foreach (var data in savedData)
            {
                Debug.Log($"Trying to load: {data.prefabName} at {data.position}");

                if (!prefabLookup.TryGetValue(data.prefabName, out var prefab))
                {
                    Debug.LogWarning($"Prefab not found in lookup: {data.prefabName}");
                    continue;
                }

                Debug.Log($"Instantiating {data.prefabName}");
                // Each object is restored at its saved position and Euler rotation; no items are
                // taken from the inventory.
                GameObject go = Instantiate(prefab,
                                  data.position,
                                  Quaternion.Euler(data.eulerAngles));

                // Tagged the same way as a fresh placement, so it can be hovered and deleted and
                // its prefab name matches its save entry.
                RegisterPlaceable(go, data.itemType, data.prefabName);
            }
            // A new list is made so later additions and removals do not alter the caller's list.
            PlacedObjects = new List<PlacedObjectData>(savedData);
        }

        private void UpdateGhostPosition()
        {
            if (_ghostObject == null || Camera.main == null)
                return;

            if (PlayerController.Instance == null)
                return;

            Vector3 playerPos = PlayerController.Instance.transform.position;

            // Screen center stands for the crosshair; this ray only sets direction and distance
            // from the player, not the final point.
            Ray ray = Camera.main.ScreenPointToRay(
                new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));

            Vector3 camForward;
            float rawDist;

            if (Physics.Raycast(ray, out RaycastHit hit, 300f, PlacementLayers))
            {
                // Only the horizontal offset counts: a hit 5 units ahead and 3 below gives rawDist
                // 5. A hit within 0.01 of the player horizontally has no usable direction, so the
                // player's facing is used.
                Vector3 toHit = hit.point - playerPos;
                toHit.y = 0f;
                rawDist = toHit.magnitude;

                camForward = rawDist > 0.01f
                    ? toHit.normalized
                    : PlayerController.Instance.transform.forward;
            }
            else
            {
                // Aiming at nothing places at the far limit along the flattened view direction;
                // looking straight down falls back to the player's facing.
                camForward = ray.direction;
                camForward.y = 0f;
                camForward = camForward.magnitude > 0.01f
                    ? camForward.normalized
                    : PlayerController.Instance.transform.forward;
                rawDist = MaxPlacementDistance;
            }

            // With Min 3 and Max 20, a hit 1.5 away is pushed out to 3, one 25 away is pulled in
            // to 20, and one 8 away stays at 8.
            float clampedDist = Mathf.Clamp(rawDist, MinPlacementDistance, MaxPlacementDistance);

            // The target starts at height 0 rather than the player's height, so the downward probe
            // covers world y from 15 down to -15.
            Vector3 targetPos = new Vector3(playerPos.x, 0f, playerPos.z) + camForward * clampedDist;

            Ray groundRay = new Ray(targetPos + Vector3.up * 15f, Vector3.down);
            Vector3 finalPos;
            bool validSurface;

            if (Physics.Raycast(groundRay, out RaycastHit groundHit, 30f, PlacementLayers))
            {
                finalPos = groundHit.point;
                validSurface = true;
            }
            else
            {
                // No surface below: the ghost hangs at the player's height and the placement is
                // marked invalid.
                finalPos = new Vector3(targetPos.x, playerPos.y, targetPos.z);
                validSurface = false;
            }

            if (UseSnapping)
            {
                // Only x and z are rounded, after the ground probe, so y keeps the height found at
                // the unsnapped point. With SnapGridSize 2, x = 3.6 gives 3.6 / 2 = 1.8, which
                // rounds to 2, times 2 = 4.
                finalPos.x = Mathf.Round(finalPos.x / SnapGridSize) * SnapGridSize;
                finalPos.z = Mathf.Round(finalPos.z / SnapGridSize) * SnapGridSize;
            }

            _ghostObject.transform.position = finalPos;
            _ghostObject.transform.rotation = Quaternion.Euler(0f, _currentRotation, 0f);

            // Both conditions must hold, and the material is re-applied every frame so the tint
            // follows the result.
            _isValidPlacement = validSurface && CheckValidPlacement(finalPos);
            ApplyGhostMaterial(_isValidPlacement);
        }

        private bool CheckValidPlacement(Vector3 position)
        {
            // The default box is 0.8 units per side, for when the ghost has no usable renderer.
            Vector3 halfExtents = Vector3.one * 0.4f;
           
            if (_ghostRenderers != null && _ghostRenderers.Length > 0 && _ghostRenderers[0] != null)
            {
                // Only the first renderer's world-space bounds are used, shrunk by 0.85 so
                // neighbours that just touch still pass: extents of 1 become 0.85, which checks a
                // 1.7-wide box for a 2-wide object.
                halfExtents = _ghostRenderers[0].bounds.extents * 0.85f;
            }

            // The box center is raised by its half height so the box rests on the placement point
            // instead of sinking half into the ground, and it is turned to the ghost's yaw.
            Collider[] overlapping = Physics.OverlapBox(
                position + Vector3.up * halfExtents.y,
                halfExtents,
                Quaternion.Euler(0f, _currentRotation, 0f),
                ObstacleLayers);

            return overlapping.Length == 0;
        }

        public void PlaceObject()
        {
            // The ghost's pose is read while it still exists; CancelBuildMode destroys it and
            // nulls _currentPrefab, so that call must stay last.
            Vector3 pos = _ghostObject.transform.position;
            Quaternion rot = _ghostObject.transform.rotation;

            GameObject placed = Instantiate(_currentPrefab, pos, rot);
            // The prefab's name is the key LoadPlacedObjects looks up later and
            // DeleteHoveredObject matches against.
            RegisterPlaceable(placed, _currentItem, _currentPrefab.name);

            PlacedObjects.Add(new PlacedObjectData
            {
                prefabName = _currentPrefab.name,
                itemType = _currentItem,
                position = pos,
                eulerAngles = rot.eulerAngles
            });

            InventorySystem.Instance.RemoveItem(_currentItem, 1);

            AudioManager.Instance?.PlayBuildPlace();
            // The ghost is gone after each placement, so placing another needs a new
            // StartBuildMode; nothing is saved here, unlike deletion.
            CancelBuildMode();
        }

        private void RegisterPlaceable(GameObject go, ItemType type, string prefabName)
        {
            // Prefabs without a PlaceableObject get one, so any placed or loaded object can be
            // found by the delete hover's GetComponentInParent.
            var placeable = go.GetComponent<PlaceableObject>();
            if (placeable == null)
                placeable = go.AddComponent<PlaceableObject>();

            placeable.itemType = type;
            placeable.prefabName = prefabName;

            // NameToLayer returns -1 when no layer has that name, and the prefab's layers are then
            // left unchanged; passing true includes inactive children.
            int placeableLayer = LayerMask.NameToLayer("Placeable");
            if (placeableLayer != -1)
            {
                go.layer = placeableLayer;
                foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
                    child.gameObject.layer = placeableLayer;
            }
        }

        private void ApplyGhostMaterial(bool valid)
        {
            if (_ghostRenderers == null) return;
            // Every ghost renderer gets the same single material, replacing its own look entirely
            // while building.
            var mat = valid ? GhostMaterial_Valid : GhostMaterial_Invalid;
            foreach (var r in _ghostRenderers)
                if (r != null) r.material = mat;
        }

        private void UpdateDeleteHover()
        {
            if (Camera.main == null)
                return;

            Ray ray = Camera.main.ScreenPointToRay(
                new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));

            PlaceableObject newHovered = null;

            // The ray is limited to DeleteRange, and GetComponentInParent maps a hit on any child
            // collider to the object's PlaceableObject.
            if (Physics.Raycast(ray, out RaycastHit hit, DeleteRange, PlaceableDetectLayer))
                newHovered = hit.collider.GetComponentInParent<PlaceableObject>();

            // Returning when nothing changed keeps the material caching below to one run per new
            // target; repeating it while highlighted would store the highlight itself as the
            // original.
            if (newHovered == _hoveredPlaceable)
                return;

            RestoreHoveredHighlight();
            _hoveredPlaceable = newHovered;

            if (_hoveredPlaceable != null)
            {
                _hoveredRenderers = _hoveredPlaceable.GetComponentsInChildren<Renderer>();

                if (DeleteHighlightMaterial != null)
                {
                    // Originals are cached only when a highlight material exists, which is the
                    // same condition RestoreHoveredHighlight checks.
                    _hoveredOriginalMats = new Material[_hoveredRenderers.Length];
                    for (int i = 0; i < _hoveredRenderers.Length; i++)
                    {
                        _hoveredOriginalMats[i] = _hoveredRenderers[i].material;
                        _hoveredRenderers[i].material = DeleteHighlightMaterial;
                    }
                }

                if (DeleteHintText != null)
                {
                    // Falls back to the enum name when the database or its entry is missing.
                    string itemName = GameManager.Instance?.itemDatabase?.GetItem(_hoveredPlaceable.itemType)?.itemName
                                   ?? _hoveredPlaceable.itemType.ToString();

                    if (GameManager.Instance.controllerType == ControllerType.PC)
                    {
                        DeleteHintText.text = $"RMB to Delete: {itemName}";
                        DeleteHintText.gameObject.SetActive(true);
                    }
                    else
                    {
                        BuildRotateButtonMobile.gameObject.SetActive(false);
                        DeleteHintButtonMobile.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // Nothing under the crosshair: the PC hint hides and the mobile layout returns to
                // the rotate button.
                if (GameManager.Instance.controllerType == ControllerType.PC)
                {
                    if (DeleteHintText != null)
                        DeleteHintText.gameObject.SetActive(false);
                }
                else
                {
                    BuildRotateButtonMobile.gameObject.SetActive(true);
                    DeleteHintButtonMobile.gameObject.SetActive(false);
                }
            }
        }

        private void RestoreHoveredHighlight()
        {
            // Restores by index into the cached arrays and skips renderers destroyed since
            // caching.
            if (_hoveredRenderers != null && _hoveredOriginalMats != null && DeleteHighlightMaterial != null)
            {
                for (int i = 0; i < _hoveredRenderers.Length; i++)
                {
                    if (_hoveredRenderers[i] != null && _hoveredOriginalMats[i] != null)
                        _hoveredRenderers[i].material = _hoveredOriginalMats[i];
                }
            }

            // Clearing _hoveredPlaceable makes the next UpdateDeleteHover treat whatever is under
            // the crosshair as new and highlight it again.
            _hoveredRenderers = null;
            _hoveredOriginalMats = null;
            _hoveredPlaceable = null;
        }

        public void DeleteHoveredObject()
        {
            if (_hoveredPlaceable == null)
                return;

            Vector3 pos = _hoveredPlaceable.transform.position;
            string prefabName = _hoveredPlaceable.prefabName;
            // Save entries are matched by prefab name within 0.5 units, not by reference, so every
            // entry meeting both conditions is removed: an entry at (4,0,4) against an object at
            // (4,0,4.3) is 0.3 away and goes.
            PlacedObjects.RemoveAll(d => d.prefabName == prefabName && Vector3.Distance(d.position, pos) < 0.5f);

            // Destroy takes effect at the end of the frame, so the object is hidden now and this
            // frame's hover check (after a mobile button click) cannot pick it up again.
            _hoveredPlaceable.gameObject.SetActive(false);
            Destroy(_hoveredPlaceable.gameObject);
            // Cleared without restoring materials, since these renderers are being destroyed.
            _hoveredPlaceable = null;
            _hoveredRenderers = null;
            _hoveredOriginalMats = null;

            if (DeleteHintText != null)
                DeleteHintText.gameObject.SetActive(false);
            // The hover is cleared here, so the next hover check sees no change and would leave the
            // mobile delete button up; the rotate button comes back in its place now.
            if (GameManager.Instance.controllerType != ControllerType.PC)
            {
                if (DeleteHintButtonMobile != null) DeleteHintButtonMobile.gameObject.SetActive(false);
                if (BuildRotateButtonMobile != null) BuildRotateButtonMobile.SetActive(true);
            }

            // The placement sound is reused for deletion, and the game saves at once; no item goes
            // back to the inventory.
            AudioManager.Instance?.PlayBuildPlace();
            SaveSystem.Instance?.Save();
        }
    }
}
