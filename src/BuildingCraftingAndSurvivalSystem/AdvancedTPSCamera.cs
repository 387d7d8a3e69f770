using UnityEngine;

namespace BuildingCraftingAndSurvivalSystem
{
    /// <summary>
    /// The third-person camera: orbits the player with the mouse and stays behind him at a
    /// distance and height. Disabling it (Game Over) stops it turning.
    /// </summary>
    public class AdvancedTPSCamera : MonoBehaviour
    {
        public static AdvancedTPSCamera Instance;

        public Camera mainCamera;
        public Transform target; // the player when left empty

        [Header("Orbit")]
        public float distance = 4f;
        public float height = 1.6f;
        public float sensitivity = 0.15f; // degrees per mouse-delta unit
        public float minPitch = -30f;
        public float maxPitch = 70f;

        [Header("Shake")]
        public float fCamShakeImpulse;     // set by GameManager.ShakeTheCamera
        public float shakeDecay = 1f;      // impulse lost per second

        private float _yaw;
        private float _pitch = 15f;
        private bool _placed;

        private void Awake()
        {
            Instance = this;
            if (mainCamera == null) mainCamera = GetComponent<Camera>();
        }

        private void LateUpdate()
        {
            if (target == null && PlayerController.Instance != null) target = PlayerController.Instance.transform;
            if (target == null) return;
            if (!_placed)
            {
                // Start behind the player, facing where he faces.
                _yaw = target.eulerAngles.y;
                _placed = true;
            }

            // The mouse turns the camera only in play: PC play locks the cursor, and open panels
            // or pause free it; on Mobile open panels stop it.
            bool mobile = GameManager.Instance != null && GameManager.Instance.controllerType == ControllerType.Mobile;
            bool look = mobile
                ? !(UIManager.Instance != null && UIManager.Instance.AnyPanelOpen)
                : Cursor.lockState == CursorLockMode.Locked;
            if (look && GameManager.Instance != null && GameManager.Instance.mouseDeltaAction != null)
            {
                Vector2 delta = GameManager.Instance.mouseDeltaAction.ReadValue<Vector2>();
                _yaw += delta.x * sensitivity;
                _pitch = Mathf.Clamp(_pitch - delta.y * sensitivity, minPitch, maxPitch);
            }

            Quaternion rot = Quaternion.Euler(_pitch, _yaw, 0f);
            Vector3 pivot = target.position + Vector3.up * height;
            Vector3 shake = Vector3.zero;
            if (fCamShakeImpulse > 0f)
            {
                shake = Random.insideUnitSphere * fCamShakeImpulse;
                fCamShakeImpulse = Mathf.MoveTowards(fCamShakeImpulse, 0f, shakeDecay * Time.deltaTime);
            }
            transform.rotation = rot;
            transform.position = pivot - rot * Vector3.forward * distance + shake;
        }
    }
}
