/*
 * Provides a scene-wide singleton for input and camera access. Awake registers the instance and
 * builds thirteen InputActions: actions set in the Inspector that already have bindings are kept,
 * the rest get keyboard, mouse and gamepad defaults, and all are then enabled; OnDestroy disables
 * them. Start resets the time scale and sets the cursor by controller type. ShakeTheCamera and
 * GetCurrentCamera forward to the TPS camera, and InventorySlot is a serializable record of one
 * stack with durability.
 */
using UnityEngine;
using UMA.CharacterSystem;
using UnityEngine.InputSystem;

namespace BuildingCraftingAndSurvivalSystem
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; a second GameManager would overwrite it.
        /// </summary>
        public static GameManager Instance;
        [Header("Controller Type")]
        public ControllerType controllerType = ControllerType.PC;
        [Header("TPS Camera")]
        public GameObject MainCamera_TPS;
        [Header("Item Database (assign in Inspector)")]
        public ItemDatabase itemDatabase;
        /// <summary>
        /// Only read when the matching action is created here: the KeyCode's enum name becomes the
        /// key part of the binding path, so E gives "&lt;Keyboard&gt;/E".
        /// </summary>
        public KeyCode Keycode_Interact;
        public KeyCode Keycode_Jump;
        public KeyCode Keycode_Inventory;
        public KeyCode Keycode_Sprint;
        public KeyCode Keycode_CancelBuildMode;
        public KeyCode Keycode_BuildMode;

        /// <summary>
        /// An Inspector action with at least one binding is kept as it is; a null or binding-less
        /// one is replaced in SetupInputActions.
        /// </summary>
        [Header("Input Actions (auto-created at runtime if empty)")]
        public InputAction moveAction;
        public InputAction jumpAction;
        public InputAction sprintAction;
        public InputAction interactAction;
        public InputAction attackAction;
        public InputAction escapeAction;
        public InputAction mouseDeltaAction;
        public InputAction mouseScrollAction;
        public InputAction inventoryAction;
        public InputAction buildAction;
        public InputAction cancelBuildAction;
        public InputAction hotbarAction;
        public InputAction blockAction;

        void Awake()
        {
            Instance = this;
            // Building the actions in Awake means they are enabled before any Start or Update in
            // the scene reads them.
            SetupInputActions();
        }

        void SetupInputActions()
        {
            // Movement (WASD + left stick)
            if (moveAction == null || moveAction.bindings.Count == 0)
            {
                moveAction = new InputAction(type: InputActionType.Value);
                // The 2DVector composite combines four keys into one Vector2, and the left stick
                // binding feeds the same action.
                moveAction.AddCompositeBinding("2DVector")
                    .With("Up", "<Keyboard>/w")
                    .With("Down", "<Keyboard>/s")
                    .With("Left", "<Keyboard>/a")
                    .With("Right", "<Keyboard>/d");
                moveAction.AddBinding("<Gamepad>/leftStick");
            }
            // Enable is called outside the if, so Inspector-supplied actions are enabled too.
            moveAction.Enable();

            // Jump
            if (jumpAction == null || jumpAction.bindings.Count == 0)
            {
                jumpAction = new InputAction(type: InputActionType.Button);
                jumpAction.AddBinding("<Keyboard>/" + Keycode_Jump.ToString());
                jumpAction.AddBinding("<Gamepad>/buttonEast"); // B on Xbox
            }
            jumpAction.Enable();

            // Sprint
            if (sprintAction == null || sprintAction.bindings.Count == 0)
            {
                sprintAction = new InputAction(type: InputActionType.Button);
                sprintAction.AddBinding("<Keyboard>/" + Keycode_Sprint.ToString());
                sprintAction.AddBinding("<Gamepad>/leftStickPress");
            }
            sprintAction.Enable();

            // Interact
            if (interactAction == null || interactAction.bindings.Count == 0)
            {
                interactAction = new InputAction(type: InputActionType.Button);
                interactAction.AddBinding("<Keyboard>/" + Keycode_Interact.ToString());
                interactAction.AddBinding("<Gamepad>/buttonSouth");// A on Xbox
            }
            interactAction.Enable();

            // Attack
            if (attackAction == null || attackAction.bindings.Count == 0)
            {
                attackAction = new InputAction(type: InputActionType.Button);
                attackAction.AddBinding("<Mouse>/leftButton");
                attackAction.AddBinding("<Gamepad>/rightTrigger");
            }
            attackAction.Enable();

            // Escape
            if (escapeAction == null || escapeAction.bindings.Count == 0)
            {
                escapeAction = new InputAction(type: InputActionType.Button);
                escapeAction.AddBinding("<Keyboard>/escape");
                escapeAction.AddBinding("<Gamepad>/start");
            }
            escapeAction.Enable();

            // Mouse Delta
            if (mouseDeltaAction == null || mouseDeltaAction.bindings.Count == 0)
            {
                mouseDeltaAction = new InputAction(type: InputActionType.Value);
                mouseDeltaAction.AddBinding("<Mouse>/delta");
                // Both controls write to the same Vector2 action: mouse delta is per-frame pointer
                // movement while the stick gives a position in −1..1, so readers get values on
                // different scales.
                mouseDeltaAction.AddBinding("<Gamepad>/rightStick");
            }
            mouseDeltaAction.Enable();

            if (mouseScrollAction == null || mouseScrollAction.bindings.Count == 0)
            {
                mouseScrollAction = new InputAction(type: InputActionType.Value);
                // Only the mouse is bound, so this reads zero on a gamepad.
                mouseScrollAction.AddBinding("<Mouse>/scroll");
            }
            mouseScrollAction.Enable();

            // Inventory
            if (inventoryAction == null || inventoryAction.bindings.Count == 0)
            {
                inventoryAction = new InputAction(type: InputActionType.Button);
                inventoryAction.AddBinding("<Keyboard>/" + Keycode_Inventory.ToString());
                inventoryAction.AddBinding("<Gamepad>/buttonNorth");
            }
            inventoryAction.Enable();

            // Build Mode
            if (buildAction == null || buildAction.bindings.Count == 0)
            {
                buildAction = new InputAction(type: InputActionType.Button);
                buildAction.AddBinding("<Keyboard>/" + Keycode_BuildMode.ToString());
                buildAction.AddBinding("<Gamepad>/dpad/left");
            }
            buildAction.Enable();

            // Cancel Build
            if (cancelBuildAction == null || cancelBuildAction.bindings.Count == 0)
            {
                cancelBuildAction = new InputAction(type: InputActionType.Button);
                cancelBuildAction.AddBinding("<Keyboard>/" + Keycode_CancelBuildMode.ToString());
                cancelBuildAction.AddBinding("<Gamepad>/buttonWest");
            }
            cancelBuildAction.Enable();

            // Hotbar 1-8
            if (hotbarAction == null || hotbarAction.bindings.Count == 0)
            {
                hotbarAction = new InputAction(type: InputActionType.Value);
                // Bindings are added in order, so binding index i−1 belongs to digit key i.
                for (int i = 1; i <= 8; i++)
                    hotbarAction.AddBinding($"<Keyboard>/{i}");
            }
            hotbarAction.Enable();

            // Block (Right click / Left trigger)
            if (blockAction == null || blockAction.bindings.Count == 0)
            {
                blockAction = new InputAction(type: InputActionType.Button);
                blockAction.AddBinding("<Mouse>/rightButton");
                blockAction.AddBinding("<Gamepad>/leftTrigger");
            }
            blockAction.Enable();
        }

        void Start()
        {
            // Forcing a time scale of 1 means this scene starts unpaused, whatever time scale was
            // in effect before it loaded.
            Time.timeScale = 1;
            // PC play hides and locks the cursor for mouse look; every other controller type
            // leaves it visible and free.
            if (controllerType == ControllerType.PC)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            else
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
        }
        /// <summary>
        /// Disables every action enabled in SetupInputActions, including ones supplied from the
        /// Inspector.
        /// </summary>
        void OnDestroy()
        {
            moveAction?.Disable();
            jumpAction?.Disable();
            sprintAction?.Disable();
            interactAction?.Disable();
            attackAction?.Disable();
            escapeAction?.Disable();
            mouseDeltaAction?.Disable();
            mouseScrollAction?.Disable();
            inventoryAction?.Disable();
            buildAction?.Disable();
            cancelBuildAction?.Disable();
            hotbarAction?.Disable();
            blockAction?.Disable();
        }
        public void ShakeTheCamera(float intensity)
        {

            if (AdvancedTPSCamera.Instance != null)
            {
                // Writes the impulse straight to the camera's field; with no camera instance the
                // call does nothing.
                AdvancedTPSCamera.Instance.fCamShakeImpulse = intensity;
            }
        }

        public Transform GetCurrentCamera()
        {
            if (MainCamera_TPS != null)
                return MainCamera_TPS.transform;
            // Without an assigned TPS camera this falls back to Camera.main.
            return Camera.main.transform;
        }
    }

    /// <summary>
    /// A serializable stack of one item type and count; the constructor leaves durability and
    /// maxDurability at 0.
    /// </summary>
    [System.Serializable]
    public class InventorySlot
    {
        public ItemType itemType;
        public int amount;
        public float durability;
        public float maxDurability;

        public InventorySlot(ItemType type, int amount)
        {
            this.itemType = type;
            this.amount = amount;
        }
    }
}
