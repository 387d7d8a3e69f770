using Evmenia.Character;
using Evmenia.Player;
using UnityEngine;

namespace Evmenia.CameraSystem
{
    /// <summary>
    /// The main camera. While a character creator is open it frames the character's focused part
    /// from the front, turned by the creator angle; otherwise it follows the player from behind
    /// and orbits with the mouse. ThirdPersonController moves relative to its forward.
    /// </summary>
    public sealed class ThirdPersonCamera : MonoBehaviour
    {
        public enum CreatorFocus { Body, Head, Face, Eye }

        [Header("Follow")]
        public Transform target;
        [SerializeField] private float distance = 4.5f;
        [SerializeField] private float lookHeight = 1.5f;
        [SerializeField] private float mouseSensitivity = 3f;
        [SerializeField] private float minPitch = -10f;
        [SerializeField] private float maxPitch = 65f;
        [Header("Creator")]
        // Per CreatorFocus: the framed point's height as a share of the body height, and the
        // camera's distance from it.
        [SerializeField] private float[] focusHeights = { .52f, .93f, .9f, .925f };
        [SerializeField] private float[] focusDistances = { 3.4f, 1.2f, .75f, .38f };

        private CreatorFocus focus;
        private float creatorAngle;
        private float yaw;
        private float pitch = 15f;
        private bool aimed;

        public void SetCreatorFocus(CreatorFocus value)
        {
            focus = value;
            // Placed at once: the creator calls this from OnGUI, after this frame's LateUpdate.
            Place();
        }

        public void RotateCreator(float degrees)
        {
            creatorAngle = (creatorAngle + degrees) % 360f;
            Place();
        }

        private void LateUpdate()
        {
            if (CharacterCreatorUI.IsAnyCreatorOpen) { Place(); return; }
            if (!FindTarget()) return;
            if (!aimed) AimBehind();
            yaw += Input.GetAxis("Mouse X") * mouseSensitivity;
            pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * mouseSensitivity, minPitch, maxPitch);
            Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
            Vector3 pivot = target.position + Vector3.up * lookHeight;
            transform.SetPositionAndRotation(pivot - rotation * Vector3.forward * distance, rotation);
        }

        /// <summary>
        /// The follow view starts behind the character's back.
        /// </summary>
        private void AimBehind()
        {
            Vector3 facing = target.forward;
            yaw = Mathf.Atan2(facing.x, facing.z) * Mathf.Rad2Deg;
            pitch = 15f;
            aimed = true;
        }

        private bool FindTarget()
        {
            if (target != null) return true;
            ThirdPersonController player = FindFirstObjectByType<ThirdPersonController>();
            if (player != null) target = player.transform;
            return target != null;
        }

        /// <summary>
        /// Frames the focused part in front of the character. A humanoid rig's head bone gives
        /// the head's place; otherwise heights follow the body height.
        /// </summary>
        private void Place()
        {
            if (!CharacterCreatorUI.IsAnyCreatorOpen || !FindTarget()) return;
            // Taken while the creator holds the character's facing: on the frame it closes the
            // player already turns towards this camera's old place.
            AimBehind();
            int i = (int)focus;
            ProceduralHuman human = target.GetComponent<ProceduralHuman>();
            float height = human != null ? human.heightCm / 100f : 1.75f;
            Vector3 point = target.position + Vector3.up * height * focusHeights[i];
            Animator animator = target.GetComponentInChildren<Animator>();
            Transform head = animator != null && animator.isHuman ? animator.GetBoneTransform(HumanBodyBones.Head) : null;
            // The head bone sits at about 0.9 of the height, where the skull meets the neck.
            if (head != null && focus != CreatorFocus.Body) point = head.position + Vector3.up * height * (focusHeights[i] - .9f);
            Vector3 position = point + target.rotation * Quaternion.Euler(0f, creatorAngle, 0f) * Vector3.forward * focusDistances[i];
            transform.SetPositionAndRotation(position, Quaternion.LookRotation(point - position, Vector3.up));
        }
    }
}
