/*
 * Moves the player with a CharacterController, relative to the main camera. It eases planar
 * velocity toward the input target and turns the body toward the movement direction, or toward the
 * camera when in combat. It applies gravity and jumping. It remembers the last grounded position
 * inside a safe area and teleports back there when the player falls or leaves the bounds. CanMove
 * lets other components freeze movement.
 */
using UnityEngine;

namespace Evmenia.Player
{
    [RequireComponent(typeof(CharacterController))]
    public sealed class ThirdPersonController : MonoBehaviour
    {
        [SerializeField] private float walkSpeed = 2.2f;
        [SerializeField] private float sprintSpeed = 4.6f;
        [SerializeField] private float rotationSpeed = 9f;
        [SerializeField] private float acceleration = 10f;
        [SerializeField] private float deceleration = 14f;
        [SerializeField] private float gravity = -25f;
        [SerializeField] private float jumpHeight = 1.2f;

        public bool CanMove { get; set; } = true;
        public bool CombatFacing { get; set; }
        public Vector3 PlanarVelocity => planarVelocity;
        public float WalkSpeed => walkSpeed;
        public float SprintSpeed => sprintSpeed;
        public bool IsGrounded => characterController != null && characterController.isGrounded;
        private CharacterController characterController;
        private Transform cameraTransform;
        private float verticalVelocity;
        private Vector3 planarVelocity;
        private Vector3 respawnPosition;
        private Vector3 lastSafePosition;

        private void Awake()
        {
            characterController = GetComponent<CharacterController>();
            // Serialized values with a walk speed above 3 are replaced wholesale by the defaults.
            if (walkSpeed > 3f)
            {
                walkSpeed = 2.2f;
                sprintSpeed = 4.6f;
                acceleration = 10f;
                deceleration = 14f;
            }
            characterController.center = new Vector3(0f, 1f, 0f);
            characterController.stepOffset = .3f;
            characterController.slopeLimit = 48f;
            respawnPosition = transform.position;
            lastSafePosition = respawnPosition;
        }

        private void Start()
        {
            // Without a main camera, Update treats the player as unable to move.
            cameraTransform = Camera.main != null ? Camera.main.transform : null;
        }

        private void Update()
        {
            // The reset limits (y below -7, |x| or |z| above 68) are wider than the 58 used for
            // safe positions. This keeps a teleported player inside the reset area.
            if (transform.position.y < -7f || Mathf.Abs(transform.position.x) > 68f || Mathf.Abs(transform.position.z) > 68f)
                ReturnToSafeGround();
            // Velocities are cleared while frozen, so movement resumes from rest afterward.
            if (!CanMove || cameraTransform == null)
            {
                planarVelocity = Vector3.zero;
                verticalVelocity = 0f;
                return;
            }

            Vector2 rawInput = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            // Clamping stops diagonal input from reaching √2 × speed.
            rawInput = Vector2.ClampMagnitude(rawInput, 1f);

            Vector3 cameraForward = Vector3.ProjectOnPlane(cameraTransform.forward, Vector3.up).normalized;
            Vector3 cameraRight = Vector3.ProjectOnPlane(cameraTransform.right, Vector3.up).normalized;
            Vector3 desiredDirection = cameraForward * rawInput.y + cameraRight * rawInput.x;
            float targetSpeed = Input.GetKey(KeyCode.LeftShift) ? sprintSpeed : walkSpeed;
            Vector3 targetVelocity = desiredDirection * targetSpeed;

            // Deceleration is used when there is almost no input (target speed² ≤ 0.01), so
            // stopping is quicker than speeding up.
            float accelerationRate = targetVelocity.sqrMagnitude > .01f ? acceleration : deceleration;
            planarVelocity = Vector3.MoveTowards(planarVelocity, targetVelocity, accelerationRate * Time.deltaTime);

            Vector3 facingDirection = CombatFacing ? cameraForward : desiredDirection;
            if (facingDirection.sqrMagnitude > .01f)
            {
                Quaternion targetRotation = Quaternion.LookRotation(facingDirection, Vector3.up);
                // Frame-rate-independent smoothing. At rotationSpeed 9 and 60 fps, 1 − e^(−0.15) ≈
                // 0.14 of the remaining turn is covered per frame.
                float turnAmount = 1f - Mathf.Exp(-rotationSpeed * Time.deltaTime);
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, turnAmount);
            }

            // A small constant downward push keeps the controller grounded instead of letting fall
            // speed build up while standing.
            if (characterController.isGrounded && verticalVelocity < 0f) verticalVelocity = -2f;
            // Solves v² = 2gh for takeoff speed. With height 1.2 and gravity −25, v = √60 ≈ 7.75.
            if (characterController.isGrounded && Input.GetButtonDown("Jump")) verticalVelocity = Mathf.Sqrt(jumpHeight * -2f * gravity);
            MoveWithGravity(planarVelocity);
            // A position is recorded as safe only when grounded, above y −1, and within 58 units
            // on x and z.
            if (characterController.isGrounded && transform.position.y > -1f && Mathf.Abs(transform.position.x) < 58f && Mathf.Abs(transform.position.z) < 58f)
                lastSafePosition = transform.position;
        }

        /// <summary>
        /// Gravity is integrated into vertical velocity before moving. The combined velocity is
        /// scaled by frame time into one Move call.
        /// </summary>
        private void MoveWithGravity(Vector3 horizontalVelocity)
        {
            verticalVelocity += gravity * Time.deltaTime;
            Vector3 displacement = horizontalVelocity + Vector3.up * verticalVelocity;
            characterController.Move(displacement * Time.deltaTime);
        }

        private void ReturnToSafeGround()
        {
            // Falls back to the spawn point if the remembered position lies outside the safe
            // square.
            Vector3 returnPosition = Mathf.Abs(lastSafePosition.x) < 58f && Mathf.Abs(lastSafePosition.z) < 58f ? lastSafePosition : respawnPosition;
            // The CharacterController overwrites direct transform changes while enabled, so it is
            // disabled around the teleport.
            characterController.enabled = false;
            transform.position = returnPosition + Vector3.up * .25f;
            characterController.enabled = true;
            planarVelocity = Vector3.zero;
            verticalVelocity = 0f;
        }
    }
}
