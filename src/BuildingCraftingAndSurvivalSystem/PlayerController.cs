/*
 * Drives the player character each frame. Update stops entirely while health is zero or a UI panel
 * is open. Otherwise it runs jump and gravity, then the ground check, then movement, and after
 * that handles block, attack, ranged and interact input from the center of the screen. A melee
 * swing is spread across frames: HandleHitInput starts HitRoutine, which stores an origin,
 * direction and distance in fields and fires an animator trigger. The animation event OnHitEvent
 * later sphere-casts along that stored line to apply damage, and OnHitEnd clears _isHitting. Water
 * triggers toggle isSwimming, which suspends gravity, ground checks, jumping and melee and keeps
 * the body from sinking below the water surface.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// Guarantees a CharacterController on the same object, so the GetComponent call in Awake finds
    /// one to cache.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
    public class PlayerController : MonoBehaviour
    {
        // =========================================================
        // SINGLETON
        // =========================================================
        public static PlayerController Instance;

        // =========================================================
        // MOVEMENT
        // =========================================================
        [Header("Movement")]
        public float MoveSpeed           = 4f;
        /// <summary>
        /// Used instead of MoveSpeed whenever sprinting is true and there is movement input.
        /// </summary>
        public float SprintSpeed         = 7f;
        /// <summary>
        /// Smooth time passed to Mathf.SmoothDampAngle when turning toward the input direction.
        /// </summary>
        public float RotationSmoothTime  = 0.12f;
        /// <summary>
        /// Multiplies Time.deltaTime to form the Lerp factor for speed. At 60 fps that is 10/60,
        /// about 0.17 of the remaining gap closed per frame.
        /// </summary>
        public float SpeedChangeRate     = 10f;

        [Header("Jump & Gravity")]
        public float JumpHeight     = 1.2f;
        /// <summary>
        /// Negative value. With JumpHeight 1.2 and Gravity -15, PerformJump launches at sqrt(1.2 *
        /// 30) = 6 units per second.
        /// </summary>
        public float Gravity        = -15f;
        /// <summary>
        /// Minimum seconds between two jumps, measured from _lastJumpTime.
        /// </summary>
        public float JumpTimeout    = 0.5f;
        /// <summary>
        /// Seconds the player must be airborne before the FreeFall animator bool is set.
        /// </summary>
        public float FallTimeout    = 0.15f;

        [Header("Ground Check")]
        public bool     Grounded        = true;
        /// <summary>
        /// Subtracted from the pivot height, so the default -0.14 puts the check sphere 0.14 above
        /// the pivot.
        /// </summary>
        public float    GroundedOffset  = -0.14f;
        public float    GroundedRadius  = 0.28f;
        public LayerMask GroundLayers;
        /// <summary>
        /// InteractableLayers feeds both interact raycasts; HittableLayers feeds both melee casts.
        /// </summary>
        public LayerMask InteractableLayers;
        public LayerMask HittableLayers;

        [Header("Hitting")]
        public float    HitRange      = 2.8f;
        /// <summary>
        /// Seconds between the starts of two swings.
        /// </summary>
        public float    HitCooldown   = 0.7f;

        [Header("Swimming")]
        public bool             isSwimming;
        public ParticleSystem   swimmingParticle;

        // =========================================================
        // REFERENCES
        // =========================================================
        [Header("References")]
        public Animator animator;

        // =========================================================
        // PRIVATE STATE
        // =========================================================
        private CharacterController _cc;
        /// <summary>
        /// Current horizontal speed, eased toward the target speed each frame.
        /// </summary>
        private float   _speed;
        /// <summary>
        /// Eased at the same rate as _speed but snapped to zero below 0.01, then sent to the
        /// animator Speed parameter.
        /// </summary>
        private float   _animBlend;
        /// <summary>
        /// Yaw in degrees that sets the travel direction. It keeps its last value when input stops,
        /// so the remaining speed decays along the last heading.
        /// </summary>
        private float   _targetRotation;
        /// <summary>
        /// Velocity state that SmoothDampAngle carries between frames.
        /// </summary>
        private float   _rotVelocity;
        /// <summary>
        /// Vertical speed applied by Move. It is positive after a jump and reduced by gravity every
        /// frame while not swimming.
        /// </summary>
        private float   _verticalVelocity;
        private float   _terminalVelocity = 53f;
        /// <summary>
        /// Counts down while airborne and is reset to FallTimeout whenever grounded.
        /// </summary>
        private float   _fallTimeoutDelta;
        private float   _lastJumpTime;
        private float   _lastHitTime;
        private float   _lastFootstepTime;
        /// <summary>
        /// Set from the start of a swing until OnHitEnd, TriggerGetHit or TriggerDie. While set it
        /// freezes movement, blocks new swings and allows OnHitEvent to apply damage.
        /// </summary>
        private bool    _isHitting;
        /// <summary>
        /// Transform of the current swimming volume, used to find the surface height.
        /// </summary>
        private Transform _waterInTouch;

        // Animator parameter hashes (cached for performance)
        private int _idSpeed;
        private int _idGrounded;
        private int _idJump;
        private int _idFreeFall;
        private int _idMotionSpeed;
        private int _idDefend;
        private int _idGetImpact;
        /// <summary>
        /// Hashed from "Use". It is the default melee trigger when the right-hand item gives no
        /// trigger list of its own.
        /// </summary>
        private int _idToolUse;
        private int _idPunch;
        private int _idSwimStart;
        private int _idSwimEnd;
        private int _idGetHit;
        private int _idDie;

        // Hit cast
        private Vector3 _hitOrigin;
        private Vector3 _hitDirection;
        private float _hitDistance;

        // =========================================================
        // LIFECYCLE
        // =========================================================

        private void Awake()
        {
            // The most recent instance to run Awake becomes the shared Instance.
            Instance = this;
            _cc = GetComponent<CharacterController>();
        }

        private void Start()
        {
            // These strings must match the parameter names in the Animator Controller, or the Set
            // calls that use the hashes will find no parameter.
            _idSpeed       = Animator.StringToHash("Speed");
            _idGrounded    = Animator.StringToHash("Grounded");
            _idJump        = Animator.StringToHash("Jump");
            _idFreeFall    = Animator.StringToHash("FreeFall");
            _idMotionSpeed = Animator.StringToHash("MotionSpeed");
            _idToolUse     = Animator.StringToHash("Use");
            _idDefend      = Animator.StringToHash("Defend");
            _idGetImpact   = Animator.StringToHash("GetImpact");
            _idPunch       = Animator.StringToHash("Punch");
            _idSwimStart   = Animator.StringToHash("SwimStart");
            _idSwimEnd     = Animator.StringToHash("SwimEnd");
            _idGetHit      = Animator.StringToHash("GetHit");
            _idDie         = Animator.StringToHash("Die");

            // Starts the airborne countdown full, so FreeFall is not shown immediately.
            _fallTimeoutDelta = FallTimeout;
        }

        private void Update()
        {
            // Nothing below runs while dead, including gravity, so the body stays where it
            // stopped.
            if (PlayerStats.Instance != null && PlayerStats.Instance.CurrentHealth <= 0) return;
            // An open panel freezes all movement and input, gravity included.
            if (UIManager.Instance != null && UIManager.Instance.AnyPanelOpen) return;

            // Always do core movement before any early-returns
            JumpAndGravity();
            GroundedCheck();
            Move();

            // Build mode skips block, attack and interact handling but keeps movement.
            if (BuildingSystem.Instance != null && BuildingSystem.Instance.IsBuildModeOpen)
            {
                // Lowers a shield that was raised when build mode opened.
                HandleBlockInput(false);
                return;
            }

            // On Mobile this branch is skipped; the public HandleBlockInput and HandleHitInput
            // remain available for other callers.
            if (GameManager.Instance.controllerType == ControllerType.PC)
            {
                // Sent every frame, so releasing the button lowers the shield on the next frame.
                HandleBlockInput(GameManager.Instance.blockAction.IsPressed());

                // With a ranged weapon equipped, pressing starts a charge and releasing fires;
                // melee swings only happen without one.
                if (PlayerEquipment.Instance != null && PlayerEquipment.Instance.IsRangedEquipped())
                {
                    if (GameManager.Instance.attackAction.WasPressedThisFrame())
                        PlayerEquipment.Instance?.GetEquippedRangedController()?.BeginCharge();

                    if (GameManager.Instance.attackAction.WasReleasedThisFrame())
                        PlayerEquipment.Instance?.GetEquippedRangedController()?.Release();
                }
                else if (GameManager.Instance.attackAction.WasPressedThisFrame())
                {
                    HandleHitInput();
                }
            }

            // Runs for both controller types, but only interactAction triggers an interaction
            // here; MobileInteractButton covers touch.
            CheckRaycastForInteractables();
        }

        private void CheckRaycastForInteractables()
        {
            // Casts from the middle of the screen out to 100 units. A hit counts only if the
            // object is on InteractableLayers and tagged Interactable.
            if (Physics.Raycast(
                    AdvancedTPSCamera.Instance.mainCamera.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f)),
                    out RaycastHit hit, 100f, InteractableLayers) &&
                hit.transform.CompareTag("Interactable"))
            {
                // Measured to the hit object's pivot, not to the hit point. A large object whose
                // pivot is far from its surface can be out of range even when its surface is
                // close.
                float dist = Vector3.Distance(transform.position, hit.transform.position);
                // The prompt appears only when the object is within reach.
                UIManager.Instance?.ShowInteractPrompt(dist < HitRange);

                if (dist < HitRange && GameManager.Instance.interactAction.WasPressedThisFrame())
                    HandleInteract(hit.transform.gameObject);
            }
            else
            {
                UIManager.Instance?.ShowInteractPrompt(false);
            }
        }

        // =========================================================
        // GROUNDED CHECK
        // =========================================================
        private void GroundedCheck()
        {
            // Swimming overrides ground check
            if (isSwimming) return;

            // Uses the same position as the gizmo drawn in OnDrawGizmosSelected.
            Vector3 spherePos = new Vector3(
                transform.position.x,
                transform.position.y - GroundedOffset,
                transform.position.z);

            // Trigger colliders are ignored, so water volumes never count as ground.
            Grounded = Physics.CheckSphere(spherePos, GroundedRadius,
                                           GroundLayers, QueryTriggerInteraction.Ignore);
            if (animator != null)
                animator.SetBool(_idGrounded, Grounded);
        }

        // =========================================================
        // MOVEMENT
        // =========================================================
        private void Move()
        {
            // Input stays zero and sprinting false if the controller type is neither PC nor
            // Mobile.
            Vector2 input = Vector2.zero;
            bool sprinting = false;

            if (GameManager.Instance.controllerType == ControllerType.PC)
            {
                input = GameManager.Instance.moveAction.ReadValue<Vector2>();
                sprinting = GameManager.Instance.sprintAction.IsPressed();
            }
            else if (GameManager.Instance.controllerType == ControllerType.Mobile)
            {
                input = new Vector2(
                    SimpleJoystick.Instance.HorizontalValue,
                    SimpleJoystick.Instance.VerticalValue);

                // Either axis beyond 0.75 sprints. For example, (0.5, 0.8) sprints and (0.6, 0.6)
                // does not.
                if (Mathf.Abs(SimpleJoystick.Instance.VerticalValue) > 0.75f ||
                    Mathf.Abs(SimpleJoystick.Instance.HorizontalValue) > 0.75f)
                {
                    sprinting = true;
                }
                else
                {
                    sprinting = false;
                }
            }

            // Can't move while blocking or hitting or drawing a bow
            if (PlayerEquipment.Instance != null && PlayerEquipment.Instance.IsBlocking())
                input = Vector2.zero;

            if (_isHitting)
                input = Vector2.zero;

            // Drawing a ranged weapon locks movement completely — player aims instead of running
            RangedWeaponController rangedForMove = PlayerEquipment.Instance?.GetEquippedRangedController();
            // A charging ranged weapon cancels input and sprint and turns the body to face the
            // camera.
            bool drawingBow = rangedForMove != null && rangedForMove.IsCharging;
            if (drawingBow)
            {
                input     = Vector2.zero;
                sprinting = false;

                // Force the player body to face exactly where the camera is looking.
                // This makes aiming intuitive — what you see is where the arrow goes.
                float camYawForAim = GameManager.Instance.GetCurrentCamera().eulerAngles.y;
                // Snaps instantly, with no smoothing. _targetRotation is matched so travel
                // direction and later smoothing continue from the camera yaw.
                transform.rotation = Quaternion.Euler(0f, camYawForAim, 0f);
                _targetRotation    = camYawForAim;
            }

            // Speed does not scale with input size. A joystick at 0.3 still targets the full
            // MoveSpeed of 4.
            float targetSpeed = input == Vector2.zero ? 0f : (sprinting ? SprintSpeed : MoveSpeed);
            // Lerp clamps its factor at 1, so any frame longer than 0.1 seconds reaches the target
            // speed at once.
            _speed = Mathf.Lerp(_speed, targetSpeed, Time.deltaTime * SpeedChangeRate);
            _animBlend = Mathf.Lerp(_animBlend, targetSpeed, Time.deltaTime * SpeedChangeRate);
            // Snaps to zero so the animator settles in idle instead of creeping toward it.
            if (_animBlend < 0.01f) _animBlend = 0f;

            // Footstep sound
            if (input != Vector2.zero && Grounded && Time.time > _lastFootstepTime + 0.4f)
            {
                _lastFootstepTime = Time.time;
                AudioManager.Instance?.PlayFootstep();
            }

            // Only rotate toward movement when not aiming a bow
            if (input != Vector2.zero && !drawingBow)
            {
                // Atan2(x, z) gives 0 degrees for forward and 90 for right. Adding the camera yaw
                // makes input camera-relative; for example, input (1, 0) with camera yaw 30 gives
                // a target of 120 degrees.
                Vector3 inputDir = new Vector3(input.x, 0f, input.y).normalized;
                _targetRotation = Mathf.Atan2(inputDir.x, inputDir.z) * Mathf.Rad2Deg +
                                  GameManager.Instance.GetCurrentCamera().eulerAngles.y;

                float newAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y,
                                                       _targetRotation,
                                                       ref _rotVelocity,
                                                       RotationSmoothTime);
                transform.rotation = Quaternion.Euler(0f, newAngle, 0f);
            }

            // Travel follows _targetRotation rather than the current facing, so the player already
            // moves toward the target while the body is still turning.
            Vector3 targetDirection = Quaternion.Euler(0f, _targetRotation, 0f) * Vector3.forward;

            if (animator != null)
                animator.SetFloat(_idSpeed, _animBlend);

            // Horizontal and vertical motion go through one Move call, each scaled by deltaTime.
            _cc.Move(targetDirection.normalized * (_speed * Time.deltaTime) +
                     new Vector3(0f, _verticalVelocity, 0f) * Time.deltaTime);

            // Keep player at water surface when swimming
            if (isSwimming && _waterInTouch != null)
            {
                // The floor is 0.75 below the water transform. The clamp only pushes up and never
                // pulls down.
                float surfaceY = _waterInTouch.position.y - 0.75f;
                if (transform.position.y < surfaceY)
                    transform.position = new Vector3(transform.position.x, surfaceY, transform.position.z);
            }
        }

        // =========================================================
        // JUMP & GRAVITY
        // =========================================================
        // Single source of truth for jumping — called by mobile button AND keyboard.
        // Handles all guards (grounded, cooldown, ranged-weapon) in one place.
        public void PerformJump()
        {
            // Every jump path, keyboard and external callers, passes these four guards.
            if (isSwimming) return;
            if (!Grounded) return;
            if (Time.time <= _lastJumpTime + JumpTimeout) return;
            if (PlayerEquipment.Instance != null && PlayerEquipment.Instance.IsBlocking()) return;

            _lastJumpTime     = Time.time;
            // Kinematic launch speed for the given height, sqrt(2 * height * |gravity|).
            _verticalVelocity = Mathf.Sqrt(JumpHeight * -2f * Gravity);
            if (animator != null) animator.SetBool(_idJump, true);
            // Cleared at once so a second call before the next GroundedCheck fails the grounded
            // guard.
            Grounded = false;
        }

        private void JumpAndGravity()
        {
            // Never jump (or fall) while swimming — gravity is suppressed in water
            if (isSwimming) return;

            // Grounded also resets the jump and free-fall animation bools.
            if (Grounded)
            {
                _fallTimeoutDelta = FallTimeout;

                if (animator != null)
                {
                    animator.SetBool(_idJump, false);
                    animator.SetBool(_idFreeFall, false);
                }

                // A small downward velocity keeps the controller pressed onto the ground. Positive
                // values from a jump are left untouched.
                if (_verticalVelocity < 0f)
                    _verticalVelocity = -2f;

                // Keyboard jump — only on release so holding space doesn't spam
                if (!(PlayerEquipment.Instance != null && PlayerEquipment.Instance.IsBlocking()) &&
                    GameManager.Instance.controllerType == ControllerType.PC &&
                    GameManager.Instance.jumpAction.WasReleasedThisFrame() &&
                    Time.time > _lastJumpTime + JumpTimeout)
                {
                    // PerformJump checks its own guards again, so it remains the single place that
                    // decides whether a jump happens.
                    PerformJump();
                }
            }
            else
            {
                // Short drops such as steps end before the countdown runs out, so FreeFall is not
                // set. At 60 fps the default 0.15 seconds is about 9 frames.
                if (_fallTimeoutDelta >= 0f)
                {
                    _fallTimeoutDelta -= Time.deltaTime;
                }
                else
                {
                    if (animator != null) animator.SetBool(_idFreeFall, true);
                }
            }

            // Gravity is added even when grounded. At 60 fps the grounded -2 becomes -2.25 before
            // Move uses it.
            if (_verticalVelocity < _terminalVelocity)
                _verticalVelocity += Gravity * Time.deltaTime;
        }

        // =========================================================
        // BLOCKING
        // =========================================================
        public void HandleBlockInput(bool isBlocking)
        {
            // Without an animator the method does nothing, including lowering the shield.
            if (animator == null) return;
            // In build mode or without a shield the block pose is lowered, so a shield raised
            // before either cannot stay up.
            if (BuildingSystem.Instance != null && BuildingSystem.Instance.IsBuildModeOpen) isBlocking = false;
            // Blocking also requires a Shield in the left hand. PlayerEquipment.IsBlocking makes
            // its own shield check against blockAction.
            if (PlayerEquipment.Instance == null ||
                PlayerEquipment.Instance.equippedLeftHandType != ItemType.Shield) isBlocking = false;

            animator.SetBool(_idDefend, isBlocking);
        }

        public void TriggerBlockImpact()
        {
            // Plays only the reaction animation; no state changes here.
            if (animator != null) animator.SetTrigger(_idGetImpact);
        }

        public void TriggerGetHit()
        {
            if (animator != null) animator.SetTrigger(_idGetHit);
            // Clearing the flag means a swing cut short by the reaction does not leave movement
            // locked or OnHitEvent armed.
            _isHitting = false;
        }

        public void TriggerDie()
        {
            if (animator != null) animator.SetTrigger(_idDie);
            // Same reset as TriggerGetHit, so a death during a swing applies no pending damage.
            _isHitting = false;
        }

        // =========================================================
        // HITTING
        // =========================================================
        public void HandleHitInput()
        {
            // Only one swing at a time; the next one waits for _isHitting to clear.
            if (_isHitting) return;

            // No melee swings while swimming
            if (isSwimming) return;

            // --- Cooldown ---
            if (Time.time < _lastHitTime + HitCooldown) return;
            // The cooldown runs from the start of the swing. With the default 0.7, a swing at t =
            // 3.0 allows the next one from t = 3.7.
            _lastHitTime = Time.time;

            // The routine has no yield before its end, so its whole body runs inside this call.
            StartCoroutine(HitRoutine());
        }

        private System.Collections.IEnumerator HitRoutine()
        {
            _isHitting = true;

            // Uses the camera tagged MainCamera, while the interact checks use AdvancedTPSCamera's
            // camera.
            Camera cam = Camera.main;
            // The cast starts 1 unit above the player's pivot.
            _hitOrigin = transform.position + Vector3.up * 1.0f;

            // --- Raycast 1: find what the player is looking at (up to twice the hit range) ---
            // This gives us a precise aim point for the crosshair target.
            Vector3 aimPoint;
            // Reaches twice HitRange, 5.6 units with the defaults, so a crosshair target just
            // beyond reach still sets the aim direction.
            if (Physics.Raycast(
                    cam.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f)),
                    out RaycastHit camHit, HitRange * 2f, HittableLayers))
            {
                aimPoint = camHit.point;
            }
            else
            {
                // Nothing under crosshair — use a point far along the player's forward direction
                aimPoint = _hitOrigin + transform.forward * HitRange * 2f;
            }

            // --- Store direction + distance for the second raycast in OnHitEvent ---
            // This raycast goes directly from the player to the aim point, clamped to HitRange.
            // It hits whatever is on the direct player→target line — no X/Z projection error.
            _hitDirection = (aimPoint - _hitOrigin).normalized;
            // For example, an aim point 5 units away is clamped to a 2.8 unit cast.
            _hitDistance  = Mathf.Min(Vector3.Distance(_hitOrigin, aimPoint), HitRange);

            // --- Face the aim point (horizontally only, so the player doesn't tilt up/down) ---
            Vector3 lookDir = new Vector3(_hitDirection.x, 0f, _hitDirection.z);
            // Aiming straight up or down leaves a zero vector, which LookRotation cannot use, so
            // the facing is left unchanged.
            if (lookDir != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(lookDir);

            // --- Animator trigger ---
            if (animator != null)
            {
                // Null when the right hand is empty or PlayerEquipment is missing, which selects
                // the Punch trigger.
                ItemType? rightHand = PlayerEquipment.Instance?.equippedRightHandType;
                int trigger = _idToolUse;
                if (rightHand == null)
                {
                    trigger = _idPunch;
                }
                else
                {
                    // If the item data lists triggers, one is picked at random. Random.Range with
                    // integers excludes the maximum, so any index from 0 to Length - 1 can be
                    // picked.
                    ItemData equippedData = GameManager.Instance?.itemDatabase?.GetItem((ItemType)rightHand);
                    if (equippedData != null &&
                        equippedData.isEquippable &&
                        equippedData.animatorTriggers != null &&
                        equippedData.animatorTriggers.Length > 0)
                    {
                        trigger = Animator.StringToHash(
                            equippedData.animatorTriggers[UnityEngine.Random.Range(0,
                                equippedData.animatorTriggers.Length)]);
                    }
                }
                animator.SetTrigger(trigger);
            }

            // Ends the routine immediately; damage waits for the animation event.
            yield break;
        }

        // Called by animation event at the peak of the hit swing
        public void OnHitEvent()
        {
            // Does nothing once the swing has been cleared, so neither damage nor a swing sound is
            // applied.
            if (!_isHitting) return;

            // The fallback of 5 matches the punch damage that PlayerEquipment uses.
            float damage = PlayerEquipment.Instance != null
                ? PlayerEquipment.Instance.GetAttackDamage()
                : 5f;

            // --- Raycast 2: direct line from player to aim point (set in HitRoutine) ---
            // Because this shoots along the player→target vector (clamped to HitRange),
            // it hits anything on that exact line — no X/Z projection mismatch.
            if (Physics.SphereCast(_hitOrigin, 0.5f, _hitDirection, out RaycastHit hit, _hitDistance, HittableLayers))
            {
                bool tookDamage = false;

                // Searching parents lets a child collider find the component on its root. A
                // resource node takes priority over both NPC types.
                ResourceNode node = hit.collider.GetComponentInParent<ResourceNode>();
                if (node != null)
                {
                    node.TakeHit(damage, PlayerEquipment.Instance?.equippedRightHandType);
                    tookDamage = true;
                }
                else
                {
                    // Player melee vs wild NPC
                    WildNPC wildNpc = hit.collider.GetComponentInParent<WildNPC>();
                    // An object carrying both a WildNPC and an enemy SoldierController takes
                    // damage twice from one swing.
                    if (wildNpc != null)
                    {
                        wildNpc.TakeDamage(damage);
                        GameManager.Instance?.ShakeTheCamera(0.12f);
                        tookDamage = true;
                    }

                    // Player melee vs enemy soldier
                    SoldierController enemySoldier = hit.collider.GetComponentInParent<SoldierController>();
                    // Soldiers that are not enemies take no damage, and no durability is lost on
                    // them.
                    if (enemySoldier != null && enemySoldier.isEnemy)
                    {
                        // Truncated to an int, so 7.9 damage deals 7.
                        enemySoldier.GetDamage((int)damage);
                        GameManager.Instance?.ShakeTheCamera(0.12f);
                        tookDamage = true;
                    }
                }

                // Durability drops only on a swing that actually dealt damage.
                if (tookDamage)
                {
                    // Only the currently equipped weapon takes durability loss — using arrows must not degrade the bow
                    int equippedSlot = PlayerEquipment.Instance?.equippedRightHandSlotIndex ?? -1;
                    ItemType? rhType = PlayerEquipment.Instance?.equippedRightHandType;
                    if (rhType != null && GameManager.Instance?.itemDatabase != null)
                    {
                        ItemData equippedItem = GameManager.Instance.itemDatabase.GetItem((ItemType)rhType);
                        // Items with maxDurability of zero or less never lose durability.
                        if (equippedItem != null && equippedItem.maxDurability > 0)
                            InventorySystem.Instance?.DamageDurabilityBySlot(equippedSlot, equippedItem.durabilityLossPerUse);
                    }
                }
            }

            // The swing sound plays whether or not anything was hit.
            AudioManager.Instance?.PlayWeaponSwing();
        }

        // Called by animation event at the end of the hit animation
        public void OnHitEnd()
        {
            _isHitting = false;
        }

        // =========================================================
        // INTERACT
        // =========================================================
        private void HandleInteract(GameObject interactedObject)
        {
            // Each component is checked on its own, so an object with several of them gets several
            // interactions.
            DoorScript doorScript = interactedObject.GetComponent<DoorScript>();
            if (doorScript != null) doorScript.TryToOpen();

            ChestStorage chestStorage = interactedObject.GetComponent<ChestStorage>();
            if (chestStorage != null) chestStorage.OpenChest();

            MerchantNPC merchant = interactedObject.GetComponent<MerchantNPC>();
            if (merchant != null) merchant.OpenMerchant();
        }

        // =========================================================
        // TRIGGERS
        // =========================================================
        private void OnTriggerEnter(Collider other)
        {
            // Water only starts sound and particles. Swimming state comes from a separate
            // WaterForSwimming volume.
            if (other.CompareTag("Water"))
            {
                AudioManager.Instance?.PlaySwimming();
                swimmingParticle?.Play();
            }

            if (other.CompareTag("WaterForSwimming"))
            {
                isSwimming     = true;
                _waterInTouch  = other.transform;

                // Enable swimming locomotion blend tree
                Grounded = true;
                // SwimStart fires on every entry into a swimming volume.
                if (animator != null) animator.SetTrigger(_idSwimStart);

                AudioManager.Instance?.PlaySwimming();
                swimmingParticle?.Play();

                // Fully refills thirst on every entry into swimming water.
                PlayerStats.Instance?.RestoreThirst(PlayerStats.Instance.MaxThirst);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Water"))
            {
                AudioManager.Instance?.StopSwimming();
                swimmingParticle?.Stop();
            }

            if (other.CompareTag("WaterForSwimming"))
            {
                // Leaving the volume hands vertical motion back to gravity and the ground check.
                isSwimming    = false;
                _waterInTouch = null;

                if (animator != null) animator.SetTrigger(_idSwimEnd);

                AudioManager.Instance?.StopSwimming();
                swimmingParticle?.Stop();
            }
        }

        // =========================================================
        // GIZMOS
        // =========================================================
        private void OnDrawGizmosSelected()
        {
            // Green when grounded and red otherwise, at the same position and radius that
            // GroundedCheck tests.
            Gizmos.color = Grounded
                ? new Color(0f, 1f, 0f, 0.35f)
                : new Color(1f, 0f, 0f, 0.35f);

            Gizmos.DrawSphere(
                new Vector3(transform.position.x,
                            transform.position.y - GroundedOffset,
                            transform.position.z),
                GroundedRadius);
        }

        // =========================================================
        // PUBLIC
        // =========================================================
        public void MobileInteractButton()
        {
            // Same check as CheckRaycastForInteractables but without the prompt or the key press,
            // for the touch button.
            if (Physics.Raycast(
                    AdvancedTPSCamera.Instance.mainCamera.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f)),
                    out RaycastHit hit, 100f, InteractableLayers) &&
                hit.transform.CompareTag("Interactable"))
            {
                float dist = Vector3.Distance(transform.position, hit.transform.position);
                if (dist < HitRange)
                    HandleInteract(hit.transform.gameObject);
            }
        }
    }
}
